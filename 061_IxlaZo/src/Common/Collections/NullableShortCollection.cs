/*
 * Keeps a list of NullableShort values on CollectionBase, with typed members that forward to its
 * inner List. The overridden hooks run on every list change, including changes made through the
 * IList interface that CollectionBase exposes. They reject any object that is not a NullableShort
 * with an ArgumentException.
 */
using System;
using System.Collections;

namespace IxlaZo.Common.Collections
{
    public class NullableShortCollection : CollectionBase 
	{
		#region Constructors
		#endregion

		#region Properties
		public NullableShort this[int index]
		{
			get
			{
				// Stored items always pass the hooks first, so this cast meets only NullableShort
				// objects.
				return (NullableShort)List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}
		#endregion

		#region Methods
		public int Add(NullableShort value) 
		{
			return List.Add(value);
		}

		public int IndexOf(NullableShort value) 
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, NullableShort value) 
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// CollectionBase throws an ArgumentException when the value is not in the list, rather
		/// than doing nothing.
		/// </summary>
		public void Remove(NullableShort value) 
		{
			List.Remove(value);
		}

		public bool Contains(NullableShort value) 
		{
			return List.Contains(value);
		}

		protected override void OnInsert(int index, object value) 
		{
			// Insure addition of type NullableShort
			if (!(value is NullableShort))
				throw new ArgumentException("value must be of type NullableShort.", "value");
		}

		protected override void OnRemove(int index, object value) 
		{
			// Insure removal of type NullableShort
			if (!(value is NullableShort))
				throw new ArgumentException("value must be of type NullableShort.", "value");
		}

		protected override void OnSet(int index, object oldValue, object newValue) 
		{
			// Insure setting of type NullableShort
			if (!(newValue is NullableShort))
				throw new ArgumentException("newValue must be of type NullableShort.", "newValue");
		}

		/// <summary>
		/// Runs before OnInsert, OnRemove and OnSet, so a wrong type is stopped here before the
		/// list changes.
		/// </summary>
		protected override void OnValidate(object value) 
		{
			// Insure validation of type NullableShort
			if (!(value is NullableShort))
				throw new ArgumentException("value must be of type NullableShort.");
		}

        #endregion
    }
}
