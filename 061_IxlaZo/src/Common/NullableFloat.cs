/*
 * Wraps a float in a class so that a null reference can stand for no value, sending formatting,
 * equality, hashing and ordering to the wrapped number. Parse and ParseValue map null or empty
 * text to null and otherwise call float.Parse with the current culture, which throws on malformed
 * text.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableFloat : IFormattable, IRazorNullable, IComparable
    {
		#region Class variables
		private float nativeValue;
		#endregion

		#region Constructors
		/// <summary>
		/// The value starts at zero; a missing value is only ever a null reference.
		/// </summary>
		public NullableFloat()
        {
		}

		public NullableFloat(float nativeValue)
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
		public float Value
		{
			get
			{
				return this.nativeValue;
			}
			// Mutating the value changes the hash code, so a wrapper must not change while it is a
			// hash key.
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
			return NullableFloat.Parse(text);
		}

		public static NullableFloat Parse(string text)
		{
			if (text == null || text == "")
				return null;
			else
				return new NullableFloat(float.Parse(text));
		}

		public override bool Equals(object obj)
		{
			// Only another NullableFloat can match; a NullableDouble holding the same number is
			// unequal.
			if (obj == null || !(obj is NullableFloat))
				return false;
			else
				return nativeValue.Equals(((NullableFloat)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// A null argument fails the test and throws.
			if (obj is NullableFloat)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableFloat");
		}
		#endregion
	}
}
