using System;
using System.Collections;

namespace IxlaZo.Common.Collections
{
	/// <summary>
	/// Holds only boxed int values, checked by the hooks below; the int twin of shortCollection.
	/// </summary>
	public class IntegerCollection : CollectionBase 
	{
		#region Methods
		public int Add(int value) 
		{
			return List.Add(value);
		}

		public void Remove(int value) 
		{
			List.Remove(value);
		}

		public bool Contains(int value) 
		{
			return List.Contains(value);
		}

		protected override void OnInsert(int index, object value) 
		{
			if (!(value is int))
				throw new ArgumentException("value must be of type int.", "value");
		}

		protected override void OnRemove(int index, object value) 
		{
			if (!(value is int))
				throw new ArgumentException("value must be of type int.", "value");
		}

		protected override void OnSet(int index, object oldValue, object newValue) 
		{
			if (!(newValue is int))
				throw new ArgumentException("newValue must be of type int.", "newValue");
		}

		protected override void OnValidate(object value) 
		{
			if (!(value is int))
				throw new ArgumentException("value must be of type int.");
		}
		#endregion
	}

	/// <summary>
	/// IntegerCollection under the name a generated dictionary gives its int keys: the key type
	/// followed by Collection, as in shortCollection.
	/// </summary>
	public class intCollection : IntegerCollection
	{
	}
}
