/*
 * Runs a keyword search over an indexed page database, using the ASP.NET cache, so
 * HttpContext.Current must be set. Search lower-cases the query, splits it on spaces into a word
 * dictionary, counts per language the query words that are not noise words, and can add stemmed
 * forms. GetResult then fetches the word rows for those words, sums a rank per page, and flags
 * pages whose matches reach the real word count for their language. GetRank boosts multi-word
 * phrase hits. GetResultAsDataTable applies the And/Or choice afterwards.
 */
namespace SearchEngine.Searching
{
    using SearchEngine.Data;
    using SearchEngine.Stemming;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Linq;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;

    public class SiteSearch
    {
        /// <summary>
        /// A fixed bonus added for each matched word row, on top of the rank stored for that word.
        /// </summary>
        private int rankOnEachWord = 1000;
        private bool searchInProtectedPages = false;
        private bool useStemming = true;
        private string dbConnection = @"Data Source=.\SQLEXPRESS;Initial Catalog=Search;Integrated Security=True";
        /// <summary>
        /// Appended to the cache keys for search languages and page text, so separate sites or
        /// databases get separate cache entries.
        /// </summary>
        private string cacheKeyAppend = "";
        private SearchUsing searchUsing = SearchUsing.And;

        /// <summary>
        /// The folder whose noisewords subfolder holds the per-language lists; it is also part of
        /// the noise word cache key.
        /// </summary>
        public string DataFolder { get; set; }
        public string DbConnection
        {
            get
            {
                return this.dbConnection;
            }
            set
            {
                this.dbConnection = value;
            }
        }
        public string CacheKeyAppend
        {
            get
            {
                return this.cacheKeyAppend;
            }
            set
            {
                this.cacheKeyAppend = value;
            }
        }
        /// <summary>
        /// Only GetResultAsDataTable reads this; Search returns every page that matched any word,
        /// whatever this is set to.
        /// </summary>
        public SearchUsing Using
        {
            get
            {
                return this.searchUsing;
            }
            set
            {
                this.searchUsing = value;
            }
        }
        public bool SearchInProtectedPages
        {
            get
            {
                return this.searchInProtectedPages;
            }
            set
            {
                this.searchInProtectedPages = value;
            }
        }
        public bool UseStemming
        {
            get
            {
                return this.useStemming;
            }
            set
            {
                this.useStemming = value;
            }
        }
        public int RankOnEachWord
        {
            get
            {
                return this.rankOnEachWord;
            }
            set
            {
                this.rankOnEachWord = value;
            }
        }

        public enum SearchUsing { And, Or };

        public List<Page> Search(string searchWords, string searchSection = null)
        {
            HttpContext.Current.Trace.Write("Search start");
            // A null query throws here, and a query of only spaces returns an empty list below.
            searchWords = searchWords.Trim();

            if (string.IsNullOrEmpty(searchWords))
                return new List<Page>();

            // Keeps the query's original casing for the phrase boost in GetRank.
            string searchPhrase = searchWords;

            //Split searchstring into words and stopwords
            searchWords = searchWords.ToLower();
            string[] wordSplit = searchWords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);//In unicode U+3000 is whitespace too!
            List<string> searchLanguages = SearchLanguage.GetSearchLanguages(this.dbConnection, this.cacheKeyAppend);
            // The dictionary capacity is query length times language count, so 7 characters and 3
            // languages give 21. searchWords comes back as the words joined by single spaces, with
            // a trailing space.
            Dictionary<string, string> wordDic = GetWordDictionary(ref searchWords, wordSplit, searchWords.Length * searchLanguages.Count);
            // Uses the distinct unstemmed words, as the dictionary holds each word once, so the real
            // word count per language grows neither with repeated words nor with stems.
            Dictionary<string, int> realNoOfWordInQuery = GetNoOfWordsRemovedFromNoiseWords(wordSplit.Distinct().ToArray(), searchLanguages);

            // Stems become extra keys, so the database query also finds words that share a stem.
            if(useStemming)
                GetStemWords(wordDic);

            return GetResult(wordDic, realNoOfWordInQuery, searchPhrase);

        }

        public DataTable GetResultAsDataTable(List<Page> result)
        {
            DataTable dt = CreateResultStructure();
            DataRow row;

            foreach (Page p in result)
            {
                // In And mode, only pages flagged ContainsAllWords become rows.
                if (Using == SearchUsing.Or || p.ContainsAllWords)
                {
                    row = dt.NewRow();
                    row["Link"] = p.Link;
                    row["Rank"] = p.Rank;
                    row["Title"] = p.Title;
                    row["Language"] = p.Language;
                    row["Description"] = p.Description;
                    row["Matchwords"] = string.Join(" ", p.Words);

                    dt.Rows.Add(row);
                }
            }

            //Sort by the highest Rank first
            dt.DefaultView.Sort = "Rank DESC";

            // Only the DefaultView is sorted; dt.Rows stays in insertion order, so consumers must
            // read the view to get ranked order.
            return dt;
        }

        private DataTable CreateResultStructure()
        {
            DataTable dt = new DataTable("result");
            dt.Columns.Add("Link", typeof(string));
            dt.Columns.Add("Rank", typeof(int));
            dt.Columns.Add("Title", typeof(string));
            dt.Columns.Add("Language", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("Matchwords", typeof(string));
            return dt;
        }

        private List<Page> GetResult(Dictionary<string, string> wordDic, Dictionary<string, int> noOfRealWordsDic, string searchPhrase)
        {
            SearchDataClassesDataContext db = new SearchDataClassesDataContext(dbConnection);

            bool includeProtected = searchInProtectedPages;

            // Each row is one matching word on one page, together with that page's fields;
            // protected pages are left out unless SearchInProtectedPages is true.
            var q = from w in db.Words
                    where wordDic.Keys.Contains(w.Word1)
                        && (includeProtected || !w.Page.Protected)
                    select new
                    {
                        w.Page.PageID,
                        w.Page.Description,
                        w.Page.Language,
                        w.Page.Link,
                        w.Page.Protected,
                        w.Page.Title,
                        w.Word1,
                        w.Rank
                    };

            List<Page> pageResultList = new List<Page>();
            Dictionary<long, List<string>> pageWordDic = new Dictionary<long, List<string>>();
            Dictionary<long, int> pageRankDic = new Dictionary<long, int>();

            foreach (var w in q)
            {
                // The first row for a page creates its Page object and its zero rank, so pages
                // keep the order of their first row.
                if (!pageWordDic.ContainsKey(w.PageID))
                {
                    pageWordDic.Add(w.PageID, new List<string>());
                    pageRankDic.Add(w.PageID, 0);

                    pageResultList.Add(new Page(w.PageID, w.Link, w.Title, w.Language, w.Description, w.Protected));
                }

                pageWordDic[w.PageID].Add(w.Word1);
                // For example, two matched rows ranked 3 and 7 with the default bonus give 3 +
                // 1000 + 7 + 1000 = 2010.
                pageRankDic[w.PageID] += w.Rank + rankOnEachWord;
            }

            foreach (Page page in pageResultList)
            {
                page.Words = pageWordDic[page.PageID];
                page.Rank = pageRankDic[page.PageID];
                // The count includes every matched row, including rows for noise words and stem
                // forms, so a word and its stem matching on the same page count 2. The lookup
                // throws if the page language is missing from the cached search language list.
                page.ContainsAllWords = IsContainingAllWords(page.Words.Count, noOfRealWordsDic[page.Language]);

                GetRank(page, searchPhrase);
            }

            return pageResultList;
        }

        /// <summary>
        /// Each distinct word becomes both key and value, and searchWords is rebuilt from the split
        /// words. For example, "red  red car" gives keys red and car, and searchWords becomes "red
        /// red car ".
        /// </summary>
        private static Dictionary<string, string> GetWordDictionary(ref string searchWords, string[] wordSplit, int wordMax)
        {
            Dictionary<string, string> wordDic = new Dictionary<string, string>(wordMax);
            searchWords = "";
            for (int i = 0; i < wordSplit.Length; i++)
            {
                string s = wordSplit[i];

                if (!wordDic.ContainsKey(s))
                    wordDic.Add(s, s);

                searchWords = searchWords + s + " ";
            }
            return wordDic;
        }

        /// <summary>
        /// Only multi-word queries on pages with ContainsAllWords are boosted. A title containing
        /// the phrase, ignoring case, multiplies Rank by 5, so 2010 becomes 10050; otherwise,
        /// phrase text found in the page body doubles it. The title check uses the phrase as typed,
        /// quotes included.
        /// </summary>
        private void GetRank(Page page, string phrase)
        {

            //Increase rank if the whole page contains all words in the phrase and the title contains the phrase
            if (page.ContainsAllWords)
            {
                if (phrase.Trim().Contains(" "))
                {
                    if (page.Title.ToLower().Contains(phrase.ToLower()))
                    {
                        page.Rank = page.Rank * 5;
                    }
                    else if (IsContainingPhrase(page.PageID, phrase))
                    {
                        page.Rank = page.Rank * 2;
                    }
                }
            }
        }
        /// <summary>
        /// Strips surrounding double quotes and escapes the phrase so it matches literally,
        /// ignoring case; any exception is traced as a warning and treated as no match.
        /// </summary>
        private bool IsContainingPhrase(long pageId, string phrase)
        {
            string pageText = GetPageText(pageId);

            try
            {
                //Remove " " around phrase
                phrase = phrase.Trim('\"');

                return Regex.IsMatch(pageText, Regex.Escape(phrase), RegexOptions.IgnoreCase);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Trace.Warn("Error in GetPageText: " + ex.Message);
            }

            return false;
        }

        private string GetPageText(long pageId)
        {
            string key = "SearchEngine_PageText_" + pageId + cacheKeyAppend;
            object pageText = HttpContext.Current.Cache[key];

            // A missing page or a null text is stored as an empty string, so this method never
            // returns null.
            if (pageText == null)
            {
                //Get pageText from db
                string pt = GetPageTextFromDb(pageId) ?? "";

                //Cache it
                HttpContext.Current.Cache.Insert(key, pt, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromHours(1), System.Web.Caching.CacheItemPriority.Low, null);//1hour

                // Text is cached per page with a one-hour sliding expiry and Low priority, so
                // under memory pressure it is evicted before higher-priority entries.
                return pt;
            }
            else
                return (string)pageText;
        }

        private string GetPageTextFromDb(long pageId)
        {
            SearchDataClassesDataContext db = new SearchDataClassesDataContext(dbConnection);

            // Returns null when no page has this id.
            return (from p in db.Pages
                    where p.PageID == pageId
                    select p.Text).FirstOrDefault();
        }

        /// <summary>
        /// For each search language, counts the query words that are not in that language's noise
        /// list; a language without a noise file counts every word. For example, "the red car" with
        /// "the" in one language's list gives 2 for that language and 3 for a language with no
        /// file.
        /// </summary>
        private Dictionary<string, int> GetNoOfWordsRemovedFromNoiseWords(string[] wordSplit, List<string> searchLanguages)
        {
            Dictionary<string, Dictionary<string, string>> noiseWordDic = NoiseWord.GetNoiseWords(this.DataFolder, searchLanguages);
            Dictionary<string, int> result = new Dictionary<string, int>(searchLanguages.Count);

            foreach (string language in searchLanguages)
            {
                Dictionary<string, string> noiseWords = noiseWordDic.ContainsKey(language) ? noiseWordDic[language] : new Dictionary<string, string>();
                int noOfNoiseWords = 0;

                foreach (string word in wordSplit)
                {
                    if (noiseWords.ContainsKey(word))
                        noOfNoiseWords++;
                }

                result.Add(language, wordSplit.Length - noOfNoiseWords);
                HttpContext.Current.Trace.Write("Words removed from noisewords: " + language + " = " + (wordSplit.Length - noOfNoiseWords));
            }

            return result;
        }

        /// <summary>
        /// A page with no matched rows never qualifies. Otherwise it qualifies once its matched
        /// rows reach the real word count, so a query made only of noise words (count 0) qualifies
        /// on any single match.
        /// </summary>
        private bool IsContainingAllWords(int wordCount, int noOfRealWords)
        {
            if (wordCount == 0)
                return false;

            if (wordCount < noOfRealWords)
                return false;

            return true;
        }

        /// <summary>
        /// Splits on '$' and, for each segment containing ":" plus the language, keeps the text
        /// before that segment's first space. For example, "car :uk$bil :dk" with "dk" yields
        /// "bil".
        /// </summary>
        private string GetWordsFromLanguage(string words, string language)
        {
            HttpContext.Current.Trace.Write("WordsWithLang: " + words);
            string result = "";

            string[] wordsWithLangSplit = words.Trim().Split('$');

            foreach (string wordWithLang in wordsWithLangSplit)
            {
                //Get words with matchin language
                if (wordWithLang.Contains(":" + language))
                {
                    result += wordWithLang.Split(' ')[0] + " ";
                }
            }

            return result.Trim();
        }

        private void GetStemWords(Dictionary<string, string> wordDic)
        {
            // The keys are copied first because entries are added to wordDic inside the loop,
            // which would break enumeration of the live key collection.
            List<string> keys = wordDic.Keys.ToList();

            foreach (string key in keys)
            {
                //uk
                UkStemmer uk = new UkStemmer();
                // A new stem is stored with its source word and a tag. A stem already present,
                // including one equal to the word itself, only gets the tag appended, so "cars"
                // becomes "cars :uk". GetResult reads only the keys.
                string value = uk.stemTerm(key);
                if (!wordDic.ContainsKey(value))
                    wordDic.Add(value, key + " :uk");
                else
                    wordDic[value] += " :uk";


                DkStemmer dk = new DkStemmer();
                value = dk.Stem(key);
                if (!wordDic.ContainsKey(value))
                    wordDic.Add(value, key + " :dk");
                else
                    wordDic[value] += " :dk";


                DeStemmer de = new DeStemmer();
                value = de.Stem(key);
                if (!wordDic.ContainsKey(value))
                    wordDic.Add(value, key + " :de");
                else
                    wordDic[value] += " :de";
            }
        }
    }
}
