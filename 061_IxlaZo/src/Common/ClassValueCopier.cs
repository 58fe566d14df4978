/*
 * Copies every readable and writable public property value of a type from one object to another
 * through reflection, after optional removals by exact property name. The destination receives the
 * same references the source holds, so reference-typed values end up shared between the two
 * objects.
 */
using System;
using System.Reflection;
using System.Collections;

namespace IxlaZo.Common
{
	public class ClassValueCopier
	{
		protected ArrayList allProperties;
		protected Type objectType;

		public ClassValueCopier(Type objectType)
		{
			this.objectType = objectType;
			allProperties = new ArrayList(objectType.GetProperties());
		}

		public void RemovePropertyCopier(string propertyName)
		{
			foreach(PropertyInfo propertyInfo in allProperties)
			{
				if(propertyInfo.Name == propertyName)
				{
					allProperties.Remove(propertyInfo);
					break;
				}
			}
		}

		public void Copy(object source, object destination)
		{
			foreach(PropertyInfo propertyInfo in allProperties)
			{
				if (propertyInfo.CanRead && propertyInfo.CanWrite)
				    propertyInfo.SetValue(destination, propertyInfo.GetValue(source, null), null);
			}
		}
	}
}
