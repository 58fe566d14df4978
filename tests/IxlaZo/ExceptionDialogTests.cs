/*
 * Shows one exception dialog while a DialogAnswer closes it with OK, then checks the recorded
 * text.
 */
using System;
using System.Windows.Forms;
using IxlaZo.Exceptions;
using Xunit;

namespace IxlaZo.Tests
{
	[Collection("WinForms")]
	public class ExceptionDialogTests
	{
		[Fact]
		public void ShowsTheExceptionAndItsInnerMessage()
		{
			using (DialogAnswer answer = new DialogAnswer(DialogResult.OK))
			{
				ExceptionDialogBox.ShowExceptionDialog(new Exception("outer text", new Exception("inner text")), "title");
				// Exactly one modal dialog must appear, holding both messages.
				string seen = Assert.Single(answer.Seen);
				Assert.Contains("|outer text|", seen);
				Assert.Contains("Inner Exception: inner text", seen);
			}
		}
	}
}
