using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IxlaZo.Validation
{
	/// <summary>
	/// Summary description for RequiredFieldValidator.
	/// </summary>
	[ToolboxBitmap(typeof(RequiredFieldValidator), "RequiredFieldValidator.ico")]
	public class RequiredFieldValidator : BaseValidator
	{
		private string _initialValue = null;

		/// <summary>
		/// Sets or returns the base value for the validator. The default value is null.
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(null),
		Description("Sets or returns the base value for the validator. The default value is null.")
		]
		public string InitialValue 
		{
			get { return _initialValue; }
			set { _initialValue = value; }
		}

		/// <summary>
		/// Valid only when the control's value differs from InitialValue. Both sides are compared
		/// trimmed, and a null InitialValue counts as empty.
		/// </summary>
		protected override bool EvaluateIsValid()
		{
			/*
			 * Currently there are three kinds of controls that we validate - everything
			 * but combo boxes, SI-enabled combo boxes, and non-editable combo boxes 
			 * (as of Dec 8, 2004).
			 */
			string text="";
			// Combo boxes are judged by SelectedValue (or SelectedItem without a data source), not
			// Text. A null selection gives "", which fails the check while InitialValue is empty.
			if (ControlToValidate is Windows.ComboBoxWithBlank) 
			{
				Object o = ((Windows.ComboBoxWithBlank)ControlToValidate).SelectedValue;
				if (o!=null) text = o.ToString();
			}
			else if (ControlToValidate is ComboBox) 
			{
				Object o = ((ComboBox)ControlToValidate).SelectedValue;
				if (o==null && ((ComboBox)ControlToValidate).DataSource==null) o = ((ComboBox)ControlToValidate).SelectedItem;
				if (o!=null) text = o.ToString();
			}
			else 
			{
				// Trimming makes whitespace-only input count as empty.
				text = ControlToValidate.Text.Trim();
			}
			
			String aInitialValue;
			if (_initialValue==null) aInitialValue = ""; else aInitialValue = _initialValue.Trim();

			return (text != aInitialValue);
		}
	}
}
