/*
 * Starts one ASP.NET application in a separate application domain and checks the HTML that
 * AspTemplate pages render in it. The application is built on first use in a folder beside the
 * test binaries. The Lazy field writes the site's config, two template controls and three pages,
 * then creates the host. Every test then sends a request through the Host proxy and compares the
 * returned text.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace IxlaZo.Tests
{
	/// <summary>
	/// Serves pages built on AspTemplate from a small application beside the tests, in an
	/// ASP.NET host of its own.
	/// </summary>
	public class AspTemplateTests
	{
		/// <summary>
		/// Derives from MarshalByRefObject so the test domain holds a proxy and Get runs inside the
		/// ASP.NET domain.
		/// </summary>
		public class Host : MarshalByRefObject
		{
			public string Get(string page)
			{
				StringWriter output = new StringWriter();
				HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, "", output));
				// Line ends are turned into \n so expected strings need not depend on the
				// platform's newline.
				return output.ToString().Replace("\r\n", "\n");
			}
		}

		private static readonly Lazy<Host> host = new Lazy<Host>(delegate
		{
			string app = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ixlazo-web");
			// A folder left by an earlier run is removed first, because File.Copy without
			// overwrite would fail on the existing files.
			if (Directory.Exists(app))
				Directory.Delete(app, true);
			Directory.CreateDirectory(Path.Combine(app, "bin"));
			Directory.CreateDirectory(Path.Combine(app, "templates"));
			// CreateApplicationHost loads Host from the application's bin folder, so the test
			// assembly is copied there.
			File.Copy(typeof(Host).Assembly.Location, Path.Combine(app, "bin", Path.GetFileName(typeof(Host).Assembly.Location)));
			File.Copy(typeof(IxlaZo.Web.AspTemplate).Assembly.Location, Path.Combine(app, "bin", "IxlaZo.dll"));
			// One template path starts with a slash and the other does not. The p.aspx test shows
			// that both resolve under /app.
			File.WriteAllText(Path.Combine(app, "web.config"), "<configuration><appSettings>"
				+ "<add key=\"precontentTemplate\" value=\"/templates/Pre.ascx\" /><add key=\"postcontentTemplate\" value=\"templates/Post.ascx\" />"
				+ "</appSettings></configuration>");
			File.WriteAllText(Path.Combine(app, "templates", "Pre.ascx"), "<%@ Control Inherits=\"IxlaZo.Web.AspTemplatePreContent\" %><HTML><BODY>pre <%= virtualServerName %>|");
			File.WriteAllText(Path.Combine(app, "templates", "Post.ascx"), "<%@ Control Inherits=\"IxlaZo.Web.AspTemplatePostContent\" %>|post <%= virtualServerName %></BODY></HTML>");
			File.WriteAllText(Path.Combine(app, "p.aspx"), "<%@ Page Inherits=\"IxlaZo.Web.AspTemplate\" %>body");
			// Both template overrides return null, so the page falls back to the built-in header
			// and footer.
			File.WriteAllText(Path.Combine(app, "plain.aspx"), "<%@ Page Language=\"C#\" Inherits=\"IxlaZo.Web.AspTemplate\" %>body<script runat=\"server\">"
				+ "protected override string PrecontentControl() { return null; } protected override string PostcontentControl() { return null; }</script>");
			File.WriteAllText(Path.Combine(app, "closed.aspx"), "<%@ Page Language=\"C#\" Inherits=\"IxlaZo.Web.AspTemplate\" %>body<script runat=\"server\">"
				+ "protected override bool IsUserAuthorized() { return false; }</script>");
			return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/app", app);
		});

		[Fact]
		public void WithoutTemplatesWritesDefaultHeaderAndFooter()
		{
			Assert.Equal("<HTML>\n<HEAD>\n   <link href=\"/app/styles.css\" rel=\"stylesheet\" type=\"text/css\">\n</HEAD>\n<BODY>\nbody</BODY>\n</HTML>\n",
				host.Value.Get("plain.aspx"));
		}

		[Fact]
		public void TemplatesLoadInsideTheApplicationPath()
		{
			Assert.Equal("<HTML><BODY>pre /app|body|post /app</BODY></HTML>", host.Value.Get("p.aspx"));
		}

		[Fact]
		public void UnauthorizedUserIsRefused()
		{
			Assert.Contains("You are not allowed to access the requested page.", host.Value.Get("closed.aspx"));
		}
	}
}
