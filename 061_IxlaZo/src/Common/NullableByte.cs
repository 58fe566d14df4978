/*
 * Wraps a byte in a class whose null reference marks a missing value, passing formatting calls
 * through to the byte. Parse and ParseValue map null or empty text to null and parse anything
 * else. Equality, hash code and CompareTo all go through the wrapped byte.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableByte : IFormattable, IRazorNullable, IComparable
    {
		#region Class variables
		private byte nativeValue;
		#endregion

		#region Constructors
		public NullableByte()
        {
		}

		public NullableByte(byte nativeValue)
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
		public byte Value
		{
			get
			{
				return this.nativeValue;
			}
			// The value can change after construction, and that changes GetHashCode too, so a
			// wrapper must not be altered while it serves as a hash key.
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
			return NullableByte.Parse(text);
		}

		public static NullableByte Parse(string text)
		{
			// Out-of-range text such as "256" makes byte.Parse throw an OverflowException instead
			// of yielding null.
			if (text == null || text == "")
				return null;
			else
				return new NullableByte(byte.Parse(text));
		}

		public override bool Equals(object obj)
		{
			// Only another NullableByte can match; a NullableInt holding the same number compares
			// unequal.
			if (obj == null || !(obj is NullableByte))
				return false;
			else
				return nativeValue.Equals(((NullableByte)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			if (obj is NullableByte)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableByte");
		}
		#endregion
	}
}
