/*
 * Writes a Java source file for a map class whose keys are a table's primary key and whose values
 * are instances of the model's class. It first reads any user-written code sections from the
 * existing output file into the app, then overwrites that file. It emits the package, the imports,
 * a class extending AbstractMap backed by a HashMap, a copy constructor, entrySet and a typed put.
 * The saved sections are written back at fixed points.
 */
using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

public class DictionaryCodeGenerator : IModelCodeGenerator {

    public void generateCode(SourceCutter.Models.ModelParams model, string outputFilePath, SourceCutter.Models.SourceCutterProject project, SourceCutter.Models.SourceCutterApplication app) {
        // This must run before the StreamWriter is created, because opening the writer truncates
        // the file and the earlier user sections would be lost.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
        StreamWriter stream = new StreamWriter(outputFilePath);

        try {
            string keyType = model.Table.getPrimaryKeyLanguageDataType(model.DatabaseInfo);
            string keyName = model.Table.PrimaryKeyProperty;

            stream.Write("package ");
            stream.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.DictionaryClass.Namespace, null));
            stream.WriteLine(";");
            stream.WriteLine("");
            stream.WriteLine("import java.util.*;");
            stream.Write("import ");
            stream.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, null));
            stream.WriteLine(".*;");
            stream.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
            stream.WriteLine("");
            stream.Write("public class ");
            stream.Write(model.DictionaryClass.ClassName);
            // AbstractMap derives its read operations from entrySet, so the generated class only
            // has to expose the backing HashMap's entries below.
            stream.WriteLine(" extends AbstractMap {");
            stream.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));
            stream.WriteLine("\tprivate HashMap map = new HashMap();");
            stream.WriteLine("");
            stream.Write("    public ");
            stream.Write(model.DictionaryClass.ClassName);
            stream.WriteLine("() {");
            stream.WriteLine("    }");
            stream.WriteLine("");
            stream.Write("    public ");
            stream.Write(model.DictionaryClass.ClassName);
            stream.Write("(");
            stream.Write(model.DictionaryClass.ClassName);
            stream.Write(" ");
            stream.Write(model.DictionaryClass.InstanceVariableName);
            stream.WriteLine(") {");
            // The copy constructor copies every entry of another instance of the same dictionary
            // class into the new map.
            stream.Write("        map.putAll(");
            stream.Write(model.DictionaryClass.InstanceVariableName);
            stream.WriteLine(");");
            stream.WriteLine("    }");
            stream.WriteLine("");
            stream.WriteLine("    public Set entrySet() {");
            stream.WriteLine("        return map.entrySet();");
            stream.WriteLine("    }");
            stream.WriteLine("");
            stream.Write("    public void put(");
            // Java collections cannot hold primitive keys, so a primitive key type is replaced by
            // its boxed type in the put signature.
            stream.Write(JavaHelper.ObjectBoxedType(keyType));
            stream.Write(" ");
            stream.Write(keyName);
            stream.Write(", ");
            stream.Write(model.ClassName);
            stream.Write(" ");
            stream.Write(model.InstanceVariableName);
            stream.WriteLine(") {");
            stream.Write("        map.put(");
            stream.Write(keyName);
            stream.Write(", ");
            stream.Write(model.InstanceVariableName);
            stream.WriteLine(");");
            stream.WriteLine("    }");
            stream.WriteLine("");

            stream.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
            stream.WriteLine("}");

        } finally {
            // Closing in finally flushes the output and releases the file even when generation
            // throws.
            stream.Close();
        }
    }

}
