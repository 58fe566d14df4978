/*
 * Checkbox column bound to a field that holds a NullableBoolean object rather than a bool. Reading
 * unwraps the stored object with GetValue, or returns NullValue when the field is null. Writing
 * wraps the check state in a new NullableBoolean and sets it on the row through the property
 * descriptor. Setting Disabled blocks editing and paints a light gray background.
 */
namespace IxlaZo.Grid
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using IxlaZo.Common;

	public class DataGridNullableBooleanColumn : DataGridBoolColumn
	{
		protected bool disabled = false;
		public DataGridNullableBooleanColumn() 
		{
			// With NullValue false, a null field shows as unchecked, and writing null stores
			// NullableBoolean(false); the cast below needs NullValue to stay a bool.
			this.NullValue = false;
		}

		protected override void  SetColumnValueAtRow(CurrencyManager source, int rowNum, Object val)
		{
			NullableBoolean nb = null;

			// A non-null value must be a bool for this cast to succeed.
			if (val != null)
				nb = new NullableBoolean((bool) val);
			else
				nb = new NullableBoolean((bool) this.NullValue);

			// DataGridBoolColumn would pass on only true, false or DBNull, so the row's property is
			// set here.
			this.PropertyDescriptor.SetValue(source.List[rowNum], nb);
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if (this.disabled)
				return;
			base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			if (this.disabled) 
				backBrush = new SolidBrush(Color.LightGray);
			base.Paint (g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}

		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
		{
			// The field is read by reflection and must hold an IRazorNullable whenever it is not
			// null.
			Object val = DataGridHelper.GetFieldValue(source.List[rowNum], this.MappingName);
			if (val != null) 
				return ((IRazorNullable) val).GetValue();
			else 
				return this.NullValue;
		}

		public bool Disabled 
		{
			get { return this.disabled; }
			set { this.disabled = value; }
		}
	
	}
}
