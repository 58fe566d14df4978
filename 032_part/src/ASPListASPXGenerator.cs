/*
 * Writes the .aspx markup of a list page for one model, overwriting the file at outputFilePath.
 * Before writing, it reads any user code sections out of the existing file and stores them on app.
 * The page has a Page directive, which is wrapped in an asp:Content block only when the project
 * uses a master page. Inside that come a header, a form with two hidden inputs, optional Search
 * and Add links, and a DataGrid. The grid's columns come from the model's table columns, followed
 * by optional View, Edit and Delete columns. Most choices depend on flags in asp, model and
 * project, and the VB and C# outputs differ only in directive text and in the cast syntax inside
 * data-binding expressions.
 */
using System.IO;
using System.Text;

using SourceCutter.Models;
using SourceCutter.Generators;

public class ASPListASPXGenerator : SourceCutter.Generators.IAspUserInterfaceCodeGenerator
{
    public void generateCode(SourceCutter.Models.ModelParams model, SourceCutter.Models.DaoParams dao, SourceCutter.Models.AspParams asp, string outputFilePath, SourceCutter.Models.SourceCutterProject project, SourceCutter.Models.SourceCutterApplication app)
    {

		// get any user code sections from the current file
		app.ExistingUserCodeSections = SourceCutter.FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

		// The user code sections must be read before this point, because constructing a
		// StreamWriter on a path creates or truncates the file, so the old contents are gone once
		// it opens.
		StreamWriter outFile = new StreamWriter(outputFilePath);
		// The finally block closes the writer even if a write throws, which leaves a partially
		// written page on disk.
		try
		{
			string concatChar = (model.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet) ? "&" : "+";
			bool firstKeyField = true;
			StringBuilder keyFields = new StringBuilder();


			// In master-page mode the directive carries MasterPageFile, CodeFile and a Title, and
			// an asp:Content block is opened here and closed near the end. For example, with
			// MasterPage "Site" and ClassName "Customer", this writes ID="ctCustomerList" and
			// ContentPlaceHolderID="cphSite".
			if (project.IsMasterPageUsed)
			{
				outFile.Write("<%@ Page Language=\"");
				outFile.Write((model.ProgrammingLanguage.Id == SourceCutter.Models.ProgrammingLanguages.VisualBasicDotNet) ? "VB" : "C#");
				outFile.Write("\" MasterPageFile=\"");
				outFile.Write(project.DotNetProjectSettings.MasterPage);
				outFile.Write(".master\" AutoEventWireup=\"true\" CodeFile=\"");
				outFile.Write(asp.ListWebPageName);
				outFile.Write(".aspx.");
				outFile.Write(model.ProgrammingLanguage.FileExtension);
				outFile.Write("\" Inherits=\"");
				outFile.Write(NameHelper.getFullClassName(project.DefaultNamespace, asp.ListNamespace, asp.ListWebPageName));
				outFile.Write("\" Title=\"");
				outFile.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
				outFile.WriteLine(" List\" %>");


				outFile.Write("<asp:Content ID=\"ct");
				outFile.Write(model.ClassName);
				outFile.Write("List\" ContentPlaceHolderID=\"cph");
				outFile.Write(project.DotNetProjectSettings.MasterPage);
				outFile.WriteLine("\" Runat=\"Server\">");

			}
			else
			{
				// The standalone directive uses Codebehind with AutoEventWireup="false", lowercase
				// language names, no Title and no Content wrapper.
				outFile.Write("<%@ Page Language=\"");
				outFile.Write((model.ProgrammingLanguage.Id == SourceCutter.Models.ProgrammingLanguages.VisualBasicDotNet) ? "vb" : "c#");
				outFile.Write("\" AutoEventWireup=\"false\" Codebehind=\"");
				outFile.Write(asp.ListWebPageName);
				outFile.Write(".aspx.");
				outFile.Write(model.ProgrammingLanguage.FileExtension);
				outFile.Write("\" Inherits=\"");
				outFile.Write(NameHelper.getFullClassName(project.DefaultNamespace, asp.ListNamespace, asp.ListWebPageName));
				outFile.WriteLine("\" %>");
			}

			// The header text is the plural class name passed through the display-label
			// conversion.
			outFile.Write("<div id=\"sectionHeader\" class=\"contentHeader\" runat=\"server\">");
			outFile.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassNamePlural));
			outFile.WriteLine("</div>");

			// The form id is the instance variable name plus "List".
			outFile.Write("<form runat=\"server\" id=\"");
			outFile.Write(model.InstanceVariableName);
			outFile.WriteLine("List\" method=\"post\">");
			// Both hidden inputs run at the server, so the code-behind can address them by these
			// exact IDs.
			outFile.WriteLine("	<input id=\"hdnLastSort\" type=\"hidden\" runat=\"server\"/>");
			outFile.WriteLine("	<input id=\"hdnLastSortDirection\" type=\"hidden\" runat=\"server\"/>");
			outFile.WriteLine("	<table class=\"content\">");
			// The action row is written only when Search or Add is enabled. When both are enabled,
			// a " | " separator goes between the two links.
			if(asp.IncludeAdd || asp.IncludeSearch)
			{
				outFile.WriteLine("		<tr>");
				outFile.WriteLine("			<td align=\"right\">");
				if(asp.IncludeSearch == true)
				{
					outFile.Write("				<asp:HyperLink id=\"lnkSearch\" runat=\"server\" NavigateUrl=\"");
					outFile.Write(asp.SearchWebPageName);
					outFile.WriteLine(".aspx\">Search</asp:HyperLink>");
				}
				if(asp.IncludeAdd == true)
				{
					if(asp.IncludeSearch == true)
					{
						outFile.WriteLine("				&nbsp;|&nbsp;");
					}
					outFile.WriteLine("		");
					// The Add link opens the add/edit page with AddMode=Y, and its id is "lnkAdd"
					// plus the class name.
					outFile.Write("				<asp:HyperLink id=\"lnkAdd");
					outFile.Write(model.ClassName);
					outFile.Write("\" runat=\"server\" NavigateUrl=\"");
					outFile.Write(asp.AddEditWebPageName);
					outFile.Write(".aspx?AddMode=Y\">Add ");
					outFile.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
					outFile.WriteLine("</asp:HyperLink>");
				}
				outFile.WriteLine("			</td>");
				outFile.WriteLine("		</tr>");
			}
			outFile.WriteLine("		<tr>");
			outFile.WriteLine("			<td>");
			// The grid id is "dg" plus the plural class name, and the paging and sort handler
			// names reuse that prefix. For "Customers", the code-behind needs
			// dgCustomers_PageIndexChanged and dgCustomers_SortCommand.
			outFile.Write("				<asp:DataGrid id=\"dg");
			outFile.Write(model.ClassNamePlural);
			outFile.WriteLine("\" runat=\"server\" AutoGenerateColumns=\"false\" HeaderStyle-CssClass=\"tableHeader\"");
			if (asp.IncludePaging)
			{
				outFile.Write("					AllowPaging=\"True\" PageSize=\"");
				// A null ItemsPerPage falls back to a page size of 10.
				outFile.Write( asp.ItemsPerPage != null ?asp.ItemsPerPage.Value : 10 );
				outFile.WriteLine("\" ");
				outFile.Write("					OnPageIndexChanged=\"dg");
				outFile.Write(model.ClassNamePlural);
				outFile.WriteLine("_PageIndexChanged\" PagerStyle-Mode=\"NumericPages\"");
				outFile.WriteLine("					PagerStyle-CssClass=\"pagingContent\"");
			}
			if (model.IsSortingEnabled)
			{
				outFile.Write("					AllowSorting=\"True\" OnSortCommand=\"dg");
				outFile.Write(model.ClassNamePlural);
				outFile.WriteLine("_SortCommand\"");
			}
			// DataKeyField is the primary key property, so the grid's DataKeys hold that value for
			// each row.
			outFile.Write("					AlternatingItemStyle-CssClass=\"even\" ItemStyle-CssClass=\"odd\" DataKeyField=\"");
			outFile.Write(model.Table.PrimaryKeyProperty);
			outFile.WriteLine("\">");
			outFile.WriteLine("					<Columns>");
			string dataType;
			// Only columns marked IsInList produce grid columns, but every column is still visited
			// by the key handling below.
			foreach (TableColumn column in model.Table.Columns)
			{
				dataType = column.LanguageDataType;
				#region Bound Column
				if(column.IsInList == true)
				{
					// A lookup column becomes a template column that calls Get plus the lookup
					// class name plus the lookup text field, passing the row's typed property. For
					// example, class "State", text field "Name" and property StateId give
					// GetStateName(((Ns.Customer)Container.DataItem).StateId) in C#. The VB branch
					// expresses the same cast with CType.
					if(column.Lookup != null)
					{
						outFile.Write("						<asp:TemplateColumn HeaderText=\"");
						outFile.Write(column.DisplayLabel);
						outFile.Write("\" ");
						// SortExpression is written only for sortable columns, and its value comes
						// from SortProperty for the current language.
						outFile.Write(column.IsSortable ? "SortExpression=\"" + column.SortProperty(model.ProgrammingLanguage) + "\"" : "");
						outFile.WriteLine(">");
						outFile.WriteLine("							<itemStyle Wrap=\"False\"></itemStyle>");
						outFile.WriteLine("							<itemTemplate>");
						if(model.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet)
						{
							outFile.Write("								<%# Get");
							outFile.Write(column.Lookup.Model.ClassName + column.LookupTextField);
							outFile.Write("(CType(Container.DataItem, ");
							outFile.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
							outFile.Write(").");
							outFile.Write(column.CodePropertyName);
							outFile.WriteLine(")%>");
						}
						else
						{
							outFile.Write("								<%# Get");
							outFile.Write(column.Lookup.Model.ClassName + column.LookupTextField);
							outFile.Write("(((");
							outFile.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
							outFile.Write(")Container.DataItem).");
							outFile.Write(column.CodePropertyName);
							outFile.WriteLine(")%>");
						}
						outFile.WriteLine("							</itemTemplate>");
						outFile.WriteLine("						</asp:TemplateColumn>");
					}
					else
					{
						// A plain column binds directly to the property. Date types get
						// DataFormatString "{0:d}", which is the short date format.
						outFile.Write("						<asp:BoundColumn HeaderText=\"");
						outFile.Write(column.DisplayLabel);
						outFile.Write("\" DataField=\"");
						outFile.Write(column.CodePropertyName);
						outFile.Write("\" ");
						outFile.Write(DotNetHelper.IsDateType(dataType) ? "DataFormatString=\"{0:d}\"" : "");
						outFile.Write(" ");
						outFile.Write(column.IsSortable ? "SortExpression=\"" + column.SortProperty(model.ProgrammingLanguage) + "\"" : "");
						outFile.WriteLine(">");
						outFile.WriteLine("						</asp:BoundColumn>");
					}
				}
				#endregion

				////////////////////////////////////////////////////
				// enable for multi-field keys only

				if (!model.Table.IsSingleFieldKey && column.IsPrimaryKeyField)
				{
					// build url
					keyFields.Append( (firstKeyField) ? "\"?" : " " + concatChar + " \"&");

					keyFields.Append(column.CodePropertyName);
					keyFields.Append("=\" ");

					keyFields.Append(concatChar + " DataBinder.Eval(Container.DataItem, \"");
					keyFields.Append(column.CodePropertyName);
					keyFields.Append("\") ");

					firstKeyField = false;
				}
			}
			// With a single-field key, the View column is a HyperLinkColumn whose {0} is filled
			// from the key field. For example, page "CustomerView" and key CustomerId give
			// CustomerView.aspx?CustomerId={0}. With a multi-field key, the link instead comes
			// from a GetViewUrl call that receives the typed row item.
			if (asp.IncludeReadOnly)
			{
					if(model.Table.IsSingleFieldKey)
					{
						outFile.Write("						<asp:HyperLinkColumn Text=\"View\" DataNavigateUrlFormatString=\"");
						outFile.Write(asp.ReadOnlyWebPageName);
						outFile.Write(".aspx?");
						outFile.Write(model.Table.PrimaryKeyProperty);
						outFile.WriteLine("={0}\"");
						outFile.Write("							DataNavigateUrlField=\"");
						outFile.Write(model.Table.PrimaryKeyProperty);
						outFile.WriteLine("\"></asp:HyperLinkColumn>");
					}
					else
					{
						outFile.WriteLine("						<asp:TemplateColumn runat=\"server\">");
						outFile.WriteLine("							<itemtemplate>");

						if (model.ProgrammingLanguage.Id == SourceCutter.Models.ProgrammingLanguages.VisualBasicDotNet)
						{
							outFile.Write("								<a runat=\"server\" href='<%#GetViewUrl(CType(Container.DataItem, ");
							outFile.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
							outFile.WriteLine("))%>'>View</a>								");
						}
						else 
						{
							outFile.Write("								<a runat=\"server\" href='<%#GetViewUrl((");
							outFile.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
							outFile.WriteLine(")Container.DataItem)%>'>View</a>");
						}
						
						outFile.WriteLine("							</itemtemplate>");
						outFile.WriteLine("						</asp:TemplateColumn>");
					}

			}
			// The Edit column follows the same two forms as View. It targets the add/edit page,
			// and multi-field keys use GetEditUrl.
			if (asp.IncludeEdit)
			{
					if(model.Table.IsSingleFieldKey)
					{
						outFile.Write("						<asp:HyperLinkColumn Text=\"Edit\" DataNavigateUrlFormatString=\"");
						outFile.Write(asp.AddEditWebPageName);
						outFile.Write(".aspx?");
						outFile.Write(model.Table.PrimaryKeyProperty);
						outFile.WriteLine("={0}\"");
						outFile.Write("							DataNavigateUrlField=\"");
						outFile.Write(model.Table.PrimaryKeyProperty);
						outFile.WriteLine("\"></asp:HyperLinkColumn>");
					}
					else
					{
						outFile.WriteLine("						<asp:TemplateColumn runat=\"server\">");
						outFile.WriteLine("							<itemtemplate>");

						if (model.ProgrammingLanguage.Id == SourceCutter.Models.ProgrammingLanguages.VisualBasicDotNet)
						{
							outFile.Write("								<a runat=\"server\" href='<%#GetEditUrl(CType(Container.DataItem, ");
							outFile.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
							outFile.WriteLine("))%>'>Edit</a>								");
						}
						else 
						{
							outFile.Write("								<a runat=\"server\" href='<%#GetEditUrl((");
							outFile.Write(NameHelper.getFullClassName(project.DefaultNamespace, model.Namespace, model.ClassName));
							outFile.WriteLine(")Container.DataItem)%>'>Edit</a>");
						}
						
						outFile.WriteLine("							</itemtemplate>");
						outFile.WriteLine("						</asp:TemplateColumn>");
					}
			}
			// CommandName "Delete" makes the DataGrid raise its DeleteCommand event, and this
			// markup names no handler for it.
			if (asp.IncludeDelete)
			{
				outFile.WriteLine("						<asp:ButtonColumn Text=\"Delete\" CommandName=\"Delete\"></asp:ButtonColumn>");
			}
			outFile.WriteLine("					</Columns>");
			outFile.WriteLine("				</asp:DataGrid>");
			outFile.WriteLine("			</td>");
			outFile.WriteLine("		</tr>");
			outFile.WriteLine("	</table>");
			outFile.WriteLine("</form>");

			// This check uses the same flag as the opening branch, so the closing tag is written
			// only when asp:Content was opened.
			if (project.IsMasterPageUsed)
			{
				outFile.WriteLine("</asp:Content>");
			}

		}
		finally
		{
			// Close flushes the buffered text to the file and releases it.
			outFile.Close();
		}
	}
}
