/*
 * Validated text-box column that blocks any keystroke except a digit, backspace, or one decimal
 * point when IsDecimalAllowed is true.
 */
namespace IxlaZo.Grid
{
	using System;
	using System.Windows.Forms;

	public class DataGridNumericTextBoxColumn : DataGridValidatedTextBoxColumn
	{
		private const int BACKSPACE_CHAR = 8;
	
		private bool isDecimalAllowed = true;

		public DataGridNumericTextBoxColumn() 
		{
			this.TextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
		}

		private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			char keyChar = e.KeyChar;
			// Example: with IsDecimalAllowed false, '.' is blocked; with it true and the text
			// "12.", another '.' is blocked while '3' passes.
			if (keyChar < '0' || keyChar > '9')
				if (!this.isDecimalAllowed || keyChar != '.' || this.TextBox.Text.IndexOf('.') != -1)
					if (keyChar != BACKSPACE_CHAR)
						e.Handled = true;
		}

		public bool IsDecimalAllowed
		{
			get { return this.isDecimalAllowed; }
			set
			{
				this.isDecimalAllowed = value;
			}
		}

	}
}
