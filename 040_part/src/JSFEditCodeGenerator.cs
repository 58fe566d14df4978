/*
 * Writes a JSF add/edit JSP page for one model's table to outputFilePath, replacing any file
 * already there. Before the file is overwritten, user code sections are read from the existing
 * file into app.ExistingUserCodeSections. The page is then written in a fixed order: header
 * comment, taglibs, hidden fields, a two-column panel grid with one label/input pair per visible
 * column, footer buttons and a required-field note. The table's columns are walked twice, first
 * for hidden inputs and then for visible ones. Every EL expression binds to a bean name built from
 * jsf.AddEditWebPageName plus "Bean".
 */
using System;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;
using System.IO;

/// <summary>
/// 
/// JSF add/edit page generator
/// 
/// This generator builds a JSF Add/Edit JSP by iterating through each column in the table and producing a label / input pair.
/// The label and input are derived from the TableColumn classes metadata.
/// 
/// </summary>

public class JSFEditCodeGenerator : IJsfUserInterfaceCodeGenerator {

	/// <summary>
	/// The user code sections must be read before the StreamWriter is created, because that
	/// constructor truncates the existing file and the preserved code would be lost.
	/// </summary>
	public void generateCode(ModelParams model, DaoParams dao, JsfParams jsf, string outputFilePath, SourceCutterProject project, SourceCutterApplication app) 
	{
      	//  read existing file if it exists to suck out preserved code
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, model.ProgrammingLanguage);

          //Start writing the new file...
           StreamWriter writer = new StreamWriter(outputFilePath);

          // The finally block closes the writer even if reading column metadata throws, so the
          // file handle is released. In that case a partially written page is left on disk.
          try {

			// Writes a JSP comment naming the model. For example, ClassName "Person" produces "add
			// and edit Person objects."
			writer.WriteLine("<%--");
			writer.Write("  - Maintenance JSF page used to add and edit ");
			writer.Write(model.ClassName);
			writer.WriteLine(" objects.");
			writer.WriteLine("  --%>");

		    //Check whether its internationalized
		    bool isInternationalized = project.IsInternationalized;

		    // Make a variable for the bean
		    string beanVar = NameHelper.convertDbNameToCodeName(jsf.AddEditWebPageName, true) + "Bean"; // Make : addEditPersonBean
		    
		    // Declares the h and f prefixes that every tag written below depends on.
		    writer.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/html\" prefix=\"h\"%>");
		    writer.WriteLine("<%@ taglib uri=\"http://java.sun.com/jsf/core\" prefix=\"f\"%>");
		    writer.WriteLine("");
		    writer.WriteLine("<f:view>");
		    writer.WriteLine("<h:messages errorStyle=\"errorText\" infoStyle=\"content\" globalOnly=\"true\"/>");
		    // The form id is built from the class name. For example, Person gives
		    // frmPersonMaintenance.
		    writer.Write("<h:form id=\"frm"); writer.Write(model.ClassName);  writer.WriteLine("Maintenance\">");

			// finishUrl is bound both as a value and as a component binding (uiFinishUrl). addMode
			// travels in a hidden field so the mode survives the postback.
			writer.Write("\t<h:inputHidden id=\"hdnFinishUrl\" value=\"#{"); 
			writer.Write(beanVar);
		    writer.WriteLine(".finishUrl}\""); 
		    writer.Write("\t\tbinding=\"#{");
			writer.Write(beanVar);
			writer.WriteLine(".uiFinishUrl}\"/>");
			writer.Write("\t<h:inputHidden id=\"hdnAddMode\" value=\"#{");
			writer.Write(beanVar);
			writer.WriteLine(".addMode}\"/>");

		    // Handle the hidden tags
		     foreach (TableColumn column in model.Table.Columns) { //Go through each property
		
		        // Hidden columns are rendered only outside add mode. When a record is being added,
		        // no value is posted for them.
		        if (column.IsHidden) 
		        {
                   writer.Write("\t<h:inputHidden id=\"hdn");
                   writer.Write(column.CodePropertyName);
                   writer.WriteLine("\" rendered=\"#{!" + beanVar + ".addMode}\" ");
                   writer.WriteLine("\t\tvalue=\"#{" + beanVar + "." + model.InstanceVariableName + "." + column.CodeVariableName + "}\"/>");
		        }
		        
			    // Handle primary key updates
			    if(column.IsPrimaryKeyField && dao.IsPrimaryKeyUpdated) 
			    {
                   // When primary keys may be updated, each key column also carries a hidden,
                   // id-less field bound to its "Original" property. This applies to hidden and
                   // visible key columns alike.
                   writer.Write("\t<h:inputHidden value=\"#{");
                   writer.Write(beanVar + ".");
                   writer.Write(column.CodeVariableName + "Original}\"/>");
                   writer.WriteLine("");
		        }
	       }
			
		   // Each visible field fills grid cells in pairs so that labels stay in the first column.
		   // A label/input pair is followed by a blank label/message pair, giving two rows per
		   // field.
		   writer.WriteLine("\t<h:panelGrid columns=\"2\" columnClasses=\"entryLabel, textEntry\" styleClass=\"content\" ");
	 	   writer.WriteLine("\t\t\theaderClass=\"contentHeader\" footerClass=\"center\">");
	   	   // Header facet for the table
	   	   writer.WriteLine("\t\t<f:facet name=\"header\">");
	   	   
	       // When the page is internationalized, the header comes from the bundle key ClassName +
	       // "MaintenanceHeader". Otherwise it is the class name's display label followed by "
	       // Maintenance".
	       if (isInternationalized)
	        {
                 writer.Write("\t\t\t<h:outputText value=\"#{" + "bundle.");
                 writer.WriteLine(model.ClassName + "MaintenanceHeader" + "}\" />");	                
	        }
	        else
	        {
                 writer.Write("\t\t\t<h:outputText value=\"");
                 writer.Write(NameHelper.convertCodeNameToDisplayLabelName(model.ClassName));
                 writer.WriteLine(" Maintenance\"/>");
	        }
		   
		   // End header facet for the table
		   writer.WriteLine("\t\t</f:facet>");

		   // Spacer row 
		   writer.WriteLine("\t\t<%-- Spacer Row --%>");
		   // The spacer writes two cells so that the following label/input pairs stay aligned in
		   // the two columns.
		   writer.WriteLine("        <h:outputText value=\"&nbsp;\" escape=\"false\"/><h:outputText/>");

		   //Create a label and input for each property
		   String typeName; 	    
		   foreach (TableColumn column in model.Table.Columns) {   //Go through each property
		   		
		     // Required columns get a group holding the label, a requiredMark asterisk and a
		     // separate colon. Other columns append the colon directly to the label value.
		     if (!column.IsHidden) 
		    	{
			     writer.Write("\t    <%-- ");
			     writer.Write(column.DisplayLabel);
			     writer.WriteLine(" --%>");
			  	 if (column.IsRequired) 
			   	 {
				     writer.WriteLine("\t\t<h:panelGroup styleClass=\"entryLabel\">");
				     writer.Write("\t\t\t<h:outputLabel value=\"");
				     writer.Write(JavaHelper.getLabel(column, isInternationalized));
				     writer.Write("\" id=\"lbl");
				     writer.Write(column.CodePropertyName);
				     writer.WriteLine("\"/>");
				     writer.Write("\t\t\t<h:outputText styleClass=\"requiredMark\" value=\"*\" id=\"txt");
				     writer.Write(column.CodePropertyName);
				     writer.WriteLine("Required\"/>");
				     writer.Write("\t\t\t<h:outputText value=\":\" id=\"txt");
				     writer.Write(column.CodePropertyName);
				     writer.WriteLine("End\"/>");
				     writer.WriteLine("\t\t</h:panelGroup>");
			     }
			    else 
			    {
				     writer.Write("\t\t<h:outputLabel styleClass=\"entryLabel\" value=\"");
				     writer.Write(JavaHelper.getLabel(column, isInternationalized));
				     writer.Write(":\" id=\"lbl");
				     writer.Write(column.CodePropertyName);
				     writer.WriteLine("\"/>");
			    }
		   }
		   
		   // Actual input	      
		   typeName = column.LanguageDataType;
		   // The input type is chosen in this order: lookup, boolean, date, then plain text. A
		   // boolean column with a lookup therefore gets a drop-down, not a checkbox.
		   if (!column.IsHidden) 
		   {
			   // Menu items come from the lookup model's instance variable name plus
			   // "SelectItems". For example, "state" becomes stateSelectItems on the bean.
			   if (column.Lookup!= null) 
			   {
			     writer.Write("\t\t<h:selectOneMenu value=\"#{");
			     writer.Write(beanVar);
			     writer.Write(".");
			     writer.Write(model.InstanceVariableName);
			     writer.Write(".");
				 writer.Write(column.CodeVariableName);
			     writer.Write("}\" id=\"ddl");
			     writer.Write(column.CodePropertyName);
			     writer.Write("\" required=\"");
			     writer.Write((column.IsRequired ? "true" : "false"));
			     writer.WriteLine("\">");
			     writer.Write("\t\t\t<f:selectItems value=\"#{");
			     writer.Write(beanVar);
			     writer.Write(".");
			     writer.Write(column.Lookup.Model.InstanceVariableName);
			     writer.WriteLine("SelectItems}\"/>");
			     writer.WriteLine("\t\t</h:selectOneMenu>");
			     writer.WriteLine("\t\t<h:outputLabel/>");
			     writer.Write("    \t<h:message for=\"ddl");
			     writer.Write(column.CodePropertyName);
			     writer.WriteLine("\" errorStyle=\"errorText\" infoStyle=\"content\"/>");
			     }
			     else if (JavaHelper.IsBoolean(typeName)) 
			     {
				  	// The checkbox has no id, no required attribute and no blank label/message
				  	// pair, so it fills only the two cells of its label row.
				  	writer.Write("\t\t<h:selectBooleanCheckbox value=\"#{");
					writer.Write(beanVar);
				    writer.Write(".");
				    writer.Write(model.InstanceVariableName);
				    writer.Write(".");
				    writer.Write(column.CodeVariableName);
				    writer.WriteLine("}\"/>");
			     }
			     else if (JavaHelper.IsDate(typeName)) 
			     {
				     // Date inputs have a fixed size of 8 and use a short-style date converter.
				     // Like text inputs, they are followed by a blank label and a message for the
				     // tb id.
				     writer.Write("\t\t<h:inputText id=\"tb");
				     writer.Write(column.CodePropertyName);
				     writer.WriteLine("\" ");
				     writer.Write("\t\t\tsize=\"8\" required=\"");
				     writer.Write((column.IsRequired ? "true" : "false"));
				     writer.WriteLine("\"");
				     writer.Write("\t\t\tvalue=\"#{");
				     writer.Write(beanVar);
				     writer.Write(".");
				     writer.Write(model.InstanceVariableName);
				     writer.Write(".");
				     writer.Write(column.CodeVariableName);
				     writer.WriteLine("}\">");
				     writer.WriteLine("\t\t\t<f:convertDateTime type=\"date\" dateStyle=\"short\"/>");
				     writer.WriteLine("\t\t</h:inputText>");
				     writer.WriteLine("\t\t<h:outputLabel/>");	// A blank label	
				     writer.Write("\t\t<h:message for=\"tb");
				     writer.Write(column.CodePropertyName);
				     writer.WriteLine("\" errorStyle=\"errorText\" infoStyle=\"content\"/>");
			     }
			     else {
				     writer.Write("\t\t<h:inputText id=\"tb");
				     writer.Write(column.CodePropertyName);
				     writer.WriteLine("\" ");
				     // When Size is null, no maxlength, no size and no length validator are
				     // written. For example, Size 50 with PreferredDisplaySize 30 yields
				     // maxlength="50" size="30" and validateLength maximum="50".
				     writer.Write("\t\t\t"); writer.Write(column.Size == null ? "" : "maxlength=\"" + column.Size + "\" size=\"" + column.PreferredDisplaySize + "\"");
				     writer.Write(" required=\"");
				     writer.Write((column.IsRequired ? "true" : "false"));
				     writer.WriteLine("\"");
				     writer.Write("\t\t\tvalue=\"#{");
				     writer.Write(beanVar);
				     writer.Write(".");
				     writer.Write(model.InstanceVariableName);
				     writer.Write(".");
				     writer.Write(column.CodeVariableName);
				     writer.WriteLine("}\">");
				   if (column.Size != null) {
				     writer.Write("\t\t\t<f:validateLength maximum=\"");
				     writer.Write(column.Size);
				     writer.WriteLine("\"/>");
				   }
				     writer.WriteLine("\t\t</h:inputText>");
				     writer.WriteLine("\t\t<h:outputLabel/>");	// A blank label
				     writer.Write("\t\t<h:message for=\"tb");
				     writer.Write(column.CodePropertyName);
				     writer.WriteLine("\" errorStyle=\"errorText\" infoStyle=\"content\"/>");
			         }		      
				  }
             }
			 
			 // Footer -- Save and Cancel
			writer.WriteLine("\t\t<f:facet name=\"footer\">");
			// Save calls the bean's save + ClassName listener, for example savePerson. Cancel is
			// immediate, so it runs without validating the other inputs and works even when
			// required fields are empty.
			writer.WriteLine("\t\t\t<h:panelGroup>");
			writer.Write("\t\t\t\t<h:commandButton id=\"btnSave\" value=\"");
			writer.Write(JavaHelper.getText("Save", isInternationalized));
			writer.Write("\" actionListener=\"#{");
			writer.Write(beanVar);
			writer.Write(".save");
			writer.Write(model.ClassName);
			writer.WriteLine("}\"/>");
			writer.WriteLine("\t\t\t\t<f:verbatim>&nbsp;&nbsp;</f:verbatim>");
			writer.Write("\t\t\t\t<h:commandButton id=\"btnCancel\" value=\"");
			writer.Write(JavaHelper.getText("Cancel", isInternationalized));
			writer.Write("\" immediate=\"true\" actionListener=\"#{");
			writer.Write(beanVar);
			writer.WriteLine(".cancel}\"/>");
			writer.WriteLine("\t\t\t</h:panelGroup>");
			writer.WriteLine("\t\t</f:facet>");
			writer.WriteLine("\t</h:panelGrid>");
			
			//  Info about the required field mark
			writer.WriteLine("<br/>");
			// Explains the asterisk used by required labels. The text comes from getText and is
			// followed by a period.
			writer.WriteLine("<h:outputText styleClass=\"requiredMark\" value=\"*\"/>");
			writer.Write("<h:outputText styleClass=\"content\" value=\"");
			writer.Write(JavaHelper.getText("Denotes a required field", isInternationalized));
			writer.WriteLine(".\"/>");
		    writer.WriteLine("</h:form>");
			writer.WriteLine("</f:view>");
		 //  End File --

      } finally {
            // Close flushes the buffered output to the file and releases it.
            writer.Close();
      }
			
	}

}
