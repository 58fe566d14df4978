using System;
using System.IO;
using System.Text;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;


public class ModelCodeGenerator : SourceCutter.Generators.IModelCodeGenerator
{

	/// <summary>
	/// Writes one Java class per table: fields, getters and setters, a no-argument constructor and,
	/// for composite keys only, a combined-key constructor and getCombinedKey().
	/// </summary>
	public void generateCode(ModelParams model, String outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
       // Set user code so that all user code from an existing file
	   // is not erased, and code generators are able to reference it.
	   app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
		
		StreamWriter file = new StreamWriter (outputFilePath);
		try
		{

		file.Write("package ");
		file.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null));
		file.WriteLine(";");
		file.WriteLine("");

		file.WriteLine("import java.util.*;");
		file.WriteLine("import java.math.*;");
		// User sections are written at fixed points so that the next run can find and carry them
		// over again.
		file.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
		file.WriteLine("");
				
		file.WriteLine("/**");    
        file.Write(" * Lightweight model class used to represent ");
        file.Write(model.ClassName);
		file.WriteLine(" objects.");    

		file.WriteLine(" * The model is \"layer\" independent, so it may be used as a loose communication");    
		file.WriteLine(" * mechanism between different layers of the application.  For instance "); 
		file.WriteLine(" * presentation layer logic and data access layer logic may use the same model");
		file.WriteLine(" * class, without knowing about any implementation details of one another.");
		file.WriteLine(" */");

		file.Write("public class ");
		file.Write(model.ClassName);
		file.WriteLine(" {");

		file.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
		
		// Write private key delimiter for serialization support. 
		//
		if (!model.Table.IsSingleFieldKey)
		{
			file.WriteLine("	private final static String KEY_DELIMITER = \"_\";	");
		}
		
		
		file.WriteLine("");
		foreach (TableColumn col in model.Table.Columns)
		{
			file.Write("	private ");
			file.Write(col.LanguageDataType);
			file.Write(" ");
			file.Write(col.CodeVariableName);
			file.WriteLine(";");
		}
		
		file.WriteLine("");
		file.WriteLine("	/**");    
		file.WriteLine("	 * Constructor.");    
		file.WriteLine("	 */");
		file.Write("	public ");
		file.Write(model.ClassName);
		file.WriteLine("() {");
		file.WriteLine("	}");
		
		if (!model.Table.IsSingleFieldKey)
		{
			file.WriteLine("	");
			file.WriteLine("	/**");    
			file.WriteLine("	 * Constructor.");    
			file.WriteLine("	 * @param combinedKey Delimited String from which primary key values are ");    
			file.WriteLine("	 * parsed.");    
			file.WriteLine("	 */");
			file.Write("	public ");
			file.Write(model.ClassName);
			file.WriteLine("(String combinedKey) {");
			// split with a negative limit keeps empty values, which StringTokenizer would skip.
			file.WriteLine("		String[] keyValues = combinedKey.split(KEY_DELIMITER, -1);");
			file.WriteLine("");
		
			// Values are read in column order of key fields, so this loop must walk columns in the
			// same order as getCombinedKey builds them.
			int keyIndex = 0;
			foreach (TableColumn col in model.Table.Columns)
			{
				if (col.IsPrimaryKeyField)
				{
					file.Write("		");
					file.Write(col.CodeVariableName);
					file.Write(" = ");
					// Each value is converted to the field's Java type. A String value is unescaped:
					// getCombinedKey writes its "~" as "~0" and its delimiter as "~1".
					string keyValue = "keyValues[" + keyIndex++ + "]";
					file.Write(JavaHelper.GetTypeFromString(col.LanguageDataType, col.LanguageDataType == "String"
						? keyValue + ".replace(\"~1\", KEY_DELIMITER).replace(\"~0\", \"~\")" : keyValue));
					file.WriteLine(";");
				}
			}
			
			
			file.WriteLine("	}");
		}
		
		foreach (TableColumn col in model.Table.Columns)
		{
			file.WriteLine("");
			file.WriteLine("	/**");    
			file.Write("	 * Accessor for ");
			file.Write(col.CodePropertyName);
			file.WriteLine(" property.");    
			file.Write("	 * @return ");
			file.Write(col.CodePropertyName);
			file.WriteLine(" value.");    
			file.WriteLine("	 */");
			file.Write("	public ");
			file.Write(col.LanguageDataType);
			file.Write(" get");
			file.Write(col.CodePropertyName);
			file.WriteLine("() {");
			file.Write("		return ");
			file.Write(col.CodeVariableName);
			file.WriteLine(";");
			file.WriteLine("	}");

			file.WriteLine("	/**");    
			file.Write("	 * Mutator for ");
			file.Write(col.CodePropertyName);
			file.WriteLine(" property.");
			file.Write("	 * @param ");
			file.Write(col.CodeVariableName);
			file.WriteLine(" New value.");    
			file.WriteLine("	 */");
			file.Write("	public void set");
			file.Write(col.CodePropertyName);
			file.Write("(");
			file.Write(col.LanguageDataType);
			file.Write(" ");
			file.Write(col.CodeVariableName);
			file.WriteLine(") {");
			file.Write("		this.");
			file.Write(col.CodeVariableName);
			file.Write(" = ");
			file.Write(col.CodeVariableName);
			file.WriteLine(";");
			file.WriteLine("	}");
		}

		if (!model.Table.IsSingleFieldKey)
		{
			file.WriteLine("	");
			file.WriteLine("	/**");    
			file.WriteLine("	 * Returns all primary key values concatenated together as a delimited String.");    
			file.WriteLine("	 * This String may be passed to the constructor that accepts a String");
			file.WriteLine("	 * parameter to have the values reparsed into separate properties.");    
			file.WriteLine("	 * @return A delimited String.");    
			file.WriteLine("	 */");
			file.WriteLine("	public String getCombinedKey() {");
			
			// Tracks whether a delimiter is needed before the next key field.
			bool firstField;
			StringBuilder colNames = new StringBuilder();
			firstField = true;
			
		
			foreach (TableColumn col in model.Table.Columns)
			{
				if (col.IsPrimaryKeyField)
				{
					// A String value is escaped, "~" as "~0" and the delimiter as "~1", so that a
					// delimiter in it does not split it.
					string keyValue = col.LanguageDataType == "String"
						? col.CodeVariableName + ".replace(\"~\", \"~0\").replace(KEY_DELIMITER, \"~1\")" : col.CodeVariableName;
					if (firstField)
					{
						colNames.Append(keyValue);
						firstField = false;
					}
					else
					{
						// Joins key fields with the delimiter in column order, e.g. id 5 and code
						// "A_B" give "5_A~1B"; this order must match the parsing constructor.
						colNames.Append(" + KEY_DELIMITER + ");
						colNames.Append(keyValue);
					}
				}
			}
			
			file.Write("		return ");
			file.Write(colNames.ToString());
			file.WriteLine(";		");
			
			file.WriteLine("	}");
		}
		
		file.WriteLine("");		
		file.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
		
		file.WriteLine("}");
		}
		finally
		{
		file.Close();
		}
	}

}
