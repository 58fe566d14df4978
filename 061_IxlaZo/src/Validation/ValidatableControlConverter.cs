/*
 * Limits the designer's reference dropdown for a validator's target to text boxes, list boxes,
 * combo boxes and user controls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxlaZo.Validation
{
	public class ValidatableControlConverter : System.ComponentModel.ReferenceConverter
	{
		public ValidatableControlConverter(Type type) : base(type)
		{
			
		}
		protected override bool IsValueAllowed(
			System.ComponentModel.ITypeDescriptorContext context, 
			object value) 
		{
			// Subclasses pass too, so any UserControl, including NullableDateTimePicker, is
			// offered.
			return ((value is TextBox) || (value is ListBox) || (value is ComboBox) || (value is UserControl));
		}
	}
}
