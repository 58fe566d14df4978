/*
 * Checkbox column that starts disabled: while Disabled is true it ignores Edit and paints on a
 * light gray background. It reads fields by reflection, unwraps IRazorNullable values with
 * GetValue, returns other non-null values as they are, and shows a null field as false.
 */
namespace IxlaZo.Grid
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Data;
	using IxlaZo.Common;
	
	public class DisabledDataGridBoolColumn : DataGridBoolColumn
	{
		/// <summary>
		/// Starts true, so the column only displays values until Disabled is set false.
		/// </summary>
		protected bool disabled = true;

		public DisabledDataGridBoolColumn() {}

		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
		{
			Object row = source.List[rowNum];
			Object val = DataGridHelper.GetFieldValue(row, this.MappingName);
			// A nullable wrapper is unwrapped, so the checkbox draws its inner value.
			if (val != null && val is IRazorNullable)
				return ((IRazorNullable) val).GetValue();
			else if (val != null)
				return val;
			else 
				return false;
		}
		
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			if (this.disabled) 
				backBrush = new SolidBrush(Color.LightGray);
			base.Paint (g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if (this.disabled)
				return;
			base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);
		}

		public bool Disabled 
		{
			get { return this.disabled; }
			set { this.disabled = value; }
		}

	}
}
