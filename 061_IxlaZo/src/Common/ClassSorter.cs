/*
 * Orders arbitrary objects for IComparer-based sorting by reading a named public property through
 * reflection. Compare takes one of two paths. With no lookup table it compares the property values
 * themselves. With a table it maps each value to a looked-up object and hands those objects to a
 * nested sorter keyed on lookupSortProperty. A dotted name such as "Customer.Name" reads Customer
 * from each item and then compares Name on those results. In both paths a null item or null
 * property value sorts first when ascending and last when descending.
 */
using System;
using System.ComponentModel;
using System.Data;

using System.Collections;

namespace IxlaZo.Common
{
	public class ClassSorter : IComparer
	{
		protected string sortBy;
		protected ListSortDirection sortDirection;
		/// <summary>
		/// When non-null, this switches Compare to lookup mode. Its keys are matched against the
		/// unwrapped property values, not against the items.
		/// </summary>
		protected IDictionary lookupValues = null;
		/// <summary>
		/// Defaults to on, and applies only where the compared property is declared as string.
		/// </summary>
		protected bool caseInsensitive = true;
		protected string lookupSortProperty;
		/// <summary>
		/// Built on the first lookup comparison and reused afterwards, so it keeps the direction
		/// this sorter had at that moment.
		/// </summary>
		protected ClassSorter lookupClassSorter = null;

		public ClassSorter(string sortBy, ListSortDirection sortDirection)
			: this(sortBy, sortDirection, null, null)
		{
		}

		public ClassSorter(string sortBy, ListSortDirection sortDirection, IDictionary lookupValues, string lookupSortProperty)
		{
			this.sortBy = sortBy;
			this.sortDirection = sortDirection;
			this.lookupValues = lookupValues;
			this.lookupSortProperty = lookupSortProperty;
		}

		/// <summary>
		/// Returns a negative, zero or positive result that is already adjusted for sortDirection,
		/// so callers never negate it.
		/// </summary>
		protected int CompareValues(object x, object y, string comparer)
		{
			if (x == null && y == null)
				return 0;
			else if (x == null)
				return (sortDirection == ListSortDirection.Ascending ? -1 : 1);
			else if (y == null)
				return (sortDirection == ListSortDirection.Ascending ? 1 : -1);
			else
			{
				// The first segment is read here and properties[1] is compared on the objects it
				// returns. A name that matches no public property makes GetProperty return null,
				// and the call then throws.
				if (comparer.IndexOf(".") != -1)
				{
					string[] properties = comparer.Split('.');
					object xObj = x.GetType().GetProperty(properties[0]).GetValue(x, null);
					object yObj = y.GetType().GetProperty(properties[0]).GetValue(y, null);
					return CompareValues(xObj, yObj, properties[1]);
				}
				else
				{
					IComparable comparableX, comparableY;
					// The property value must implement IComparable, or this cast throws.
					comparableX = (IComparable)x.GetType().GetProperty(comparer).GetValue(x, null);
					comparableY = (IComparable)y.GetType().GetProperty(comparer).GetValue(y, null);
					if (comparableX == null && comparableY == null)
						return 0;
					else if (comparableX == null)
						return (sortDirection == ListSortDirection.Ascending ? -1 : 1);
					else if (comparableY == null)
						return (sortDirection == ListSortDirection.Ascending ? 1 : -1);
					else
					{
						// The type test uses x's property, and both sides are upper-cased with the
						// current culture. So "b" against "A" becomes "B" against "A", which is
						// positive when ascending.
						if (caseInsensitive && x.GetType().GetProperty(comparer).PropertyType == typeof(string))
						{
							comparableX = comparableX.ToString().ToUpper();
							comparableY = comparableY.ToString().ToUpper();
						}

						// Descending swaps the operands instead of negating the result.
						if (sortDirection == ListSortDirection.Descending)
							return comparableY.CompareTo(comparableX);
						else
							return comparableX.CompareTo(comparableY);
					}
				}
			}
		}

		protected int CompareLookup(object x, object y, string comparer)
		{
			if (x == null && y == null)
				return 0;
			else if (x == null)
				return (sortDirection == ListSortDirection.Ascending ? -1 : 1);
			else if (y == null)
				return (sortDirection == ListSortDirection.Ascending ? 1 : -1);
			else
			{
				if (comparer.IndexOf(".") != -1)
				{
					string[] properties = comparer.Split('.');
					object xObj = x.GetType().GetProperty(properties[0]).GetValue(x, null);
					object yObj = y.GetType().GetProperty(properties[0]).GetValue(y, null);
					return CompareLookup(xObj, yObj, properties[1]);
				}
				else
				{
					IComparable comparableX, comparableY;
					comparableX = (IComparable)x.GetType().GetProperty(comparer).GetValue(x, null);
					comparableY = (IComparable)y.GetType().GetProperty(comparer).GetValue(y, null);
					if (comparableX == null && comparableY == null)
						return 0;
					else if (comparableX == null)
						return (sortDirection == ListSortDirection.Ascending ? -1 : 1);
					else if (comparableY == null)
						return (sortDirection == ListSortDirection.Ascending ? 1 : -1);
					else
					{
						object lookupX, lookupY;
						lookupX = null;
						lookupY = null;
						// Razor nullables are unwrapped so that the native value matches the table's
						// keys. A key missing from the table yields null, which the nested sorter
						// treats as a null item.
						if (comparableX is IRazorNullable)
							comparableX = (IComparable)((IRazorNullable)comparableX).GetValue();
						if (comparableY is IRazorNullable)
							comparableY = (IComparable)((IRazorNullable)comparableY).GetValue();
						if (lookupValues.Contains(comparableX))
							lookupX = lookupValues[comparableX];
						if (lookupValues.Contains(comparableY))
							lookupY = lookupValues[comparableY];

						return CompareLookupObjects(lookupX, lookupY);
					}
				}
			}
		}

		/// <summary>
		/// The nested sorter comes from the two-argument constructor, so it compares
		/// lookupSortProperty directly, with no lookup table. It keeps its own default
		/// case-insensitivity rather than this instance's setting. It gets the same direction, so
		/// the direction is applied once, at that level.
		/// </summary>
		protected int CompareLookupObjects(object lookupX, object lookupY)
		{
			if (lookupClassSorter == null)
				lookupClassSorter = new ClassSorter(lookupSortProperty, this.sortDirection);
			return lookupClassSorter.Compare(lookupX, lookupY);
		}

		/// <summary>
		/// Read by CompareValues on every comparison; it has no effect on the nested lookup sorter.
		/// </summary>
		public bool CaseInsensitive
		{
			get
			{
				return caseInsensitive;
			}
			set
			{
				caseInsensitive = value;
			}
		}

		#region IComparer Members

		/// <summary>
		/// The path is chosen from lookupValues alone, and sortBy is the starting property name for
		/// both paths.
		/// </summary>
		public int Compare(object x, object y)
		{
			if (lookupValues == null)
				return CompareValues(x, y, sortBy);
			else
				return CompareLookup(x, y, sortBy);
		}

		#endregion
	}
}
