// Stand-in for the users web service: starts the server on 127.0.0.1. The port comes from the
// first argument (or --port N, or USERSSERVICE_PORT; default 8731), the data folder from the second
// argument (or --data DIR, or USERSSERVICE_DATA; default stubs/UsersService/data).
using System;
using System.IO;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace UsersServiceStub
{
	public static class Program
	{
		public const string SoapPath = "/PriterenWebService/UsersService.asmx";

		public static void Main(string[] args)
		{
			int port = 8731;
			string strData = null;
			string strEnvPort = Environment.GetEnvironmentVariable("USERSSERVICE_PORT");
			if (!String.IsNullOrEmpty(strEnvPort))
				port = Int32.Parse(strEnvPort);
			strData = Environment.GetEnvironmentVariable("USERSSERVICE_DATA");
			int iPositional = 0;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length)
					port = Int32.Parse(args[++i]);
				else if (args[i] == "--data" && i + 1 < args.Length)
					strData = args[++i];
				else if (iPositional++ == 0)
					port = Int32.Parse(args[i]);
				else
					strData = args[i];
			}
			if (String.IsNullOrEmpty(strData))
				strData = Path.Combine(ProjectFolder(), "data");
			strData = Path.GetFullPath(strData);

			Store store = new Store(strData);
			UsersServiceOperations ops = new UsersServiceOperations(store);
			SoapEndpoint soap = new SoapEndpoint(ops);
			WebSite site = new WebSite(store, ops);

			WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
			WebApplication app = builder.Build();

			app.Run(async ctx =>
			{
				string strPath = ctx.Request.Path.Value ?? "";
				if (strPath.Equals(SoapPath, StringComparison.OrdinalIgnoreCase))
				{
					// Any method but POST gets a plain-text list of the operation names in this
					// stub, unlike an ASP.NET .asmx service, which answers a GET with an HTML help
					// page.
					if (HttpMethods.IsPost(ctx.Request.Method))
						await soap.Handle(ctx);
					else
					{
						ctx.Response.ContentType = "text/plain; charset=utf-8";
						await ctx.Response.WriteAsync("UsersService stand-in. Operations:\n" + String.Join("\n", soap.OperationNames) + "\n");
					}
					return;
				}
				await site.Handle(ctx);
			});

			Log.Write("UsersService stand-in listening on http://127.0.0.1:" + port + SoapPath + " (web site http://127.0.0.1:" + port + "/), data in " + strData);
			app.Run();
		}

		static string ProjectFolder()
		{
			string strDir = AppContext.BaseDirectory;
			for (int i = 0; i < 5 && strDir != null; i++)
			{
				if (File.Exists(Path.Combine(strDir, "UsersService.csproj")))
					return strDir;
				strDir = Path.GetDirectoryName(strDir.TrimEnd(Path.DirectorySeparatorChar));
			}
			return Directory.GetCurrentDirectory();
		}
	}
}
