// Stands in for the generator host's project model: the project, its table configurations and
// project items, and the per-table settings handed to the plug-ins. Values come from the project
// file the runner reads (ProjectReader.cs).
using System.Collections;
using System.Collections.Generic;

namespace SourceCutter.Models
{
	public class ProgrammingLanguages
	{
		public const string CSharp = "CSharp";
		public const string VisualBasicDotNet = "VisualBasicDotNet";
		public const string Java = "Java";
	}

	public class ProgrammingLanguage
	{
		public string Id;
		public string FileExtension;

		public ProgrammingLanguage(string id)
		{
			Id = id;
			FileExtension = id == ProgrammingLanguages.VisualBasicDotNet ? "vb" : id == ProgrammingLanguages.Java ? "java" : "cs";
		}
	}

	public class SearchType
	{
		public const int NoSearch = 0;

		// Ids: 0 not searched, 3 contains (the plug-ins wrap the value in '%'), 4 greater than,
		// 5 less than, 6 greater or equal, 7 less or equal, 8 not equal, any other equals.
		public static string GetDatabaseOperand(int searchTypeId)
		{
			switch (searchTypeId)
			{
				case 3:
					return "LIKE";
				case 4:
					return ">";
				case 5:
					return "<";
				case 6:
					return ">=";
				case 7:
					return "<=";
				case 8:
					return "<>";
				default:
					return "=";
			}
		}
	}

	public class Databases
	{
		public const string SqlServer = "SqlServer";
		public const string ACCESS = "Access";
	}

	public class DatabaseInfo
	{
		public string Database;
	}

	public class SourceCutterApplication
	{
		public Dictionary<string, string> ExistingUserCodeSections { get; set; }
	}

	public class DotNetProjectSettings
	{
		public string MasterPage;
	}

	public class JspProjectSettings
	{
		public string ControllerName;
	}

	public class SourceCutterProject
	{
		public string Name;
		public string DefaultNamespace;
		public string DefaultCommandNamespace;
		public bool IsMasterPageUsed;
		public bool IsInternationalized;
		public DotNetProjectSettings DotNetProjectSettings = new DotNetProjectSettings();
		public JspProjectSettings JspProjectSettings = new JspProjectSettings();
		public TableConfigurationCollection TableConfigurations = new TableConfigurationCollection();
		public List<ProjectItemParams> ProjectItems = new List<ProjectItemParams>();

		public ProjectItemParams FindProjectItemByClassName(string className)
		{
			return ProjectItems.Find(item => item.ClassName == className);
		}
	}

	public class TableConfigurationCollection : List<TableConfiguration>
	{
		public TableConfiguration FindByModelName(string modelName)
		{
			return Find(config => config.Model.ClassName == modelName);
		}
	}

	public class TableConfiguration
	{
		public Table Table;
		public ModelParams Model;
		public DaoParams Dao;
		public AspParams Asp;
		public JspParams Jsp;
		public JsfParams Jsf;
		public FormParams Form;
	}

	public class ClassDefinition
	{
		public string ClassName;
		public string InstanceVariableName;
		public string Namespace;
	}

	public class ModelParams : ClassDefinition
	{
		public string ClassNamePlural;
		public ProgrammingLanguage ProgrammingLanguage;
		public Table Table;
		public ClassDefinition CollectionClass;
		public ClassDefinition DictionaryClass;
		public ClassDefinition SearchClass;
		public DatabaseInfo DatabaseInfo;
		public bool UseStrongCollections;
		public bool IsSortingEnabled;
		public bool IsSearchIncluded;
	}

	public class DaoParams : ClassDefinition
	{
		public bool IsPrimaryKeyUpdated;
		public string OrderBy;
	}

	public class AspParams
	{
		public string ListWebPageName, AddEditWebPageName, ReadOnlyWebPageName, SearchWebPageName;
		public string ListNamespace, AddEditNamespace, ReadOnlyNamespace, SearchNamespace;
		public bool IncludeAdd, IncludeEdit, IncludeSearch, IncludeDelete, IncludeReadOnly, IncludeList, IncludePaging;
		public string ListFilter;
		public int? ItemsPerPage;
	}

	public class JsfParams
	{
		public string ListWebPageName, AddEditWebPageName, ReadOnlyWebPageName, SearchWebPageName;
		public string ListWebPageNameWithType, AddEditWebPageNameWithType, ReadOnlyWebPageNameWithType, SearchWebPageNameWithType;
		public string ListPackage, AddEditPackage, ReadOnlyPackage, SearchPackage;
		public bool IncludeAdd, IncludeDelete, IncludeEdit, IncludeList, IncludePaging, IncludeReadOnly, IncludeSearch;
		public string ListFilter;
		public int? ItemsPerPage;
	}

	public class JspParams
	{
		public string CommandClassName, CommandNamespace;
		public string ListForwardUrl, AddEditForwardUrl, ReadOnlyForwardUrl, SearchForwardUrl;
		public bool IncludeAdd, IncludeEdit, IncludeDelete, IncludeReadOnly, IncludeSearch, IncludePaging, IncludeList;
		public string ListFilter;
		public int? ItemsPerPage;
	}

	public class FormParams
	{
		public string AddEditClassName, ListClassName, AddEditNamespace, ListNamespace;
		public bool IncludeAdd, IncludeEdit, IncludeDelete, IncludeReadOnly;
	}

	public class ProjectItemModel
	{
		public string ModelName;
		public bool IsIncluded;
	}

	public class ProjectItemModelCollection : List<ProjectItemModel>
	{
	}

	public class ProjectItemParams
	{
		public ProgrammingLanguage ProgrammingLanguage;
		public string Namespace;
		public string ClassName;
		public ProjectItemModelCollection ProjectItemModels = new ProjectItemModelCollection();

		public string ClassNameNoExtension
		{
			get { int dot = ClassName.IndexOf('.'); return dot < 0 ? ClassName : ClassName.Substring(0, dot); }
		}

		public ProjectItemModelCollection IncludedProjectItemModels
		{
			get
			{
				ProjectItemModelCollection included = new ProjectItemModelCollection();
				included.AddRange(ProjectItemModels.FindAll(m => m.IsIncluded));
				return included;
			}
		}
	}

	public class AspProjectItemParams : ProjectItemParams
	{
	}

	public class JspProjectItemParams : ProjectItemParams
	{
	}
}
