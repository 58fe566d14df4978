/*
 * Hosts a NullableDateTimePicker over the cell being edited and stores its text in the bound
 * field. That field holds either the type named by IRazorNullableType or a plain DateTime. Edit
 * records the cell, places the picker over the hidden text box and hooks the grid's Scroll event.
 * DateTextChanged marks the column as editing, and Leave and Commit pass the picker's text to
 * SetColumnValueAtRow, which turns text in DateFormat into a DateTime string before parsing it.
 * While lastEditValid is false, the failing row shows its rejected text.
 */
namespace IxlaZo.Grid
{
	using System;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;
	using IxlaZo.Windows;
	using IxlaZo.Common;

	public class DataGridNullableDateTimePickerColumn : DataGridIRazorNullableTextBoxColumn 
	{
		/// <summary>
		/// The cell from the last Edit, kept for Leave and Commit.
		/// </summary>
		private CurrencyManager currencyManager;
		private int rowNum;
		protected NullableDateTimePicker ndtp = new NullableDateTimePicker(true);
		private bool isEditing;
        

		public DataGridNullableDateTimePickerColumn()
		{
			isEditing = false;
			
			ndtp.Leave += new EventHandler(ndtp_Leave);
			ndtp.DateTextChanged += new DateTextChangedEventHandler(ndtp_DateTextChanged);
		}

		public NullableDateTimePicker NullableDateTimePicker
		{
			get { return this.ndtp; }
		}

		public string DateFormat
		{
			get { return ndtp.DateFormat; }
			set	{ ndtp.DateFormat = value; }
		}

		private void ndtp_Leave(object sender, EventArgs e)
		{
			if (this.isEditing) 
			{
				// Passes text rather than a DateTime, so leaving the picker and committing share
				// one parsing path.
				SetColumnValueAtRow(currencyManager, rowNum, ndtp.Text);
				this.isEditing = false;
				Invalidate();
			}
			ndtp.Hide();

			// Pairs with the subscription in Edit.
			this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(DataGrid_Scroll);
		}

		// called from ndtp
		private void ndtp_DateTextChanged(object sender)
		{
			this.isEditing = true;
			this.ColumnStartedEditing((Control) sender);
		}


		private void DataGrid_Scroll(object sender, EventArgs e) 
		{
			if (ndtp.Visible) 
				ndtp.Hide();
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds,
			bool readOnly, string instantText, bool cellIsVisible)
		{
			if (this.disabled)
				return;

			base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			
			this.rowNum = rowNum;
			currencyManager = source;

			if (!this.ReadOnly) 
			{
				ndtp.Visible = false;
				// Set up control
				ndtp.Parent = this.TextBox.Parent;
				ndtp.Location = new Point(this.TextBox.Location.X,this.TextBox.Location.Y -1);
				ndtp.Size = this.TextBox.Size;
				// The picker starts from the cell's shown text, which GetColumnValueAtRow formats
				// with DateFormat.
				ndtp.Text = this.TextBox.Text;

				this.TextBox.Visible = false;
				ndtp.Visible = true;

				this.DataGridTableStyle.DataGrid.Scroll += new EventHandler(DataGrid_Scroll);
				ndtp.BringToFront();
				ndtp.Focus();
			}
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if (this.isEditing) 
			{
				this.isEditing = false;
				// Writes to the currency manager recorded by Edit.
				SetColumnValueAtRow(currencyManager, rowNum, ndtp.Text);
			}

			// Copies the picker's text into the hidden text box before the base commit runs, so
			// both hold the same text.
			this.TextBox.Text = ndtp.Text;
			return base.Commit (dataSource, rowNum);
		}

		protected override void SetColumnValueAtRow(CurrencyManager source, int rowNum, object value)
		{
			// Text in DateFormat, as the picker writes it, is read with that format, so a day-first
			// culture does not swap day and month.
			DateTime date;
			// Text that matches DateFormat exactly is rewritten in the current culture's general
			// form, which the parses below read back under the same culture. Text that does not
			// match passes on unchanged.
			if (value != null && DateFormat != null && DateTime.TryParseExact(value.ToString(), DateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
				value = date.ToString();
			// With a nullable type set, the base parses the value and stores null for null or
			// empty text. A plain DateTime field stores the parsed date, and null becomes
			// DateTime.MinValue.
			if (this.razorNullableType != null)
				base.SetColumnValueAtRow(source, rowNum, value);
			else if (value != null) 
			{ 
				try 
				{
					this.BaseSetColumnValueAtRow(source, rowNum, DateTime.Parse(value.ToString()));
				} 
				catch 
				{ 
					LastEditValid = false;
					this.SetLastInvalidValues(rowNum, value.ToString());
					this.LastInvalidErrorMessage = "Invalid Data for Type";
				}
				
			}
			else
				this.BaseSetColumnValueAtRow(source, rowNum, DateTime.MinValue);
		}
		
		protected override object GetColumnValueAtRow(CurrencyManager source,int rowNum) 
		{
			// The row that failed its last edit shows the rejected text rather than the stored
			// value.
			if (!this.lastEditValid && rowNum == this.lastInvalidRowNum)
				return this.lastInvalidEditText;
			else if (this.razorNullableType != null) 
			{
				// A null nullable date returns null, so the cell shows as empty.
				INullableDateTime ndt = (INullableDateTime) base.GetColumnValueAtRow(source, rowNum);
				if (ndt != null) 
					return ndt.ToString(this.DateFormat);
				else
					return null;
			}
			else
				return ((DateTime) base.GetColumnValueAtRow(source, rowNum)).ToString(this.DateFormat);
		}

		public override void ResetLastInvalidText()
		{
			// Puts the rejected text back into both the text box and the picker, so the user can
			// correct it.
			this.TextBox.Text = this.lastInvalidEditText;
			this.ndtp.Text = this.lastInvalidEditText;
		}

        

	}
}
