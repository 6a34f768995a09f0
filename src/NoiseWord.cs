/*
 * Returns noise words grouped by language. On a cache miss it loads them through
 * Language.LoadNoiseWords and keeps the result in the ASP.NET cache. It relies on
 * HttpContext.Current, so it works only during a web request.
 */
namespace SearchEngine.Searching
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    class NoiseWord
    {
        internal static Dictionary<string, Dictionary<string, string>> GetNoiseWords(string dataFolder, List<string> searchLanguages)
        {
            // The key joins the folder and the language list in order, so the same languages in
            // another order are cached separately.
            string key = "SearchEngine_NoiseWords_" + dataFolder + "_" + string.Join(",", searchLanguages);
            object noiseWordDicObj = HttpContext.Current.Cache[key];
            if (noiseWordDicObj == null)
            {
                Dictionary<string, Dictionary<string, string>> noiseWordDic = GetNoiseWordsInternal(dataFolder, searchLanguages);
                // The expiry is a sliding one hour, so the entry stays cached as long as it is
                // read at least once an hour.
                HttpContext.Current.Cache.Insert(key, noiseWordDic, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromHours(1));
                return noiseWordDic;
            }
            else
                return (Dictionary<string, Dictionary<string, string>>)noiseWordDicObj;
        }

        private static Dictionary<string, Dictionary<string, string>> GetNoiseWordsInternal(string dataFolder, List<string> searchLanguages)
        {
            HttpContext.Current.Trace.Write("Loading NoiseWords...");
            Dictionary<string, Dictionary<string, string>> noiseWords = new Dictionary<string, Dictionary<string, string>>();

            Language lang = new Language();
            lang.LoadNoiseWords(dataFolder, noiseWords, searchLanguages);

            HttpContext.Current.Trace.Write("Loading NoiseWords done!");

            return noiseWords;
        }
    }
}
