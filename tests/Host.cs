namespace SearchEngine.Tests
{
    using SearchEngine.Searching;
    using SearchEngine.Stubs.SqlServer;
    using System;
    using System.IO;
    using System.Web;

    /// <summary>
    /// Does the ASP.NET host's part: the application paths that HttpRuntime.Cache needs outside a
    /// web server, a request context for the current thread, and the SQL Server stand-in with the
    /// sample index, started once for all tests.
    /// </summary>
    internal static class Host
    {
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        private static readonly Lazy<int> Port = new Lazy<int>(() => TdsServer.Start(0, Path.Combine(Root, "src", "Search.sql"), Path.Combine(Root, "example", "Pages.sql")));

        internal static void StartRequest()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
        }

        /// <summary>
        /// A new request and a SiteSearch set up as the example sets it, against the sample index.
        /// </summary>
        internal static SiteSearch NewSearch()
        {
            StartRequest();
            return new SiteSearch
            {
                DataFolder = Path.Combine(Root, "src", "App_Data"),
                DbConnection = "Data Source=127.0.0.1," + Port.Value + ";Initial Catalog=Search;User ID=search;Password=search",
            };
        }
    }
}
