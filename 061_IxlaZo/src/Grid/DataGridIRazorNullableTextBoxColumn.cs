/*
 * Text-box column whose bound field holds a value of the type named by IRazorNullableType.
 * Non-empty text is parsed into that type and stored, while null or empty input stores null. A
 * lookup or parse failure leaves the row unchanged and records the rejected text and a message in
 * the base class's invalid-edit state.
 */
namespace IxlaZo.Grid
{
	using System;
	using System.Windows.Forms;
	using IxlaZo.Windows;
	using IxlaZo.Common;

	public class DataGridIRazorNullableTextBoxColumn : DataGridValidatedTextBoxColumn
	{
		protected string razorNullableType;
		protected string errorMessage;

		public DataGridIRazorNullableTextBoxColumn() {}

		public string IRazorNullableType
		{
			get { return this.razorNullableType; }
			set { this.razorNullableType = value; }
		}

		/// <summary>
		/// Lets subclasses store a value directly, skipping the parsing in this class's override.
		/// </summary>
		protected void BaseSetColumnValueAtRow(CurrencyManager source, int rowNum, Object val)
		{
			base.SetColumnValueAtRow(source, rowNum, val);
		}

		protected override void  SetColumnValueAtRow(CurrencyManager source, int rowNum, Object val)
		{
			if (val != null && val.ToString() != "") 
			{
				try 
				{
					// The text box takes the input before parsing, so it still shows what was
					// typed if the parse fails.
					this.TextBox.Text = val.ToString();
					IRazorNullable irn = CommonTypes.GetRazorNullableTypeByName(this.razorNullableType);
					IRazorNullable newIrn = irn.ParseValue(val.ToString());
					base.SetColumnValueAtRow(source, rowNum, newIrn);
				} 
				catch 
				{ 
					// Any exception from the type lookup or the parse ends here; the row keeps its
					// old value.
					LastEditValid = false;
					this.SetLastInvalidValues(rowNum, val.ToString());
					this.LastInvalidErrorMessage = "Invalid Data for Type";
				}
			}
			else 
			{
				this.TextBox.Text = null;
				base.SetColumnValueAtRow(source, rowNum, null);
			}
		}

	}
}
