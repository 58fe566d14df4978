/*
 * Wraps a decimal in a class so that a null reference can mean a missing amount, forwarding
 * formatting, equality, hashing and ordering to the wrapped value. Parse and ParseValue give null
 * for null or empty text and otherwise call decimal.Parse, which uses the current culture and
 * throws on malformed text.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableDecimal : IFormattable, IRazorNullable, IComparable
    {
		#region Class variables
		private decimal nativeValue;
		#endregion

		#region Constructors
		/// <summary>
		/// Starts at zero, which is a real amount rather than a missing one.
		/// </summary>
		public NullableDecimal()
        {
		}

		public NullableDecimal(decimal nativeValue)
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
		public decimal Value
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
			return NullableDecimal.Parse(text);
		}

		public static NullableDecimal Parse(string text)
		{
			if (text == null || text == "")
				return null;
			else
				return new NullableDecimal(decimal.Parse(text));
		}

		public override bool Equals(object obj)
		{
			// Decimal equality ignores scale, so 1.0m and 1.00m are equal and hash alike even
			// though ToString gives "1.0" and "1.00".
			if (obj == null || !(obj is NullableDecimal))
				return false;
			else
				return nativeValue.Equals(((NullableDecimal)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// Any argument other than a NullableDecimal, including null, throws.
			if (obj is NullableDecimal)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableDecimal");
		}
		#endregion
	}
}
