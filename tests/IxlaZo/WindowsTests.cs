/*
 * Exercises the IxlaZo Windows Forms input controls, validators, form decorator and tab holder by
 * setting properties, raising events and checking the resulting state. Where a test must feed
 * keystrokes or window messages straight in, it calls the protected handlers through reflection.
 * Dialogs that open while a DialogAnswer is in scope get its result, and its Seen entries let a
 * test check what was shown. All classes share the "WinForms" collection, so xUnit runs them one
 * after another rather than in parallel.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using IxlaZo.Grid;
using IxlaZo.Validation;
using IxlaZo.Windows;
using Xunit;

namespace IxlaZo.Tests
{
	[Collection("WinForms")]
	public class InputControlTests
	{
		[Fact]
		public void NullableDateTimePickerFollowsText()
		{
			using (NullableDateTimePicker picker = new NullableDateTimePicker())
			{
				int changes = 0;
				// Counts each DateTextChanged; the last assertion expects three, one each for the
				// date text, the cleared text and the direct Value change.
				picker.DateTextChanged += sender => changes++;
				picker.Text = "2004-12-08";
				Assert.Equal(new DateTime(2004, 12, 8), picker.DateTimePicker.Value.Date);
				picker.Text = "";
				Assert.Equal("", picker.Text);
				// Clearing the text is expected to leave Text empty while the inner picker falls
				// back to today's date.
				Assert.Equal(DateTime.Now.Date, picker.DateTimePicker.Value.Date);
				picker.DateTimePicker.Value = new DateTime(2005, 1, 2);
				// Setting the inner picker's Value flows back into Text as month/day/year, so 2
				// January 2005 reads 01/02/2005.
				Assert.Equal("01/02/2005", picker.Text);
				Assert.Equal(3, changes);
			}
		}

		/// <summary>
		/// Handled true means the key was swallowed: digits and backspace pass, letters are
		/// swallowed, and a point passes only when decimals are allowed and the text has none yet,
		/// so a point after "1.5" is swallowed.
		/// </summary>
		[Theory]
		[InlineData('5', "", true, false)]
		[InlineData('a', "", true, true)]
		[InlineData('.', "1", true, false)]
		[InlineData('.', "1.5", true, true)]
		[InlineData('.', "1", false, true)]
		[InlineData('\b', "1", false, false)]
		public void NumericTextBoxFiltersKeys(char key, string text, bool decimalAllowed, bool swallowed)
		{
			using (NumericTextBox box = new NumericTextBox { Text = text, IsDecimalAllowed = decimalAllowed })
			{
				KeyPressEventArgs e = new KeyPressEventArgs(key);
				// OnKeyPress is protected, so it is called by reflection; MethodInfo.Invoke
				// dispatches virtually, so NumericTextBox's own handling runs even though the
				// method is looked up on TextBox.
				typeof(TextBox).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { e });
				Assert.Equal(swallowed, e.Handled);
			}
		}

		[Fact]
		public void ComboBoxWithBlankSelectsByValueAndText()
		{
			using (ComboBoxWithBlank combo = new ComboBoxWithBlank { ValueMember = "Code", DisplayMember = "Name", BlankItemText = "(none)" })
			{
				combo.Data = new ArrayList { new Row { Name = "one", Code = 1 }, new Row { Name = "two", Code = 2 } };
				// Three items means the blank entry sits ahead of the two rows, and with nothing
				// chosen SelectedValue reads null.
				Assert.Equal(3, combo.Items.Count);
				Assert.Null(combo.SelectedValue);
				combo.SelectedValue = 2;
				Assert.Equal("two", combo.SelectedText);
				combo.SelectedText = "one";
				Assert.Equal(1, combo.SelectedValue);
				// A value matching no row clears the selection to index -1 rather than choosing
				// the blank entry, while null selects the blank entry.
				combo.SelectedValue = 9;
				Assert.Equal(-1, combo.SelectedIndex);
				combo.SelectedValue = null;
				Assert.Equal("(none)", combo.SelectedText);
			}
		}

		[Fact]
		public void NoKeyUpControlsDropKeyUpOnly()
		{
			using (NoKeyUpTextBox box = new NoKeyUpTextBox())
			using (NoKeyUpCombo combo = new NoKeyUpCombo())
			{
				string seen = "";
				box.KeyDown += (s, e) => seen += "down ";
				box.KeyUp += (s, e) => seen += "up ";
				combo.KeyUp += (s, e) => seen += "combo up ";
				// 0x100 and 0x101 are the Win32 WM_KEYDOWN and WM_KEYUP messages; only the text
				// box's key-down is expected to surface, because both controls drop key-up.
				Send(box, 0x100);
				Send(box, 0x101);
				Send(combo, 0x101);
				Assert.Equal("down ", seen);
			}
		}

		private static void Send(Control control, int msg)
		{
			// Reading Handle creates the window if needed, so the message has a real target;
			// wParam carries the A key.
			Message m = Message.Create(control.Handle, msg, (IntPtr)(int)Keys.A, IntPtr.Zero);
			// WndProc is protected, so it is looked up on the runtime type and invoked directly,
			// without going through the message queue.
			control.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { m });
		}
	}

	[Collection("WinForms")]
	public class ValidationTests
	{
		/// <summary>
		/// Text is trimmed before the check, so blank or whitespace text fails, and so does text
		/// that trims to InitialValue, as " n/a " against "n/a" shows.
		/// </summary>
		[Theory]
		[InlineData("", null, false)]
		[InlineData("  ", null, false)]
		[InlineData("x", null, true)]
		[InlineData(" n/a ", "n/a", false)]
		[InlineData("other", "n/a", true)]
		public void RequiredFieldValidatorChecksTrimmedText(string text, string initialValue, bool valid)
		{
			using (TextBox box = new TextBox { Text = text })
			{
				RequiredFieldValidator validator = new RequiredFieldValidator { ControlToValidate = box, InitialValue = initialValue };
				validator.Validate();
				Assert.Equal(valid, validator.IsValid);
			}
		}

		[Fact]
		public void RequiredFieldValidatorChecksComboSelection()
		{
			using (ComboBoxWithBlank combo = new ComboBoxWithBlank())
			{
				combo.Data = new ArrayList { "a" };
				RequiredFieldValidator validator = new RequiredFieldValidator { ControlToValidate = combo };
				validator.Validate();
				// When data is bound but nothing is selected, the combo fails the required check;
				// choosing "a" makes it pass.
				Assert.False(validator.IsValid);
				combo.SelectedValue = "a";
				validator.Validate();
				Assert.True(validator.IsValid);
			}
		}

		/// <summary>
		/// A DataTypeCheck only tests whether the text parses as Type: whitespace is expected to
		/// pass, and "1.5" fails as Integer but passes as Double.
		/// </summary>
		[Theory]
		[InlineData(ValidationDataType.Integer, " ", true)]
		[InlineData(ValidationDataType.Integer, "12", true)]
		[InlineData(ValidationDataType.Integer, "1.5", false)]
		[InlineData(ValidationDataType.Double, "1.5", true)]
		[InlineData(ValidationDataType.Double, "x", false)]
		[InlineData(ValidationDataType.Date, "2004-12-08", true)]
		[InlineData(ValidationDataType.Date, "soon", false)]
		public void CompareValidatorChecksDataType(ValidationDataType type, string text, bool valid)
		{
			using (TextBox box = new TextBox { Text = text })
			{
				CompareValidator validator = new CompareValidator { ControlToValidate = box, Type = type, Operator = ValidationCompareOperator.DataTypeCheck };
				validator.Validate();
				Assert.Equal(valid, validator.IsValid);
			}
		}

		/// <summary>
		/// Puts two validated boxes on the form and leaves a third box off it, so its failing
		/// validator shows whether FormValidator limits itself to controls on HostingForm.
		/// </summary>
		private class ValidatedForm : Form
		{
			public TextBox ItemName = new TextBox(), Price = new TextBox(), Elsewhere = new TextBox();
			private RequiredFieldValidator reqName = new RequiredFieldValidator { ErrorMessage = "Name is required" };
			private CompareValidator cmpPrice = new CompareValidator { ErrorMessage = "Price must be a Double", Type = ValidationDataType.Double, IconPadding = 20 };
			private RequiredFieldValidator reqElsewhere = new RequiredFieldValidator { ErrorMessage = "not on the form" };
			public FormValidator FormValidator = new FormValidator();
			public ValidationSummary Summary = new ValidationSummary();

			public ValidatedForm()
			{
				Price.Top = 30;
				Controls.AddRange(new Control[] { ItemName, Price });
				reqName.ControlToValidate = ItemName;
				cmpPrice.ControlToValidate = Price;
				reqElsewhere.ControlToValidate = Elsewhere;
				FormValidator.HostingForm = this;
				// The summary settings are keyed by FormValidator; with ShowSummary on, a failed
				// validation shows one dialog that lists each failing message as a bullet.
				Summary.SetDisplayMode(FormValidator, ValidationSummaryDisplayMode.BulletList);
				Summary.SetErrorCaption(FormValidator, "Error Saving");
				Summary.SetErrorMessage(FormValidator, "Please correct the following:");
				Summary.SetShowSummary(FormValidator, true);
			}
		}

		[Fact]
		public void FormValidatorRunsTheFormsValidatorsAndSummarizesFailures()
		{
			using (ValidatedForm form = new ValidatedForm())
			using (DialogAnswer answer = new DialogAnswer(DialogResult.OK))
			{
				form.Show();
				form.Price.Text = "cheap";
				form.FormValidator.Validate();
				Assert.False(form.FormValidator.IsValid);
				// The icon beside the price box, IconPadding to its right.
				Point icon = new Point(form.Price.Right + 20 + 8, form.Price.Top + 10);
				Assert.True(form.GetChildAtPoint(icon).Visible);
				// Only the name and price messages are listed; the validator for the box left off
				// the form is excluded even though that box is empty.
				Assert.Equal("Error Saving|OK|Please correct the following:" + Environment.NewLine + "\u2022 Name is required" + Environment.NewLine + "\u2022 Price must be a Double",
					Assert.Single(answer.Seen));
				form.ItemName.Text = "n";
				form.Price.Text = "1.5";
				form.FormValidator.Validate();
				Assert.True(form.FormValidator.IsValid);
				// Once both boxes pass, the icon is hidden again and no second dialog appears.
				Assert.False(form.GetChildAtPoint(icon).Visible);
				Assert.Single(answer.Seen);
			}
		}

		[Fact]
		public void ColumnReportsFirstFailingValidator()
		{
			DataGridValidatedTextBoxColumn column = new DataGridValidatedTextBoxColumn();
			RequiredFieldValidator first = new RequiredFieldValidator { ErrorMessage = "first" };
			column.AddValidator(first);
			column.AddValidator(new RequiredFieldValidator { ErrorMessage = "second", InitialValue = "x" });
			// Validators are checked in the order they were added, and ErrorMessage reports the
			// first failure: empty text fails "first", while "x" passes "first" but matches the
			// InitialValue of "second".
			column.TextBox.Text = "";
			Assert.False(column.IsValid);
			Assert.Equal("first", column.ErrorMessage);
			column.TextBox.Text = "x";
			Assert.Equal("second", column.ErrorMessage);
			column.RemoveValidator(first);
			column.TextBox.Text = "y";
			// After "first" is removed, "y" passes the remaining validator, so IsValid is true and
			// ErrorMessage is null.
			Assert.True(column.IsValid);
			Assert.Null(column.ErrorMessage);
		}
	}

	/// <summary>
	/// xUnit creates a new instance for each test, so each test gets a fresh form and decorator,
	/// and Dispose releases them afterwards.
	/// </summary>
	[Collection("WinForms")]
	public class PersistentFormDecoratorTests : IDisposable
	{
		private readonly EditForm form = new EditForm();
		private readonly TextBox name = new TextBox(), lookup = new TextBox();
		private readonly CheckBox check = new CheckBox();
		private readonly PersistentFormDecorator decorator;

		public PersistentFormDecoratorTests()
		{
			// The check box sits inside a group box, which shows nested controls are tracked too,
			// while lookup is handed to the decorator as a control to ignore.
			GroupBox group = new GroupBox();
			group.Controls.Add(check);
			form.Controls.AddRange(new Control[] { name, lookup, group });
			decorator = new PersistentFormDecorator(form, new Control[] { lookup });
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		[Fact]
		public void TracksEditsAndSavesOnApply()
		{
			lookup.Text = "ignored";
			Assert.False(decorator.IsDataDirty);
			check.Checked = true;
			Assert.True(decorator.IsDataDirty);
			// Resets the dirty flag so the next edit can be seen to set it again and to enable
			// Apply.
			decorator.SetDataChanged(false);
			name.Text = "edited";
			Assert.True(decorator.IsDataDirty && form.Apply.Enabled);
			// A successful save through Apply clears the dirty flag and disables Apply again.
			form.Apply.PerformClick();
			Assert.Equal(1, form.Saves);
			Assert.False(decorator.IsDataDirty || form.Apply.Enabled);
		}

		[Fact]
		public void ClosingDirtyFormWithNoDiscardsChanges()
		{
			name.Text = "edited";
			using (DialogAnswer answer = new DialogAnswer(DialogResult.No))
			{
				// Answering No to the save prompt discards the edits, so the form counts one
				// cancel and closes.
				form.Close();
				Assert.StartsWith("Save Changes?", Assert.Single(answer.Seen));
			}
			Assert.Equal(1, form.Cancels);
			Assert.False(form.Visible);
		}

		[Fact]
		public void FailedSaveKeepsFormOpen()
		{
			name.Text = "edited";
			// With the save failing, answering Yes still tries one save, but the form stays open
			// and dirty, and Ok cannot close it either.
			form.SaveResult = false;
			using (new DialogAnswer(DialogResult.Yes))
				form.Close();
			Assert.Equal(1, form.Saves);
			Assert.True(form.Visible && decorator.IsDataDirty);
			form.Ok.PerformClick();
			Assert.True(form.Visible);
		}
	}

	[Collection("WinForms")]
	public class TabHolderTests
	{
		[Fact]
		public void RendersOneTabPerFormSizedToTheLargest()
		{
			using (TabHolder holder = new TabHolder())
			{
				Form wide = new Form { Size = new Size(600, 300) }, tall = new Form { Size = new Size(400, 500) };
				holder.AddForm("Wide", wide);
				holder.AddForm("Tall", tall);
				holder.Render();
				// The holder is sized from the largest form in each direction: 600 wide plus 25
				// gives 625, and 500 tall plus 75 gives 575.
				Assert.Equal(new Size(625, 575), holder.Size);
				Assert.Equal(new Point(100, 0), tall.Location);
				holder.Show();
				// After Show, the holder's first child is the tab control, with one page per form
				// in the order added and each form parented to its page.
				TabControl tabs = (TabControl)holder.Controls[0];
				Assert.Equal(new[] { "Wide", "Tall" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text });
				Assert.Same(tabs.TabPages[1], tall.Parent);
				holder.SetActiveTab(1);
				Assert.Equal(1, tabs.SelectedIndex);
				// Closing one hosted form is expected to hide the holder.
				tall.Close();
				Assert.False(holder.Visible);
			}
		}
	}
}
