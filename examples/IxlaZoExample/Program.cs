using System;
using System.Windows.Forms;
using IxlaZo.Exceptions;

namespace IxlaZoExample
{
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			// Every exception that reaches the top of a thread is shown in IxlaZo's exception dialog.
			GlobalExceptionHandler.getInstance();
			Application.Run(new OrderListForm());
		}
	}
}
