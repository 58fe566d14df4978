using System.Windows.Forms;

namespace IxlaZo.Windows
{
	/// <summary>
	/// A DateTimePicker without a border, for grid cells.
	/// </summary>
	public class FlatDateTimePicker : DateTimePicker
	{
		private const int WS_BORDER = 0x00800000;
		private const int WS_EX_CLIENTEDGE = 0x00000200;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.Style &= ~WS_BORDER;
				cp.ExStyle &= ~WS_EX_CLIENTEDGE;
				return cp;
			}
		}
	}
}
