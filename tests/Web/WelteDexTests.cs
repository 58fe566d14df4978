/*
 * Runs the WelteDex app behind nginx end to end and checks that the page's own content arrives
 * between the template heading and its Home link. It copies the app's nginx.conf into a fresh
 * temporary prefix with both loopback ports moved to free ones, starts both servers and polls for
 * the page. The finally block stops nginx, kills the FastCGI server and deletes the prefix.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace IxlaZo.Tests
{
	public class WelteDexTests
	{
		// Starts fastcgi-mono-server4 and nginx on free loopback ports with the app's own nginx.conf,
		// then asks nginx for Default.aspx.
		[Fact]
		public void DefaultPageComesInsideTheTemplate()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while( !File.Exists(Path.Combine(root, "IxlaZo.sln")) )
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			string app = Path.Combine(root, "062_IxlaZo/src/WelteDex");
			string prefix = Path.Combine(Path.GetTempPath(), "weltedex-" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(prefix);
			int httpPort = FreePort(), fastCgiPort = FreePort();
			File.WriteAllText(prefix + "nginx.conf", File.ReadAllText(Path.Combine(app, "nginx.conf"))
				.Replace("127.0.0.1:8080", "127.0.0.1:" + httpPort).Replace("127.0.0.1:9000", "127.0.0.1:" + fastCgiPort));
			Process fastCgi = Start("fastcgi-mono-server4", "--applications=/:" + app + " --socket=tcp:127.0.0.1:" + fastCgiPort);
			Process nginx = Start("nginx", "-p " + prefix + " -c " + prefix + "nginx.conf -e stderr");
			try
			{
				string page = null;
				// The servers start asynchronously, so the request is retried up to 60 times with
				// a one-second pause after each WebException.
				for( int i = 0; page == null && i < 60; i++ )
				{
					try
					{
						page = new WebClient().DownloadString("http://127.0.0.1:" + httpPort + "/Default.aspx");
					}
					catch( WebException )
					{
						Thread.Sleep(1000);
					}
				}
				int pre = page.IndexOf("<h1>WelteDex</h1>");
				int own = page.IndexOf("This page's own content");
				int post = page.IndexOf(">Home</a>");
				Assert.True(pre >= 0 && pre < own && own < post, page);
			}
			finally
			{
				Start("nginx", "-p " + prefix + " -c " + prefix + "nginx.conf -e stderr -s stop").WaitForExit();
				nginx.WaitForExit(10000);
				fastCgi.Kill();
				fastCgi.WaitForExit();
				Directory.Delete(prefix, true);
			}
		}

		private static int FreePort()
		{
			// Binding port 0 lets the OS choose a free port, which is read and then released for a
			// server to bind.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		private static Process Start(string file, string arguments)
		{
			return Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
		}
	}
}
