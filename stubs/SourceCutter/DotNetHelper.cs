// Stands in for the generator host's .NET type helper: tests and conversions on the C# and VB.NET
// type names a column's LanguageDataType holds (IxlaZo's Nullable* wrappers for nullable columns).
using System;
using SourceCutter.Models;

namespace SourceCutter.Models
{
	public class DotNetHelper
	{
		public static bool IsBooleanType(string type)
		{
			return type == "bool" || type == "Boolean" || type == "NullableBoolean";
		}

		public static bool IsDateType(string type)
		{
			return type == "DateTime" || type == "Date" || type == "NullableDateTime" || type == "NullableDate";
		}

		// Strings are nullable already, but only the Nullable* wrappers have a .Value.
		public static bool IsNullableType(string type)
		{
			return type == "String" || type == "string" || IsIRazorNullableType(type);
		}

		public static bool IsIRazorNullableType(string type)
		{
			return type.StartsWith("Nullable");
		}

		static string ValueType(string type)
		{
			return IsIRazorNullableType(type) ? type.Substring("Nullable".Length) : type;
		}

		// The ASP.NET ValidationDataType a CompareValidator checks; null when no check is needed.
		public static string getCompareValidatorTypeForType(string type, ProgrammingLanguage language)
		{
			switch (ValueType(type))
			{
				case "int": case "Int": case "Integer": case "Int16": case "Int32": case "Int64": case "Short": case "Long": case "Byte":
					return "Integer";
				case "Decimal": case "decimal": case "Double": case "double": case "Single": case "Float":
					return "Double";
				case "DateTime": case "Date":
					return "Date";
				default:
					return null;
			}
		}

		// An expression turning the string expr into type; valid C# and VB alike.
		public static string getTypeFromString(string type, string expr)
		{
			if (type == "String" || type == "string")
				return expr;
			if (type == "Guid")
				return "new Guid(" + expr + ")";
			return type + ".Parse(" + expr + ")";
		}

		// An expression converting the object or decimal expr to type, through System.Convert.
		public static string ConvertValueType(string type, string expr)
		{
			string valueType = ValueType(type);
			string converted;
			switch (valueType)
			{
				case "int": case "Int": case "Integer": case "Int32":
					converted = "Convert.ToInt32(" + expr + ")"; break;
				case "Int16": case "Short":
					converted = "Convert.ToInt16(" + expr + ")"; break;
				case "Int64": case "Long":
					converted = "Convert.ToInt64(" + expr + ")"; break;
				case "bool": case "Boolean":
					converted = "Convert.ToBoolean(" + expr + ")"; break;
				case "DateTime": case "Date":
					converted = "Convert.ToDateTime(" + expr + ")"; break;
				case "Guid":
					converted = "new Guid(Convert.ToString(" + expr + "))"; break;
				default:
					converted = "Convert.To" + valueType + "(" + expr + ")"; break;
			}
			return IsIRazorNullableType(type) ? "new " + type + "(" + converted + ")" : converted;
		}

		// Pixel width of a column's text box: about 8 pixels per character shown.
		public static int GetPreferredTextBoxWidth(TableColumn column)
		{
			return Math.Max(column.PreferredDisplaySize, 5) * 8;
		}

		// Pixel width of the widest label: about 7 pixels per character.
		public static int GetMaximumLabelWidth(TableColumnCollection columns)
		{
			int width = 0;
			foreach (TableColumn column in columns)
				width = Math.Max(width, column.DisplayLabel.Length * 7);
			return width;
		}
	}
}
