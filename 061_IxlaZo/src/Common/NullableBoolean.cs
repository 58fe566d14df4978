/*
 * Wraps a bool in a class so that a null reference can stand for a missing value, while equality,
 * hashing and ordering follow the wrapped value. Parse and ParseValue turn null or empty text into
 * null and anything else into a new wrapper.
 */
using System;

namespace IxlaZo.Common
{
    public class NullableBoolean : IRazorNullable, IComparable
    {
		#region Class variables
		private bool nativeValue;
		#endregion

		#region Constructors
		/// <summary>
		/// Leaves the value false. Absence is shown only by a null reference, never by the field.
		/// </summary>
		public NullableBoolean()
        {
		}

		public NullableBoolean(bool nativeValue)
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
		public bool Value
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

		public ValueType GetValue()
		{
			return nativeValue;
		}

		public IRazorNullable ParseValue(string text)
		{
			return NullableBoolean.Parse(text);
		}

		public static NullableBoolean Parse(string text)
		{
			// bool.Parse accepts "true" or "False" in any case but throws on "1" or "yes".
			if (text == null || text == "")
				return null;
			else
				return new NullableBoolean(bool.Parse(text));
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is NullableBoolean))
				return false;
			else
				return nativeValue.Equals(((NullableBoolean)obj).Value);
		}

		public override int GetHashCode()
		{
			return nativeValue.GetHashCode();
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			// A null argument also fails this test, so it throws instead of sorting first.
			if (obj is NullableBoolean)
				return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
			else
				throw new ArgumentException("Object is not a NullableBoolean");
		}
		#endregion
	}
}
