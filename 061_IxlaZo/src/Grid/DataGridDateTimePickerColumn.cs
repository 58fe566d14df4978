/*
 * Hosts a date picker over the cell being edited, in place of the column's text box, and writes
 * the picked DateTime back to the bound row. Edit records the cell, places and shows the picker,
 * and subscribes to the grid's Scroll event. The picker's TextChanged marks the column as editing.
 * Leaving the picker or a Commit writes the value and clears that flag; leaving also hides the
 * picker and unsubscribes from Scroll. GetColumnValueAtRow formats the stored DateTime to match
 * the picker's Format.
 */
namespace IxlaZo.Grid
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using IxlaZo.Windows;

	public class DataGridDateTimePickerColumn : DataGridValidatedTextBoxColumn 
	{
		/// <summary>
		/// currencyManager and rowNum hold the cell from the last Edit, because the Leave handler
		/// has no row argument and still has to write to that cell.
		/// </summary>
		private CurrencyManager currencyManager;
		private int rowNum;
		protected FlatDateTimePicker dtp = new FlatDateTimePicker();
		/// <summary>
		/// Set by the picker's TextChanged and cleared once the value is written, so a leave or
		/// commit without any change leaves the row alone.
		/// </summary>
		private bool isEditing;
        

		public DataGridDateTimePickerColumn()
		{
			isEditing = false;
			dtp.Leave += new EventHandler(dtp_Leave);
			dtp.TextChanged += new EventHandler(dtp_TextChanged);
			dtp.Format = DateTimePickerFormat.Custom;
			// While Format stays Custom, GetColumnValueAtRow formats cell text with this same
			// string, so the picker and the cell agree.
			dtp.CustomFormat = "MM/dd/yyyy";
		}

		public DateTimePicker DateTimePicker
		{
			get { return this.dtp; }
		}

		public DateTimePickerFormat DateFormat
		{
			get { return dtp.Format; } 
			set	{ dtp.Format = value; }
		}

		private void dtp_Leave(object sender, EventArgs e)
		{
			if (this.isEditing) 
			{
				this.SetColumnValueAtRow(currencyManager, rowNum, dtp.Value);
				this.isEditing = false;
				Invalidate();
			}
			dtp.Hide();

			// Pairs with the subscription in Edit, so each edit session adds and removes the
			// Scroll handler once.
			this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(DataGrid_Scroll);
		}

		private void DataGrid_Scroll(object sender, EventArgs e) 
		{
			if (dtp.Visible) 
				dtp.Hide();
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, 
			bool readOnly, string instantText, bool cellIsVisible)
		{
			// A disabled column shows no picker and records no cell, so a later Leave or Commit
			// has no new cell to write to.
			if (this.disabled)
				return;

			base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			
			this.rowNum = rowNum;
			currencyManager = source;

			if (!this.ReadOnly) 
			{
				// Set up control
				dtp.Parent = this.TextBox.Parent;
				dtp.Location = new Point(this.TextBox.Location.X,this.TextBox.Location.Y -1);
				dtp.Size = this.TextBox.Size;
				// The picker starts from the cell's shown text, which GetColumnValueAtRow built in
				// the picker's own format.
				dtp.Text = this.TextBox.Text;

				this.TextBox.Visible = false;
				dtp.Visible = true;

				this.DataGridTableStyle.DataGrid.Scroll += new EventHandler(DataGrid_Scroll);
				dtp.BringToFront();
				dtp.Focus();
			}
			
			
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if (this.isEditing) 
			{
				this.isEditing = false;
				// Writes to the currency manager recorded by Edit rather than the dataSource
				// argument.
				this.SetColumnValueAtRow(currencyManager, rowNum, this.dtp.Value);
				
			}
			return base.Commit (dataSource, rowNum);
		}

		protected override object GetColumnValueAtRow(CurrencyManager source,int rowNum) 
		{
			// The bound field must hold a DateTime; the cast throws on anything else, including
			// null or DBNull.
			DateTime retVal = (DateTime) base.GetColumnValueAtRow(source, rowNum);

			switch(this.DateFormat)
			{
				case DateTimePickerFormat.Custom:
					return retVal.ToString(this.dtp.CustomFormat);
				case DateTimePickerFormat.Long:
					return retVal.ToLongDateString();
				case DateTimePickerFormat.Short:
					return retVal.ToShortDateString();
				case DateTimePickerFormat.Time:
					return retVal.ToShortTimeString();
				default:
					break;
			}
			return retVal.ToString();
		}

		private void dtp_TextChanged(object sender, EventArgs e)
		{
			this.isEditing = true;
			// Tells the grid that this cell is being edited, so the grid later calls Commit for
			// it.
			this.ColumnStartedEditing((Control) sender);
		}
	}
}
