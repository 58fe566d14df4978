// Stands in for the generator host's Java helper: type tests, boxing and parsing on Java type
// names, and the i18n bundle keys and references of JSF pages.
using System.Collections.Generic;
using SourceCutter.Models;

namespace SourceCutter.Models
{
	public class JavaHelper
	{
		static readonly Dictionary<string, string> boxed = new Dictionary<string, string>
		{
			{ "int", "Integer" }, { "long", "Long" }, { "short", "Short" }, { "byte", "Byte" },
			{ "boolean", "Boolean" }, { "double", "Double" }, { "float", "Float" }, { "char", "Character" },
		};

		public static bool IsBoolean(string type)
		{
			return type == "boolean" || type == "Boolean";
		}

		public static bool IsDate(string type)
		{
			return type == "Date" || type == "java.util.Date" || type == "Timestamp";
		}

		// Wrapper and other reference types can be null; primitives can't.
		public static bool IsNullableType(string type)
		{
			return !boxed.ContainsKey(type);
		}

		public static string ObjectBoxedType(string type)
		{
			return boxed.ContainsKey(type) ? boxed[type] : type;
		}

		public static string BoxType(string type, string expr)
		{
			return boxed.ContainsKey(type) ? boxed[type] + ".valueOf(" + expr + ")" : expr;
		}

		public static string UnboxType(string type, string expr)
		{
			foreach (KeyValuePair<string, string> pair in boxed)
				if (pair.Value == type)
					return expr + "." + pair.Key + "Value()";
			return expr;
		}

		public static string GetTypeFromString(string type, string expr)
		{
			switch (type)
			{
				case "String":
					return expr;
				case "int":
					return "Integer.parseInt(" + expr + ")";
				case "boolean":
					return "Boolean.valueOf(" + expr + ").booleanValue()";
				case "Date":
					return "java.sql.Date.valueOf(" + expr + ")";
				case "BigDecimal":
					return "new java.math.BigDecimal(" + expr + ")";
				default:
					if (boxed.ContainsKey(type))
						return boxed[type] + ".parse" + NameHelper.makeFirstLetterUpper(type) + "(" + expr + ")";
					return type + ".valueOf(" + expr + ")";
			}
		}

		public static string getText(string text, bool isInternationalized)
		{
			return isInternationalized ? "#{bundle." + getTextBundlePropertyName(text) + "}" : text;
		}

		public static string getLabel(TableColumn column, bool isInternationalized)
		{
			return isInternationalized ? "#{bundle." + getBundlePropertyName(column) + "}" : column.DisplayLabel;
		}

		public static string getLabelSearch(TableColumn column, bool isInternationalized)
		{
			return isInternationalized ? "#{bundle." + getBundlePropertyNameSearch(column) + "}" : column.DisplayLabelSearch;
		}

		// "Match All" -> "MatchAll"
		public static string getTextBundlePropertyName(string text)
		{
			return text.Replace(" ", "");
		}

		public static string getBundlePropertyName(TableColumn column)
		{
			return column.Table.CodeVariableName + "_" + column.CodeVariableName;
		}

		public static string getBundlePropertyNameSearch(TableColumn column)
		{
			return getBundlePropertyName(column) + "Search";
		}
	}
}
