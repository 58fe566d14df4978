/*
 * Gathers the names of the wrapper types and two static helpers shared by them. One helper builds
 * a wrapper from its short name by reflection. The other orders two wrappers by their wrapped
 * values. The CompareTo method of each wrapper shown delegates to CompareRazorNullables.
 */
using System;

namespace IxlaZo.Common
{
    public class CommonTypes
    {
        public CommonTypes()
        {
        }

		public const string NULLABLE_BOOLEAN = "NullableBoolean";
		public const string NULLABLE_BYTE = "NullableByte";
		public const string NULLABLE_DATE = "NullableDate";
		public const string NULLABLE_DATE_TIME = "NullableDateTime";
		public const string NULLABLE_DECIMAL = "NullableDecimal";
		public const string NULLABLE_DOUBLE = "NullableDouble";
		public const string NULLABLE_FLOAT = "NullableFloat";
		public const string NULLABLE_GUID = "NullableGuid";
		public const string NULLABLE_INT = "NullableInt";
		public const string NULLABLE_INT_16 = "NullableInt16";
		public const string NULLABLE_INT_32 = "NullableInt32";
		public const string NULLABLE_INT_64 = "NullableInt64";
		public const string NULLABLE_INTEGER = "NullableInteger";
		public const string NULLABLE_LONG = "NullableLong";
		public const string NULLABLE_SHORT = "NullableShort";
		public const string NULLABLE_SINGLE = "NullableSingle";

		/// <summary>
		/// Prefixes the namespace, so NULLABLE_INT yields an IxlaZo.Common.NullableInt built with
		/// its parameterless constructor from this assembly. An unknown name makes CreateInstance
		/// return null.
		/// </summary>
		public static IRazorNullable GetRazorNullableTypeByName(string razorNullableName)
		{
			System.Reflection.Assembly currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			return (IRazorNullable)currentAssembly.CreateInstance("IxlaZo.Common." + razorNullableName);
		}

		/// <summary>
		/// A null wrapper sorts before any value. Otherwise the boxed values are compared, so they
		/// must be of the same type: two boxed ints compare, but an int against a long throws. A
		/// first value that is not IComparable throws the exception below.
		/// </summary>
		public static int CompareRazorNullables(IRazorNullable razorNullable1, IRazorNullable razorNullable2)
		{
			if (razorNullable1 == null && razorNullable2 == null)
				return 0;
			else if (razorNullable1 == null)
				return -1;
			else if (razorNullable2 == null)
				return 1;
			else if (razorNullable1.GetValue() is IComparable)
				return ((IComparable)razorNullable1.GetValue()).CompareTo(razorNullable2.GetValue());
			else
				throw new Exception("Values are not comparable.");
		}
    }
}
