using System.Windows.Forms;

namespace IxlaZo.Windows
{
	/// <summary>
	/// An edit form with OK, Cancel and Apply buttons; the implementer is a Form.
	/// </summary>
	public interface IPersistentForm
	{
		Button GetOk();
		Button GetCancel();
		Button GetApply();

		/// <summary>
		/// Saves the edits; false keeps the form open.
		/// </summary>
		bool SaveChanges();

		/// <summary>
		/// Discards the edits.
		/// </summary>
		void CancelChanges();
	}
}
