/*
 * Tests ValidatedDataGrid bound to a two-row RowList with one required Name column, logging every
 * row event the grid raises. Each test reads the log as strings such as "changing a 0 False", made
 * of the event, row name, row number and new-row flag. Dialogs are answered through DialogAnswer,
 * and tests check the messages it records in Seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using IxlaZo.Common;
using IxlaZo.Grid;
using IxlaZo.Validation;
using Xunit;

namespace IxlaZo.Tests
{
	/// <summary>
	/// Bound item shared by these tests and the column style tests. Each property covers one column
	/// kind.
	/// </summary>
	public class Row
	{
		public string Name { get; set; }
		public NullableInt Count { get; set; }
		public int Code { get; set; }
		public NullableBoolean Flag { get; set; }
		public NullableDate Due { get; set; }
		public DateTime When { get; set; }
	}

	/// <summary>
	/// Records the value passed to SetAllowNew in a public field so a test can read it.
	/// </summary>
	public class RowList : BindingList<Row>, IValidatedList
	{
		public bool AllowNew = true;
		public void SetAllowNew(bool value) { AllowNew = value; }
	}

	[Collection("WinForms")]
	public class ValidatedDataGridTests : IDisposable
	{
		private readonly Form form = new Form();
		private readonly RowList rows = new RowList { new Row { Name = "a", Code = 1 }, new Row { Name = "b", Code = 2 } };
		private readonly ValidatedDataGrid grid = new ValidatedDataGrid();
		private readonly DataGridValidatedTextBoxColumn name = new DataGridValidatedTextBoxColumn();
		private readonly List<string> events = new List<string>();

		public ValidatedDataGridTests()
		{
			name.MappingName = "Name";
			name.AddValidator(new RequiredFieldValidator { ErrorMessage = "Name is required" });
			DataGridTableStyle style = new DataGridTableStyle { MappingName = "RowList" };
			style.GridColumnStyles.Add(name);
			grid.TableStyles.Add(style);
			form.Controls.Add(grid);
			grid.DataSource = rows;
			form.Show();
			grid.RowChanging += (item, rowNum, newRow, e) => events.Add("changing " + ((Row)item).Name + " " + rowNum + " " + newRow);
			// Refuses to delete the row named "a".
			grid.RowDeleting += (item, rowNum, newRow, e) => { events.Add("deleting " + ((Row)item).Name); e.Cancel = ((Row)item).Name == "a"; };
			grid.EditItem += (item, rowNum, e) => events.Add("edit " + ((Row)item).Name + " " + rowNum);
			// Supplies a new row named "c" unless the add was already canceled.
			grid.AddItem += e => { events.Add("add"); return e.Cancel ? null : new Row { Name = "c" }; };
		}

		public void Dispose()
		{
			form.Dispose();
		}

		[Fact]
		public void SavesValidRowAndRaisesRowEvents()
		{
			// Saving row 0 raises RowChanging with newRow false. AddRowItem then puts the
			// handler's row "c" into the list, making three rows.
			Assert.True(grid.SaveCurrentRow());
			Assert.True(grid.EditRowItem());
			Assert.True(grid.AddRowItem());
			Assert.Equal(3, ((IList)grid.DataSource).Count);
			Assert.Equal(new[] { "changing a 0 False", "edit a 0", "add" }, events);

			// A row that the list adds is new until its first save, then deleted through RowDeleting.
			rows.AddNew().Name = "n";
			// The row from AddNew sits at index 3, after a, b and c, and its save reports newRow
			// true.
			grid.CurrentRowIndex = 3;
			events.Clear();
			grid.SaveCurrentRow();
			grid.PromptOnDelete = false;
			grid.DeleteRowItem();
			Assert.Equal(new[] { "changing n 3 True", "deleting n" }, events);
		}

		[Fact]
		public void InvalidRowIsNotSaved()
		{
			rows[0] = new Row { Name = "  " };
			using (DialogAnswer answer = new DialogAnswer(DialogResult.OK))
			{
				// A blank name fails the required validator. Exactly one validation dialog
				// appears, the save returns false, and no RowChanging is raised.
				Assert.False(grid.SaveCurrentRow());
				Assert.StartsWith("Validation Error", Assert.Single(answer.Seen));
			}
			Assert.Empty(events);
		}

		[Fact]
		public void RowChangingCancelKeepsRowUnsaved()
		{
			// Runs after the constructor's logging handler. Its Cancel makes SaveCurrentRow return
			// false.
			grid.RowChanging += (item, rowNum, newRow, e) => e.Cancel = true;
			Assert.False(grid.SaveCurrentRow());
		}

		[Fact]
		public void DeleteAsksHandlersAndRemovesRow()
		{
			grid.PromptOnDelete = false;
			// The handler refuses to delete "a", yet DeleteRowItem returns true and the count
			// stays 2. Moving to row 1 saves row 0 first, which logs "changing a 0 False", and
			// then "b" is removed.
			Assert.True(grid.DeleteRowItem());
			Assert.Equal(2, ((IList)grid.DataSource).Count);
			grid.CurrentRowIndex = 1;
			Assert.True(grid.DeleteRowItem());
			Assert.Single((IList)grid.DataSource);
			Assert.Equal(new[] { "deleting a", "changing a 0 False", "deleting b" }, events);
		}

		[Fact]
		public void DeleteDeclinedAtPromptKeepsRow()
		{
			grid.Select(0);
			using (new DialogAnswer(DialogResult.No))
			{
				// Answering No keeps the row, both through DeleteRowItem and through the Delete
				// key sent to ProcessDialogKey.
				Assert.False(grid.DeleteRowItem());
				typeof(ValidatedDataGrid).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { Keys.Delete });
			}
			Assert.Equal(2, ((IList)grid.DataSource).Count);
		}

		[Fact]
		public void FailedAddFromMenuShowsTheError()
		{
			grid.AddItem += e => { throw new InvalidOperationException("no add"); };
			using (DialogAnswer answer = new DialogAnswer(DialogResult.OK))
			{
				// The second context-menu item adds a row. The throwing handler's message appears
				// in the single error dialog.
				grid.ContextMenu.MenuItems[1].PerformClick();
				Assert.StartsWith("Error Adding Item|no add|", Assert.Single(answer.Seen));
			}
		}

		[Fact]
		public void ShowAddRowSwitchesValidatedList()
		{
			// ShowAddRow reaches the list through IValidatedList.SetAllowNew.
			grid.ShowAddRow(false);
			Assert.False(rows.AllowNew);
		}
	}
}
