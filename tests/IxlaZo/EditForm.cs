using System.Windows.Forms;
using IxlaZo.Windows;

namespace IxlaZo.Tests
{
	/// <summary>
	/// An edit form as the generated ones are: OK, Cancel and Apply buttons and a save that may fail.
	/// </summary>
	public class EditForm : Form, IPersistentForm
	{
		public Button Ok = new Button(), Cancel = new Button(), Apply = new Button();
		public bool SaveResult = true;
		public int Saves, Cancels;

		public EditForm()
		{
			Controls.AddRange(new Control[] { Ok, Cancel, Apply });
		}

		public Button GetOk() { return Ok; }
		public Button GetCancel() { return Cancel; }
		public Button GetApply() { return Apply; }
		public bool SaveChanges() { Saves++; return SaveResult; }
		public void CancelChanges() { Cancels++; }
	}
}
