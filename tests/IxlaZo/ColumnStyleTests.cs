/*
 * Binds each IxlaZo column style to a real DataGrid on a shown form and drives it the way the grid
 * would, checking what ends up in the bound rows. The grid's list is an ArrayList of two Row
 * objects. Bind must run before the helpers, because it sets the CurrencyManager they pass on.
 * Commit and Value reach non-public DataGridColumnStyle methods by reflection, and the reflected
 * call still dispatches to each column's override.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using IxlaZo.Common;
using IxlaZo.Grid;
using IxlaZo.Validation;
using Xunit;

namespace IxlaZo.Tests
{
	/// <summary>
	/// Tests in the same xUnit collection run one after another, so forms from this class and from
	/// the grid tests are never open at once.
	/// </summary>
	[Collection("WinForms")]
	public class ColumnStyleTests : IDisposable
	{
		private readonly Form form = new Form();
		/// <summary>
		/// Row 0 has Count 3 while row 1 leaves Count null, and several tests rely on that
		/// difference.
		/// </summary>
		private readonly ArrayList rows = new ArrayList { new Row { Name = "a", Code = 1, Count = new NullableInt(3) }, new Row { Name = "b", Code = 2 } };
		private readonly DataGrid grid = new DataGrid();
		private CurrencyManager source;

		public void Dispose()
		{
			form.Dispose();
		}

		private void Bind(params DataGridColumnStyle[] columns)
		{
			// A table style is matched to a list source by the list's type name, here ArrayList.
			DataGridTableStyle style = new DataGridTableStyle { MappingName = "ArrayList" };
			style.GridColumnStyles.AddRange(columns);
			grid.TableStyles.Add(style);
			form.Controls.Add(grid);
			grid.DataSource = rows;
			form.Show();
			// This is the same CurrencyManager the grid uses, taken from its BindingContext.
			source = (CurrencyManager)grid.BindingContext[rows];
		}

		/// <summary>
		/// Types text into the column's editing box and commits it to a row, as the grid does.
		/// </summary>
		private bool Commit(DataGridTextBoxColumn column, int rowNum, string text)
		{
			((DataGridTextBox)column.TextBox).IsInEditOrNavigateMode = false;
			// Navigate mode is switched off first so that Commit reads the typed text instead of
			// keeping the stored value.
			column.TextBox.Text = text;
			return Commit(column, rowNum);
		}

		private bool Commit(DataGridColumnStyle column, int rowNum)
		{
			return (bool)typeof(DataGridColumnStyle).GetMethod("Commit", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(column, new object[] { source, rowNum });
		}

		private object Value(DataGridColumnStyle column, int rowNum)
		{
			return typeof(DataGridColumnStyle).GetMethod("GetColumnValueAtRow", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(column, new object[] { source, rowNum });
		}

		[Fact]
		public void ValidatedColumnCommitsOnlyValidText()
		{
			DataGridValidatedTextBoxColumn name = new DataGridValidatedTextBoxColumn { MappingName = "Name" };
			name.AddValidator(new RequiredFieldValidator { ErrorMessage = "required" });
			Bind(name);
			Assert.True(Commit(name, 0, "new"));
			Assert.Equal("new", ((Row)rows[0]).Name);
			// Commit returns true even for invalid text. The outcome is read from LastEditValid
			// instead, and row 1 keeps "b".
			Assert.True(Commit(name, 1, " "));
			Assert.False(name.LastEditValid);
			Assert.Equal("required", name.LastInvalidErrorMessage);
			Assert.Equal("b", ((Row)rows[1]).Name);
		}

		[Fact]
		public void NullableColumnStoresParsedValueOrNull()
		{
			DataGridIRazorNullableTextBoxColumn count = new DataGridIRazorNullableTextBoxColumn { MappingName = "Count", IRazorNullableType = CommonTypes.NULLABLE_INT };
			Bind(count);
			// Text "42" is parsed to NullableInt(42). Empty text stores null rather than zero.
			Assert.True(Commit(count, 1, "42"));
			Assert.Equal(new NullableInt(42), ((Row)rows[1]).Count);
			Assert.True(Commit(count, 0, ""));
			Assert.Null(((Row)rows[0]).Count);
		}

		[Fact]
		public void NullableColumnKeepsValueOnBadText()
		{
			DataGridIRazorNullableTextBoxColumn count = new DataGridIRazorNullableTextBoxColumn { MappingName = "Count", IRazorNullableType = CommonTypes.NULLABLE_INT };
			Bind(count);
			// Unparseable text leaves row 0 at 3 and records the type error instead.
			Commit(count, 0, "abc");
			Assert.Equal(new NullableInt(3), ((Row)rows[0]).Count);
			Assert.Equal("Invalid Data for Type", count.LastInvalidErrorMessage);
			Assert.False(count.LastEditValid);
		}

		[Fact]
		public void ComboColumnShowsDescriptionAndStoresPickedCode()
		{
			DataGridComboBoxColumn code = new DataGridComboBoxColumn { MappingName = "Code", DisplayMemberName = "Name", ValueMemberName = "Code" };
			code.DataSource = new ArrayList { new Row { Name = "one", Code = 1 }, new Row { Name = "three", Code = 3 } };
			Bind(code);
			// Code 1 shows its name "one". Row 1's code 2 is missing from the lookup, so it shows
			// an empty string.
			Assert.Equal("one", Value(code, 0));
			Assert.Equal("", Value(code, 1));
			code.ColumnComboBox.SelectedValue = 3;
			// Calls the protected OnSelectionChangeCommitted, which raises the event a user pick
			// would raise. The column thereby takes up the chosen code 3 before Commit runs.
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(code.ColumnComboBox, new object[] { EventArgs.Empty });
			Assert.True(Commit(code, 0));
			Assert.Equal(3, ((Row)rows[0]).Code);
			// "three" is the widest display text in the lookup.
			Assert.Equal("three", code.GetLongestDisplayValue());
		}

		[Fact]
		public void BooleanColumnsUnwrapNullables()
		{
			DataGridNullableBooleanColumn flag = new DataGridNullableBooleanColumn { MappingName = "Flag" };
			DisabledDataGridBoolColumn disabled = new DisabledDataGridBoolColumn { MappingName = "Flag" };
			((Row)rows[0]).Flag = new NullableBoolean(true);
			Bind(flag);
			// NullableBoolean true reads as true, and row 1's null Flag reads as false. The
			// disabled column is not in the grid, but it reads the same values through the shared
			// source.
			Assert.Equal(true, Value(flag, 0));
			Assert.Equal(false, Value(flag, 1));
			Assert.Equal(true, Value(disabled, 0));
			Assert.Equal(false, Value(disabled, 1));
			// Setting a cell through the grid writes the value back wrapped as a NullableBoolean.
			grid[1, 0] = true;
			Assert.Equal(new NullableBoolean(true), ((Row)rows[1]).Flag);
		}

		[Fact]
		public void DateColumnsFormatValues()
		{
			DataGridNullableDateTimePickerColumn due = new DataGridNullableDateTimePickerColumn { MappingName = "Due", IRazorNullableType = CommonTypes.NULLABLE_DATE };
			DataGridDateTimePickerColumn when = new DataGridDateTimePickerColumn { MappingName = "When" };
			((Row)rows[0]).Due = new NullableDate(new DateTime(2004, 12, 8));
			((Row)rows[0]).When = new DateTime(2005, 1, 2);
			Bind(due, when);
			Assert.Equal("12/08/2004", Value(due, 0));
			// A null Due yields null, not empty text.
			Assert.Null(Value(due, 1));
			Assert.Equal("01/02/2005", Value(when, 0));
			DataGridHelper.MaximizeColumnWidths(grid, "ArrayList");
			int editable = due.Width;
			due.Disabled = true;
			DataGridHelper.MaximizeColumnWidth(grid, "ArrayList", "Due");
			// After Disabled is set, refitting makes the date column 20 pixels narrower than the
			// editable fit of the same data.
			Assert.Equal(editable - 20, due.Width);
		}

		[Fact]
		public void ButtonColumnPassesClickedRowAndShowsSummary()
		{
			DataGridButtonColumn name = new DataGridButtonColumn { MappingName = "Name" };
			((Row)rows[0]).Name = "first line\nsecond line";
			Bind(name);
			name.Click += (item, sender, e) => ((Row)item).Name = "clicked";
			// Moving the current cell away and back onto row 0's Name cell shows the summary
			// button for that row. The button's text is the first line followed by "...".
			grid.CurrentCell = new DataGridCell(1, 0);
			grid.CurrentCell = new DataGridCell(0, 0);
			Assert.Equal("first line...", name.SummaryButton.Text);
			name.SummaryButton.PerformClick();
			// The click handler receives the bound Row, and the button's summary follows the name
			// the handler set.
			Assert.Equal("clicked", name.SummaryButton.SummaryText);
		}

		[Fact]
		public void HelperReadsFieldsAndFitsColumns()
		{
			DataGridTextBoxColumn name = new DataGridTextBoxColumn { MappingName = "Name", HeaderText = "N" };
			Bind(name);
			// Count 3 comes back as "3", and a null Count gives null.
			Assert.Equal("3", DataGridHelper.GetFieldStringValue(rows[0], "Count"));
			Assert.Null(DataGridHelper.GetFieldStringValue(rows[1], "Count"));
			((Row)rows[1]).Name = "a much longer name than the header";
			DataGridHelper.MaximizeColumnWidths(grid, "ArrayList");
			int wide = name.Width;
			((Row)rows[1]).Name = "b";
			DataGridHelper.MaximizeColumnWidth(grid, "ArrayList", "Name");
			// Refitting after the long name is shortened narrows the column again, so widths track
			// the current data, not the widest value ever seen.
			Assert.True(wide > name.Width);
		}
	}
}
