/*
 * Writes an ASP.NET search page (.aspx markup) for one model class to outputFilePath, building it
 * as text from the model, ASP and project settings. The page directive comes first, wrapped in a
 * master-page Content block when the project uses one. A form table follows with an optional Add
 * link, a Match All/Match Any radio pair, one row group per searchable column and a Search button.
 * Each column gets a dropdown, checkbox or text box depending on whether it has a lookup or a
 * boolean search type, with validators for required and typed text fields. User code sections are
 * read from the existing file before it is overwritten.
 */
using System;
using System.IO;
using SourceCutter.Models;
using SourceCutter.Generators;

public class ASPSearchASPXGenerator : SourceCutter.Generators.IAspUserInterfaceCodeGenerator
{
    /// <summary>
    /// Writes the whole page in one pass; dao is not read here, and every value written comes from
    /// model, asp, project or the column metadata.
    /// </summary>
    public void generateCode(SourceCutter.Models.ModelParams model, SourceCutter.Models.DaoParams dao, SourceCutter.Models.AspParams asp, string outputFilePath, SourceCutter.Models.SourceCutterProject project, SourceCutter.Models.SourceCutterApplication app)
    {
		// Must run before the StreamWriter is created, because that constructor truncates an
		// existing file and the user code sections saved in it would be lost.
		app.ExistingUserCodeSections = SourceCutter.FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

		// Opens the file for overwrite; the finally block closes it even if a write throws, which
		// can leave a partly written page on disk.
		StreamWriter output = new StreamWriter(outputFilePath);

		try
		{
output.Write(@"");
// With a master page named Site, this emits MasterPageFile="Site.master" and a Content block with
// ContentPlaceHolderID="cphSite"; the closing tag at the end is written under the same condition
// so the block stays balanced.
if ( project.IsMasterPageUsed) {
output.Write(@"<%@ Page Language=""");
output.Write(model.ProgrammingLanguage.Id==ProgrammingLanguages.VisualBasicDotNet ? "VB" : "C#");
output.Write(@""" MasterPageFile=""");
output.Write(project.DotNetProjectSettings.MasterPage);
output.Write(@".master"" AutoEventWireup=""true"" CodeFile=""");
output.Write(asp.SearchWebPageName);
output.Write(@".aspx.");
output.Write(model.ProgrammingLanguage.FileExtension);
output.Write(@""" Inherits=""");
output.Write(SourceCutter.Models.NameHelper.getFullClassName(project.DefaultNamespace, asp.SearchNamespace, asp.SearchWebPageName));
output.Write(@""" Title=""");
output.Write(SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
output.WriteLine(" Search\" %>");
output.Write(@"<asp:Content ID=""ct");
output.Write(model.ClassName);
output.Write(@"Search"" ContentPlaceHolderID=""cph");
output.Write(project.DotNetProjectSettings.MasterPage);
output.WriteLine(@""" Runat=""Server"">");
} else {
// Without a master page, the directive uses Codebehind and AutoEventWireup="false", and the
// language name is written in lower case.
output.Write(@"<%@ Page Language=""");
output.Write(model.ProgrammingLanguage.Id==ProgrammingLanguages.VisualBasicDotNet ? "vb" : "c#");
output.Write(@""" AutoEventWireup=""false"" Codebehind=""");
output.Write(asp.SearchWebPageName);
output.Write(@".aspx.");
output.Write(model.ProgrammingLanguage.FileExtension);
output.Write(@""" Inherits=""");
output.Write(SourceCutter.Models.NameHelper.getFullClassName(project.DefaultNamespace, asp.SearchNamespace, asp.SearchWebPageName));
output.WriteLine(@""" %>");
}
output.Write(@"<div id=""searchHeader"" class=""contentHeader"" runat=""server"">");
output.Write(SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
output.WriteLine(@" Search</div>");
output.Write(@"<form id=""");
output.Write(model.SearchClass.ClassName);
output.WriteLine(@""" method=""post"" runat=""server"">

<table cellspacing=""0"" class=""content"">");
// The Add link opens the add/edit page with AddMode=Y in the query string.
if (asp.IncludeAdd) {
output.WriteLine(@"	<tr>
		<td align=""right"" colspan=""2"">");
output.Write(@"			<asp:HyperLink id=""lnkAdd");
output.Write(model.ClassName);
output.Write(@""" runat=""server"" NavigateUrl=""");
output.Write(asp.AddEditWebPageName);
output.Write(@".aspx?AddMode=Y"">Add ");
output.Write(SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
output.WriteLine(@"</asp:HyperLink>");
output.WriteLine(@"		</td>
	</tr>");
}
// Both radio buttons share the rbMatchType group so only one can be selected; Match All starts
// checked.
output.WriteLine(@"	<tr>
		<td class=""entryLabel"" colspan=""2"" style=""text-align:center;"">
			<asp:RadioButton id=""rbMatchAll"" runat=""server"" text=""Match All"" groupName=""rbMatchType"" checked=""true""></asp:RadioButton>
			<asp:RadioButton id=""rbMatchAny"" runat=""server"" text=""Match Any"" groupName=""rbMatchType""></asp:RadioButton>");
output.WriteLine(@"		</td>
	</tr>");




// Columns whose search type is NoSearch, or which are hidden in search, produce no markup. Control
// IDs are a prefix plus CodePropertyName, so a column Name yields lblName and then ddlName, cbName
// or tbName.
foreach(TableColumn c in model.Table.Columns) {
	if ( c.SearchTypeId != SearchType.NoSearch ) {
		string searchLanguageType = c.SearchLanguageDataType;
		string compareValidatorType = null;

		if ( ! c.IsHiddenInSearch) {
			if (c.Lookup!=null) {
output.WriteLine(@"	<tr>");
output.Write(@"		<td class=""entryLabel""><asp:label id=""lbl");
output.Write(c.CodePropertyName);
output.Write(@""" runat=""server"">");
output.Write(c.DisplayLabelSearch);
output.Write(c.IsRequiredInSearch ?  "<span class=\"requiredMark\">*</span>" : "");
output.WriteLine(@"</asp:label></td>");
output.WriteLine(@"		<td>");
output.Write(@"			<asp:dropdownlist id=""ddl");
output.Write(c.CodePropertyName);
output.WriteLine(@""" CssClass=""dropdownlistEntry"" runat=""server""></asp:dropdownlist>");
output.WriteLine(@"		</td>
	</tr>	");
// Only lookup and text box fields get a required validator; the checkbox branch writes none.
if (c.IsRequiredInSearch) {
output.WriteLine(@"	<tr>");
output.WriteLine(@"		<td></td>
		<td>");
output.Write(@"			<asp:requiredfieldvalidator id=""rfv");
output.Write(c.CodePropertyName);
output.WriteLine(@""" runat=""server"" ");
output.Write(@"				ErrorMessage=""");
output.Write(c.DisplayLabel);
output.WriteLine(@" is Required"" Display=""Dynamic""");
output.Write(@"					ControlToValidate=""ddl");
output.Write(c.CodePropertyName);
output.Write(@""">");
output.Write(c.DisplayLabelSearch);
output.WriteLine(@" is Required</asp:requiredfieldvalidator>");
output.WriteLine(@"		</td>
	</tr>	");
}
			}
			else if (DotNetHelper.IsBooleanType(searchLanguageType)) { 
output.WriteLine(@"	<tr>");
output.Write(@"		<td class=""entryLabel""><asp:label id=""lbl");
output.Write(c.CodePropertyName);
output.Write(@""" runat=""server"">");
output.Write(c.DisplayLabelSearch);
output.Write(c.IsRequiredInSearch ?  "<span class=\"requiredMark\">*</span>" : "");
output.WriteLine(@"</asp:label></td>");
output.Write(@"		<td><asp:checkbox id=""cb");
output.Write(c.CodePropertyName);
output.WriteLine(@""" CssClass=""checkboxEntry"" runat=""server""></asp:checkbox></td>
	</tr>");
			}
			else { // Not a lookup or boolean value
output.WriteLine(@"	<tr>");
output.Write(@"		<td class=""entryLabel""><asp:label id=""lbl");
output.Write(c.CodePropertyName);
output.Write(@""" runat=""server"">");
output.Write(c.DisplayLabelSearch);
output.Write(c.IsRequiredInSearch ?  "<span class=\"requiredMark\">*</span>" : "");
output.WriteLine(@"</asp:label></td>");
output.WriteLine(@"		<td>");
output.Write(@"			<asp:textbox id=""tb");
output.Write(c.CodePropertyName);
output.Write(@""" CssClass=""textEntry"" runat=""server"" ");
// Length attributes appear only when Size is set; Size 50 with PreferredDisplaySize 30 gives
// MaxLength="50" size="30".
output.Write(c.Size==null ? "" : "MaxLength=\""+c.Size+"\" size=\""+c.PreferredDisplaySize+"\"");
output.WriteLine(@"></asp:textbox>");
output.WriteLine(@"		</td>
	</tr>");
if (c.IsRequiredInSearch) {
output.WriteLine(@"	<tr>");
output.WriteLine(@"		<td></td>
		<td>");
output.Write(@"			<asp:requiredfieldvalidator id=""rfv");
output.Write(c.CodePropertyName);
output.WriteLine(@""" runat=""server"" ");
output.Write(@"				ErrorMessage=""");
output.Write(c.DisplayLabelSearch);
output.WriteLine(@" is Required"" Display=""Dynamic""");
output.Write(@"					ControlToValidate=""tb");
output.Write(c.CodePropertyName);
output.Write(@""">");
output.Write(c.DisplayLabelSearch);
output.WriteLine(@" is Required</asp:requiredfieldvalidator>");
output.WriteLine(@"		</td>
	</tr>	");


}
// A null type from the helper means the text box gets no data-type check, and no compare validator
// row is written.
compareValidatorType = DotNetHelper.getCompareValidatorTypeForType(searchLanguageType, model.ProgrammingLanguage);			


			if (compareValidatorType != null) {
output.WriteLine(@"	<tr>");
output.WriteLine(@"		<td></td>
		<td>");
output.Write(@"			<asp:comparevalidator id=""cv");
output.Write(c.CodePropertyName);
output.Write(@""" runat=""server"" ErrorMessage=""");
output.Write(c.DisplayLabelSearch);
output.Write(@" must be ");
// Chooses the article for the message: "Integer" gives "must be an Integer.", and any other type,
// such as Double, gives "must be a Double.".
output.Write(compareValidatorType == "Integer" ? "an " + compareValidatorType + "" : "a " + compareValidatorType + "" );
output.WriteLine(@".""");
output.Write(@"					Display=""Dynamic"" ControlToValidate=""tb");
output.Write(c.CodePropertyName);
output.Write(@""" Type=""");
output.Write(compareValidatorType);
output.Write(@""" Operator=""DataTypeCheck"">");
output.Write(c.DisplayLabel);
output.Write(@" must be ");
output.Write(compareValidatorType == "Integer" ? "an " + compareValidatorType + "" : "a " + compareValidatorType + "" );
output.WriteLine(@".</asp:comparevalidator>");
output.WriteLine(@"		</td>
	</tr>");
			}

			} // end "else // Not a lookup or boolean value" 
		}
	}	
}

// The Search button row is written after all column rows, and the table and form are closed right
// after it.
output.WriteLine(@"	<tr>");
output.WriteLine(@"		<td colspan=""2"" align=""center"">");
output.WriteLine(@"			<asp:button id=""btnSearch"" text=""Search"" runat=""server""></asp:button>");
output.WriteLine(@"		</td>
	</tr>");
output.WriteLine(@"</table>

</form>");
if ( project.IsMasterPageUsed) {
output.WriteLine(@"</asp:Content>");
}
}
		finally
		{
			output.Close();
		}
    }
}
