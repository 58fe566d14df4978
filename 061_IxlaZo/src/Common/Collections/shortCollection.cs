/*
 * Stores short values boxed in a CollectionBase, with typed members that box and unbox around the
 * inner List. The hooks reject anything but a boxed short. An int 5 added through the IList view
 * is refused even though it fits in a short.
 */
using System;
using System.Collections;

namespace IxlaZo.Common.Collections
{
    public class shortCollection : CollectionBase 
	{
		#region Constructors
		#endregion

		#region Properties
		public short this[int index]
		{
			get
			{
				// The unboxing cast needs an exact short, which the hooks ensure for every stored
				// item.
				return (short)List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}
		#endregion

		#region Methods
		public int Add(short value) 
		{
			return List.Add(value);
		}

		public int IndexOf(short value) 
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, short value) 
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// CollectionBase throws an ArgumentException when no equal short is stored.
		/// </summary>
		public void Remove(short value) 
		{
			List.Remove(value);
		}

		public bool Contains(short value) 
		{
			return List.Contains(value);
		}

		protected override void OnInsert(int index, object value) 
		{
			// Insure addition of type short
			if (!(value is short))
				throw new ArgumentException("value must be of type short.", "value");
		}

		protected override void OnRemove(int index, object value) 
		{
			// Insure removal of type short
			if (!(value is short))
				throw new ArgumentException("value must be of type short.", "value");
		}

		protected override void OnSet(int index, object oldValue, object newValue) 
		{
			// Insure setting of type short
			if (!(newValue is short))
				throw new ArgumentException("newValue must be of type short.", "newValue");
		}

		/// <summary>
		/// Called before each insert, removal and replacement, so a wrong type never reaches the
		/// list.
		/// </summary>
		protected override void OnValidate(object value) 
		{
			// Insure validation of type short
			if (!(value is short))
				throw new ArgumentException("value must be of type short.");
		}
		#endregion

    }
}
