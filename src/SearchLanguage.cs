/*
 * Lists the distinct page languages stored in the search database and caches the list in the
 * ASP.NET cache, so the table is not queried on every search.
 */
namespace SearchEngine.Searching
{
    using SearchEngine.Data;
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Linq;
    using System.Web;

    internal class SearchLanguage
    {
        internal static List<string> GetSearchLanguages(string dbConnection, string cacheKeyAppend)
        {
            // The key holds only cacheKeyAppend and not the connection string, so callers with
            // different databases need different append values to get separate lists.
            string key = "SearchEngine_SearchLanguages" + cacheKeyAppend;
            object searchLanguages = HttpContext.Current.Cache[key];
            
            if (searchLanguages == null)
            {
                List<string> langs = GetSearchLanguagesFromDb(dbConnection);
                // Uses an absolute 15-minute expiry with AboveNormal priority, so languages of
                // newly added pages show up only after the entry expires.
                HttpContext.Current.Cache.Insert(key, langs, null, DateTime.Now.AddMinutes(15), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.AboveNormal, null);
                
                return langs;
            }
            else
                return (List<string>)searchLanguages;
        }

        private static List<string> GetSearchLanguagesFromDb(string dbConnection)
        {
            SearchDataClassesDataContext db = new SearchDataClassesDataContext(dbConnection);
            return (from p in db.Pages select p.Language).Distinct().ToList();
        }
    }
}
