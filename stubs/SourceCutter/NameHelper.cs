// Stands in for the generator host's name helper: joined class names and conversions between db,
// code, constant and display-label names.
using System.Collections.Generic;
using System.Text;

namespace SourceCutter.Models
{
	public class NameHelper
	{
		// Joins the parts that are set with "."; null when none is.
		public static string getFullClassName(string defaultNamespace, string name, string className)
		{
			List<string> parts = new List<string>();
			foreach (string part in new[] { defaultNamespace, name, className })
				if (!string.IsNullOrEmpty(part))
					parts.Add(part);
			return parts.Count == 0 ? null : string.Join(".", parts);
		}

		public static string getFullClassName(string defaultNamespace, string name)
		{
			return getFullClassName(defaultNamespace, name, null);
		}

		// "OrderDetail" -> "Order Detail"
		public static string convertCodeNameToDisplayLabelName(string codeName)
		{
			StringBuilder label = new StringBuilder();
			for (int i = 0; i < codeName.Length; i++)
			{
				if (i > 0 && char.IsUpper(codeName[i]) && !char.IsUpper(codeName[i - 1]))
					label.Append(' ');
				label.Append(i == 0 ? char.ToUpper(codeName[i]) : codeName[i]);
			}
			return label.ToString();
		}

		// "orderId" -> "ORDER_ID"
		public static string convertCodeNameToConstantName(string codeName)
		{
			StringBuilder constant = new StringBuilder();
			for (int i = 0; i < codeName.Length; i++)
			{
				if (i > 0 && char.IsUpper(codeName[i]) && !char.IsUpper(codeName[i - 1]))
					constant.Append('_');
				constant.Append(char.ToUpper(codeName[i]));
			}
			return constant.ToString();
		}

		// "customer_search" -> "customerSearch" (firstLetterLower) or "CustomerSearch"
		public static string convertDbNameToCodeName(string dbName, bool firstLetterLower)
		{
			StringBuilder code = new StringBuilder();
			foreach (string word in dbName.Split(new[] { '_', ' ', '-' }, System.StringSplitOptions.RemoveEmptyEntries))
				code.Append(makeFirstLetterUpper(word));
			string name = code.ToString();
			return firstLetterLower && name.Length > 0 ? char.ToLower(name[0]) + name.Substring(1) : name;
		}

		public static string makeFirstLetterUpper(string name)
		{
			return name.Length == 0 ? name : char.ToUpper(name[0]) + name.Substring(1);
		}

		// Used by the runner for names the project file leaves out.
		public static string makePlural(string name)
		{
			if (name.EndsWith("y") && name.Length > 1 && "aeiou".IndexOf(name[name.Length - 2]) < 0)
				return name.Substring(0, name.Length - 1) + "ies";
			return name.EndsWith("s") || name.EndsWith("x") || name.EndsWith("ch") || name.EndsWith("sh") ? name + "es" : name + "s";
		}
	}
}
