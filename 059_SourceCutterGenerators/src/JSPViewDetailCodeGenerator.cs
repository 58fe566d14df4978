/*
 * Writes a JSP page that shows one record's fields read-only, built from a model's table columns.
 * generateCode first reads any user code sections from the existing output file into the
 * application object. It then opens the same path with a StreamWriter, which overwrites the file,
 * so that read has to come first. The page declares taglibs, binds a request-scoped bean, and
 * writes a header and a link back to the list. It then emits one entry per viewable column inside
 * a nested table.
 */
using System.IO;
using SourceCutter.Models;

namespace SourceCutter.Generators
{
	public class JSPViewDetailCodeGenerator : IJspUserInterfaceCodeGenerator
	{
		public void generateCode (ModelParams model, DaoParams dao, JspParams jsp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
		{
			// load custom code sections, if any, to preserve custom code across regenerations
			app.ExistingUserCodeSections= FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);
	
			//*** OUTPUT ***
			StreamWriter outFile= new StreamWriter(outputFilePath);

			// The finally block closes the writer even if a helper throws midway, so the file is
			// released but may hold partial output.
			try
			{
				// This name is the jsp:useBean id and the root of every EL expression and beanName
				// attribute below, so all of them resolve against the same bean.
				string instanceName= model.InstanceVariableName;

                //** TAGLIBS **
				outFile.WriteLine("<%@ taglib uri=\"/WEB-INF/c.tld\" prefix=\"c\" %>");
				outFile.WriteLine("<%@ taglib uri=\"/WEB-INF/fmt.tld\" prefix=\"fmt\" %>");
				outFile.WriteLine("<%@ taglib uri=\"/WEB-INF/IxlaZo.tld\" prefix=\"razor\" %>");
				outFile.WriteLine("");

                //** BEAN **
				outFile.Write   ("<jsp:useBean id=\"");
				outFile.Write   (instanceName);
				outFile.Write   ("\" class=\"");
				// The class is the fully qualified name built from the project default namespace,
				// the model namespace and the class name.
				outFile.Write   (NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
				outFile.WriteLine("\" scope=\"request\"/>");
				outFile.WriteLine("");

                //** HEADER **
				outFile.Write   ("<div class=\"contentHeader\" align=\"center\">");
				outFile.Write   (NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
				outFile.WriteLine(" Details</div>");
				outFile.WriteLine("<br>");
				outFile.WriteLine("");

                //** CONTENT **
				outFile.WriteLine("<table class=\"content\" align=\"center\">");
				outFile.WriteLine("	<tr>");
				// The list link's target comes from a finishUrl variable resolved when the page
				// runs, not from the model.
				outFile.Write   ("		<td align=\"right\"><a href='<c:out value=\"${finishUrl}\"/>'>");
                outFile.Write   (NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
				outFile.WriteLine(" List</a></td>");
				outFile.WriteLine("	</tr>");
				outFile.WriteLine("	<tr>");
				outFile.WriteLine("		<td>");
				outFile.WriteLine("		<table class=\"content\" cellspacing=\"0\" align=\"center\">");

				string languageDataType;
				// Columns with IsInView false produce nothing; the rest take the first matching
				// branch: hidden, lookup, boolean, date, then plain text. A hidden column that
				// also has a lookup is written only as hidden, and with no columns the inner table
				// is left empty.
				foreach (TableColumn column in model.Table.Columns)
				{
					languageDataType= column.LanguageDataType;

					if (column.IsInView == true)
					{
						if (column.IsHiddenInView == true)
						{
							// Hidden fields get no row or label and sit directly inside the inner
							// table.
							outFile.Write   ("<razor:hidden beanName=\"");
							outFile.Write   (instanceName);
							outFile.Write   ("\" property=\"");
							outFile.Write   (column.CodeVariableName);
							outFile.WriteLine("\"/>");
						}
						else if (column.Lookup != null)
						{
							outFile.WriteLine("	<tr>");
							outFile.Write   ("		<td class=\"entryLabel\">");
							outFile.Write   (column.DisplayLabel);
							outFile.WriteLine(":</td>");
							outFile.WriteLine("		<td class=\"viewValue\">");
							outFile.Write   ("			<razor:lookup beanName=\"");
							outFile.Write   (instanceName);
							outFile.Write   ("\" property=\"");
							outFile.Write   (column.CodeVariableName);
							outFile.WriteLine("\"");
							outFile.Write   ("			                items=\"");
							outFile.Write   (column.Lookup.Model.CollectionClass.InstanceVariableName);
							outFile.WriteLine("\" ");
							outFile.Write   ("						itemValueProperty=\"");
							outFile.Write   (column.LookupValueField);
							outFile.WriteLine("\"");
							outFile.Write   ("			                itemTextProperty=\"");
							outFile.Write   (column.LookupTextField);
							outFile.WriteLine("\"/>	");
							outFile.WriteLine("		</td>");
							outFile.WriteLine("	</tr>");
						}
						else if (JavaHelper.IsBoolean(languageDataType))
						{
							outFile.WriteLine("	<tr>");
							outFile.Write   ("		<td class=\"viewLabel\">");
							outFile.Write   (column.DisplayLabel);
							outFile.WriteLine(":</td>");
							outFile.Write   ("		<td class=\"viewValue\"><razor:checkboxFormat beanName=\"");
							outFile.Write   (instanceName);
							outFile.Write   ("\" property=\"");
							outFile.Write   (column.CodeVariableName);
							outFile.WriteLine("\"/></td>");
							outFile.WriteLine("	</tr>");
						}
                        else if (JavaHelper.IsDate(languageDataType))
                        {
							outFile.WriteLine("	<tr>");
							outFile.Write   ("		<td class=\"viewLabel\">");
							outFile.Write   (column.DisplayLabel);
							outFile.WriteLine(":</td>");
							// Dates use the fixed MM/dd/yyyy pattern; for instance name order and
							// column shipDate this writes ${order.shipDate}.
							outFile.Write   ("		<td class=\"viewValue\"><fmt:formatDate value=\"${");
							outFile.Write   (instanceName);
							outFile.Write   (".");
							outFile.Write   (column.CodeVariableName);
							outFile.WriteLine ("}\" pattern=\"MM/dd/yyyy\"/></td>");
							outFile.WriteLine("	</tr>");
                        }
						else
						{
							outFile.WriteLine("			<tr>");
							outFile.Write   ("				<td class=\"viewLabel\">");
							outFile.Write   (column.DisplayLabel);
							outFile.WriteLine(":</td>");
							outFile.Write   ("				<td class=\"viewValue\"><c:out value=\"${");
							outFile.Write   (instanceName);
							outFile.Write   (".");
							outFile.Write   (column.CodeVariableName);
							outFile.WriteLine("}\"/></td>");
							outFile.WriteLine("			</tr>");
						}
					}
				}

				// These close, in reverse order, the inner table, cell, row and outer table opened
				// before the loop.
				outFile.WriteLine("		</table>");
				outFile.WriteLine("		</td>");
				outFile.WriteLine("	</tr>");
				outFile.WriteLine("</table>");
			}
			finally
			{
				//*** CLOSE ***
				outFile.Close();
			}
		}
	}
}
