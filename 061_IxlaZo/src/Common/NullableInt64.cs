/*
 * Wraps a long in a class so that a null reference can mean no value, with formatting, equality,
 * hashing and ordering passed to the wrapped long. Parse and ParseValue give null for null or
 * empty text and otherwise use long.Parse, which throws on malformed or out-of-range text.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableInt64 : IFormattable, IRazorNullable, IComparable
    {
		#region Class variables
		private long nativeValue;
		#endregion

		#region Constructors
		/// <summary>
		/// Starts at 0, which is treated as a value, not as absence.
		/// </summary>
		public NullableInt64()
        {
		}

		public NullableInt64(long nativeValue)
		{
		    this.nativeValue = nativeValue;
        }
		#endregion

		#region Overridden methods
		public override string ToString()
		{
			return nativeValue.ToString();
		}
		#endregion

		#region IRazorNullable Members
		public long Value
		{
			get
			{
				return this.nativeValue;
			}
			set
			{
				this.nativeValue = value;
			}
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return nativeValue.ToString(format, provider);
		}

		public string ToString(IFormatProvider provider)
		{
			return nativeValue.ToString(provider);
		}

		public string ToString(string format)
		{
			return nativeValue.ToString(format);
		}

		public ValueType GetValue()
		{
			return nativeValue;
		}

		public IRazorNullable ParseValue(string text)
		{
			return NullableInt64.Parse(text);
		}

		public static NullableInt64 Parse(string text)
		{
			// Only text beyond the 64-bit range, such as a 20-digit number, overflows here.
			if (text == null || text == "")
				return null;
			else
				return new NullableInt64(long.Parse(text));
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is NullableInt64))
				return false;
			else
				return nativeValue.Equals(((NullableInt64)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// With two wrappers holding 3 and 10, the boxed longs compare to a negative result;
			// null or another type throws instead.
			if (obj is NullableInt64)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableInt64");
		}
		#endregion
	}
}
