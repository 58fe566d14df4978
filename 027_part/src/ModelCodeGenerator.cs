/*
 * Generates a Visual Basic model class for a database table and writes it to outputFilePath, with
 * one private field and one property per column. Any user code sections already in the file are
 * read first and written back at fixed points. A table with a multi-column key also gets a
 * constructor that takes a combined key string and a read-only CombinedKey property. These two
 * must build and parse the key with the same column order and escaping, because each reverses the
 * other.
 */
using System;
using System.IO;
using System.Text;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

public class ModelCodeGenerator : IModelCodeGenerator
{
    public void generateCode(ModelParams model, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This must run before the StreamWriter is created, because StreamWriter(path) overwrites
        // an existing file and the user sections would otherwise be lost.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

        StreamWriter writer = new StreamWriter(outputFilePath);
        try
        {

            writer.WriteLine("Imports IxlaZo.Common");
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
            writer.WriteLine("");

            // With no namespace the class is written at top level, and the matching End Namespace
            // is skipped at the end of the method too.
            if (model.Namespace != null)
            {
                writer.Write("Namespace ");
                writer.WriteLine(model.Namespace);
            }

            writer.Write("\tPublic Class ");
            writer.WriteLine(model.ClassName);

            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));

            // The delimiter constant is emitted only for multi-column keys, where the generated
            // constructor and the CombinedKey property both refer to it.
            if (!model.Table.IsSingleFieldKey)
            {
                writer.WriteLine("\t\tPrivate Const KEY_DELIMITER As String = \"_\"");
                writer.WriteLine("\t\t");
            }

            // Each field is named "_" plus CodeVariableName, and the generated properties and
            // constructor refer to them by that same name.
            foreach (TableColumn column in model.Table.Columns)
            {
                writer.Write("\t\tPrivate _");
                writer.Write(column.CodeVariableName);
                writer.Write(" As ");
                writer.WriteLine(column.LanguageDataType);
            }

            writer.WriteLine("");
            writer.WriteLine("\t\tPublic Sub New()");
            writer.WriteLine("\t\tEnd Sub");

            if (!model.Table.IsSingleFieldKey)
            {
                writer.WriteLine("\t\t");
                writer.WriteLine("\t\tPublic Sub New(combinedKey As String)");
                writer.WriteLine("\t\t\tDim params() As String");
                writer.WriteLine("\t\t\tparams = Strings.Split(combinedKey, KEY_DELIMITER)");
                writer.WriteLine("");

                // Key parts are matched to columns by position, so this counter depends on
                // iterating Columns in the same order as the CombinedKey loop below.
                int pkParamIndex = 0;
                foreach (TableColumn column in model.Table.Columns)
                {
                    if (column.IsPrimaryKeyField)
                    {
                        writer.Write("\t\t\t_");
                        writer.Write(column.CodeVariableName);
                        writer.Write(" = CType(params(");
                        writer.Write(pkParamIndex++);
                        // CombinedKey escapes a String part, so a "_" in it does not split it;
                        // it is unescaped here.
                        writer.Write(column.LanguageDataType == "String" ? ").Replace(\"~1\", KEY_DELIMITER).Replace(\"~0\", \"~\"), " : "), ");
                        writer.Write(column.LanguageDataType);
                        writer.WriteLine(")");
                    }
                }

                writer.WriteLine("\t\tEnd Sub\t\t");
            }

            foreach (TableColumn column in model.Table.Columns)
            {
                writer.WriteLine("\t\t");
                writer.Write("\t\tPublic Property ");
                writer.Write(column.CodePropertyName);
                writer.Write("() As ");
                writer.WriteLine(column.LanguageDataType);
                writer.WriteLine("\t\t\tGet");
                writer.Write("\t\t\t\tReturn _");
                writer.WriteLine(column.CodeVariableName);
                writer.WriteLine("\t\t\tEnd Get");
                writer.Write("\t\t\tSet(ByVal Value As ");
                writer.Write(column.LanguageDataType);
                writer.WriteLine(")");
                writer.Write("\t\t\t\t_");
                writer.Write(column.CodeVariableName);
                writer.WriteLine(" = Value");
                writer.WriteLine("\t\t\tEnd Set");
                writer.WriteLine("\t\tEnd Property");
            }

            if (!model.Table.IsSingleFieldKey)
            {
                writer.WriteLine("\t\t");
                writer.WriteLine("\t\tPublic ReadOnly Property CombinedKey As String");
                writer.WriteLine("\t\t\tGet");

                // The first flag keeps a delimiter from being placed before the first key part.
                bool first = true;
                StringBuilder key = new StringBuilder();
                // For example, key columns Id (Integer) and Code (String) give "Return
                // _Id.ToString() & KEY_DELIMITER & _Code.Replace(...)". An Id of 5 with a Code of
                // "a_b~" then produces "5_a~1b~0", which the constructor splits into two parts and
                // unescapes back to "a_b~".
                foreach (TableColumn column in model.Table.Columns)
                {
                    if (column.IsPrimaryKeyField)
                    {
                        // A String part is escaped, "~" as "~0" and the delimiter as "~1", so
                        // that a delimiter in it does not split it.
                        string toKeyText = column.LanguageDataType == "String"
                            ? ".Replace(\"~\", \"~0\").Replace(KEY_DELIMITER, \"~1\")" : ".ToString()";
                        if (first)
                        {
                            key.Append("_" + column.CodeVariableName + toKeyText);
                            first = false;
                        }
                        else
                        {
                            key.Append(" & KEY_DELIMITER & _" + column.CodeVariableName + toKeyText);
                        }
                    }
                }

                writer.Write("\t\t\t\tReturn ");
                writer.Write(key.ToString());
                writer.WriteLine("\t\t");
                writer.WriteLine("\t\t\tEnd Get");
                writer.WriteLine("\t\tEnd Property");
            }

            writer.WriteLine("");
            // Custom code saved from the earlier file is written back here, just before the class
            // is closed.
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
            writer.WriteLine("");

            writer.WriteLine("\tEnd Class");
            if (model.Namespace != null)
            {
                writer.WriteLine("End Namespace");
            }
        }
        finally
        {
            // The writer is closed even when generation throws, which leaves the partly written
            // file on disk.
            writer.Close();
        }
    }
}
