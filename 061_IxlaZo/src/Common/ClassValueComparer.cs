/*
 * Decides whether two objects hold equal values in every public property of a given type, read
 * through reflection. The constructor snapshots the property list once. RemovePropertyComparer
 * drops names from that list, and Compare then walks what remains and stops at the first unequal
 * pair.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Data;

namespace IxlaZo.Common
{
	public class ClassValueComparer
	{
		protected ArrayList allProperties;
		protected Type objectType;

		public ClassValueComparer(Type objectType)
		{
			this.objectType = objectType;
			allProperties = new ArrayList(objectType.GetProperties());
		}

		public void RemovePropertyComparer(string propertyName)
		{
			foreach(PropertyInfo propertyInfo in allProperties)
			{
				if(propertyInfo.Name == propertyName)
				{
					allProperties.Remove(propertyInfo);
					// Leaving the loop right after Remove keeps the ArrayList enumerator from
					// advancing over a modified list, which would throw. A name that matches
					// nothing leaves the list unchanged.
					break;
				}
			}
		}

		protected bool CompareValues(object value1, object value2)
		{
            if (value1 == null && value2 == null)
                return true;
            else if (value1 == null || value2 == null)
                return false;
            else 
                return value1.Equals(value2);
		}

		public bool Compare(object obj1, object obj2)
		{
			foreach(PropertyInfo propertyInfo in allProperties)
			{
				// Both objects must be of objectType or derive from it, since each PropertyInfo is
				// read from both.
				if(!CompareValues(propertyInfo.GetValue(obj1, null), propertyInfo.GetValue(obj2, null)))
					return false;
			}

			return true;
		}
	}
}
