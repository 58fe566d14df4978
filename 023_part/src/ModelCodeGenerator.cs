/*
 * Writes a C# model class for one table to outputFilePath, replacing any file already there.
 * Custom code sections are read from the old file first and stored on app, which is then passed to
 * each WriteUserCodeSection call as the new file is written. The generated class keeps every
 * column in one nested struct and exposes each through a property. It implements IEditableObject
 * by keeping a struct copy as a backup. For tables whose key has more than one field, it also gets
 * a delimited CombinedKey property and a constructor that parses that key back.
 */
using System;
using System.Text;
using SourceCutter.Generators;
using SourceCutter.Models;
using System.ComponentModel;

public class ModelCodeGenerator : IModelCodeGenerator
{

    public void generateCode(ModelParams model, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This read must come before the StreamWriter below opens the same path, because that
        // constructor overwrites the file and the custom sections would be lost.
        app.ExistingUserCodeSections = SourceCutter.FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);


        // The finally block closes the writer even if a write throws, which leaves a partly
        // written file on disk.
        System.IO.StreamWriter file = new System.IO.StreamWriter(outputFilePath);

        try
        {
            file.WriteLine("using System;");
            file.WriteLine("using IxlaZo.Common;");
            file.WriteLine("using System.ComponentModel;");
            file.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
            file.WriteLine("");

            // The namespace brace is only opened when model.Namespace is set, and the closing
            // brace near the end uses the same test, so the braces stay balanced.
            if (model.Namespace != null)
            {
                file.Write("namespace ");
                file.WriteLine(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null));
                file.WriteLine("{");
            }
            file.Write("	public class ");
            file.Write(model.ClassName);
            file.WriteLine(" : IEditableObject");
            file.WriteLine("	{");
            file.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
#region default constructors
            // KEY_DELIMITER is only emitted for multi-field keys, and its two users (the
            // combinedKey constructor and CombinedKey) sit behind the same test.
            if (!model.Table.IsSingleFieldKey)
            {
                file.WriteLine("		private const char KEY_DELIMITER = '_';");
                file.WriteLine("		");
            }

            // Because the data is a struct, the generated assignments between it and backupData
            // copy every field. BeginEdit and CancelEdit depend on this to snapshot and restore
            // values.
            file.Write("		struct ");
            file.Write(model.ClassName);
            file.WriteLine("Data");
            file.WriteLine("		{");
            foreach (TableColumn dataField in model.Table.Columns)
            {
                file.Write("			internal ");
                file.Write(dataField.LanguageDataType);
                file.Write(" ");
                file.Write(dataField.CodeVariableName);
                file.WriteLine(";");
            }
            file.WriteLine("		}");
            file.WriteLine(""); 
            file.Write("		private ");
            file.Write(model.ClassName);
            file.Write("Data ");
            file.Write(model.InstanceVariableName);
            file.WriteLine("Data;");

            file.Write("		private ");
            file.Write(model.ClassName);
            file.WriteLine("Data backupData;");
            file.WriteLine("		private bool inTransaction = false;");
            file.WriteLine("");
            file.Write("		public ");
            file.Write(model.ClassName);
            file.WriteLine("()");
            file.WriteLine("		{");
            file.Write("			this.");
            file.Write(model.InstanceVariableName);
            file.Write("Data = new ");
            file.Write(model.ClassName);
            file.WriteLine("Data();");
            file.WriteLine("		}");
            // This constructor is the inverse of CombinedKey and reads the key fields in the same
            // column order.
            if(!model.Table.IsSingleFieldKey)
            {
                file.WriteLine("	");
                file.Write("		public ");
                file.Write(model.ClassName);
                file.WriteLine("(String combinedKey)");
                file.WriteLine("		{");
                file.Write("			this.");
                file.Write(model.InstanceVariableName);
                file.Write("Data = new ");
                file.Write(model.ClassName);
                file.WriteLine("Data();");

                file.WriteLine("			String[] paramValues;");
                // A String key value comes escaped by CombinedKey, so a '_' in it does not split
                // it; it is unescaped below.
                file.WriteLine("			paramValues= combinedKey.Split(KEY_DELIMITER);");
                file.WriteLine("");

                // keyNum counts only primary key fields, so with key columns A (int) then B
                // (String), A reads paramValues[0] and B reads paramValues[1], matching their
                // order in CombinedKey.
                int keyNum = 0;
			
                foreach (TableColumn dataField in model.Table.Columns)
                {
                    if (dataField.IsPrimaryKeyField)
                    {
                        file.Write("			this.");
                        file.Write(model.InstanceVariableName);
                        file.Write("Data.");
                        file.Write(dataField.CodeVariableName);
                        file.Write(" = ");						
                        //Grab the various data types using a string
                        string paramValue = "paramValues[" + keyNum++ + "]";
                        // "~1" must be undone before "~0". For example, the original text "~1" is
                        // escaped to "~01", and this order gives back "~1". Undoing "~0" first
                        // would turn it into "~1" and then "_", which is wrong.
                        file.Write(DotNetHelper.getTypeFromString(dataField.LanguageDataType, dataField.LanguageDataType == "String"
                            ? paramValue + ".Replace(\"~1\", KEY_DELIMITER.ToString()).Replace(\"~0\", \"~\")" : paramValue));
                        file.WriteLine(";");
                    }
                }
                file.WriteLine("		}");
            }
#endregion
            // Each property reads and writes its field of the data struct directly, so edits
            // between BeginEdit and EndEdit change only that struct.
            foreach (TableColumn dataField in model.Table.Columns)
            {
                file.WriteLine("");
                file.Write("		public ");
                file.Write(dataField.LanguageDataType);
                file.Write(" ");
                file.WriteLine(dataField.CodePropertyName);
                file.WriteLine("		{");
                file.WriteLine("			get");
                file.WriteLine("			{");
                file.Write("				return this.");
                file.Write(model.InstanceVariableName);
                file.Write("Data.");
                file.Write(dataField.CodeVariableName);
                file.WriteLine(";");
                file.WriteLine("			}");
                file.WriteLine("			set");
                file.WriteLine("			{");
                file.Write("				this.");
                file.Write(model.InstanceVariableName);
                file.Write("Data.");
                file.Write(dataField.CodeVariableName);
                file.WriteLine(" = value;");
                file.WriteLine("			}");
                file.WriteLine("		}");
            }

            if(!model.Table.IsSingleFieldKey)
            {
                file.WriteLine("		");
                file.WriteLine("		public String CombinedKey");
                file.WriteLine("		{");
                file.WriteLine("			get");
                file.WriteLine("			{");
                // firstPass puts KEY_DELIMITER only between key fields. For A (int) and B (String)
                // the emitted expression is A.ToString() + KEY_DELIMITER + B with its escaping
                // applied.
                bool firstPass = true;
                StringBuilder returnString = new StringBuilder();

                foreach (TableColumn dataField in model.Table.Columns)
                {
                    if (dataField.IsPrimaryKeyField)
                    {
                        // A String value is escaped, "~" as "~0" and the delimiter as "~1", so
                        // that a delimiter in it does not split it.
                        string toKeyText = dataField.LanguageDataType == "String"
                            ? ".Replace(\"~\", \"~0\").Replace(KEY_DELIMITER.ToString(), \"~1\")" : ".ToString()";
                        if (firstPass)
                        {
                            returnString.Append("" + "this." + model.InstanceVariableName + "Data." + dataField.CodeVariableName + toKeyText);
                            firstPass = false;
                        }
                        else
                        {
                            returnString.Append(" + KEY_DELIMITER + " + "this." + model.InstanceVariableName + "Data." + dataField.CodeVariableName + toKeyText);
                        }
                    }
                }
                file.Write("				return ");
                file.Write(returnString.ToString());
                file.WriteLine(";		");

                file.WriteLine("			}");
                file.WriteLine("		}");
            }
            file.WriteLine("");
            // A second BeginEdit during an edit does nothing, so the first snapshot is kept.
            file.WriteLine("		public void BeginEdit()");
            file.WriteLine("		{");
            file.WriteLine("			if (!inTransaction)");
            file.WriteLine("			{");
            file.Write("				this.backupData = ");
            file.Write(model.InstanceVariableName);
            file.WriteLine("Data;");
            file.WriteLine("				inTransaction = true;");
            file.WriteLine("			}");
            file.WriteLine("        	}");

            file.WriteLine("");
            // CancelEdit puts the snapshot back, and it does nothing when no edit is in progress.
            file.WriteLine("		public void CancelEdit()");
            file.WriteLine("		{");
            file.WriteLine("			if (inTransaction)");
            file.WriteLine("			{");

            file.Write("				this.");
            file.Write(model.InstanceVariableName);
            file.WriteLine("Data = backupData;");
            file.WriteLine("				inTransaction = false;");
            file.WriteLine("			}");
            file.WriteLine("		}");

            file.WriteLine("");
            // EndEdit keeps the current values and drops the snapshot by resetting backupData to
            // an empty struct.
            file.WriteLine("		public void EndEdit()");
            file.WriteLine("		{");
            file.WriteLine("			if (inTransaction)");
            file.WriteLine("			{");

            file.Write("				backupData = new ");
            file.Write(model.ClassName);
            file.WriteLine("Data();");
            file.WriteLine("				inTransaction = false;");
            file.WriteLine("			}");
            file.WriteLine("		}");
            file.WriteLine("");
            // The custom code section is written last inside the class, just before its closing
            // brace.
            file.WriteLine(SourceCutter.FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));

            file.WriteLine("	}");
            if (model.Namespace != null) file.WriteLine("}");
        }
        finally
        {
            file.Close();
        }
    }
}
