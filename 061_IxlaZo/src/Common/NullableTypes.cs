/*
 * Wraps long, short and float values in reference types so that a field can hold null, with the
 * same contract repeated for each type. Parse turns null or empty text into a null reference
 * instead of an object. The instance ParseValue forwards to Parse, so a prototype instance found
 * by type name can parse text generically, as the lookup column does when it writes a selected
 * value. Equality and hashing use only the wrapped number. CompareTo checks that the argument is
 * the same wrapper type and then hands ordering to CommonTypes.CompareRazorNullables.
 */
using System;

namespace IxlaZo.Common {
  public class NullableLong : IFormattable, IRazorNullable, IComparable {
    /// <summary>
    /// Defaults to 0, so an instance made with the parameterless constructor holds zero rather than
    /// an absent value; absence is expressed only by a null reference.
    /// </summary>
    private long nativeValue;
    public NullableLong() {}
    public NullableLong(long nativeValue) {
      this.nativeValue = nativeValue;
    }

    public override string ToString() {
      return nativeValue.ToString();
    }

    /// <summary>
    /// Settable, so the wrapper is mutable; changing Value also changes GetHashCode, so an instance
    /// must not be changed while it is a key in a Hashtable.
    /// </summary>
    public long Value {
      set { nativeValue = value; } 
      get { return nativeValue; }
    }

    public string ToString(string format, IFormatProvider provider) {
      return nativeValue.ToString(format, provider);
    }

    public string ToString(IFormatProvider provider) {
      return nativeValue.ToString(provider);
    }

    public string ToString(string format) {
      return nativeValue.ToString(format);
    }

    /// <summary>
    /// Boxes the number, so a NullableLong holding 3 yields a boxed long 3, which matches a
    /// Hashtable key only if that key is also a long and not an int 3.
    /// </summary>
    public ValueType GetValue() {
      return nativeValue;
    }

    public IRazorNullable ParseValue(string text) {
      return NullableLong.Parse(text);
    }

    /// <summary>
    /// Text such as "12" gives a NullableLong of 12, while text that long.Parse rejects, such as
    /// "1.5" or a number beyond the long range, throws rather than returning null.
    /// </summary>
    public static NullableLong Parse(string text) {
      if (text == null || text == "") return null;
      return new NullableLong(long.Parse(text));
    }

    public override bool Equals(Object obj) {
      // Only another NullableLong can be equal, so a NullableShort holding the same number
      // compares unequal.
      if ((obj == null) || (!(obj is NullableLong))) return false;
      else return nativeValue.Equals(((NullableLong)obj).Value);  
    }

    public override int GetHashCode() {
      return nativeValue.GetHashCode();
    }

    public int CompareTo(object obj) {
      // Any other argument type, including null, throws ArgumentException.
      if (obj is NullableLong)  return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
      throw new ArgumentException("Object is not a NullableLong");
    }
  }

  public class NullableShort : IFormattable, IRazorNullable, IComparable {
    private short nativeValue;
    public NullableShort() {}
    public NullableShort(short nativeValue) {
      this.nativeValue = nativeValue;
    }

    public override string ToString() {
      return nativeValue.ToString();
    }

    public short Value {
      set { nativeValue = value; } 
      get { return nativeValue; }
    }

    public string ToString(string format, IFormatProvider provider) {
      return nativeValue.ToString(format, provider);
    }

    public string ToString(IFormatProvider provider) {
      return nativeValue.ToString(provider);
    }

    public string ToString(string format) {
      return nativeValue.ToString(format);
    }

    public ValueType GetValue() {
      return nativeValue;
    }

    public IRazorNullable ParseValue(string text) {
      return NullableShort.Parse(text);
    }

    public static NullableShort Parse(string text) {
      if (text == null || text == "") return null;
      return new NullableShort(short.Parse(text));
    }

    public override bool Equals(Object obj) {
      if ((obj == null) || (!(obj is NullableShort))) return false;
      else return nativeValue.Equals(((NullableShort)obj).Value);  
    }

    public override int GetHashCode() {
      return nativeValue.GetHashCode();
    }

    public int CompareTo(object obj) {
      if (obj is NullableShort) return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
      throw new ArgumentException("Object is not a NullableShort");
    }
  }


  public class NullableSingle : IFormattable, IRazorNullable, IComparable {
    private float nativeValue;
    public NullableSingle() {}
    public NullableSingle(float nativeValue) {
      this.nativeValue = nativeValue;
    }

    public override string ToString() {
      return nativeValue.ToString();
    }

    public float Value {
      set { nativeValue = value; } 
      get { return nativeValue; }
    }

    public string ToString(string format, IFormatProvider provider) {
      return nativeValue.ToString(format, provider);
    }

    public string ToString(IFormatProvider provider) {
      return nativeValue.ToString(provider);
    }

    public string ToString(string format) {
      return nativeValue.ToString(format);
    }

    public ValueType GetValue() {
      return nativeValue;
    }

    public IRazorNullable ParseValue(string text) { 
      return NullableSingle.Parse(text);
    }

    public static NullableSingle Parse(string text) {
      if (text == null || text == "") return null;
      // float.Parse uses the current culture, so which decimal separator is accepted depends on
      // the machine's settings.
      return new NullableSingle(float.Parse(text));
    }

    public override bool Equals(Object obj) {
      if ((obj == null) || (!(obj is NullableSingle))) return false;
      else return nativeValue.Equals(((NullableSingle)obj).Value);  
    }

    public override int GetHashCode() {
      return nativeValue.GetHashCode();
    }

    public int CompareTo(object obj) {
      if (obj is NullableSingle) return CommonTypes.CompareRazorNullables(this, (IRazorNullable) obj);
      throw new ArgumentException("Object is not a NullableSingle");      
    }

  }
}
