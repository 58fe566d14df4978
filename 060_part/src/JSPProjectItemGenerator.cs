/*
 * Writes a servlet deployment descriptor to outputFilePath, declaring the configured controller
 * class as a servlet mapped to /controller when a controller name is set, and an empty web-app
 * element otherwise. User code sections are read from the existing file into the application
 * object first.
 */
using System.IO;
using SourceCutter.Models;
using SourceCutter;


public class JSPProjectItemGenerator : SourceCutter.Generators.IJspProjectItemGenerator
{
	public void generateCode(SourceCutter.Models.JspProjectItemParams projectItem, 
		string outputFilePath, SourceCutter.Models.SourceCutterProject project,
	 	SourceCutter.Models.SourceCutterApplication app)
	{
		// This must run before the StreamWriter opens, because that constructor overwrites the
		// existing file at the same path.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(
			outputFilePath,
		 	projectItem.ProgrammingLanguage);
		
	 	using (StreamWriter sw = new StreamWriter (outputFilePath))
	 	{
	 		sw.WriteLine ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
	 		sw.WriteLine ("<!DOCTYPE web-app PUBLIC \"-//Sun Microsystems, Inc.//DTD Web Application 2.3//EN\" \"http://java.sun.com/dtd/web-app_2_3.dtd\">");
	 		sw.WriteLine ("<web-app>");
	 		if (project.JspProjectSettings.ControllerName != null)
	 		{
	 			ProjectItemParams controllerInstance = 
			 		(ProjectItemParams)project.FindProjectItemByClassName(
			 		project.JspProjectSettings.ControllerName);
	 		
		 		sw.WriteLine("  <servlet>");
		 		sw.WriteLine ("    <servlet-name>controller</servlet-name>");
		 		sw.Write ("    <servlet-class>");
		 		// The servlet class is the controller's full name, built from the project's
		 		// default namespace, the item's namespace and its class name.
		 		sw.Write (NameHelper.getFullClassName(project.DefaultNamespace, 
					       controllerInstance.Namespace,
		                   controllerInstance.ClassName));
			sw.WriteLine ("</servlet-class>");
		 		sw.WriteLine("  </servlet>");
		 		sw.WriteLine("  <servlet-mapping>");
		 		// This servlet-name must equal the one declared above, since the container links
		 		// the mapping to the servlet by that name.
		 		sw.WriteLine ("    <servlet-name>controller</servlet-name>");
				sw.WriteLine ("    <url-pattern>/controller</url-pattern>");
		 		sw.WriteLine ("  </servlet-mapping>");
		 	}
	 		sw.WriteLine (" ");
	 		sw.WriteLine ("</web-app>");
	 	}
	}
}
