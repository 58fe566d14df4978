/*
 * Holds NullableSingle objects on CollectionBase, with typed Add, Insert, Remove, IndexOf,
 * Contains and an indexer forwarding to List. Each change, whether made through these members or
 * through the IList view of CollectionBase, passes the type checks in the overridden hooks, which
 * throw an ArgumentException for anything else.
 */
using System;
using System.Collections;

namespace IxlaZo.Common.Collections
{
    public class NullableSingleCollection : CollectionBase 
	{
		#region Constructors
		#endregion

		#region Properties
		public NullableSingle this[int index]
		{
			get
			{
				// Only NullableSingle objects get past the hooks, so the cast back is always valid
				// for stored items.
				return (NullableSingle)List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}
		#endregion

		#region Methods
		public int Add(NullableSingle value) 
		{
			return List.Add(value);
		}

		public int IndexOf(NullableSingle value) 
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, NullableSingle value) 
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// A value missing from the list makes CollectionBase throw an ArgumentException instead of
		/// ignoring the call.
		/// </summary>
		public void Remove(NullableSingle value) 
		{
			List.Remove(value);
		}

		public bool Contains(NullableSingle value) 
		{
			return List.Contains(value);
		}

		protected override void OnInsert(int index, object value) 
		{
			// Insure addition of type NullableSingle
			if (!(value is NullableSingle))
				throw new ArgumentException("value must be of type NullableSingle.", "value");
		}

		protected override void OnRemove(int index, object value) 
		{
			// Insure removal of type NullableSingle
			if (!(value is NullableSingle))
				throw new ArgumentException("value must be of type NullableSingle.", "value");
		}

		/// <summary>
		/// Replacing an item through the indexer is checked here as well as in OnValidate.
		/// </summary>
		protected override void OnSet(int index, object oldValue, object newValue) 
		{
			// Insure setting of type NullableSingle
			if (!(newValue is NullableSingle))
				throw new ArgumentException("newValue must be of type NullableSingle.", "newValue");
		}

		protected override void OnValidate(object value) 
		{
			// Insure validation of type NullableSingle
			if (!(value is NullableSingle))
				throw new ArgumentException("value must be of type NullableSingle.");
		}

        #endregion
    }
}
