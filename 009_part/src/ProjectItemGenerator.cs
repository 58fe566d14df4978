  /*
   * Writes the closing part of an ASP.NET user control page to outputFilePath: a Control directive
   * naming the code-behind file and the class it inherits, then end tags that close nested tables,
   * the body and the html element. Existing user code sections are read from the file first and
   * stored on the application object.
   */
  using System.IO;
  using SourceCutter;
  using SourceCutter.Models;
  using SourceCutter.Generators;

  public class ProjectItemGenerator : IProjectItemGenerator 
  {
    public void generateCode(ProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
    {
      // This must run before the StreamWriter opens, because that constructor truncates the file
      // and the sections would be lost.
      app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath,projectItem.ProgrammingLanguage);

      StreamWriter fs = new StreamWriter(outputFilePath);

      try
      {
        fs.Write("\u003c%@ Control Language=\"");
        fs.Write(projectItem.ProgrammingLanguage.FileExtension);
        fs.Write("\" AutoEventWireup=\"false\" Codebehind=\"");
        fs.Write(projectItem.ClassName);
        fs.Write(".");
        fs.Write(projectItem.ProgrammingLanguage.FileExtension);
        fs.Write("\" Inherits=\"");
        fs.Write(NameHelper.getFullClassName(project.DefaultNamespace, projectItem.Namespace, projectItem.ClassNameNoExtension));
        fs.WriteLine("\" TargetSchema=\"http://schemas.microsoft.com/intellisense/ie5\" %\u003e");
        fs.WriteLine("");
        fs.WriteLine("\t\t\t\t\t\t\u003c!-- End Content --\u003e");
        fs.WriteLine("\t\t\t\t\t\t\u003c/td\u003e");
        fs.WriteLine("\t\t\t\t\t\u003c/tr\u003e");
        fs.WriteLine("\t\t\t\t\u003c/table\u003e");
        fs.WriteLine("\t\t\t\u003c/td\u003e");
        fs.WriteLine("\t\t\u003c/tr\u003e");
        fs.WriteLine("\t\u003c/table\u003e\t");
        fs.WriteLine("\t\u003c/body\u003e");
        fs.WriteLine("\u003c/html\u003e");

      }

      finally
      {
        // Closing in finally flushes the output and releases the file even if a write throws.
        fs.Close();
      }
    }  
  }
