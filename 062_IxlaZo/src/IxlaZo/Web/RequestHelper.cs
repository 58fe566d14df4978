using System;
using System.Web;

namespace IxlaZo.Web
{
	/// <summary>
	/// Summary description for RequestHelper.
	/// </summary>
	public class RequestHelper 
	{
		#region Methods

		public RequestHelper()
		{

		}

		/// <summary>
		/// Remove a query string parameter.
		/// </summary>
		/// <param name="queryString">Original query string</param>
		/// <param name="parameterName">Param name to remove</param>
		/// <returns>A new query string.</returns>
		public static string RemoveQueryStringParameter( string queryString, string parameterName ) 
		{
			// A non-first parameter is searched for first. Matching is case-sensitive, and only
			// the first occurrence is removed. A null queryString throws NullReferenceException.
			int startIndex 	= queryString.IndexOf("&" + parameterName + "=");
			bool first		= false;
			
			if( startIndex == -1 )
			{
				// Falls back to the first parameter, which follows '?' rather than '&'.
				startIndex = queryString.IndexOf("?" + parameterName + "=");
				first = true;
			}
			
			if( startIndex  != -1 )
			{
				// The search starts past the leading separator so it finds the end of this pair,
				// not its start.
				int endIndex = queryString.IndexOf("&", startIndex + 1);

				if( endIndex == -1 )
				{
					// The parameter was last, so everything from its separator on is cut:
					// "p.aspx?a=1&b=2" without b gives "p.aspx?a=1".
					queryString = queryString.Substring( 0, startIndex );
				}
				else
				{
					// The removed pair's separator is restored for the next pair:
					// "p.aspx?a=1&b=2&c=3" without a gives "p.aspx?b=2&c=3"; without b it gives
					// "p.aspx?a=1&c=3".
					queryString = queryString.Substring( 0, startIndex ) + 
						(first ? "?" : "&" ) + queryString.Substring( endIndex + 1 );
				}
			}

			return queryString;
		}

		/// <summary>
		/// Add a query string (name value pair) parameter to the query string
		/// </summary>
		/// <param name="queryString">Original query string</param>
		/// <param name="paramName">Param name to add</param>
		/// <param name="paramValue">Param value to add.</param>
		/// <returns>A new query string.</returns>
		public static string AddQueryStringParameter( 
			string queryString, string paramName, string paramValue ) 
		{
			// Name and value are appended exactly as given, with no duplicate check: "p.aspx"
			// gives "p.aspx?id=5", and "p.aspx?a=1" gives "p.aspx?a=1&id=5".
			return queryString + 
				( queryString.IndexOf("?") != -1 ? "&" : "?" ) + 
				paramName + "=" + paramValue;
		}

		/// <summary>
		/// Utility method to return an int value for a given HttpRequest paramName.
		/// </summary>
		/// <param name="request">The http request passed to the page.</param>
		/// <param name="paramName">The request param name.</param>
		/// <returns>The int value of the request.</returns>
		public static int getIntegerParameter( HttpRequest request, string paramName ) 
		{
			// Params merges query string, form, cookies and server variables, so a same-named
			// value from any of them can be returned.
			string strVal = request.Params.Get( paramName );
			
			// Missing or empty throws System.Exception. Non-numeric text throws FormatException,
			// and values outside Int32 throw OverflowException.
			if (strVal != null && strVal.Length > 0 ) 
				return Int32.Parse(strVal);

			throw new System.Exception( "Null value not allowed for Integer types." );
		}

		/// <summary>
		/// Utility method to return a string value for a given HttpRequest paramName.
		/// </summary>
		/// <param name="request">The http request passed to the page.</param>
		/// <param name="paramName">The request param name.</param>
		/// <returns>The string value of the request, or null if empty.</returns>
		public static string getStringParameter( HttpRequest request, string paramName ) 
		{
			// Returns null for both a missing and an empty parameter, so callers cannot tell them
			// apart.
			string strVal = request.Params.Get( paramName );
			
			if (strVal != null && strVal.Length > 0 ) 
				return strVal;
			else
				return null;
		}

		#endregion
	}
}
