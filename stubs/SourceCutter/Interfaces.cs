// Stands in for the generator host's plug-in interfaces: each plug-in implements one and the
// host calls its generateCode with the objects for one table or one project item.
namespace SourceCutter.Generators
{
	using SourceCutter.Models;

	public interface IModelCodeGenerator
	{
		void generateCode(ModelParams model, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}

	public interface IDaoCodeGenerator
	{
		void generateCode(ModelParams model, DaoParams dao, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}

	public interface IAspUserInterfaceCodeGenerator
	{
		void generateCode(ModelParams model, DaoParams dao, AspParams asp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}

	public interface IJspUserInterfaceCodeGenerator
	{
		void generateCode(ModelParams model, DaoParams dao, JspParams jsp, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}

	public interface IJsfUserInterfaceCodeGenerator
	{
		void generateCode(ModelParams model, DaoParams dao, JsfParams jsf, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}

	public interface IFormUserInterfaceCodeGenerator
	{
		void generateCode(ModelParams model, DaoParams dao, FormParams form, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}

	public interface IProjectItemGenerator
	{
		void generateCode(ProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}

	public interface IAspProjectItemGenerator
	{
		void generateCode(AspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}

	public interface IJspProjectItemGenerator
	{
		void generateCode(JspProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app);
	}
}
