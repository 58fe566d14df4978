/*
 * Text-box column that skips Edit while Disabled is true, which is its starting state, and always
 * paints a light gray background.
 */
namespace IxlaZo.Grid
{
	using System.Windows.Forms;
	using System.Drawing;

	public class DisabledDataGridTextBoxColumn : DataGridTextBoxColumn
	{
		protected bool disabled = true;

		public DisabledDataGridTextBoxColumn() {}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			// The gray background is drawn whatever Disabled is set to.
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
