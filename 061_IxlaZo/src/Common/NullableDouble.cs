/*
 * Wraps a double in a class so that a null reference can mark a missing number, with formatting,
 * equality, hashing and ordering going to the wrapped value. Parse and ParseValue return null for
 * null or empty text. Other text goes to Double.Parse, which reads with the current culture.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableDouble : IFormattable, IRazorNullable, IComparable
    {
		#region Class variables
		private double nativeValue;
		#endregion

		#region Constructors
		/// <summary>
		/// Starts at 0.0, which counts as a value, not as absence.
		/// </summary>
		public NullableDouble()
        {
		}

		public NullableDouble(double nativeValue)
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
		public double Value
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
			return NullableDouble.Parse(text);
		}

		public static NullableDouble Parse(string text)
		{
			// Malformed text throws a FormatException here rather than giving null.
			if (text == null || text == "")
				return null;
			else
				return new NullableDouble(Double.Parse(text));
		}

		public override bool Equals(object obj)
		{
			// double.Equals treats NaN as equal to NaN, so two wrappers holding NaN are equal even
			// though NaN == NaN is false.
			if (obj == null || !(obj is NullableDouble))
				return false;
			else
				return nativeValue.Equals(((NullableDouble)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// Null and other types both fail this test and throw.
			if (obj is NullableDouble)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableDouble");
		}
		#endregion
	}
}
