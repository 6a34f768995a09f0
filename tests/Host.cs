namespace SearchEngine.Tests
{
    using System;
    using System.IO;
    using System.Web;

    /// <summary>
    /// Does the ASP.NET host's part: the application paths that HttpRuntime.Cache needs outside a
    /// web server, and a request context for the current thread.
    /// </summary>
    internal static class Host
    {
        internal static void StartRequest()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
        }
    }
}
