/*
 * Writes a Java factory class to the output path. Its getRazorCommand method turns a
 * functional-area name into a command class name and loads that class by reflection. Before
 * writing, the method reads user code sections from any existing file at that path into
 * app.ExistingUserCodeSections. This must happen first because opening the StreamWriter replaces
 * the file's contents. The package line and the COMMAND_PACKAGE constant come from the project's
 * namespaces, and the class name comes from the project item.
 */
using System.IO;
using SourceCutter.Models;
using SourceCutter;

/// <summary>
/// Create a Factory class that dynamically creates command objects.
/// </summary>
public class ProjectItemGenerator : SourceCutter.Generators.IProjectItemGenerator{

    /// <summary>
    /// Generates the factory class that dynamically creates command objects.
    /// </summary>
    /// <param name="projectItem">The ClassDefinition object the factory will be built from.</param>
    /// <param name="outputFilePath">The path of the file to create.</param>
    /// <param name="project">The SourceCutterProject object that allocates ClassDefinitions.</param>
    /// <param name="app">The SourceCutterApplication object that owns the project.</param>
    public void generateCode(ProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        //Get the user code sections from the existing file, if any.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(
            outputFilePath, projectItem.ProgrammingLanguage);

        // The writer overwrites any existing file. It is closed in the finally block, so the
        // handle is released even if a write throws, though a partial file can remain.
        StreamWriter w = new StreamWriter(outputFilePath);
        try
        {
            //Write the out the contents of the class.
            w.Write("package ");
            w.Write(NameHelper.getFullClassName(project.DefaultNamespace,
                projectItem.Namespace, null));
            w.WriteLine(";");
            w.WriteLine("");
            w.WriteLine("import com.ixlazo.servlets.*;");
            w.WriteLine("");
            w.Write("public class ");
            w.Write(projectItem.ClassName);
            w.WriteLine(" {");
            w.WriteLine("");
            w.WriteLine("    public final static String FUNCTIONAL_AREA_PARAM_NAME = \"functionalArea\";");
            w.WriteLine("    public final static String COMMAND_CLASS_SUFFIX = \"Command\";");
            w.Write("    public final static String COMMAND_PACKAGE = \"");
            // The generated loader prefixes every command class name with this package, so only
            // command classes inside it can be found.
            w.Write(NameHelper.getFullClassName(project.DefaultNamespace, project.DefaultCommandNamespace, null));
            w.WriteLine("\";");
            w.WriteLine("");

            w.Write("    public ");
            w.Write(projectItem.ClassName);
            w.WriteLine("() {");
            w.WriteLine("    }");
            w.WriteLine("");
            w.WriteLine("    /**");
            w.WriteLine("     * Returns the command object corresponding to the specified area.");
            w.WriteLine("     * @param area functional area of the application.");
            w.WriteLine("     * @return object that implements the RazorCommand interface.");
            w.WriteLine("     * @throws Exception");
            w.WriteLine("     */");
            w.WriteLine("    public RazorCommand getRazorCommand(String functionalArea) throws Exception {");
            w.WriteLine("");
            w.WriteLine("        //NOTE: Possibily replace dynamic loading with more rigid");
            w.WriteLine("        //application specific loading to improve performance.");
            w.WriteLine("");
            w.WriteLine("        //Try to dynamically load the functional area");
            w.WriteLine("        return getDynamicRazorCommand(functionalArea);");
            w.WriteLine("    }");
            w.WriteLine("");
            w.WriteLine("    private RazorCommand getDynamicRazorCommand(String functionalArea) throws Exception {");
            w.WriteLine("        try {");
            w.WriteLine("            //Remove \"area\" from the end of the functional area");
            // The last four characters are dropped whatever they are. An input shorter than four
            // characters makes substring throw, and the catch below turns that into the generic
            // exception.
            w.WriteLine("            String className = functionalArea.substring(0, functionalArea.length() - 4);");
            w.WriteLine("            //Prepend command package, Capitalize first letter of class name,");
            w.WriteLine("            //and append Command suffix");
            // Example: with COMMAND_PACKAGE "app.cmd", "customerArea" becomes "customer" and then
            // "app.cmd.CustomerCommand". An input of exactly four characters leaves an empty name,
            // so charAt(0) throws.
            w.WriteLine("            className = COMMAND_PACKAGE + \".\" + Character.toUpperCase(className.charAt(0)) +");
            w.WriteLine("                    className.substring(1) + COMMAND_CLASS_SUFFIX;");
            w.WriteLine("");
            // The loaded class needs an accessible no-argument constructor and must implement
            // RazorCommand. Otherwise newInstance or the cast throws, and the catch below handles
            // it.
            w.WriteLine("            RazorCommand command = (RazorCommand)Class.forName(className).newInstance();");
            w.WriteLine("");
            w.WriteLine("            return command;");
            w.WriteLine("        } catch (Exception ex) {");
            // Every failure, including a null area, ends here with a message naming only the area,
            // and the original exception is not attached.
            w.WriteLine("            throw new Exception(\"Functional area: \" + functionalArea + \" not dynamically found in factory.\");");
            w.WriteLine("        }");
            w.WriteLine("    }");
            w.WriteLine("}");
        }
        finally
       {
           w.Close();
        }  
    }
}
