/*
 * Wraps a Guid in a class so that a null reference can represent no identifier. Equality, hashing
 * and ordering follow the Guid, and the formatting overloads pass through to it. Parse and
 * ParseValue return null for null or empty text and otherwise build the Guid from the text.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableGuid : IFormattable, IRazorNullable, IComparable
    {
		#region Class variables
		private Guid nativeValue;
		#endregion

		#region Constructors
		public NullableGuid()
        {
		}

		public NullableGuid(Guid nativeValue)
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
		public Guid Value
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

		/// <summary>
		/// Guid formatting ignores the provider; only a format letter such as "N" or "D" changes
		/// the output.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return nativeValue.ToString(format, provider);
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
			return NullableGuid.Parse(text);
		}

		public static NullableGuid Parse(string text)
		{
			// new Guid(text) throws a FormatException for text in none of its accepted layouts.
			if (text == null || text == "")
				return null;
			else
				return new NullableGuid(new Guid(text));
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is NullableGuid))
				return false;
			else
				return nativeValue.Equals(((NullableGuid)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// Null or any other type throws instead of being ordered.
			if (obj is NullableGuid)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableGuid");
		}
		#endregion
	}
}
