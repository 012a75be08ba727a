using System;
using System.Configuration;
using System.IO;
using System.Web;
using Belrelio.PowerEasy.API;
using Stubs;

namespace Backend.Tests
{
    // starts, once, a peer stand-in for each URL of the shipped API settings and the SQL Server stand-in
    static class StandIns
    {
        public static readonly string[] Urls;
        public static readonly string ConnectionString;

        static StandIns()
        {
            ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
            // once a request exists, System.Web reads the configuration as Mono's hosts have it read: from web.config
            // (App.config, copied) in this folder, the application's root
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            ApiData settings = new ApiData();
            Urls = settings.Urls;
            foreach (string url in Urls)
                new Peer(url, settings.ApiKey);
            new TdsServer(14330, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "qp_username.sql"));
        }

        // a current request whose response is written into the returned writer
        public static StringWriter Context()
        {
            StringWriter writer = new StringWriter();
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(writer));
            return writer;
        }
    }
}
