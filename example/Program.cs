namespace SearchEngine.Example
{
    using SearchEngine.Searching;
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Web;

    /// <summary>
    /// Does the web site's part: a request context as the ASP.NET host gives it, then one search
    /// against the SQL Server stand-in on 127.0.0.1,1433. Command line: And or Or, then the words.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.SetData(".appPath", Environment.CurrentDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));

            var search = new SiteSearch
            {
                DataFolder = Path.GetFullPath("src/App_Data"),
                DbConnection = "Data Source=127.0.0.1,1433;Initial Catalog=Search;User ID=search;Password=search",
                Using = (SiteSearch.SearchUsing)Enum.Parse(typeof(SiteSearch.SearchUsing), args[0]),
            };
            DataTable result = search.GetResultAsDataTable(search.Search(string.Join(" ", args.Skip(1))));

            foreach (DataRowView row in result.DefaultView)
                Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", row["Rank"], row["Title"], row["Link"], row["Language"], row["Matchwords"]);
        }
    }
}
