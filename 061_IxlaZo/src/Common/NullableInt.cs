/*
 * Wraps an int in a class so that a null reference can mean a missing number, with formatting,
 * equality, hashing and ordering forwarded to the wrapped int. Parse and ParseValue produce null
 * for null or empty text and a wrapper for anything int.Parse accepts.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableInt : IFormattable, IRazorNullable, IComparable
    {
		#region Class variables
		private int nativeValue;
		#endregion

		#region Constructors
		/// <summary>
		/// Leaves the value at 0, a real number rather than absence.
		/// </summary>
		public NullableInt()
        {
		}

		public NullableInt(int nativeValue)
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
		public int Value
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
			return NullableInt.Parse(text);
		}

		public static NullableInt Parse(string text)
		{
			// "12.5" throws a FormatException and "3000000000" throws an OverflowException;
			// neither yields null.
			if (text == null || text == "")
				return null;
			else
				return new NullableInt(int.Parse(text));
		}

		public override bool Equals(object obj)
		{
			// NullableInt(5) is not equal to NullableInt32(5) or NullableInteger(5), even though
			// all three hold an int.
			if (obj == null || !(obj is NullableInt))
				return false;
			else
				return nativeValue.Equals(((NullableInt)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			if (obj is NullableInt)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableInt");
		}
		#endregion
	}
}
