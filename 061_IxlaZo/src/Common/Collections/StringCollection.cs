/*
 * Keeps strings in a CollectionBase with typed members forwarding to its inner List. The hooks
 * accept only string objects, and a null reference fails the is string test, so Add(null) throws
 * an ArgumentException instead of storing null. The same checks apply to changes made through the
 * IList view.
 */
using System;
using System.Collections;

namespace IxlaZo.Common.Collections
{
    public class StringCollection : CollectionBase 
	{
		#region Constructors
		#endregion

		#region Properties
		public string this[int index]
		{
			get
			{
				return (string)List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}
		#endregion

		#region Methods
		public int Add(string value) 
		{
			// Returns the index at which the string was placed, which is always the last position.
			return List.Add(value);
		}

		public int IndexOf(string value) 
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, string value) 
		{
			List.Insert(index, value);
		}

		public void Remove(string value) 
		{
			// CollectionBase throws an ArgumentException if no equal string is present.
			List.Remove(value);
		}

		public bool Contains(string value) 
		{
			return List.Contains(value);
		}

		protected override void OnInsert(int index, object value) 
		{
			// Insure addition of type String
			if (!(value is string))
				throw new ArgumentException("value must be of type String.", "value");
		}

		protected override void OnRemove(int index, object value) 
		{
			// Insure removal of type String
			if (!(value is string))
				throw new ArgumentException("value must be of type String.", "value");
		}

		protected override void OnSet(int index, object oldValue, object newValue) 
		{
			// Insure setting of type String
			if (!(newValue is string))
				throw new ArgumentException("newValue must be of type String.", "newValue");
		}

		/// <summary>
		/// Runs ahead of OnInsert, OnRemove and OnSet, so every change is type-checked before it
		/// happens.
		/// </summary>
		protected override void OnValidate(object value) 
		{
			// Insure validation of type String
			if (!(value is string))
				throw new ArgumentException("value must be of type String.");
		}

        #endregion
    }
}
