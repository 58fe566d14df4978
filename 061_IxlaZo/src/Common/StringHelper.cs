using System; 

namespace IxlaZo.Common {
  /// <summary>
  /// Provides useful String-related methods
  /// </summary>
  public class StringHelper {
    public StringHelper() {} 

    /// <summary>
    /// Behaves accorindg to the .Net Framework's "Split" method except empty strings are treated like null values, 
    /// meaning no empty strings will ever be returned in an array after executing Split
    /// </summary>
    /// <param name="inString"></param>
    /// <param name="delimiters"></param>
    /// <returns></returns>
    public static string[] Split(string inString, char[] delimiters) {
      // A null input returns null, not an empty array.
      if (inString == null) return null;
      // The array keeps every slot, so positions still line up with fields. For example, "a,,b"
      // gives { "a", null, "b" } and "" gives { null }.
      string[] temp = inString.Split(delimiters);
      for (int i=0; i < temp.Length; i++)   
        if (temp[i] == "") temp[i] = null;
      return temp;
    }
  }
}
