/*
 * Text box whose window procedure drops every key-up message before the base text box handles it.
 */
namespace IxlaZo.Grid
{
	using System.Windows.Forms;

	public class NoKeyUpTextBox : TextBox
	{
		const int WM_KEYUP = 0x101;
		public NoKeyUpTextBox() 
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
