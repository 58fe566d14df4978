/*
 * Generates the markup of an ASP.NET add/edit page (.aspx) for one model class. It writes the page
 * directive, a header, hidden fields, one table row per table column with an input control chosen
 * by the column's kind, and finally Save and Cancel buttons. The two private helpers write the
 * label cell and the required-field validator row that the dropdown and textbox branches share.
 * Control ids are a fixed prefix (hdn, ddl, cb, tb, lbl, rfv, cv) joined to CodePropertyName, and
 * the validators refer to their controls through that same pattern.
 */
using System.IO;
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;

public class ASPEditASPXGenerator : IAspUserInterfaceCodeGenerator
{
	public void generateCode(ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
		// This runs before the StreamWriter below is opened, because that constructor overwrites
		// any existing file at outputFilePath; the sections found are stored on app.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

		using (StreamWriter writer = new StreamWriter(outputFilePath))
		{
			bool isVisualBasic = model.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet;
			string fullClassName = NameHelper.getFullClassName(project.DefaultNamespace, asp.AddEditNamespace, asp.AddEditWebPageName);
			string displayName = NameHelper.convertCodeNameToDisplayLabelName(model.ClassName);

			// With a master page, the directive uses CodeFile and a Title, and the whole form is
			// wrapped in an asp:Content whose placeholder id is "cph" plus the master page name;
			// that wrapper is closed at the end of the method.
			if (project.IsMasterPageUsed)
			{
				writer.Write("<%@ Page Language=\"");
				writer.Write(isVisualBasic ? "VB" : "C#");
				writer.Write("\" MasterPageFile=\"");
				writer.Write(project.DotNetProjectSettings.MasterPage);
				writer.Write(".master\" AutoEventWireup=\"true\" CodeFile=\"");
				writer.Write(asp.AddEditWebPageName);
				writer.Write(".aspx.");
				writer.Write(model.ProgrammingLanguage.FileExtension);
				writer.Write("\" Inherits=\"");
				writer.Write(fullClassName);
				writer.Write("\" Title=\"");
				writer.Write(displayName);
				writer.WriteLine(" Maintenance\" %>");
				writer.Write("<asp:Content ID=\"ct");
				writer.Write(model.ClassName);
				writer.Write("Edit\" ContentPlaceHolderID=\"cph");
				writer.Write(project.DotNetProjectSettings.MasterPage);
				writer.WriteLine("\" Runat=\"Server\">");
			}
			else
			{
				// Without a master page, the directive uses Codebehind with AutoEventWireup false,
				// and there is no Title and no Content wrapper.
				writer.Write("<%@ Page Language=\"");
				writer.Write(isVisualBasic ? "vb" : "c#");
				writer.Write("\" AutoEventWireup=\"false\" Codebehind=\"");
				writer.Write(asp.AddEditWebPageName);
				writer.Write(".aspx.");
				writer.Write(model.ProgrammingLanguage.FileExtension);
				writer.Write("\" Inherits=\"");
				writer.Write(fullClassName);
				writer.WriteLine("\" %>");
			}

			writer.Write("<div id=\"sectionHeader\" class=\"contentHeader\" runat=\"server\">");
			writer.Write(displayName);
			writer.WriteLine(" Maintenance</div>");
			writer.Write("<form id=\"");
			writer.Write(model.ClassName);
			writer.WriteLine("Details\" method=\"post\" runat=\"server\">");
			writer.WriteLine("");
			// Both hidden fields are written empty; nothing here gives them a value.
			writer.WriteLine("<input id=\"hdnAddMode\" type=\"hidden\" runat=\"server\"/>");
			writer.WriteLine("<input id=\"hdnFinishUrl\" type=\"hidden\" runat=\"server\"/>");
			writer.WriteLine("<table cellspacing=\"0\" class=\"content\">");

			foreach (TableColumn column in model.Table.Columns)
			{
				string dataType = column.LanguageDataType;

				// When keys can be updated, a key column gets an extra hidden "Original" field on
				// top of whatever control the branches below emit for it. Like other hidden
				// inputs, it sits between table rows rather than inside a cell.
				if (column.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated)
				{
					writer.Write("\t<input id=\"hdn");
					writer.Write(column.CodePropertyName);
					writer.WriteLine("Original\" type=\"hidden\" runat=\"server\">");
				}

				// The branches are checked in order: hidden, then lookup dropdown, then boolean
				// checkbox, then textbox. A hidden column that has a lookup therefore still gets
				// only a hidden input.
				if (column.IsHidden)
				{
					writer.Write("\t<input id=\"hdn");
					writer.Write(column.CodePropertyName);
					writer.WriteLine("\" type=\"hidden\" runat=\"server\">");
				}
				else if (column.Lookup != null)
				{
					writer.WriteLine("\t<tr>");
					WriteLabelCell(writer, column);
					writer.WriteLine("\t\t<td>");
					writer.Write("\t\t\t<asp:dropdownlist id=\"ddl");
					writer.Write(column.CodePropertyName);
					writer.WriteLine("\" CssClass=\"dropdownlistEntry\" runat=\"server\"></asp:dropdownlist>");
					writer.WriteLine("\t\t</td>");
					writer.WriteLine("\t</tr>\t");
					if (column.IsRequired)
					{
						WriteRequiredValidator(writer, column, "ddl");
					}
				}
				else if (DotNetHelper.IsBooleanType(dataType))
				{
					writer.WriteLine("\t<tr>");
					WriteLabelCell(writer, column);
					writer.Write("\t\t<td><asp:checkbox id=\"cb");
					writer.Write(column.CodePropertyName);
					writer.WriteLine("\" CssClass=\"checkboxEntry\" runat=\"server\"></asp:checkbox></td>");
					writer.WriteLine("\t</tr>");
				}
				else
				{
					writer.WriteLine("\t<tr>");
					WriteLabelCell(writer, column);
					writer.WriteLine("\t\t<td>");
					writer.Write("\t\t\t<asp:textbox id=\"tb");
					writer.Write(column.CodePropertyName);
					writer.Write("\" CssClass=\"textEntry\" runat=\"server\" ");
					// MaxLength and size are written only when Size is non-null. For example, Size
					// 50 with PreferredDisplaySize 30 yields MaxLength="50" size="30".
					if (column.Size != null)
					{
						writer.Write(string.Concat("MaxLength=\"", column.Size, "\" size=\"", column.PreferredDisplaySize, "\""));
					}
					writer.WriteLine("></asp:textbox>");
					writer.WriteLine("\t\t</td>");
					writer.WriteLine("\t</tr>");
					if (column.IsRequired)
					{
						WriteRequiredValidator(writer, column, "tb");
					}

					// Only textbox columns can get a data-type check, and only when the helper
					// returns a type name for the column's language data type.
					string compareType = DotNetHelper.getCompareValidatorTypeForType(dataType, model.ProgrammingLanguage);
					if (compareType != null)
					{
						// Picks the article for the error text: "Integer" gives "an Integer",
						// while any other name, such as "Double", gives "a Double".
						string typeDescription = compareType == "Integer" ? "an " + compareType : "a " + compareType;
						writer.WriteLine("\t<tr>");
						writer.WriteLine("\t\t<td></td>");
						writer.WriteLine("\t\t<td>");
						writer.Write("\t\t\t<asp:comparevalidator id=\"cv");
						writer.Write(column.CodePropertyName);
						writer.Write("\" runat=\"server\" ErrorMessage=\"");
						writer.Write(column.DisplayLabel);
						writer.Write(" must be ");
						writer.Write(typeDescription);
						writer.WriteLine(".\"");
						writer.Write("\t\t\t\t\tDisplay=\"Dynamic\" ControlToValidate=\"tb");
						writer.Write(column.CodePropertyName);
						writer.Write("\" Type=\"");
						writer.Write(compareType);
						writer.Write("\" Operator=\"DataTypeCheck\">");
						writer.Write(column.DisplayLabel);
						writer.Write(" must be ");
						writer.Write(typeDescription);
						writer.WriteLine(".</asp:comparevalidator>");
						writer.WriteLine("\t\t</td>");
						writer.WriteLine("\t</tr>");
					}
				}
			}

			writer.WriteLine("\t<tr>");
			writer.WriteLine("\t\t<td colspan=\"2\" align=\"center\">");
			writer.WriteLine("\t\t\t<asp:button id=\"btnSave\" text=\"Save\" runat=\"server\"></asp:button>");
			writer.WriteLine("\t\t\t&nbsp;");
			// CausesValidation is False so that the page's validators do not block a Cancel click.
			writer.WriteLine("\t\t\t<asp:button id=\"btnCancel\" text=\"Cancel\" runat=\"server\" CausesValidation=\"False\"></asp:button>");
			writer.WriteLine("\t\t</td>");
			writer.WriteLine("\t</tr>");
			writer.WriteLine("</table>");
			writer.WriteLine("");
			writer.WriteLine("</form>");
			// Closes the asp:Content element opened in the master-page branch; the two conditions
			// must stay the same.
			if (project.IsMasterPageUsed)
			{
				writer.WriteLine("</asp:Content>");
			}
		}
	}

	/// <summary>
	/// Writes the left-hand label cell for a visible column, adding the required-mark span after
	/// the label text when the column is required.
	/// </summary>
	private static void WriteLabelCell(TextWriter writer, TableColumn column)
	{
		writer.Write("\t\t<td class=\"entryLabel\"><asp:label id=\"lbl");
		writer.Write(column.CodePropertyName);
		writer.Write("\" runat=\"server\">");
		writer.Write(column.DisplayLabel);
		writer.Write(column.IsRequired ? "<span class=\"requiredMark\">*</span>" : "");
		writer.WriteLine(":</asp:label></td>");
	}

	/// <summary>
	/// Writes a separate table row holding a required-field validator. controlPrefix must match the
	/// prefix of the control's id, e.g. "tb" and "Name" give ControlToValidate="tbName".
	/// </summary>
	private static void WriteRequiredValidator(TextWriter writer, TableColumn column, string controlPrefix)
	{
		writer.WriteLine("\t<tr>");
		writer.WriteLine("\t\t<td></td>");
		writer.WriteLine("\t\t<td>");
		writer.Write("\t\t\t<asp:requiredfieldvalidator id=\"rfv");
		writer.Write(column.CodePropertyName);
		writer.WriteLine("\" runat=\"server\" ");
		writer.Write("\t\t\t\tErrorMessage=\"");
		writer.Write(column.DisplayLabel);
		writer.WriteLine(" is Required\" Display=\"Dynamic\"");
		writer.Write("\t\t\t\t\tControlToValidate=\"");
		writer.Write(controlPrefix);
		writer.Write(column.CodePropertyName);
		writer.Write("\">");
		writer.Write(column.DisplayLabel);
		writer.WriteLine(" is Required</asp:requiredfieldvalidator>");
		writer.WriteLine("\t\t</td>");
		writer.WriteLine("\t</tr>\t");
	}
}
