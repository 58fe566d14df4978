/*
 * Writes the source of a VB.NET search-criteria class for one table model to the output file. It
 * first reads back any user code sections already in that file, so FileHelper.WriteUserCodeSection
 * can emit them again. It then writes, in order, the imports, an optional namespace, a private
 * field and a property for each column with a nonzero SearchTypeId, a constructor that parses a
 * delimited string, and a read-only ValuesString property that builds that string. The parsing
 * constructor and ValuesString must visit the columns in the same order with the same filter,
 * because a value's position in the string is what ties it to its field.
 */
using System;
using System.IO;
using System.Text;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

public class SearchModelCodeGenerator : IModelCodeGenerator
{
	public void generateCode(ModelParams model, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
		//keep track of existing user code owners in this file
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

		// The user sections must be read before this writer is created, since opening a
		// StreamWriter on a path overwrites the existing file.
		StreamWriter outFile = new StreamWriter(outputFilePath);
		try
		{
			outFile.WriteLine("Imports IxlaZo.Common");
			outFile.WriteLine("Imports System.Text");
			outFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
			outFile.WriteLine("");

			// A null namespace leaves out both the Namespace line here and the matching End
			// Namespace at the end.
			if (model.SearchClass.Namespace != null)
			{
				outFile.Write("Namespace ");
				outFile.WriteLine(model.SearchClass.Namespace);
			}

			// start src
			outFile.Write("	Public Class ");
			outFile.WriteLine(model.SearchClass.ClassName);
			outFile.WriteLine("");

			//
			// private variables
			//
			outFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
			outFile.WriteLine("		Private Const VALUE_DELIMITER As String = \"_\"");
			outFile.WriteLine("		Private _matchAll As Boolean = True");
			foreach (TableColumn col in model.Table.Columns)
			{
				// Only columns with a nonzero SearchTypeId get a field, and the three loops below
				// use the same test, so the fields, constructor assignments, properties and string
				// positions stay aligned.
				if (col.SearchTypeId != 0)
				{
					outFile.Write("		Private _");
					outFile.Write(col.CodeVariableName);
					outFile.Write(" As ");
					outFile.WriteLine(col.SearchLanguageDataType);
				}
			}
			outFile.WriteLine("");

			//
			// constructors
			//
			outFile.WriteLine("		Public Sub New()");
			outFile.WriteLine("		End Sub");
			outFile.WriteLine("");

			outFile.WriteLine("		Public Sub New(valuesString As String)");
			outFile.WriteLine("			Dim params() As String");
			outFile.WriteLine("			params = StringHelper.Split(valuesString, VALUE_DELIMITER.ToCharArray())");
			outFile.WriteLine("");
			// Element 0 always holds the match-all flag, because ValuesString appends _matchAll
			// before any column value.
			outFile.WriteLine("			_matchAll = Boolean.Parse(params(0))");
			// Only included columns advance the index; with columns A (SearchTypeId 0), B and C,
			// the generated code reads B from params(1) and C from params(2).
			int valueIndex = 1;
			foreach (TableColumn col in model.Table.Columns)
			{
				if (col.SearchTypeId != 0)
				{
					outFile.Write("			_");
					outFile.Write(col.CodeVariableName);
					outFile.Write(" = ");
					// ValuesString escapes a String value, so a delimiter in it does not split it.
					// It is unescaped by Replace, which returns Nothing for an empty value.
					string param = "params(" + (valueIndex++) + ")";
					// The two Replace calls undo the escaping in ValuesString in reverse order:
					// "a~0~1b" first becomes "a~0_b" and then "a~_b".
					outFile.WriteLine(DotNetHelper.getTypeFromString(col.SearchLanguageDataType, col.SearchLanguageDataType == "String"
						? "Replace(Replace(" + param + ", \"~1\", VALUE_DELIMITER), \"~0\", \"~\")" : param));
				}
			}

			outFile.WriteLine("		End Sub");
			outFile.WriteLine("		");

			//
			// properties/fields
			//
			
			// match all flag
			outFile.WriteLine("		Public Property MatchAll As Boolean");
			outFile.WriteLine("			Get");
			outFile.WriteLine("				return _matchAll");
			outFile.WriteLine("			End Get");
			outFile.WriteLine("			Set(ByVal Value As Boolean)");
			outFile.WriteLine("				_matchAll = Value");
			outFile.WriteLine("			End Set");
			outFile.WriteLine("		End Property");
			outFile.WriteLine("");
			
			// other columns
			foreach (TableColumn col in model.Table.Columns)
			{
				// Each property reads and writes the underscored field declared above under the
				// same CodeVariableName.
				if (col.SearchTypeId != 0)
				{
					outFile.Write("		Public Property ");
					outFile.Write(col.CodePropertyName);
					outFile.Write("() As ");
					outFile.WriteLine(col.SearchLanguageDataType);
					outFile.WriteLine("			Get");
					outFile.Write("				Return _");
					outFile.WriteLine(col.CodeVariableName);
					outFile.WriteLine("			End Get");
					outFile.Write("			Set(ByVal Value As ");
					outFile.Write(col.SearchLanguageDataType);
					outFile.WriteLine(")");
					outFile.Write("				_");
					outFile.Write(col.CodeVariableName);
					outFile.WriteLine(" = Value");
					outFile.WriteLine("			End Set");
					outFile.WriteLine("		End Property");
				}
			}
			outFile.WriteLine("	");

			outFile.WriteLine("		Public ReadOnly Property ValuesString As String");
			outFile.WriteLine("			Get");
			outFile.WriteLine("				Dim values As New StringBuilder");
			outFile.WriteLine("				");
			// _matchAll is appended as True or False, which Boolean.Parse in the constructor reads
			// back.
			outFile.WriteLine("				values.Append(_matchAll)");
			foreach (TableColumn col in model.Table.Columns)
			{
				if (col.SearchTypeId != 0)
				{
					outFile.WriteLine("");
					// The delimiter is written outside the Nothing check, so a column left as
					// Nothing still takes its position, holding an empty value, and later columns
					// keep their indexes.
					outFile.WriteLine("				values.Append(VALUE_DELIMITER)");

					string searchLanguageDataType = col.SearchLanguageDataType;
					
					// non-nullable type:
					//	-append to string
					//nullable type:
					//	-if not nothing, append to string
					bool isNullableType = DotNetHelper.IsNullableType(searchLanguageDataType);
					// Nullable fields are appended only when they are set.
					if (isNullableType)
					{
						outFile.Write("				If Not _");
						outFile.Write(col.CodeVariableName);
						outFile.WriteLine(" Is Nothing Then");
					}

					outFile.Write("					values.Append(");
					// A String value is escaped, "~" as "~0" and the delimiter as "~1", so that a
					// delimiter in it does not split it.
					outFile.Write("_" + col.CodeVariableName + (searchLanguageDataType == "String"
						? ".Replace(\"~\", \"~0\").Replace(VALUE_DELIMITER, \"~1\")" : ".ToString()"));

					outFile.WriteLine(")");

					if (isNullableType)
					{
						outFile.WriteLine("				End If");
					}
				}
			}
			outFile.WriteLine("			");
			outFile.WriteLine("				Return values.ToString()		");
			outFile.WriteLine("			End Get");
			outFile.WriteLine("		End Property");

			// Custom code found in the old file is written back here, just before End Class.
			outFile.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
			outFile.WriteLine("");

			// end of the type
			outFile.WriteLine("	End Class");
			// end of the namespace in current file if in a namespace
			if (model.SearchClass.Namespace != null) outFile.WriteLine("End Namespace");
		}
		finally
		{
			//close the output file
			outFile.Close();
		}
	}
}
