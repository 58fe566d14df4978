using System.Windows.Forms;

namespace IxlaZo.Windows
{
	/// <summary>
	/// A button that holds the whole text of a cell and shows a summary of it: the first line,
	/// followed by "..." when more follows.
	/// </summary>
	public class SummaryButton : Button
	{
		private string summaryText = "";

		public string SummaryText
		{
			get { return summaryText; }
			set
			{
				summaryText = value;
				string text = value == null ? "" : value;
				int lineEnd = text.IndexOfAny(new char[] { '\r', '\n' });
				Text = lineEnd < 0 ? text : text.Substring(0, lineEnd) + "...";
			}
		}
	}
}
