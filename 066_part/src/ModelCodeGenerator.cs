/*
 * Writes a VB.NET model class for one table to outputFilePath: a Values structure with one field
 * per column, a property per column over that structure, and IEditableObject methods that snapshot
 * and restore it. The user code sections already in the file are read into app before the file is
 * reopened for writing, and app is passed to each marked section written later. For a table whose
 * key is not a single field, it also emits a delimiter constant, a constructor that parses a
 * combined key and a CombinedKey property that builds one. Those two must agree on column order
 * and escaping.
 */
using System;
using System.Text;
using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

public class ModelCodeGenerator : IModelCodeGenerator 
{
	#region IModelCodeGenerator Members

	public void generateCode(ModelParams model, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
		// This must run before the StreamWriter is created, because that constructor overwrites
		// the file and the existing sections would be lost.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
		StreamWriter sw = new StreamWriter(outputFilePath);

		// The finally block closes the writer even if a write throws.
		try
		{
			sw.WriteLine("Imports IxlaZo.Common");
			sw.WriteLine("Imports System.ComponentModel");
	
			sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
			sw.WriteLine("");
	
			// With a null namespace no Namespace block is opened, and the matching check near the
			// end emits no End Namespace.
			if(model.Namespace != null)
			{
				sw.Write("Namespace ");
				sw.WriteLine(model.Namespace);
			}
	
			sw.Write("\tPublic Class ");
			sw.WriteLine(model.ClassName);
			sw.WriteLine("\t\tImplements IEditableObject");
			sw.WriteLine("");
	
			sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
	
			if(!model.Table.IsSingleFieldKey)
			{
				sw.WriteLine("\t\tPrivate Const KEY_DELIMITER As String = \"_\"");
				sw.WriteLine("\t\t");
			}
	
			// A VB Structure is a value type, so the plain assignment in the generated BeginEdit
			// copies the values rather than sharing them.
			sw.Write("\t\tStructure ");
			sw.Write(model.ClassName);
			sw.WriteLine("Values");
			foreach(TableColumn column in model.Table.Columns)
			{
				sw.Write("\t\t\tFriend ");
				sw.Write(column.CodeVariableName);
				sw.Write(" As ");
				sw.WriteLine(column.LanguageDataType);
			}
			sw.WriteLine("\t\tEnd Structure");
			sw.WriteLine("");
	
			sw.Write("\t\tPrivate ");
			sw.Write(model.InstanceVariableName);
			sw.Write("Data As ");
			sw.Write(model.ClassName);
			sw.WriteLine("Values");

			sw.Write("\t\tPrivate backupData As ");
			sw.Write(model.ClassName);
			sw.WriteLine("Values");

			sw.WriteLine("\t\tPrivate inTransaction As Boolean = False");
			sw.WriteLine("");
	
			sw.WriteLine("\t\tPublic Sub New()");
			sw.Write("\t\t\tMe.");
			sw.Write(model.InstanceVariableName);
			sw.Write("Data = New ");
			sw.Write(model.ClassName);
			sw.WriteLine("Values");
			sw.WriteLine("\t\tEnd Sub");
	
			if(!model.Table.IsSingleFieldKey)
			{
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\tPublic Sub New(combinedKey As String)");
				sw.Write("\t\t\tMe.");
				sw.Write(model.InstanceVariableName);
				sw.Write("Data = New ");
				sw.Write(model.ClassName);
				sw.WriteLine("Values");
				sw.WriteLine("\t\t\tDim params() As String");
				// The generated constructor splits on the same delimiter CombinedKey joins with.
				// CombinedKey escapes a String part, so a "_" in it does not split it; it is
				// unescaped below.
				sw.WriteLine("\t\t\tparams = Strings.Split(combinedKey, KEY_DELIMITER)");
				sw.WriteLine("");
	
				// pos counts only key columns, taken in Columns order, so params(i) matches the
				// i-th part joined by CombinedKey, which walks the same list.
				int pos = 0;
				foreach(TableColumn column in model.Table.Columns)
				{
					if(column.IsPrimaryKeyField)
					{
						sw.Write("\t\t\tMe.");
						sw.Write(model.InstanceVariableName);
						sw.Write("Data.");
						sw.Write(column.CodeVariableName);
						sw.Write(" = CType(params(");
						sw.Write(pos++);
						// "~1" is replaced before "~0". Example: the text "~1" is escaped to
						// "~01". Unescaping in this order leaves "~01" unchanged by the first
						// Replace, then gives "~1". The reverse order would first give "~1" and
						// then "_".
						sw.Write(column.LanguageDataType == "String" ? ").Replace(\"~1\", KEY_DELIMITER).Replace(\"~0\", \"~\"), " : "), ");
						sw.Write(column.LanguageDataType);
						sw.WriteLine(")");
					}
				}
				sw.WriteLine("\t\tEnd Sub\t\t");
			}
	
			// Each property reads and writes its column's field inside the Values structure, so
			// the edit methods below cover every column.
			foreach(TableColumn column in model.Table.Columns)
			{
				sw.WriteLine("\t\t");
				sw.Write("\t\tPublic Property ");
				sw.Write(column.CodePropertyName);
				sw.Write("() As ");
				sw.WriteLine(column.LanguageDataType);
				
				sw.WriteLine("\t\t\tGet");
				sw.Write("\t\t\t\tReturn Me.");
				sw.Write(model.InstanceVariableName);
				sw.Write("Data.");
				sw.WriteLine(column.CodeVariableName);
				sw.WriteLine("\t\t\tEnd Get");

				sw.Write("\t\t\tSet(ByVal Value As ");
				sw.Write(column.LanguageDataType);
				sw.WriteLine(")");
				sw.Write("\t\t\t\tMe.");
				sw.Write(model.InstanceVariableName);
				sw.Write("Data.");
				sw.Write(column.CodeVariableName);
				sw.WriteLine(" = Value");
				sw.WriteLine("\t\t\tEnd Set");

				sw.WriteLine("\t\tEnd Property");
			}
	
			if(!model.Table.IsSingleFieldKey)
			{
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\tPublic ReadOnly Property CombinedKey As String");
				sw.WriteLine("\t\t\tGet");
				// The first flag keeps a delimiter from being written before the first key part.
				// Example: key columns OrderId (Integer) 12 and Code (String) "A_B" give
				// "12_A~1B". Splitting that yields "12" and "A~1B", and "A~1B" unescapes back to
				// "A_B".
				bool first = true;
				StringBuilder sb = new StringBuilder();
				foreach(TableColumn column in model.Table.Columns)
				{
					if(column.IsPrimaryKeyField)
					{
						// A String part is escaped, "~" as "~0" and the delimiter as "~1", so that
						// a delimiter in it does not split it.
						string toKeyText = column.LanguageDataType == "String"
							? ".Replace(\"~\", \"~0\").Replace(KEY_DELIMITER, \"~1\")" : ".ToString()";
						if(first)
						{
							sb.Append("Me." + model.InstanceVariableName + "Data." + column.CodeVariableName + toKeyText);
							first = false;
						}
						else
						{
							sb.Append(" & KEY_DELIMITER & Me." + model.InstanceVariableName + "Data." + column.CodeVariableName + toKeyText);
						}
					}
				}

				sw.Write("\t\t\t\tReturn ");
				sw.Write(sb.ToString());
				sw.WriteLine("\t\t");
				sw.WriteLine("\t\t\tEnd Get");
				sw.WriteLine("\t\tEnd Property");
			}

			sw.WriteLine("");
			// The generated BeginEdit takes its snapshot only when no edit is open, so a nested
			// call keeps the first snapshot.
			sw.WriteLine("\t\tPublic Sub BeginEdit() Implements System.ComponentModel.IEditableObject.BeginEdit");
			sw.WriteLine("\t\t\tIf Not inTransaction Then");
			sw.Write("\t\t\t\tMe.backupData = ");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine("Data");
			sw.WriteLine("\t\t\t\tinTransaction = True");
			sw.WriteLine("\t\t\tEnd If");
			sw.WriteLine("        \tEnd Sub");
			sw.WriteLine("");

			// The generated CancelEdit copies the snapshot back over the current values and closes
			// the edit. Outside an edit it does nothing.
			sw.WriteLine("\t        Public Sub CancelEdit() Implements System.ComponentModel.IEditableObject.CancelEdit");
			sw.WriteLine("\t\t\tIf inTransaction Then");
			sw.Write("\t\t\t\tMe.");
			sw.Write(model.InstanceVariableName);
			sw.WriteLine("Data = backupData");
			sw.WriteLine("\t\t\t\tinTransaction = False");
			sw.WriteLine("\t\t\tEnd If");
			sw.WriteLine("        \tEnd Sub");
			sw.WriteLine("");

			// The generated EndEdit keeps the current values and replaces the snapshot with a
			// fresh Values.
			sw.WriteLine("\t        Public Sub EndEdit() Implements System.ComponentModel.IEditableObject.EndEdit");
			sw.WriteLine("\t\t\tIf inTransaction Then");
			sw.Write("\t\t\t\tbackupData = New ");
			sw.Write(model.ClassName);
			sw.WriteLine("Values");
			sw.WriteLine("\t\t\t\tinTransaction = False");
			sw.WriteLine("\t\t\tEnd If");
			sw.WriteLine("        \tEnd Sub");
			sw.WriteLine("");

			// The custom code section is written inside the class, before End Class.
			sw.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
			
			sw.WriteLine("\tEnd Class");

			if(model.Namespace != null)
			{
				sw.WriteLine("End Namespace");
			}
		}
		finally
		{
			// Closing the writer flushes any buffered text to the file.
			sw.Close();
		}
	}
	#endregion
}
