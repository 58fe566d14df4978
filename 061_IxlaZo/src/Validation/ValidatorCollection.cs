using System;
using System.Collections;

namespace IxlaZo.Validation
{
	/// <summary>
	/// Holds only BaseValidator instances, checked by the hook below.
	/// </summary>
	public class ValidatorCollection : CollectionBase
	{
		public int Add(BaseValidator validator)
		{
			return List.Add(validator);
		}

		public void Remove(BaseValidator validator)
		{
			List.Remove(validator);
		}

		protected override void OnValidate(object value)
		{
			if (!(value is BaseValidator))
				throw new ArgumentException("value must be of type BaseValidator.");
		}
	}
}
