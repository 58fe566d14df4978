/*
 * Wraps a DateTime in a class so that a null reference can represent an absent moment, with all
 * formatting, equality, hashing and ordering forwarded to the wrapped value. Parse and ParseValue
 * return null for null or empty text. Other text goes to DateTime.Parse, which reads it with the
 * current culture and throws on text it cannot interpret.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableDateTime : IFormattable, IRazorNullable, IComparable, INullableDateTime
    {
		#region Class variables
		private DateTime nativeValue;
		#endregion

		#region Constructors
		/// <summary>
		/// The value starts at DateTime.MinValue; only a null reference means no value.
		/// </summary>
		public NullableDateTime()
        {
		}

		public NullableDateTime(DateTime nativeValue)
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
		public DateTime Value
		{
			get
			{
				return this.nativeValue;
			}
			// Changing the value also changes GetHashCode, so a wrapper used as a hash key must
			// not be altered.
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

		public string ToShortDateString()
		{
			return nativeValue.ToShortDateString();
		}

		public string ToShortTimeString()
		{
			return nativeValue.ToShortTimeString();
		}

        public string ToLongDateString()
		{
			return nativeValue.ToLongDateString();
		}

		public string ToLongTimeString()
		{
			return nativeValue.ToLongTimeString();
		}

		public ValueType GetValue()
		{
			return nativeValue;
		}

		public IRazorNullable ParseValue(string text)
		{
			return NullableDateTime.Parse(text);
		}

		public static NullableDateTime Parse(string text)
		{
			if (text == null || text == "")
				return null;
			else
				return new NullableDateTime(DateTime.Parse(text));
		}

		public override bool Equals(object obj)
		{
			// Matches only another NullableDateTime, never a NullableDate holding the same
			// instant.
			if (obj == null || !(obj is NullableDateTime))
				return false;
			else
				return nativeValue.Equals(((NullableDateTime)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region Other Statics
		/// <summary>
		/// Declared as an instance property, so it is reached through an existing wrapper. It
		/// returns the current time whatever that wrapper holds.
		/// </summary>
		public NullableDateTime Now
		{
			get
			{
				return new NullableDateTime(DateTime.Now);
			}
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// Null also fails the type test and throws rather than sorting first.
			if (obj is NullableDateTime)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableDateTime");
		}
		#endregion
	}
}
