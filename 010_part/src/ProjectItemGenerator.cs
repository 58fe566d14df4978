/*
 * Generates an ASP.NET user control markup file with a fixed layout: a Control directive pointing
 * at the item's code-behind class, a page head, a banner, a top navigation bar, a side menu of
 * list pages, and the opening of a white center content area. The method first reads any user code
 * sections already in the target file into the shared application object, and only then overwrites
 * that file. Only the directive's language, code-behind file name, inherited class name and page
 * title depend on the inputs.
 */
using SourceCutter;
using SourceCutter.Generators;
using SourceCutter.Models;
using System.IO;

/// <summary>
/// Keeps no fields, so each call depends only on its arguments.
/// </summary>
public class ProjectItemGenerator : IProjectItemGenerator
{

	/// <summary>
	/// Writes the whole output file in one pass: project supplies the default namespace and title,
	/// projectItem the class, namespace and language, and app receives the preserved user code.
	/// </summary>
	public void generateCode(ProjectItemParams projectItem, string outputFilePath, SourceCutterProject project, SourceCutterApplication app)
	{
		// Must run before the StreamWriter below is created, because that constructor replaces any
		// existing file at this path, and its user code sections could no longer be read.
		app.ExistingUserCodeSections = FileHelper.GetUserCodeSections(outputFilePath, projectItem.ProgrammingLanguage);

		// Created outside the try, so if opening the file fails there is nothing to close and the
		// finally never runs.
		StreamWriter s = new StreamWriter(outputFilePath);
		// If a write throws, for example because projectItem has a null language, the finally
		// still releases the file handle, and the partly written file stays on disk.
		try
		{
			// For ClassName "Header" and extension "cs" the directive reads Language="cs" ...
			// Codebehind="Header.ascx.cs", so the language attribute and the code-behind suffix
			// both come from the one FileExtension value.
			s.Write("<%@ Control Language=\"");
			s.Write(projectItem.ProgrammingLanguage.FileExtension);
			s.Write("\" AutoEventWireup=\"false\" Codebehind=\"");
			s.Write(projectItem.ClassName);
			s.Write(".ascx.");
			s.Write(projectItem.ProgrammingLanguage.FileExtension);
			s.Write("\" Inherits=\"");
			// NameHelper combines the class name with the project default namespace and the item
			// namespace, and the result must match the class the code-behind declares.
			s.Write(SourceCutter.Models.NameHelper.getFullClassName(project.DefaultNamespace, projectItem.Namespace, projectItem.ClassName));
			s.WriteLine("\" TargetSchema=\"http://schemas.microsoft.com/intellisense/ie5\" %>");
			s.WriteLine("<HTML>");
			s.WriteLine("	<HEAD>");
			s.WriteLine("		<META HTTP-EQUIV=\"PRAGMA\" CONTENT=\"NO-CACHE\">");
			s.Write("		<title>");
			// The title is the project name after NameHelper converts it to a display label, not
			// the raw code name.
			s.Write(SourceCutter.Models.NameHelper.convertCodeNameToDisplayLabelName(project.Name));
			s.WriteLine("</title>");
			s.WriteLine("		<link href=\"styles.css\" rel=\"stylesheet\" type=\"text/css\">");
			s.WriteLine("		<link href=\"templateStyles.css\" rel=\"stylesheet\" type=\"text/css\">");
			s.WriteLine("	</HEAD>");
			s.WriteLine("	<body bgcolor=\"#d4dbe2\" topmargin=\"1\" marginwidth=\"1\" marginheight=\"1\">");
			s.WriteLine("		<!-- Begin Table -->");
			s.WriteLine("		<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"772\" align=\"center\">");
			s.WriteLine("			<!-- Header -->");
			s.WriteLine("			<tr>");
			s.WriteLine("				<td align=\"right\" valign=\"bottom\" colspan=\"3\" width=\"772\" height=\"123\" background=\"images/IxlaZoLogoHeader.gif\">");
			// runat="server" makes this span a server control with id divGreeting, so the
			// code-behind can fill in the greeting at run time.
			s.WriteLine("					<span id=\"divGreeting\" runat=\"server\" class=\"greeting\"></span>&nbsp;&nbsp;&nbsp;");
			s.WriteLine("				</td>");
			s.WriteLine("			</tr>");
			s.WriteLine("			<!-- Top Navigation-->");
			s.WriteLine("			<tr background=\"images/TopMenuRightPadding.gif\">");
			s.WriteLine("				<td>");
			s.WriteLine("					<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"772\" align=\"center\" background=\"images/TopMenuRightPadding.gif\">");
			s.WriteLine("						<tr height=\"26\">");
			s.WriteLine("							<td width=\"1\" height=\"26\" bgColor=\"white\"></td>");
			// The navigation links are relative paths, so they resolve against the folder of the
			// page that hosts this control.
			s.WriteLine("							<td width=\"82\" background=\"images/TopMenuItem.gif\" class=\"topMenuItem\"><a href=\"Default.aspx\" class=\"topMenuLink\">HOME</a></td>");
			s.WriteLine("							<td width=\"82\" background=\"images/TopMenuItem.gif\" class=\"topMenuItem\"><a href=\"Products.aspx\" class=\"topMenuLink\">PRODUCTS</a></td>");
			s.WriteLine("							<td width=\"82\" background=\"images/TopMenuItem.gif\" class=\"topMenuItem\"><a href=\"client/MyAccount.aspx\" class=\"topMenuLink\">MY&nbsp;ACCOUNT</a></td>");
			s.WriteLine("							<td width=\"82\" background=\"images/TopMenuItem.gif\" class=\"topMenuItem\"><a href=\"Contacts.aspx\" class=\"topMenuLink\">CONTACT</a></td>");
			s.WriteLine("							<td width=\"430\" align=\"right\" style=\"PADDING-RIGHT:5px\"></td>");
			s.WriteLine("							<td width=\"1\" height=\"26\" bgColor=\"white\"></td>");
			s.WriteLine("						</tr>");
			s.WriteLine("					</table>");
			s.WriteLine("				</td>");
			s.WriteLine("			</tr>");
			s.WriteLine("		</table>");
			s.WriteLine("		<!-- Content Headers -->");
			s.WriteLine("		<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"772\" align=\"center\">");
			s.WriteLine("			<tr>");
			s.WriteLine("				<td width=\"1\" height=\"26\" bgColor=\"white\"></td>");
			s.WriteLine("				<td background=\"images/SideContentHeader.gif\" height=\"36\" width=\"153\" class=\"sideMenuHeader\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;NORTHWIND</td>");
			s.WriteLine("				<td width=\"1\" height=\"26\" background=\"images/CenterContentHeaderSpacer.gif\"></td>");
			s.WriteLine("				<td background=\"images/CenterContentHeaderTrim.gif\" height=\"36\" width=\"618\" class=\"centerMenuHeader\">&nbsp;&nbsp;</td>");
			s.WriteLine("			</tr>");
			s.WriteLine("		</table>");
			s.WriteLine("		<!-- Content -->");
			s.WriteLine("		<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"772\" align=\"center\">");
			s.WriteLine("			<tr>");
			s.WriteLine("				<!-- Left Menu -->");
			// The side column (154) plus the center column (618) add up to the 772 pixel width
			// used by the outer tables.
			s.WriteLine("				<td width=\"154\" valign=\"top\" background=\"images/SideBackground.gif\">");
			s.WriteLine("					<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			s.WriteLine("						<tr>");
			s.WriteLine("							<td width=\"154\" height=\"24\" background=\"images/SideMenuItem.gif\" class=\"leftMenuItem\">");
			// Each side menu row has the same cell shape, so adding a list page means copying one
			// whole tr block of five writes.
			s.WriteLine("								&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"CategoryList.aspx\" class=\"leftMenuLink\">Categories</a>");
			s.WriteLine("							</td>");
			s.WriteLine("						</tr>");
			s.WriteLine("						<tr>");
			s.WriteLine("							<td width=\"154\" height=\"24\" background=\"images/SideMenuItem.gif\" class=\"leftMenuItem\">");
			s.WriteLine("								&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"CustomerList.aspx\" class=\"leftMenuLink\">Customers</a>");
			s.WriteLine("							</td>");
			s.WriteLine("						</tr>");
			s.WriteLine("						<tr>");
			s.WriteLine("							<td width=\"154\" height=\"24\" background=\"images/SideMenuItem.gif\" class=\"leftMenuItem\">");
			s.WriteLine("								&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"EmployeeList.aspx\" class=\"leftMenuLink\">Employees</a>");
			s.WriteLine("							</td>");
			s.WriteLine("						</tr>");
			s.WriteLine("						<tr>");
			s.WriteLine("							<td width=\"154\" height=\"24\" background=\"images/SideMenuItem.gif\" class=\"leftMenuItem\">");
			s.WriteLine("								&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"OrderList.aspx\" class=\"leftMenuLink\">Orders</a>");
			s.WriteLine("							</td>");
			s.WriteLine("						</tr>");
			s.WriteLine("						<tr>");
			s.WriteLine("							<td width=\"154\" height=\"24\" background=\"images/SideMenuItem.gif\" class=\"leftMenuItem\">");
			s.WriteLine("								&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"ProductList.aspx\" class=\"leftMenuLink\">Products</a>");
			s.WriteLine("							</td>");
			s.WriteLine("						</tr>");
			s.WriteLine("						<tr>");
			s.WriteLine("							<td width=\"154\" height=\"24\" background=\"images/SideMenuItem.gif\" class=\"leftMenuItem\">");
			s.WriteLine("								&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"ShipperList.aspx\" class=\"leftMenuLink\">Shippers</a>");
			s.WriteLine("							</td>");
			s.WriteLine("						</tr>");
			s.WriteLine("						<tr>");
			s.WriteLine("							<td width=\"154\" height=\"24\" background=\"images/SideMenuItem.gif\" class=\"leftMenuItem\">");
			s.WriteLine("								&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"SupplierList.aspx\" class=\"leftMenuLink\">Suppliers</a>");
			s.WriteLine("							</td>");
			s.WriteLine("						</tr>");
			s.WriteLine("					</table>");
			s.WriteLine("				</td>");
			s.WriteLine("				<!-- Center Content -->");
			s.WriteLine("				<td width=\"618\" height=\"100%\" valign=\"top\">");
			s.WriteLine("					<table style=\"PADDING-RIGHT:5px;PADDING-LEFT:5px\" width=\"100%\" height=\"100%\" bgcolor=\"white\"");
			s.WriteLine("						border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			s.WriteLine("						<tr>");
			s.WriteLine("							<td>");
			// The last write is an empty line right after the center cell's opening td, inside the
			// nested table and row opened just above.
			s.WriteLine("");
		}
		finally
		{
			// Close flushes the buffered text to disk and frees the file; without it the end of
			// the markup could be lost.
			s.Close();
		}

	} // generateCode

} // class  ProjectItemGenerator
