/*
 * Writes the Java source of a typed collection class for one model to outputFilePath, overwriting
 * the file. Before the file is opened, the user-written sections already in it are read into app,
 * and the WriteUserCodeSection calls write them back at fixed points in the regenerated text. The
 * generated class keeps its elements in a private ArrayList, adds typed add, size and iterator
 * methods, and adds Sort overloads that hand the ordering to ClassSorter.
 */
using System;
using System.Collections.Generic;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;
using System.IO;

public class CollectionCodeGenerator : IModelCodeGenerator
{
	public void generateCode(ModelParams model, string outputFilePath, 
		  SourceCutterProject project, SourceCutterApplication app)
	{
        // This must run before the StreamWriter below is created, because creating it overwrites
        // the file and would lose the user sections that have to be carried over.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

        StreamWriter writer = new StreamWriter(outputFilePath);

        try
        {
            writer.Write("package ");
            // The package name is built from the project's default namespace plus the collection
            // class's own namespace.
            writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.CollectionClass.Namespace));
            writer.WriteLine(";");
            writer.WriteLine("");

            writer.WriteLine("import java.util.*;");
            writer.WriteLine("import com.ixlazo.util.*;");
            writer.Write("import ");
            // A wildcard import of the model's package lets the generated code refer to the
            // element type by its plain class name.
            writer.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace));
            writer.WriteLine(".*;");
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Imports", model.ProgrammingLanguage, app));
            writer.WriteLine("");

            writer.Write("public class ");
            writer.Write(model.CollectionClass.ClassName);
            // AbstractCollection needs only size and iterator from a subclass, and both are
            // generated below over the items list.
            writer.WriteLine(" extends AbstractCollection {");
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Member Variables", model.ProgrammingLanguage, app));

            writer.WriteLine("    private ArrayList items = new ArrayList();");
            writer.WriteLine("");
            writer.Write("    public ");
            writer.Write(model.CollectionClass.ClassName);
            writer.WriteLine("() {");
            writer.WriteLine("    }");
            writer.WriteLine("");
            // This emits a copy constructor that adds every element of another instance of the
            // same collection class to the new list.
            writer.Write("    public ");
            writer.Write(model.CollectionClass.ClassName);
            writer.Write("(");
            writer.Write(model.CollectionClass.ClassName);
            writer.Write(" ");
            writer.Write(model.CollectionClass.InstanceVariableName);
            writer.WriteLine(") {");
            writer.Write("        items.addAll(");
            writer.Write(model.CollectionClass.InstanceVariableName);
            writer.WriteLine(");");
            writer.WriteLine("    }");
            writer.WriteLine("");
            // The add method takes the model's element type, so the generated collection accepts
            // only that type through this method.
            writer.Write("    public boolean add(");
            writer.Write(model.ClassName);
            writer.Write(" ");
            writer.Write(model.InstanceVariableName);
            writer.WriteLine(") {");
            writer.Write("        return items.add(");
            writer.Write(model.InstanceVariableName);
            writer.WriteLine(");");
            writer.WriteLine("    }");
            writer.WriteLine("");
            writer.WriteLine("    public int size() {");
            writer.WriteLine("        return items.size();");
            writer.WriteLine("    }");
            writer.WriteLine("    public Iterator iterator() {");
            writer.WriteLine("        return items.iterator();");
            writer.WriteLine("    }");
            writer.WriteLine("	");
            // Each Sort overload sorts items in place. The overloads without a direction use
            // ClassSorter.SORT_ASCENDING, and the lookup variants also pass the map and the lookup
            // sort property to ClassSorter.
            writer.WriteLine("	public void Sort(String propertyName) {");
            writer.WriteLine("		Sort(propertyName, ClassSorter.SORT_ASCENDING);");
            writer.WriteLine("	}");
            writer.WriteLine("");
            writer.WriteLine("	public void Sort(String propertyName, int sortDirection) {");
            writer.WriteLine("		Collections.sort(items, new ClassSorter(propertyName, sortDirection));");
            writer.WriteLine("	}");
            writer.WriteLine("");
            writer.WriteLine("	public void Sort(String propertyName, Map lookupValues, String lookupSortProperty) {");
            writer.WriteLine("		Sort(propertyName, ClassSorter.SORT_ASCENDING, lookupValues, lookupSortProperty);");
            writer.WriteLine("	}");
            writer.WriteLine("");
            writer.WriteLine("	public void Sort(String propertyName, int sortDirection,");
            writer.WriteLine("			Map lookupValues, String lookupSortProperty) {");
            writer.WriteLine("		Collections.sort(items, new ClassSorter(propertyName, sortDirection, lookupValues, lookupSortProperty));");
            writer.WriteLine("	}");
            writer.WriteLine("	");
            // toList returns the backing list itself, not a copy, so changes made through it also
            // change the collection.
            writer.WriteLine("	public List toList() {");
            writer.WriteLine("		return items;");
            writer.WriteLine("	}");
            // This section is written before the closing brace, so preserved custom code ends up
            // inside the class body.
            writer.WriteLine(FileHelper.WriteUserCodeSection("Custom Code", model.ProgrammingLanguage, app));
            writer.WriteLine("}");
        }
        finally
        {
             // The finally block releases the file handle even if a write throws, but in that case
             // a partly written file stays on disk.
             writer.Close();
        }
	}
}
