/*
 * Writes a JSP page fragment that opens a page layout table with a header row and a left
 * navigation menu, and stops inside an open content cell. The user code sections of the current
 * output file are read into the application before the StreamWriter opens the same path, because
 * opening it truncates the file. The named sections "preheader", "premenu" and "postmenu" are then
 * written back at fixed points around the generated markup. The menu gets one link row per
 * included project item model whose table configuration exists and has JSF settings.
 */
using SourceCutter.Models;

namespace SourceCutter.Generators
{
	#region Using Directives

	using System.IO;

	#endregion

	/// <summary>
	/// Code Generator used to generate a <see cref="JSPProjectItemGenerator"/>
	/// </summary>
	public class JSPProjectItemGenerator : IJspProjectItemGenerator
	{
		#region Methods: Public

		/// <summary>
		/// Generates code based on the passed in project item
		/// </summary>
		/// <param name="projectItem">The project item</param>
		/// <param name="outputFilePath">The output file path</param>
		/// <param name="project">The project</param>
		/// <param name="app">The application</param>
		public void generateCode(JspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project,
								 SourceCutterApplication app)
		{
			// Update the current user code sections
			app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

			// Open the physical file for writing
			var physicalFileWriter = new StreamWriter(outputFilePath);

			// The finally block closes the writer even if a helper call or configuration lookup
			// throws, and whatever was written up to then stays in the file.
			try
			{
				// Write out header for file
				physicalFileWriter.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/html\" prefix=\"h\"%>");
				physicalFileWriter.WriteLine(
					"		<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\">");
				// The "preheader" section goes between the opening layout table tag and the header
				// rows, so it is emitted before any header markup.
				physicalFileWriter.WriteLine(FileHelper.WriteUserCodeSection("preheader", null, app));
				physicalFileWriter.WriteLine("			<!-- Header -->");
				physicalFileWriter.WriteLine("			<tr>");
				physicalFileWriter.WriteLine("				<td colspan=\"2\" class=\"topSeparator\">");
				physicalFileWriter.WriteLine("				</td>");
				physicalFileWriter.WriteLine("			</tr>");
				physicalFileWriter.WriteLine("			<tr>");
				physicalFileWriter.WriteLine(
					"				<td colspan=\"2\" background='<%= request.getContextPath() %>/navigationBackground.gif'>&nbsp;</td>");
				physicalFileWriter.WriteLine("			</tr>");
				physicalFileWriter.WriteLine("			<tr>");
				physicalFileWriter.WriteLine("				<td valign=\"top\" class=\"leftSeparator\">");
				physicalFileWriter.WriteLine("					<!-- Left Navigation-->");
				physicalFileWriter.WriteLine("					<table class=\"verticalMenu\">");
				physicalFileWriter.WriteLine("						<!-- spacer -->");
				physicalFileWriter.WriteLine("						<tr>");
				physicalFileWriter.WriteLine("							<td height=\"50px\"></td>");
				physicalFileWriter.WriteLine("						</tr>");
				// The "premenu" section follows the fixed spacer row and comes before the
				// generated menu links.
				physicalFileWriter.WriteLine(FileHelper.WriteUserCodeSection("premenu", null, app));
				// Link rows appear in the same order as ProjectItemModels, and models not marked
				// as included are skipped.
				foreach (ProjectItemModel projectItemModel in projectItem.ProjectItemModels)
				{
					if (projectItemModel.IsIncluded)
					{
						// A model with no matching table configuration, or one whose Jsf settings
						// are null, is passed over silently and gets no menu row.
						TableConfiguration tableConfiguration =
							project.TableConfigurations.FindByModelName(projectItemModel.ModelName);
						if (tableConfiguration != null)
						{
							if (tableConfiguration.Jsf != null)
							{
								JsfParams jsfParams = tableConfiguration.Jsf;
								ModelParams model = tableConfiguration.Model;
								// Search takes precedence: a model with both IncludeSearch and
								// IncludeList set gets a single link to its search page, and a
								// model with neither set gets no row.
								if (jsfParams.IncludeSearch)
								{
									physicalFileWriter.WriteLine("						<tr>");
									physicalFileWriter.WriteLine("		                    <td class=\"leftMenuItem\">");
									physicalFileWriter.Write("								<h:outputLink value=\"");
									physicalFileWriter.Write(jsfParams.SearchWebPageNameWithType);
									physicalFileWriter.WriteLine("\">");
									physicalFileWriter.Write("									<h:outputText value=\"");
									// The visible link text is built from the plural class name,
									// not from the page name.
									physicalFileWriter.Write(NameHelper.convertCodeNameToDisplayLabelName(
										model.ClassNamePlural));
									physicalFileWriter.WriteLine("\"/>");
									physicalFileWriter.WriteLine("								</h:outputLink>");
									physicalFileWriter.WriteLine("		                    </td>");
									physicalFileWriter.WriteLine("		                </tr>");
								}
								else if (jsfParams.IncludeList)
								{
									// This markup matches the search branch; only the link target
									// changes, to the list page.
									physicalFileWriter.WriteLine("						<tr>");
									physicalFileWriter.WriteLine("		                    <td class=\"leftMenuItem\">");
									physicalFileWriter.Write("								<h:outputLink value=\"");
									physicalFileWriter.Write(jsfParams.ListWebPageNameWithType);
									physicalFileWriter.WriteLine("\">");
									physicalFileWriter.Write("									<h:outputText value=\"");
									physicalFileWriter.Write(NameHelper.convertCodeNameToDisplayLabelName(
										model.ClassNamePlural));
									physicalFileWriter.WriteLine("\"/>");
									physicalFileWriter.WriteLine("								</h:outputLink>");
									physicalFileWriter.WriteLine("		                    </td>");
									physicalFileWriter.WriteLine("		                </tr>");
								}
							}
						}
					}
				}
				// The "postmenu" section sits after the last generated link and still inside the
				// menu table.
				physicalFileWriter.WriteLine(FileHelper.WriteUserCodeSection("postmenu", null, app));
				physicalFileWriter.WriteLine("					</table>");
				physicalFileWriter.WriteLine("					<!-- End Navigation -->");
				physicalFileWriter.WriteLine("				</td>");
				physicalFileWriter.WriteLine("				<td>");
				// The content area is a nested table inside the second cell of the layout row.
				physicalFileWriter.WriteLine(
					"					<table border=\"0\" cellpadding=\"10\" cellspacing=\"0\" align=\"left\">");
				physicalFileWriter.WriteLine("						<tr>");
				physicalFileWriter.WriteLine("							<td>");
				// The method ends with the content cell, its row, the content table and the outer
				// layout table all still open.
				physicalFileWriter.WriteLine("					<!-- Content -->");
			}
			finally
			{
				// Release physical file
				physicalFileWriter.Close();
			}
		}

		#endregion
	}
}
