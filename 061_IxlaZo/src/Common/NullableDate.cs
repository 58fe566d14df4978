/*
 * Holds a DateTime in a class so that a null reference can mean no date, with formatting,
 * equality, hashing and ordering passed to the wrapped value. Parse and ParseValue map null or
 * empty text to null. Other text goes to DateTime.Parse, which follows the current culture and
 * throws on text it cannot read. Nothing here removes the time part, so a value keeps whatever
 * time it was given.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableDate : IFormattable, IRazorNullable, IComparable, INullableDateTime
    {
		#region Class variables
		private DateTime nativeValue;
		#endregion

		#region Constructors
		/// <summary>
		/// Leaves the value at DateTime.MinValue, not at a missing date.
		/// </summary>
		public NullableDate()
        {
		}

		public NullableDate(DateTime nativeValue)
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
			return NullableDate.Parse(text);
		}

		public static NullableDate Parse(string text)
		{
			if (text == null || text == "")
				return null;
			else
				return new NullableDate(DateTime.Parse(text));
		}

		public override bool Equals(object obj)
		{
			// Equal only to another NullableDate; a NullableDateTime at the same instant compares
			// unequal.
			if (obj == null || !(obj is NullableDate))
				return false;
			else
				return nativeValue.Equals(((NullableDate)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region Other Statics
		/// <summary>
		/// Builds a fresh wrapper on each read, so two reads in a row can differ.
		/// </summary>
		public static NullableDate Now
		{
			get
			{
				return new NullableDate(DateTime.Now);
			}
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// A null argument throws here, just like an argument of another type.
			if (obj is NullableDate)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableDate");
		}
		#endregion
	}
}
