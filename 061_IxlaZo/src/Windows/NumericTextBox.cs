namespace IxlaZo.Windows
{
	using System;
	using System.Windows.Forms;

	/**
	* This is a proper way to sub-class a primitive control from
	* .NET. From this link:
	* http://www.c-sharpcorner.com/Code/2001/Dec/NumericTextBoxCtrl.asp
	*/
	public class NumericTextBox : TextBox 
	{
		private const Int32 BACKSPACE_CHAR = 8;
		private bool isDecimalAllowed = true;

		public NumericTextBox() 
		{
		}

		/// <summary>
		/// Allows only digits, backspace and a single '.' while IsDecimalAllowed is true. Only
		/// typed keys are filtered, so pasted text is not checked.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			char c = e.KeyChar;
			if ((c < '0' || c > '9')) 
				if (!(isDecimalAllowed == true && c == '.' && Text.IndexOf('.') == -1)) 
					if (c != BACKSPACE_CHAR) 
						e.Handled = true;
			base.OnKeyPress(e);
		}

		public bool IsDecimalAllowed 
		{
			get 
			{
				return this.isDecimalAllowed;
			}
			set 
			{
				isDecimalAllowed = value;
			}
		}
	}
}
