/*
 * Nullable text-box column that lets through only digits, backspace and, when IsDecimalAllowed is
 * true, a single decimal point. Parsing and storage are left to the base nullable column.
 */
namespace IxlaZo.Grid
{
	using System;
	using System.Windows.Forms;
	using IxlaZo.Common;

	public class DataGridNullableNumericTextBoxColumn : DataGridIRazorNullableTextBoxColumn
	{
		private const int BACKSPACE_CHAR = 8;
	
		private bool isDecimalAllowed = true;
	
		public DataGridNullableNumericTextBoxColumn() 
		{
			this.TextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
		}

		private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			char keyChar = e.KeyChar;
			// Example: with the text "1.5", a second '.' is blocked, and a '-' is always blocked.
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
