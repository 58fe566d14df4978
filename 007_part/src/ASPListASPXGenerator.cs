/*
 * Generates the markup of an ASP.NET list user control (.ascx) for one model. It writes a control
 * directive tying the control to its code-behind class, then a fieldset holding an optional Add
 * link and a DataGrid with one column per listed table column, followed by optional View, Edit and
 * Delete columns. generateCode walks the model's columns once, writing grid columns and, for
 * composite keys, collecting a query-string expression that the View and Edit columns reuse.
 */
using System.IO;
using System.Text;
using System.ComponentModel;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

public class ASPListASPXGenerator:IAspUserInterfaceCodeGenerator
{      
  public void generateCode(ModelParams model,DaoParams dao, AspParams asp, string outputFilePath,SourceCutterProject project,SourceCutterApplication app)
    {
      // Must run before the StreamWriter is created, because that constructor truncates an
      // existing file at this path and the sections to read would be lost.
      app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage); 
      StreamWriter sw = new StreamWriter(outputFilePath);
      try
      {
        // Operator that joins string pieces inside the generated composite-key expression: & for
        // Visual Basic, + otherwise.
        string concatenation = model.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet? "&" : "+";
        // For composite keys, gathers a data-binding expression yielding the query string of key
        // values; filled in the column loop and read by the View and Edit columns.
        StringBuilder addedNames = new StringBuilder();   
        // Stays true until the first key field is appended, so that field gets the ? prefix and
        // later ones get &.
        bool emptyList = true;
        // For a list page named X and file extension cs, Codebehind becomes X.ascx.cs.
        sw.Write("<%@ Control Language=\"");      
        sw.Write(model.ProgrammingLanguage.FileExtension);
	sw.Write("\" AutoEventWireup=\"false\" Codebehind=\"");
	sw.Write(asp.ListWebPageName);	
	sw.Write(".ascx.");	
	sw.Write(model.ProgrammingLanguage.FileExtension);
	sw.Write("\" Inherits=\"");
	sw.Write(NameHelper.getFullClassName(project.DefaultNamespace,asp.ListNamespace,asp.ListWebPageName));
	sw.WriteLine("\" TargetSchema=\"http://schemas.microsoft.com/intellisense/ie5\" %>");
	sw.Write("<fieldset><legend id=\"fsLegend\" runat=\"server\">");
	sw.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassNamePlural));
	sw.WriteLine("</legend>");
	sw.WriteLine("	<table align=\"center\" class=\"content\">");
	// The Add link opens the add/edit page with AddMode=Y; its cell is a server control with id
	// add plus the class name.
	if(asp.IncludeAdd)
	{
		sw.WriteLine("		<tr>");
		sw.Write("			<td align=\"right\" id=\"add");
		sw.Write(model.ClassName);
		sw.Write("\"");
		sw.WriteLine(" runat=\"server\">");			
		sw.Write("				<a href=\"");
		sw.Write(asp.AddEditWebPageName);
		sw.Write(".aspx?AddMode=Y\">Add ");
		sw.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
		sw.WriteLine("</a>");
		sw.WriteLine("			</td>");
		sw.WriteLine("		</tr>");
	}
	sw.WriteLine("		<tr>");       			
	sw.WriteLine("			<td>");
	sw.Write("				<asp:DataGrid id=\"dg");
	sw.Write(model.ClassNamePlural);	
	sw.Write("\" runat=\"server\" AutoGenerateColumns=\"false\" HeaderStyle-CssClass=\"tableHeader\"");
	sw.WriteLine("");
	// DataKeyField is set to the primary key property, so the grid keeps each row's key value.
	sw.Write("					AlternatingItemStyle-CssClass=\"even\" ItemStyle-CssClass=\"odd\" DataKeyField=\"");
	sw.Write(model.Table.PrimaryKeyProperty);
	sw.WriteLine("\">");	
	sw.WriteLine("					<Columns>");					
	foreach(TableColumn tableColumn in model.Table.Columns)	
	{
  	  string propertyType = tableColumn.LanguageDataType;
	  	    // Only columns flagged IsInList get a grid column; the key collection below still sees
	  	    // every column.
	  	    if(tableColumn.IsInList)
	      {
		//This means the column references a lookup object
		if(tableColumn.Lookup != null)
		{				
		  // The template calls Get plus the lookup class name plus the lookup text field, passing
		  // the row's property value, with DataItem cast to the model class.
		  sw.Write("						<asp:TemplateColumn HeaderText=\"");	
		  sw.Write(tableColumn.DisplayLabel);
		  sw.WriteLine("\">");		
		  sw.WriteLine("							<itemStyle Wrap=\"False\"></itemStyle>");			  		
		  sw.WriteLine("							<itemTemplate>");
		  if(model.ProgrammingLanguage.Id == ProgrammingLanguages.VisualBasicDotNet)
		  {  						
		  	sw.Write("								<%# Get");	  
			sw.Write(tableColumn.Lookup.Model.ClassName + tableColumn.LookupTextField);			
			sw.Write("(CType(Container.DataItem, ");			
			sw.Write(NameHelper.getFullClassName(project.DefaultNamespace,model.Namespace,model.ClassName));
			sw.Write(").");
			sw.Write(tableColumn.CodePropertyName);
			sw.WriteLine(")%>");	
	        }
	        else
	        {  			
			sw.Write("								<%# Get");	  
			sw.Write(tableColumn.Lookup.Model.ClassName + tableColumn.LookupTextField);			
			sw.Write("(((");			
			sw.Write(NameHelper.getFullClassName(project.DefaultNamespace,model.Namespace,model.ClassName));
			sw.Write(")Container.DataItem).");
			sw.Write(tableColumn.CodePropertyName);
			sw.WriteLine(")%>");	
		}
		  sw.WriteLine("							</itemTemplate>");
		  sw.WriteLine("						</asp:TemplateColumn>");		  	      
		}
		else
		{
		  sw.Write("						<asp:BoundColumn HeaderText=\"");	
		  sw.Write(tableColumn.DisplayLabel);
		  sw.Write("\" DataField=\"");
	  	  sw.Write(tableColumn.CodePropertyName);	  	   
		  sw.Write("\" ");
		  // Date-typed properties get the {0:d} short-date format; other types get no format
		  // attribute.
		  sw.Write(DotNetHelper.IsDateType(propertyType) ? "DataFormatString=\"{0:d}\"" : "");
		  sw.WriteLine(" >");
		  sw.WriteLine("						</asp:BoundColumn>");
		}			
	      }
	      // Each key field of a composite key adds a name=value pair. For keys A then B in C#, the
	      // result is "?A=" + DataBinder.Eval(Container.DataItem, "A") + "&B=" +
	      // DataBinder.Eval(Container.DataItem, "B").
	      if(!model.Table.IsSingleFieldKey && tableColumn.IsPrimaryKeyField)
	      {
		addedNames.Append(emptyList? "\"?" : " " + concatenation + " \"&");
		addedNames.Append(tableColumn.CodePropertyName);
		addedNames.Append("=\" ");
		addedNames.Append(concatenation + " DataBinder.Eval(Container.DataItem, \"");
		addedNames.Append(tableColumn.CodePropertyName);
		addedNames.Append("\") ");
		emptyList = false;
	      }
	}
	if(asp.IncludeReadOnly)
	{
		// With a single-field key, the HyperLinkColumn puts the row's key value in place of {0},
		// giving a link such as Page.aspx?Key=value.
		if(model.Table.IsSingleFieldKey)
		{
			sw.Write("						<asp:HyperLinkColumn Text=\"View\" DataNavigateUrlFormatString=\"");
			sw.Write(asp.ReadOnlyWebPageName);
			sw.Write(".aspx?");
			sw.Write(model.Table.PrimaryKeyProperty);
			sw.WriteLine("={0}\"");
			sw.Write("							DataNavigateUrlField=\"");
			sw.Write(model.Table.PrimaryKeyProperty);
			sw.WriteLine("\"></asp:HyperLinkColumn>");
		}
		else
		{
			// Composite keys use a template whose link puts the page name before the expression
			// built in addedNames.
			sw.WriteLine("						<asp:TemplateColumn runat=\"server\">");
			sw.WriteLine("							<itemtemplate>");
			sw.Write("								<a runat=\"server\" href='<%#\"");
			sw.Write(asp.ReadOnlyWebPageName);
			sw.Write(".aspx\" + ");
			sw.Write(addedNames.ToString());			   			
			sw.WriteLine("%>'>View</a>");
			sw.WriteLine("							</itemtemplate>");
			sw.WriteLine("						</asp:TemplateColumn>");
		}
		sw.WriteLine("					");		
	}  					
	if(asp.IncludeEdit)
	{
	  	// Edit links take the same two forms as View, but they target the add/edit page and carry
	  	// no AddMode.
	  	if(model.Table.IsSingleFieldKey)
		{
			sw.Write("						<asp:HyperLinkColumn Text=\"Edit\" DataNavigateUrlFormatString=\"");
			sw.Write(asp.AddEditWebPageName);
			sw.Write(".aspx?");
			sw.Write(model.Table.PrimaryKeyProperty);
			sw.WriteLine("={0}\"");	
			sw.Write("							DataNavigateUrlField=\"");			
			sw.Write(model.Table.PrimaryKeyProperty);
			sw.WriteLine("\"></asp:HyperLinkColumn>");
		}
		else
		{
			sw.WriteLine("						<asp:TemplateColumn runat=\"server\">");
			sw.WriteLine("							<itemtemplate>");
			sw.Write("								<a runat=\"server\" href='<%#\"");
			sw.Write(asp.AddEditWebPageName);
			sw.Write(".aspx\" + ");
			sw.Write(addedNames.ToString());			   			
			sw.WriteLine("%>'>Edit</a>");
			sw.WriteLine("							</itemtemplate>");
			sw.WriteLine("						</asp:TemplateColumn>");
		}		
	}     
	if(asp.IncludeDelete)
	{
	  	// CommandName Delete makes the DataGrid raise its DeleteCommand event for the clicked row.
	  	sw.WriteLine("						<asp:ButtonColumn Text=\"Delete\" CommandName=\"Delete\"></asp:ButtonColumn>");
	}
	sw.WriteLine("					</Columns>");
	sw.WriteLine("				</asp:DataGrid>");
	sw.WriteLine("			</td>");
	sw.WriteLine("		</tr>");
	sw.WriteLine("	</table>");
	sw.WriteLine("</fieldset>");
      }
      finally
      {  
        // Closing in finally releases the file even when writing fails midway, which can leave a
        // partly written control.
        sw.Close();    
      }
    }
}
