/*
 * Stores float values boxed inside a CollectionBase, with typed members that box on the way in and
 * unbox on the way out. The hooks accept only a boxed float. A boxed double such as 1.0 added
 * through the IList view therefore throws an ArgumentException, even though it holds a number.
 */
using System;
using System.Collections;

namespace IxlaZo.Common.Collections
{
    public class SingleCollection : CollectionBase 
	{
		#region Constructors
		#endregion

		#region Properties
		public float this[int index]
		{
			get
			{
				// Unboxing must name float exactly, which the hooks guarantee for stored items.
				return (float)List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}
		#endregion

		#region Methods
		public int Add(float value) 
		{
			return List.Add(value);
		}

		public int IndexOf(float value) 
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, float value) 
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// CollectionBase throws an ArgumentException if no equal float is stored.
		/// </summary>
		public void Remove(float value) 
		{
			List.Remove(value);
		}

		public bool Contains(float value) 
		{
			return List.Contains(value);
		}

		protected override void OnInsert(int index, object value) 
		{
			// Insure addition of type Single
			if (!(value is float))
				throw new ArgumentException("value must be of type Single.", "value");
		}

		protected override void OnRemove(int index, object value) 
		{
			// Insure removal of type Single
			if (!(value is float))
				throw new ArgumentException("value must be of type Single.", "value");
		}

		protected override void OnSet(int index, object oldValue, object newValue) 
		{
			// Insure setting of type Single
			if (!(newValue is float))
				throw new ArgumentException("newValue must be of type Single.", "newValue");
		}

		/// <summary>
		/// Checked before every insert, removal and replacement, so no other type can reach the
		/// list.
		/// </summary>
		protected override void OnValidate(object value) 
		{
			// Insure validation of type Single
			if (!(value is float))
				throw new ArgumentException("value must be of type Single.");
		}

        #endregion
    }
}
