/*
 * Wraps a short in a class so that a null reference can stand for a missing value, while
 * formatting, equality, hashing and ordering use the wrapped short. Parse and ParseValue return
 * null for null or empty text and otherwise parse with short.Parse.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableInt16 : IFormattable, IRazorNullable, IComparable
    {
		#region Class variables
		private short nativeValue;
		#endregion

		#region Constructors
		public NullableInt16()
        {
		}

		public NullableInt16(short nativeValue)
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
		public short Value
		{
			get
			{
				return this.nativeValue;
			}
			// The hash code follows this value, so a wrapper must not change while it is a hash
			// key.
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
			return NullableInt16.Parse(text);
		}

		public static NullableInt16 Parse(string text)
		{
			// Text outside -32768 to 32767, such as "40000", throws an OverflowException.
			if (text == null || text == "")
				return null;
			else
				return new NullableInt16(short.Parse(text));
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is NullableInt16))
				return false;
			else
				return nativeValue.Equals(((NullableInt16)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// A null argument fails the type test and throws.
			if (obj is NullableInt16)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableInt16");
		}
		#endregion
	}
}
