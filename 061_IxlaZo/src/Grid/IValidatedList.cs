namespace IxlaZo.Grid
{
	/// <summary>
	/// A bound list whose grid can switch the add row on and off.
	/// </summary>
	public interface IValidatedList
	{
		void SetAllowNew(bool value);
	}
}
