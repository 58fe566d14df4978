/*
 * ComboBoxWithBlank whose window procedure drops every key-up message before the base combo box
 * sees it.
 */
namespace IxlaZo.Grid
{
	using System.Windows.Forms;
	using IxlaZo.Windows;

	public class NoKeyUpCombo : ComboBoxWithBlank
	{
		const int WM_KEYUP = 0x101;

		public NoKeyUpCombo() 
		{
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_KEYUP) 
				return;

			base.WndProc (ref m);
		}	
	
	}
}
