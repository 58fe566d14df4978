/*
 * Writes a JavaServer Faces configuration file for the project and overwrites whatever is at the
 * output path. Before the file is opened for writing, any user code sections already in it are
 * read back and stored on the application object, so the later "userDefinedMappings" write can
 * restore them. A fixed header, view handler, message bundle and settings bean come first. Then,
 * for each included model with JSF settings, one request-scoped managed bean is written for each
 * enabled page kind.
 */
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;
using System.IO;

public class JSPProjectItemGenerator : IJspProjectItemGenerator
{
    public void generateCode(JspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // Existing user code
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

        
        StreamWriter streamWriter = new StreamWriter(outputFilePath);
        
        // The try/finally closes the writer even if a lookup or name conversion throws, so
        // buffered output is flushed and the file handle is released. An exception still leaves a
        // partially written file behind.
        try
        {
            streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            streamWriter.WriteLine("<!DOCTYPE faces-config PUBLIC");
            streamWriter.WriteLine("  \"-//Sun Microsystems, Inc.//DTD JavaServer Faces Config 1.1//EN\"");
            streamWriter.WriteLine("  \"http://java.sun.com/dtd/web-facesconfig_1_1.dtd\">");
            streamWriter.WriteLine("<faces-config xmlns=\"http://java.sun.com/JSF/Configuration\">");
            // This emits the preserved user section from ExistingUserCodeSections, which was
            // filled at the top of the method. The exact text it produces is decided by
            // FileHelper.
            streamWriter.WriteLine(FileHelper.WriteUserCodeSection("userDefinedMappings", null, app));
            streamWriter.WriteLine("  <application>");
            streamWriter.WriteLine("    <view-handler>");
            streamWriter.WriteLine("        com.ixlazo.faces.DecoratorViewHandler");
            streamWriter.WriteLine("    </view-handler>");
            // Write is used here instead of WriteLine so the opening tag, the bundle name and the
            // closing tag end up on a single line.
            streamWriter.Write("    <message-bundle>");
            // The bundle name comes from the project name converted with the true flag. Bean names
            // below use the same true flag, while bean class names use false.
            streamWriter.Write(NameHelper.convertDbNameToCodeName(project.Name, true));
            streamWriter.WriteLine("</message-bundle>");
            streamWriter.WriteLine("  </application>");
            streamWriter.WriteLine("  <managed-bean>");
            streamWriter.WriteLine("    <managed-bean-name>viewRendererSettings</managed-bean-name>");
            streamWriter.WriteLine("    <managed-bean-class>com.ixlazo.faces.ViewRendererSettings</managed-bean-class>");
            streamWriter.WriteLine("    <managed-bean-scope>application</managed-bean-scope>");
            streamWriter.WriteLine("    <managed-property>");
            streamWriter.WriteLine("        <property-name>precontent</property-name>");
            streamWriter.WriteLine("        <value>/precontent.jsp</value>");
            streamWriter.WriteLine("    </managed-property>");
            streamWriter.WriteLine("    <managed-property>");
            streamWriter.WriteLine("        <property-name>postcontent</property-name>");
            streamWriter.WriteLine("        <value>/postcontent.jsp</value>");
            streamWriter.WriteLine("    </managed-property>");
            streamWriter.WriteLine("  </managed-bean>");

            foreach (ProjectItemModel pim in projectItem.ProjectItemModels)
            {
                // Models not marked as included produce no beans at all.
                if (pim.IsIncluded == false)
                {
                    continue;
                }

                TableConfiguration tbl = project.TableConfigurations.FindByModelName(pim.ModelName);
                // A model with no table configuration, or with no JSF settings, is skipped
                // silently instead of stopping generation.
                if (tbl == null || tbl.Jsf == null)
                {
                    continue;
                }

                JsfParams jsf = tbl.Jsf;

                if (jsf.IncludeList == true)
                {
                    streamWriter.WriteLine("  <managed-bean>");
                    streamWriter.Write("    <managed-bean-name>");
                    streamWriter.Write(NameHelper.convertDbNameToCodeName(jsf.ListWebPageName, true) + "Bean");
                    streamWriter.WriteLine("</managed-bean-name>");
                    streamWriter.Write("    <managed-bean-class>");
                    streamWriter.Write(NameHelper.getFullClassName(project.DefaultNamespace, jsf.ListPackage, NameHelper.convertDbNameToCodeName(jsf.ListWebPageName, false) + "Bean"));
                    streamWriter.WriteLine("</managed-bean-class>");
                    streamWriter.WriteLine("    <managed-bean-scope>request</managed-bean-scope>");
                    streamWriter.WriteLine("  </managed-bean>");
                }

                // Add and edit share one page name and one package, so enabling either flag, or
                // both, emits exactly one bean.
                if (jsf.IncludeAdd == true || jsf.IncludeEdit == true)
                {
                    streamWriter.WriteLine("  <managed-bean>");
                    streamWriter.Write("    <managed-bean-name>");
                    streamWriter.Write(NameHelper.convertDbNameToCodeName(jsf.AddEditWebPageName, true) + "Bean");
                    streamWriter.WriteLine("</managed-bean-name>");
                    streamWriter.Write("    <managed-bean-class>");
                    streamWriter.Write(NameHelper.getFullClassName(project.DefaultNamespace, jsf.AddEditPackage, NameHelper.convertDbNameToCodeName(jsf.AddEditWebPageName, false) + "Bean"));
                    streamWriter.WriteLine("</managed-bean-class>");
                    streamWriter.WriteLine("    <managed-bean-scope>request</managed-bean-scope>");
                    streamWriter.WriteLine("  </managed-bean>");
                }

                // The read-only bean is built in the same way, from the read-only page name and
                // package.
                if (jsf.IncludeReadOnly == true)
                {
                    streamWriter.WriteLine("  <managed-bean>");
                    streamWriter.Write("    <managed-bean-name>");
                    streamWriter.Write(NameHelper.convertDbNameToCodeName(jsf.ReadOnlyWebPageName, true) + "Bean");
                    streamWriter.WriteLine("</managed-bean-name>");
                    streamWriter.Write("    <managed-bean-class>");
                    streamWriter.Write(NameHelper.getFullClassName(project.DefaultNamespace, jsf.ReadOnlyPackage, NameHelper.convertDbNameToCodeName(jsf.ReadOnlyWebPageName, false) + "Bean"));
                    streamWriter.WriteLine("</managed-bean-class>");
                    streamWriter.WriteLine("    <managed-bean-scope>request</managed-bean-scope>");
                    streamWriter.WriteLine("  </managed-bean>");
                }

                // The search bean follows the same pattern, using the search page name and
                // package.
                if (jsf.IncludeSearch == true)
                {
                    streamWriter.WriteLine("  <managed-bean>");
                    streamWriter.Write("    <managed-bean-name>");
                    streamWriter.Write(NameHelper.convertDbNameToCodeName(jsf.SearchWebPageName, true) + "Bean");
                    streamWriter.WriteLine("</managed-bean-name>");
                    streamWriter.Write("    <managed-bean-class>");
                    streamWriter.Write(NameHelper.getFullClassName(project.DefaultNamespace, jsf.SearchPackage, NameHelper.convertDbNameToCodeName(jsf.SearchWebPageName, false) + "Bean"));
                    streamWriter.WriteLine("</managed-bean-class>");
                    streamWriter.WriteLine("    <managed-bean-scope>request</managed-bean-scope>");
                    streamWriter.WriteLine("  </managed-bean>");
                }
            }

            // The root closing tag is written only after every model has been processed, so an
            // exception inside the loop leaves the file without it.
            streamWriter.WriteLine("</faces-config>");
        }
        finally
        {
            // Closing the writer flushes the remaining buffered text to disk. Without this call,
            // the tail of the file could be lost.
            streamWriter.Close();
        }
    }
}
