using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Text;
using IxlaZo.Common;

namespace IxlaZo.Web
{
	/// <summary>
	/// WebUIHelper - simple set of utility methods to help get typed values from web input.
	/// </summary>
	public class WebUIHelper
	{
		#region Constructors

		public WebUIHelper()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Utility method to return a string value for a given textbox control.
		/// </summary>
		/// <param name="textBox">The textbox control where the string value is.</param>
		/// <returns>The string value of the text box.</returns>
		public static string GetString( TextBox textBox )
		{
			// A null textBox throws NullReferenceException before any parsing.
			return GetString( textBox.Text );
		}

		/// <summary>
		/// Returns a string for a given text value 
		/// </summary>
		/// <param name="str">string value to obtain</param>
		/// <returns>a string object taken from the string value</returns>
		public static string GetString( string str )
		{
			// Converts "" to null; whitespace is kept as is.
			return GetWebText( str );
		}

		/// <summary>
		/// Utility method to return a int value for a given textbox control.
		/// </summary>
		/// <param name="textBox">The textbox control where the int value is.</param>
		/// <returns>The int value of the text box.</returns>
		public static int GetInteger( TextBox textBox )
		{
			return GetInteger( textBox.Text );
		}

		/// <summary>
		/// Return an int32 for a given string, could be the result of a 
		/// text control.
		/// </summary>
		/// <param name="str">The string value to parse</param>
		/// <returns>An integer</returns>
		public static int Getint( string str )
		{
			// Same as GetInteger, kept as a lower-case alias.
			return GetInteger( str );
		}

		/// <summary>
		/// Return an int32 for a given string, could be the result of a 
		/// text control.
		/// </summary>
		/// <param name="str">The string value to parse</param>
		/// <returns>An integer</returns>
		public static int GetInteger( string str )
		{
			// Empty input throws System.Exception. Whitespace-only input reaches Int32.Parse and
			// throws FormatException there.
			string val = GetWebText( str );
			if( val != null )
				return Int32.Parse( val );

			else
				throw new System.Exception( "Null value not allowed for Integer types." );
		}

		/// <summary>
		/// Return an decimal for a given string, could be the result of a 
		/// text control.
		/// </summary>
		/// <param name="str">The string value to parse</param>
		/// <returns>A decimal</returns>
		public static decimal GetDecimal( string str )
		{
			// Decimal.Parse uses the current thread culture, so "1,5" and "1.5" parse differently
			// depending on the server's culture settings.
			string val = GetWebText( str );
			if( val != null )
				return Decimal.Parse( val );

			else
				throw new System.Exception( "Null value not allowed for Decimal types." );
		}
		
		/// <summary>
		/// Returns a 64b value for a given string object
		/// </summary>
		/// <param name="str">a string value to use and parse as an Int64.</param>
		/// <returns>The long value from the string.  A null value will throw an Exception.</returns>
		public static Int64 GetInt64( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return  Int64.Parse( val );
			else
				throw new System.Exception( "Null value not allowed for Int64 types." );
		}

		/// <summary>
		/// Returns a 64b value for a given string object
		/// </summary>
		/// <param name="str">a string value to use and parse as an NullableInt64.</param>
		/// <returns>The long value from the string.  </returns>
		public static NullableInt64 GetNullableInt64( string str )
		{
			// Only empty input yields null. Non-numeric text still throws from Int64.Parse rather
			// than returning null.
			string val = GetWebText( str );
			if( val != null )
				return  new NullableInt64( Int64.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Return a date time value for a given string object.
		/// </summary>
		/// <param name="str">a string value to parse and turn into a date</param>
		/// <returns>The DateTime value.  A null string value will result in a exception.</returns>
		public static System.DateTime GetDate( string str )
		{
			// Same as GetDateTime; the time part is not removed.
			return GetDateTime( str );
		}

		/// <summary>
		/// Return a date time value for a given string object.
		/// </summary>
		/// <param name="str">a string value to parse and turn into a date</param>
		/// <returns>The DateTime value.  A null string value will result in a exception.</returns>
		public static System.DateTime GetDateTime( string str )
		{
			// DateTime.Parse follows the current culture, so "03/04/2020" is March 4 or April 3
			// depending on the server's culture settings.
			string val = GetWebText( str );
			if( val != null )
				return DateTime.Parse( val );

			else
				throw new System.Exception( "Null value not allowed for DateTime types." );
		}

		/// <summary>
		/// Returns a date time value for a given textbox control.
		/// </summary>
		/// <param name="textBox">the textbox holding the date</param>
		/// <returns>The date time.  Could return a null value.</returns>
		public static NullableDate GetNullableDate( TextBox textBox )
		{
			return WebUIHelper.GetNullableDate( textBox.Text );
		}

		/// <summary>
		/// Returns a date time value for a given string object.
		/// </summary>
		/// <param name="str">a string object representing the date</param>
		/// <returns>The date time.  Could return a null value.</returns>
		public static NullableDate GetNullableDate( string str )
		{
			// The parsed value, time part included, is passed as is; empty input gives null, and
			// unparseable text throws FormatException.
			string val = GetWebText( str );
			if( val != null )
				return new NullableDate( DateTime.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Returns a NullableDateTime from a time string from a UI control
		/// </summary>
		/// <param name="str">String representation of a time.</param>
		/// <returns>A new NullableDateTime, or null if string is empty.</returns>
		public static NullableDateTime GetNullableDateTime( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return new NullableDateTime( DateTime.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Utility method to return a NullableInt value for a given string.
		/// </summary>
		/// <param name="str">The string value to parse.</param>
		/// <returns>A new NullableInt, or null if string is empty.</returns>
		public static NullableInt GetNullableInt( string str )
		{
			// Duplicates GetNullableInteger except for the returned wrapper type. Both return null
			// only for empty input.
			string val = GetWebText( str );
			if( val != null )
				return new NullableInt( Int32.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Utility method to return a NullableInteger value for a given string.
		/// </summary>
		/// <param name="str">The string value to parse.</param>
		/// <returns>A new NullableInteger, or null if string is empty.</returns>
		public static NullableInteger GetNullableInteger( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return new NullableInteger( Int32.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Utility method to return a NullableDecimal value for a given string.
		/// </summary>
		/// <param name="str">The string value to parse.</param>
		/// <returns>A new NullableDecimal, or null if string is empty.</returns>
		public static NullableDecimal GetNullableDecimal( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return new NullableDecimal( Decimal.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Return a bool value for a given checked control.
		/// </summary>
		/// <param name="checkBox">The checkbox control value to obtain.</param>
		/// <returns>The value of the check box control.</returns>
		public static bool GetBoolean( CheckBox checkBox )
		{
			// Unchecked means false; there is no null state for a CheckBox.
			return checkBox.Checked;
		}

		/// <summary>
		/// Alternate for Get Boolean
		/// Return a bool value for a given checked control.
		/// </summary>
		/// <param name="checkBox">The checkbox control value to obtain.</param>
		/// <returns>The value of the check box control.</returns>
		public static bool Getbool( CheckBox checkBox )
		{
			return checkBox.Checked;
		}

		/// <summary>
		/// Returns a NullableBoolean for a given check box control.
		/// </summary>
		/// <param name="checkBox">The check box where the control is to obtain.</param>
		/// <returns>a new NullableBoolean for the value checked.</returns>
		public static NullableBoolean GetNullableBoolean( CheckBox checkBox )
		{
			// Never returns null; an unchecked box gives a wrapped false.
			return new NullableBoolean( checkBox.Checked );
		}

		/// <summary>
		/// Returns the given text, or null if it is null or empty.
		/// </summary>
		/// <param name="str">The text value.</param>
		/// <returns>The text value, or null.</returns>
		private static string GetWebText( string str )
		{
			if( str != null && str.Length > 0 )
				return str;
			else
				return null;		
		}

		/// <summary>
		/// Return a double floating point value for the given string
		/// </summary>
		/// <param name="str">a string value used to obtain a float value</param>
		/// <returns>a double value from the string, throws an exception on null value passed.</returns>
		public static double GetDouble( string str )
		{
			// Double.Parse follows the current culture for the decimal separator and throws
			// FormatException on text it cannot read.
			string val = GetWebText( str );
			if( val != null )
				return Double.Parse( val );

			else
				throw new System.Exception( "Null value not allowed for double types." );
		}

		/// <summary>
		/// Return a single floating point value for the given string
		/// </summary>
		/// <param name="str">a string value used to obtain a float value</param>
		/// <returns>a single value from the string, throws an exception on null value passed.</returns>
		public static float GetSingle( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return System.Single.Parse( val );
			else
				throw new System.Exception( "Null value not allowed for Single types." );
		}

		/// <summary>
		/// Return a single floating point value for the given string
		/// </summary>
		/// <param name="str">a string value used to obtain a float value</param>
		/// <returns>a single value from the string, Nullables can have a null value.</returns>
		public static NullableSingle GetNullableSingle( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return new NullableSingle( System.Single.Parse( val ) );
			else
				return null;
		}
	 
		/// <summary>
		/// Return a 16 bit integer value for the given string
		/// </summary>
		/// <param name="str">a string value used to obtain an Int16 value</param>
		/// <returns>an Int16 value from the string, throws an exception on null value passed.</returns>
		public static Int16 GetInt16( string str )
		{
			// Accepts -32768 to 32767; "40000" throws OverflowException.
			string val = GetWebText( str );
			if( val != null )
				return Int16.Parse( val );
			else
				throw new System.Exception( "Null value not allowed for Int16 types." );
		}

		/// <summary>
		/// Return a nullable 16 bit integer value for the given string
		/// </summary>
		/// <param name="str">a string value used to obtain an Int16 value</param>
		/// <returns>a NullableInt16 from the string, or null if string is empty.</returns>
		public static NullableInt16 GetNullableInt16( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return new NullableInt16( Int16.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Return a nullable double floating point value for the given string
		/// </summary>
		/// <param name="str">a string value used to obtain a double value</param>
		/// <returns>a NullableDouble from the string, or null if string is empty.</returns>
		public static NullableDouble GetNullableDouble( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return new NullableDouble( System.Double.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Returns an object reference to the string value.
		/// </summary>
		/// <param name="str">string value to reference.</param>
		/// <returns>the object string reference.</returns>
		public static object GetObject( string str )
		{
			// Returns the input string itself, typed as object, or null when it is empty.
			string val = WebUIHelper.GetWebText( str );
			if( val != null )
				return val;
			else
				return null;
		}

		/// <summary>
		/// Returns a single byte value as a represnetation of the input string
		/// </summary>
		/// <param name="str">a string value to use and parse as a Byte.</param>
		/// <returns>The byte value from the string.  A null value will throw an Exception.</returns>
		public static byte GetByte( string str )
		{
			// Accepts 0 to 255; "256" or "-1" throws OverflowException.
			string val = GetWebText( str );
			if( val != null )
				return  System.Byte.Parse( val );
			else
				throw new System.Exception( "Null value not allowed for Byte types." );
		}

		/// <summary>
		/// Returns a single byte value as a represnetation of the input string
		/// </summary>
		/// <param name="str">a string value to use and parse as a NullableByte.</param>
		/// <returns>The byte value from the string, or null if string is empty.</returns>
		public static NullableByte GetNullableByte( string str )
		{
			string val = GetWebText( str );
			if( val != null )
				return  new NullableByte( System.Byte.Parse( val ) );
			else
				return null;
		}

		/// <summary>
		/// Return a bytes array from the string.
		/// </summary>
		/// <param name="str">A string value used to return a byte array</param>
		/// <returns>A byte array</returns>
		public static byte[] GetBytes( string str )
		{
			// Encoding.Default is the server's ANSI code page on .NET Framework, so the bytes for
			// non-ASCII text depend on the machine.
			string val = GetWebText( str );
			if( val != null )
				return System.Text.Encoding.Default.GetBytes( val );			
			else
				return null;
		}

		/// <summary>
		/// Returns a Guid value as a represnetation of the input string
		/// </summary>
		/// <param name="str">a string value to use and parse as a Guid.</param>
		/// <returns>The Guid value from the string.  A null value will throw an Exception.</returns>
		public static Guid GetGuid( string str )
		{
			// The Guid constructor throws FormatException when the text is not in a recognised
			// Guid layout.
			string val = GetWebText( str );
			if( val != null )
				return  new System.Guid( val );
			else
				throw new System.Exception( "Null value not allowed for Guid types." );
		}

		/// <summary>
		/// Returns a Guid value as a represnetation of the input string
		/// </summary>
		/// <param name="str">a string value to use and parse as an NullableGuid.</param>
		/// <returns>The Guid value from the string, or null if string is empty.</returns>
		public static NullableGuid GetNullableGuid( string str )
		{
			// Empty gives null, but malformed text still throws FormatException.
			string val = GetWebText( str );
			if( val != null )
				return  new NullableGuid( new System.Guid( val ) );
			else
				return null;
		}
		#endregion
		#region Utility Methods
		/// <summary>
		/// Utility method for getting the column based sort direction (it toggles the 
		/// sort direction if the same method).  We need to keep track of the last sort direction
		/// and the last sort property/column
		/// </summary>
		/// <param name="lastSortDirection">Last sort direction</param>
		/// <param name="lastSortProperty">Last sort column/property</param>
		/// <param name="newSortProperty">New sort proeprty 9column)</param>
		/// <returns>A new sort directiojn</returns>
		public static System.ComponentModel.ListSortDirection 
			GetSortDirection( string lastSortDirection, 
					string lastSortProperty, string newSortProperty, bool toggleSort)
		{
			// Without toggling, the stored direction is kept: "Descending" stays Descending, and
			// any other value, including null, gives Ascending.
			if( !toggleSort )
				return (( lastSortDirection == System.ComponentModel.ListSortDirection.Descending.ToString() ) ? 
					System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending);
			else if( lastSortProperty == newSortProperty ) 
				return (( lastSortDirection == System.ComponentModel.ListSortDirection.Ascending.ToString() ) ? 
					System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending);
			else
				return System.ComponentModel.ListSortDirection.Ascending;
		}
		#endregion
        
	}
}
