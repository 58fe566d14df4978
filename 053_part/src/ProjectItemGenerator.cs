/*
 * Generates the Java source of a front-controller servlet for one project item and writes it to
 * outputFilePath. generateCode first stores the user code sections found in the existing output
 * file on app.ExistingUserCodeSections. That must happen before the StreamWriter is opened,
 * because its constructor creates or truncates the file and the old contents would be lost. It
 * then writes the package and import lines, a class header taken from projectItem.ClassName,
 * constants, an error-page helper, a dispatching processRequest method, doGet and doPost that both
 * delegate to it, and an empty destroy. Apart from the package and class names, the emitted text
 * is fixed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

/// <summary>
/// The class holds no fields, so each generateCode call depends only on its arguments and on the
/// existing output file.
/// </summary>
public class ProjectItemGenerator: IProjectItemGenerator
{
   /*
   
   Called by SourceCutter every time it generates SourceCode.
   
   Parameters:
       projectItem: configuration for current projectItem
       outputFilePath: path of output
       project: project configuration
       app: app configuration
   
   */
   public void generateCode(ProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
   {
       //Check Existing file to Code Cutter UserCodeSections
       app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);	
	
       //Writing file
       using(StreamWriter sw = new StreamWriter(outputFilePath))
	   {
          //package and import lines
          sw.Write("package ");
          // NameHelper builds the package name from the project default namespace and the item
          // namespace, with null for the third argument. Write is used so that the next WriteLine
          // puts the closing semicolon on the same line.
          sw.Write(NameHelper.getFullClassName(project.DefaultNamespace, projectItem.Namespace, null));
          sw.WriteLine(";");
          sw.WriteLine("");
          sw.WriteLine("import javax.servlet.http.*;");
          sw.WriteLine("import javax.servlet.*;");
          sw.WriteLine("import java.io.*;");
          // This last wildcard import must supply RazorCommandFactory, RazorCommand and
          // ActionResponse, which the emitted code uses without qualification, or the generated
          // class will not compile.
          sw.WriteLine("import com.ixlazo.servlets.*;");
          sw.WriteLine("");
          //begin class
          sw.Write("public class ");
          // ClassName is written verbatim, so it must be a valid Java identifier. Because the
          // class is public, Java also requires it to match the output file's base name.
          sw.Write(projectItem.ClassName);
          sw.WriteLine(" extends HttpServlet {");
          sw.WriteLine("");
          
          //Constant variables
          sw.WriteLine("    public final static String CONTROLLER_URL = \"/controller\";");
          sw.WriteLine("    private final static String CONTENT_TYPE = \"text/html\";");
          sw.WriteLine("");
          // These two constants copy the ActionResponse defaults and are used only on the error
          // path. On the normal path, processRequest asks each ActionResponse for its own
          // templates instead.
          sw.WriteLine("    public final static String POST_CONTENT_PAGE = ActionResponse.DEFAULT_POST_CONTENT_PAGE;");
          sw.WriteLine("    public final static String PRE_CONTENT_PAGE = ActionResponse.DEFAULT_PRE_CONTENT_PAGE;");
          sw.WriteLine("");
          // A relative path like this is resolved by getRequestDispatcher against the current
          // request's path.
          sw.WriteLine("    public final static String ERROR_PAGE = \"errorPage.jsp\";");
          sw.WriteLine("");
          
          //sendExceptionToErrorPage method
          sw.WriteLine("    /**");
          sw.WriteLine("     * Convenience method used to send any Exception to the standard error");
          sw.WriteLine("     * page for the application");
          sw.WriteLine("     * @param e the exception that should be passed to the error page");
          sw.WriteLine("     * @param request HTTP request");
          sw.WriteLine("     * @param response HTTP response");
          sw.WriteLine("     */");
          // The includePrecontent flag lets the caller skip the precontent page when part of the
          // page may already be in the response.
          sw.WriteLine("    private void sendExceptionToErrorPage(Throwable t,");
          sw.WriteLine("            HttpServletRequest request, HttpServletResponse response,");
          sw.WriteLine("            boolean includePrecontent) {");
          // The emitted helper stores the throwable under the standard JSP exception attribute so
          // the error page can read it. It then includes precontent (optionally), the error page
          // and postcontent, in that order. Any Exception raised during these includes is printed
          // to standard error rather than rethrown.
          sw.WriteLine("        request.setAttribute(\"javax.servlet.jsp.jspException\", t);");
          sw.WriteLine("        try {");
          sw.WriteLine("            //Depending upon where the exception is thrown we may or may not");
          sw.WriteLine("            //need to include the precontent page.  If the exception occurs");
          sw.WriteLine("            //in a command object we need to include it.  If the exception");
          sw.WriteLine("            //occurs while processing a JSP page we will not need to include it.");
          sw.WriteLine("            if (includePrecontent) {");
          sw.WriteLine("                request.getRequestDispatcher(PRE_CONTENT_PAGE).");
          sw.WriteLine("                    include(request, response);");
          sw.WriteLine("            }");
          sw.WriteLine("");
          sw.WriteLine("            request.getRequestDispatcher(ERROR_PAGE).");
          sw.WriteLine("                    include(request, response);");
          sw.WriteLine("            request.getRequestDispatcher(POST_CONTENT_PAGE).");
          sw.WriteLine("                    include(request, response);");
          sw.WriteLine("        } catch (Exception ex) {");
          sw.WriteLine("            System.err.println(\"Error from controller: \" + ex);");
          sw.WriteLine("        }");
          sw.WriteLine("    }");
          sw.WriteLine("");
          
          //processRequest method
          sw.WriteLine("    /**");
          sw.WriteLine("     * Routine that handles the processing of all requests.  The method looks");
          sw.WriteLine("     * for a functional area specified on the request to determine where to");
          sw.WriteLine("     * forward the request.  The routine will also ensure authentication has taken");
          sw.WriteLine("     * place before forwarding the request to a command object.  The routine will");
          sw.WriteLine("     * also handle all exceptions thrown by command objects by sending them to");
          sw.WriteLine("     * the common error page for the application.");
          sw.WriteLine("     * @param request HTTP request");
          sw.WriteLine("     * @param response HTTP response");
          sw.WriteLine("     */");
          sw.WriteLine("     private void processRequest(HttpServletRequest request,");
          sw.WriteLine("            HttpServletResponse response) {");
          sw.WriteLine("");
          // These three locals are declared outside the try so that the catch block can read how
          // far processing got before the failure.
          sw.WriteLine("        String functionalArea = null;");
          sw.WriteLine("        String forwardUrl = null;");
          sw.WriteLine("        boolean isCompletePage = false;");
          sw.WriteLine("");
          sw.WriteLine("        try {");
          sw.WriteLine("            //Determine functional area.");
          sw.WriteLine("            functionalArea =");
          // The functional-area parameter alone decides which command the factory returns for this
          // request.
          sw.WriteLine("                request.getParameter(RazorCommandFactory.FUNCTIONAL_AREA_PARAM_NAME);");
          sw.WriteLine("");
          sw.WriteLine("            String action = request.getParameter(RazorCommand.ACTION_PARAM_NAME);");
          sw.WriteLine("");
          sw.WriteLine("            //Retrieve the command object from the functional area command factory");
          sw.WriteLine("            RazorCommandFactory factory = new RazorCommandFactory();");
          sw.WriteLine("            RazorCommand command =");
          sw.WriteLine("                    factory.getRazorCommand(functionalArea);");
          sw.WriteLine("");
          sw.WriteLine("            //Execute the command object.  The command object should return the");
          sw.WriteLine("            //URL to which the page should redirect.");
          sw.WriteLine("            ActionResponse actionResponse = command.execute(request, response);");
          sw.WriteLine("");
          sw.WriteLine("            //If the ActionResponse is null stop processing.  Some Servlet/JSP");
          sw.WriteLine("            //engines automatically stop processing after a redirect, but not");
          sw.WriteLine("            //all do, so assume a null ActionResponse means the response was");
          sw.WriteLine("            //redirected or handled elsewhere.");
          sw.WriteLine("            if (actionResponse == null) {");
          sw.WriteLine("                return;");
          sw.WriteLine("            }");
          sw.WriteLine("            forwardUrl = actionResponse.getForwardUrl();");
          sw.WriteLine("            isCompletePage = actionResponse.isCompletePage();");
          sw.WriteLine("");
          sw.WriteLine("            //Forward the request to URL specified by the command object.");
          sw.WriteLine("            if (forwardUrl != null) {");
          sw.WriteLine("                //Add precontent template if necessary");
          // For a page that is not complete, the output is wrapped as precontent template, then
          // forwardUrl, then postcontent template. Each is an include, so all three write into the
          // same response in sequence.
          sw.WriteLine("                if (!isCompletePage) {");
          sw.WriteLine("                    request.getRequestDispatcher(");
          sw.WriteLine("                            actionResponse.getPrecontentTemplate()).include(");
          sw.WriteLine("                            request, response);");
          sw.WriteLine("                }");
          sw.WriteLine("");
          sw.WriteLine("                //Add primary data section");
          sw.WriteLine("                request.getRequestDispatcher(forwardUrl).include(");
          sw.WriteLine("                        request, response);");
          sw.WriteLine("");
          sw.WriteLine("                //Add postcontent template if necessary");
          sw.WriteLine("                if (!isCompletePage) {");
          sw.WriteLine("                    request.getRequestDispatcher(");
          sw.WriteLine("                            actionResponse.getPostcontentTemplate()).include(");
          sw.WriteLine("                            request, response);");
          sw.WriteLine("                }");
          sw.WriteLine("            }");
          sw.WriteLine("");
          sw.WriteLine("        //handle Exceptions appropriately");
          sw.WriteLine("        } catch (Throwable t) {");
          // Example: if the factory or execute throws, forwardUrl is still null and isCompletePage
          // is still false, so the flag is true and the error page gets the precontent wrapper. If
          // an include throws after forwardUrl was set, the flag is false, because precontent may
          // already have been written.
          sw.WriteLine("            sendExceptionToErrorPage(t, request, response, !isCompletePage && forwardUrl == null);");
          sw.WriteLine("        }");
          sw.WriteLine("    }");
          sw.WriteLine("");
          
          //doGet and doPost methos
          sw.WriteLine("    /**");
          sw.WriteLine("     * Handles get requests.");
          sw.WriteLine("     * @param request HTTP request");
          sw.WriteLine("     * @param response HTTP response");
          sw.WriteLine("     * @throws ServletException");
          sw.WriteLine("     * @throws IOException");
          sw.WriteLine("     */");
          // doGet and doPost both call processRequest, so GET and POST requests take the same
          // dispatch path. processRequest declares no checked exceptions, since its body catches
          // Throwable.
          sw.WriteLine("     public void doGet(HttpServletRequest request, HttpServletResponse response) throws ServletException, IOException {");
          sw.WriteLine("          processRequest(request, response);");
          sw.WriteLine("     }");
          sw.WriteLine("");
          sw.WriteLine("     /**");
          sw.WriteLine("      * Handles post requests.");
          sw.WriteLine("      * @param request HTTP request");
          sw.WriteLine("      * @param response HTTP response");
          sw.WriteLine("      * @throws ServletException");
          sw.WriteLine("      * @throws IOException");
          sw.WriteLine("      */");
          sw.WriteLine("     public void doPost(HttpServletRequest request, HttpServletResponse response) throws ServletException, IOException {");
          sw.WriteLine("          processRequest(request, response);");
          sw.WriteLine("     }");
          sw.WriteLine("");
          
          //destroy method
          sw.WriteLine("     /**");
          sw.WriteLine("      * Cleans up any necessary resources.");
          sw.WriteLine("      */");
          // destroy is emitted with an empty body, so the container's teardown call does nothing
          // in the generated class.
          sw.WriteLine("     public void destroy() {");
          // After the class's closing brace is written, leaving the using block disposes the
          // StreamWriter, which flushes and closes the file. If a write throws, the file is still
          // closed but left partly written.
          sw.WriteLine("     }");
          
          // End class
          sw.WriteLine("}");
       }
   }
}
