using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace IxlaZo.Tests
{
	/// <summary>
	/// Answers every modal dialog that opens while it lives: notes its caption, the text of its
	/// controls and a message box's text, then closes it with the given result, so no dialog is
	/// left waiting.
	/// </summary>
	public sealed class DialogAnswer : IDisposable
	{
		private readonly Timer timer = new Timer();
		public readonly List<string> Seen = new List<string>();

		public DialogAnswer(DialogResult answer)
		{
			timer.Interval = 20;
			timer.Tick += delegate
			{
				foreach (Form form in ToArray(Application.OpenForms))
				{
					if (!form.Modal)
						continue;
					string text = form.Text;
					foreach (Control control in form.Controls)
						text += "|" + control.Text;
					// Mono's message box paints its text instead of holding it in a control.
					FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (message != null)
						text += "|" + message.GetValue(form);
					Seen.Add(text);
					form.DialogResult = answer;
				}
			};
			timer.Start();
		}

		private static Form[] ToArray(FormCollection forms)
		{
			Form[] array = new Form[forms.Count];
			for (int i = 0; i < forms.Count; i++)
				array[i] = forms[i];
			return array;
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
