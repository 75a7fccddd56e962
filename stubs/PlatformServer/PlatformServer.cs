// Stands in for the game's platform server: serves a www folder over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

// Serves the files under WwwRoot; the query is ignored. A .php file is a page whose text has
// "{port}" filled with the port served on (so it can name the server's own address); asked for
// X.gz where only X is there, it serves X gzipped.
public class PlatformServer
{
	public const int DefaultPort = 8790;

	WebApplication _app;

	public PlatformServer(string www_root)
	{
		WwwRoot = www_root;
	}

	public string WwwRoot { get; private set; }

	// the port served on, also when Start was given 0 (any free port)
	public int Port { get; private set; }

	public void Start(int port)
	{
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
		_app = builder.Build();
		_app.Run(context =>
		{
			string rel = context.Request.Path.Value.TrimStart('/');
			byte[] data = Read(rel);
			Console.WriteLine("platform server: GET /{0} host:{1} -> {2}", rel, context.Request.Host,
			                  data != null ? data.Length + " bytes" : "404");
			if (data == null)
			{
				context.Response.StatusCode = 404;
				return context.Response.WriteAsync("not found: /" + rel);
			}
			context.Response.ContentLength = data.Length;
			return context.Response.Body.WriteAsync(data, 0, data.Length);
		});
		_app.StartAsync().GetAwaiter().GetResult();

		string address = _app.Services.GetRequiredService<IServer>().Features
			.Get<IServerAddressesFeature>().Addresses.First();
		Port = new Uri(address).Port;
	}

	// until Ctrl+C or SIGTERM
	public void WaitForShutdown()
	{
		_app.WaitForShutdown();
	}

	public void Stop()
	{
		if (_app == null)
		{
			return;
		}
		_app.StopAsync().GetAwaiter().GetResult();
		_app.DisposeAsync().AsTask().GetAwaiter().GetResult();
		_app = null;
	}

	// null when there is no such file
	byte[] Read(string rel)
	{
		string pathname = Path.Combine(WwwRoot, rel);
		if (File.Exists(pathname))
		{
			if (Path.GetExtension(pathname) == ".php")
			{
				string text = File.ReadAllText(pathname).Replace("{port}", Port.ToString());
				return Encoding.UTF8.GetBytes(text);
			}
			return File.ReadAllBytes(pathname);
		}

		string plain = Path.ChangeExtension(pathname, null);
		if (Path.GetExtension(pathname) == ".gz" && File.Exists(plain))
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
				{
					byte[] bytes = File.ReadAllBytes(plain);
					gz.Write(bytes, 0, bytes.Length);
				}
				return ms.ToArray();
			}
		}
		return null;
	}
}
