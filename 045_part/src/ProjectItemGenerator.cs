/*
 * Builds a Java-style properties file at outputFilePath. It writes a preserved user block first,
 * then fixed JSF validation messages, then, only for internationalized projects, UI labels sorted
 * by key. Labels are gathered into a SortedList from each included model whose table configuration
 * has a model, a table and columns, plus fixed button and label keys. Every add is guarded by
 * ContainsKey, so the first value stored for a key is kept. User code sections are read from the
 * target file and stored on app before the file is reopened for writing.
 */
using System;
using System.IO;
using System.Collections;
using SourceCutter;
using SourceCutter.Models;
using SourceCutter.Generators;

public class ProjectItemGenerator : IProjectItemGenerator
{
    private const string USER_BLOCK_CUSTOM_PROPERTIES = "Custom Properties";
    private const string ENCODE_FOR_PROPERTY_FILE = "property";

    /// <summary>
    /// Takes its output from the path alone; nothing is returned, and the file is replaced on every
    /// call.
    /// </summary>
    public void generateCode(ProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
        // This must run before the StreamWriter is created, because that constructor overwrites
        // the existing file and would wipe the sections to be kept.
        app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

        StreamWriter scriptWriter = new StreamWriter(outputFilePath);
        try
        {
            // Reads back the sections stored on app just above, so the custom properties block
            // survives regeneration.
            scriptWriter.WriteLine(FileHelper.WriteUserCodeSection(USER_BLOCK_CUSTOM_PROPERTIES, ENCODE_FOR_PROPERTY_FILE, app));
            scriptWriter.WriteLine("");
            
            //start with validation messages
            scriptWriter.WriteLine("# Validation messages");
            // These validation lines are written whether or not the project is internationalized,
            // and ahead of the sorted labels.
            scriptWriter.WriteLine("javax.faces.component.UIInput.REQUIRED=Required Field.  Please enter a value.");
            scriptWriter.WriteLine("javax.faces.component.UIInput.REQUIRED_detail=Required Field.  Please enter a value.");
            scriptWriter.WriteLine("javax.faces.validator.LengthValidator.MAXIMUM=Field must be less than {0} characters long.");
            scriptWriter.WriteLine("javax.faces.validator.LengthValidator.MINIMUM=Field must be at least {0} characters long.");

            //our hashtable
            SortedList properties = new SortedList();
            TableConfiguration config;
            ModelParams modelData;
            JsfParams jsfData;
            String key;
            TableColumnCollection columns;
           
            //iterate throguh data and build our hashtable
            foreach (ProjectItemModel model in projectItem.ProjectItemModels)
            {
                // Excluded models add nothing; if none are included, only the fixed keys below end
                // up in the list.
                if (model.IsIncluded)
                {
                    // A model with no matching configuration, or one missing its model, table or
                    // columns, is skipped silently rather than failing.
                    config = project.TableConfigurations.FindByModelName(model.ModelName);

                    //our message headers
                    if (config != null && config.Model != null && config.Model.Table != null && config.Model.Table.Columns != null)
                    {
                        modelData = config.Model;
                        jsfData = config.Jsf;
                        columns = config.Model.Table.Columns;

                        //our header Messages
                        if (jsfData.IncludeSearch)
                        {
                            // Key pattern is ClassName plus suffix: for ClassName "Order" this
                            // gives "OrderSearchHeader", valued as the display label of "Order"
                            // followed by " Search".
                            key = modelData.ClassName + "SearchHeader";
                            //there could be collisions if two files use the same model
                            if (!properties.ContainsKey(key))
                            {
                                properties.Add(key, NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassName) + " Search");
                            }
                        }

                        // One maintenance header serves both add and edit screens, so either flag
                        // is enough.
                        if (jsfData.IncludeAdd || jsfData.IncludeEdit)
                        {
                            key = modelData.ClassName + "MaintenanceHeader";
                            if (!properties.ContainsKey(key))
                            {
                                properties.Add(key, NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassName) + " Maintenance");
                            }
                        }

                        if (jsfData.IncludeList)
                        {
                            key = modelData.ClassName + "ListHeader";
                            if (!properties.ContainsKey(key))
                            {
                                // The list header and the menu item use the plural class name,
                                // unlike the other headers.
                                properties.Add(key, NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassNamePlural));
                            }
                        }
                        if (jsfData.IncludeReadOnly)
                        {
                            key = modelData.ClassName + "ViewHeader";
                            if (!properties.ContainsKey(key))
                            {
                                properties.Add(key, NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassName) + " Details");
                            }
                        }

                        // This key comes from the display text through getTextBundlePropertyName,
                        // not from ClassName, so two models with the same display label share one
                        // entry.
                        key = JavaHelper.getTextBundlePropertyName(NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassName) + " List");
                        if (!properties.ContainsKey(key))
                        {
                            properties.Add(key, NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassName) + " List");
                        }

                        key = JavaHelper.getTextBundlePropertyName("Add " + NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassName));
                        if (!properties.ContainsKey(key))
                        {
                            properties.Add(key, "Add " + NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassName));
                        }

                        // The list, add and menu item keys are added for every configured model,
                        // whatever its JSF flags.
                        key = modelData.ClassName + "MenuItem";
                        if (!properties.ContainsKey(key))
                        {
                            properties.Add(key, NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassNamePlural));
                        }

                        if (jsfData.IncludeDelete)
                        {
                            key = modelData.ClassName + "DeletePrompt";
                            if (!properties.ContainsKey(key))
                            {
                                properties.Add(key, "Are you sure you want to delete this " + NameHelper.convertCodeNameToDisplayLabelName(modelData.ClassName) + "?");
                            }
                        }

                        // Add all model's columns to table
                        foreach (TableColumn column in columns)
                        {
                            // Column keys can repeat across models that share a column key; the
                            // first model's DisplayLabel is kept.
                            key = JavaHelper.getBundlePropertyName(column);
                            if (!properties.ContainsKey(key))
                            {
                                properties.Add(key, column.DisplayLabel);
                            }

                            // Search labels depend on the model's own IsSearchIncluded, not on the
                            // JSF IncludeSearch flag used for the header.
                            if (modelData.IsSearchIncluded)
                            {
                                key = JavaHelper.getBundlePropertyNameSearch(column);
                                if (!properties.ContainsKey(key))
                                {
                                    properties.Add(key, column.DisplayLabelSearch);
                                }
                            }
                        }	// next foreach
                    }
                }
            }

            //our buttons
            key = "Save";
            // These shared button keys go in after all models, so a model key of the same name
            // already stored keeps its value.
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "Save");
            }
            key = "Cancel";
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "Cancel");
            }
            key = "Search";
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "Search");
            }
            key = "View";
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "View");
            }
            key = "Edit";
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "Edit");
            }
            key = "Delete";
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "Delete");
            }
            key = "MatchAll";
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "Match All");
            }
            key = "MatchAny";
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "Match Any");
            }
            key = "First";
            // Values are written verbatim after "=", so the space after "First " and before "
            // Last" ends up in the file.
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "First ");
            }

            key = "Last";
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, " Last");
            }

            //other labels
            key = JavaHelper.getTextBundlePropertyName("Denotes a required field");
            // The required-field key is derived with the same helper as the list and add keys.
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, "Denotes a required field");
            }

            //output if internationalized
            if (project.IsInternationalized)
            {
                scriptWriter.WriteLine("\t");
                scriptWriter.WriteLine("#User Interface Labels");
                // Write out messages to files
                int count = properties.Count;
                // Index order in a SortedList is key order, so output is sorted by key, not by
                // insertion.
                for (int i = 0; i < count; i++)
                {
                    // Values are joined raw with "=", with no escaping applied here.
                    scriptWriter.WriteLine(properties.GetKey(i) + "=" + properties.GetByIndex(i));
                }
            }
        }
        finally
        {
            // Closing in finally releases the file even if a helper throws, though the file then
            // holds only what was written so far.
            scriptWriter.Close();
        }
    }
}
