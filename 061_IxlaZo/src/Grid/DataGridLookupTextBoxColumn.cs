/*
 * Shows a column that stores code values but displays their matching text from a separate list,
 * using two Hashtables built by reflection from the list items' display and value properties.
 * Reading a cell maps the stored value to its display text. Writing maps the chosen display text
 * back to the value, optionally converted to the wrapper type named by IRazorNullableType. Setting
 * DataSource only clears the tables, and they are rebuilt on the next dictionary request, so the
 * member names must be set before the first read or write.
 */
using System;
using System.Collections; 
using System.Reflection; 
using IxlaZo.Common; 
using System.Windows.Forms;

namespace IxlaZo.Grid {
  public class DataGridLookupTextBoxColumn : DataGridValidatedTextBoxColumn {
    protected string displayMemberName; 
    protected string valueMemberName; 
    protected object dataSource = null; 
    protected Hashtable dataSourceHashByDisplayMember = null; 
    protected Hashtable dataSourceHashByValueMember = null;
    protected bool allowDuplicateDisplayNames = false;
    protected string razorNullableType = null;

    public DataGridLookupTextBoxColumn() : base() {      
    }

    public virtual object DataSource {
      set {
        dataSource = value; 
        RefreshHashTables();
      } 
      get {
        return dataSource; 
      }
    }

    public string IRazorNullableType {
      set { razorNullableType = value;  }
      get { return razorNullableType; }
    }

    public virtual string ValueMemberName {
      set { valueMemberName = value; } 
      get { return valueMemberName; }
    }

    public virtual string DisplayMemberName {
      set { displayMemberName = value; } 
      get { return displayMemberName; }
    }

    private void RefreshHashTables() { 
        dataSourceHashByDisplayMember = null; 
        dataSourceHashByValueMember = null; 
    }

    private void InitHashTables() { 
      dataSourceHashByDisplayMember = new Hashtable(); 
      dataSourceHashByValueMember = new Hashtable(); 
      // loop thru the list and build hashtables with object properties
      if (dataSource != null) {  // hash out - code, description, and object against object
        // The source is treated as an ICollection, so any other type throws here.
        foreach( Object obj in (ICollection) dataSource) AddItemToHash(obj);
      }
    }

    protected void AddItemToHash(object item) { 
      // Reads the public instance properties named by the member names; a missing property throws.
      object display = item.GetType().InvokeMember(displayMemberName, 
                                                       BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance,
                                                       null, 
                                                       item, 
                                                       new object[0]);
      object value = item.GetType().InvokeMember(valueMemberName, 
                                                      BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance,
                                                      null, 
                                                      item, 
                                                      new object[0]);
      // With duplicates allowed, a repeated display text keeps the first item's value; otherwise a
      // repeated display text makes Hashtable.Add throw. A null display text is left out of this
      // table.
      if (allowDuplicateDisplayNames && display != null) {
        if (!dataSourceHashByDisplayMember.Contains(display))
          dataSourceHashByDisplayMember.Add(display, value);
      }
      else if (display != null) dataSourceHashByDisplayMember.Add(display, value);
      // Every item goes into the value table, so a null or repeated value throws.
      dataSourceHashByValueMember.Add(value, display);   
    }

    public IDictionary GetDataSourceDictionaryByDisplayMember() { 
      if (dataSourceHashByDisplayMember == null) InitHashTables(); 
      return dataSourceHashByDisplayMember; 
    }

    public IDictionary GetDataSourceDictionaryByValueMember() {       
      if (dataSourceHashByValueMember == null) InitHashTables();
      return dataSourceHashByValueMember; 
    }

    public object GetDisplayColumnValueAtRow(CurrencyManager source, int rowNum) {
      return GetColumnValueAtRow(source, rowNum);
    }

    /// <summary>
    /// For example, a stored 7 with a list item whose value is 7 and whose display is "Red" shows
    /// "Red". A wrapper is unwrapped first through GetValue, and a null or unknown value shows as
    /// an empty string.
    /// </summary>
    protected override object GetColumnValueAtRow( CurrencyManager source, int rowNum)	{
      object objValue = base.GetColumnValueAtRow(source, rowNum);  // get value from database
      object display;   // code value 
      IDictionary dict = GetDataSourceDictionaryByValueMember();
      if (objValue != null) { 
        if (objValue is IRazorNullable) display = dict[((IRazorNullable) objValue).GetValue()];        
        else display = dict[objValue];      
        if (display != null) return display; 
        else return "";  // code value just not found in list... 
      }
      else return "";  // no code value assigned 
    }

    protected void SetColumnValueAtRowBase(CurrencyManager source, int rowNum, object val) {
      base.SetColumnValueAtRow(source, rowNum, val);
    }

    /// <summary>
    /// Reverses the read mapping: "Red" becomes 7, and if a wrapper type name is set, 7 is turned
    /// into text and parsed into that type. Display text that is not in the table, or null, writes
    /// null.
    /// </summary>
    protected override void SetColumnValueAtRow( CurrencyManager source, int rowNum, object val) {      
      IDictionary dict = GetDataSourceDictionaryByDisplayMember();
      object obj; // selected object
      if (val != null) {
        obj = dict[val];
        // Cast the object to the appropriate Razor Nullable Type and then call ToString on it prior to calling the base function
        if (razorNullableType != null && obj != null) { 
          IRazorNullable tmpObj = CommonTypes.GetRazorNullableTypeByName(razorNullableType);
          obj = tmpObj.ParseValue(obj.ToString());
        }
      }
      else obj = null;     
      base.SetColumnValueAtRow(source, rowNum, obj);        
    }

    /// <summary>
    /// Scans the display texts held in the value table. Because it starts from a single space, an
    /// empty list returns " ", and on equal lengths the first text found is kept.
    /// </summary>
    public string GetLongestDisplayValue() { 
      string longest = " "; 
      ICollection iterValues = GetDataSourceDictionaryByValueMember().Values;
      foreach (object value in iterValues) {
        if (value != null && longest.Length < value.ToString().Length) longest = value.ToString(); 
      }
      return longest; 
    }

    public bool AllowDuplicateDisplayNames {
      set { allowDuplicateDisplayNames = value; }
      get { return allowDuplicateDisplayNames; } 
    }


  }
}
