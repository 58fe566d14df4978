/*
 * Writes a Java search-criteria class for a table model to outputFilePath, replacing the file but
 * carrying over user code sections that were read from it first. Only columns with a nonzero
 * SearchTypeId get a field, constructor assignment, getter/setter pair and a slot in the
 * serialized string. The generated class can turn its values into one "_"-delimited string with
 * getValuesString and parse it back through the String constructor. Token 0 holds matchAll, and
 * tokens 1 onward hold the column values in column order.
 */
using System;
using System.IO;
using SourceCutter;
using SourceCutter.Models;

namespace SourceCutter.Generators
{
	public class SearchModelCodeGenerator : IModelCodeGenerator
	{
		// ***** Methods *****

		public void generateCode(ModelParams model, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
		{
			// User sections must be read before the StreamWriter is created, because that
			// constructor truncates the existing file and the custom code would be lost.
			app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
			StreamWriter sw = new StreamWriter(outputFilePath);
      try
      {
			sw.Write("package ");
			// Passing null as the last argument gives the package name only, not a class-qualified
			// name.
			sw.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.SearchClass.Namespace, null));
			sw.WriteLine(";");
			sw.WriteLine();
			sw.WriteLine("import java.util.*;");
			sw.WriteLine("import java.math.*;");
			sw.WriteLine("import com.ixlazo.util.*;");
			sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
			sw.WriteLine();
			sw.Write("public class ");
			sw.WriteLine(model.SearchClass.ClassName);
			sw.WriteLine("{");
			sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
			sw.WriteLine("\tprivate final static String VALUE_DELIMITER = \"_\";");
			sw.WriteLine("\tprivate boolean matchAll = true;");
			// All four column loops use the same SearchTypeId filter in the same order. The
			// constructor's token indexes depend on matching the order in which getValuesString
			// appends, so changing one filter breaks parsing.
			foreach(TableColumn col in model.Table.Columns)
			{
				if(col.SearchTypeId != 0)
				{
					sw.Write("\tprivate ");
					sw.Write(col.SearchLanguageDataType);
					sw.Write(" ");
					sw.Write(col.CodeVariableName);
					sw.WriteLine(";");
				}
			}
			sw.WriteLine();
			// Default Constructor
			sw.Write("\tpublic ");
			sw.Write(model.SearchClass.ClassName);
			sw.WriteLine("()");
			sw.WriteLine("\t{");
			sw.WriteLine("\t}");
			sw.WriteLine();
			// Serialized Constructor
			sw.Write("\tpublic ");
			sw.Write(model.SearchClass.ClassName);
			sw.WriteLine("(String valuesString) throws Exception");
			sw.WriteLine("\t{");
			sw.WriteLine("\t\tString tokens[] = StringHelper.tokenize(valuesString, VALUE_DELIMITER);");
			sw.WriteLine("\t\t");
			sw.WriteLine("\t\tmatchAll = TypeHelper.getboolean(tokens[0]);");
			// Starts at 1 because tokens[0] is always matchAll. With two searched columns, name
			// and age, the string "true_bob_5" maps name to tokens[1] and age to tokens[2].
			int tokenIndex = 1;
			foreach(TableColumn col in model.Table.Columns)
			{
				if(col.SearchTypeId != 0)
				{
					sw.Write("\t\t");
					sw.Write(col.CodeVariableName);
					sw.Write(" = TypeHelper.get");
					// The parser method name is built from the Java type, so a column of type
					// String emits TypeHelper.getString and the matchAll line uses getboolean.
					sw.Write(col.SearchLanguageDataType);
					sw.Write("(tokens[");
					sw.Write(tokenIndex++);
					sw.WriteLine("]);");
					// getValuesString escapes a String value, so a delimiter in it does not split
					// it; it is unescaped here.
					if(col.SearchLanguageDataType == "String")
					{
						sw.Write("\t\tif (");
						sw.Write(col.CodeVariableName);
						sw.WriteLine(" != null) {");
						sw.Write("\t\t\t");
						sw.Write(col.CodeVariableName);
						sw.Write(" = ");
						sw.Write(col.CodeVariableName);
						// The "~1" replacement must run before "~0". The value "~1" is escaped as
						// "~01". In this order it decodes back to "~1", but reversing the
						// replacements would give "_".
						sw.WriteLine(".replace(\"~1\", VALUE_DELIMITER).replace(\"~0\", \"~\");");
						sw.WriteLine("\t\t}");
					}
				}
			}
			sw.WriteLine("\t}");
			sw.WriteLine("\t\t");
			// Match All Property
			sw.WriteLine("\tpublic boolean getMatchAll()");
			sw.WriteLine("\t{");
			sw.WriteLine("\t\treturn matchAll;");
			sw.WriteLine("\t}");
			sw.WriteLine("\tpublic void setMatchAll(boolean matchAll)");
			sw.WriteLine("\t{");
			sw.WriteLine("\t\tthis.matchAll = matchAll;");
			sw.WriteLine("\t}");
			sw.WriteLine("\t");
			// Value Properties
			foreach(TableColumn col in model.Table.Columns)
			{
				if(col.SearchTypeId != 0)
				{
					sw.WriteLine("\t");
					sw.Write("\tpublic ");
					sw.Write(col.SearchLanguageDataType);
					sw.Write(" get");
					sw.Write(col.CodePropertyName);
					sw.WriteLine("()");
					sw.WriteLine("\t{");
					sw.Write("\t\treturn ");
					sw.Write(col.CodeVariableName);
					sw.WriteLine(";");
					sw.WriteLine("\t}");
					sw.Write("\tpublic void set");
					sw.Write(col.CodePropertyName);
					sw.Write("(");
					sw.Write(col.SearchLanguageDataType);
					sw.Write(" ");
					sw.Write(col.CodeVariableName);
					sw.WriteLine(")");
					sw.WriteLine("\t{");
					sw.Write("\t\tthis.");
					sw.Write(col.CodeVariableName);
					sw.Write(" = ");
					sw.Write(col.CodeVariableName);
					sw.WriteLine(";");
					sw.WriteLine("\t}");
					sw.WriteLine();
				}
			}
			// getValuesString()
			sw.WriteLine("\t");
			sw.WriteLine("\tpublic String getValuesString()");
			sw.WriteLine("\t{");
			sw.WriteLine("\t\tStringBuffer values = new StringBuffer();");
			sw.WriteLine("\t\t\t\t");
			sw.WriteLine("\t\tvalues.append(matchAll);");
			foreach(TableColumn col in model.Table.Columns)
			{
				if(col.SearchTypeId != 0)
				{
					// Only types that JavaHelper reports as nullable get a null guard. For a null
					// value, the delimiter is still appended, so the slot stays empty and later
					// token indexes do not shift.
					bool nullable = JavaHelper.IsNullableType(col.SearchLanguageDataType);
					sw.WriteLine();
					sw.WriteLine("\t\tvalues.append(VALUE_DELIMITER);");
					if(nullable)
					{
						sw.Write("\t\tif (");
						sw.Write(col.CodeVariableName);
						sw.WriteLine(" != null) {");
					}
					sw.Write("\t\t\tvalues.append(");
					sw.Write(col.CodeVariableName);
					// A String value is escaped, "~" as "~0" and the delimiter as "~1", so that a
					// delimiter in it does not split it.
					if(col.SearchLanguageDataType == "String")
					{
						// "~" is escaped before the delimiter, so the "~" in each new "~1" is not
						// escaped again. For example, "a_b~" becomes "a~1b~0".
						sw.Write(".replace(\"~\", \"~0\").replace(VALUE_DELIMITER, \"~1\")");
					}
					sw.WriteLine(");");
					if(nullable)
					{
						sw.WriteLine("\t\t}");
					}
				}
			}
			sw.WriteLine("\t\t");
			sw.WriteLine("\t\treturn values.toString();");
			sw.WriteLine("\t}");
			sw.WriteLine("\t\t");
			sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
			sw.WriteLine("}");
		}
      finally
      {
        // The writer is closed, and so flushed, even if generation throws partway through.
        sw.Close();
      }
		}
	}
}
