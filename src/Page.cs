/*
 * Holds one search hit: page metadata set by the constructor, plus Rank, ContainsAllWords and
 * Words, which SiteSearch.GetResult fills in after all matching word rows are read.
 */
namespace SearchEngine.Searching
{
    using System.Collections.Generic;

    public class Page
    {
        public long PageID { get; set; }
        public string Link { get; set; }
        public string Title { get; set; }
        public string Language { get; set; }
        public string Description { get; set; }
        public int Rank { get; set; }
        public bool Protected { get; set; }
        public bool ContainsAllWords { get; set; }
        /// <summary>
        /// The matched index words for this page, one entry per matching word row; it stays null
        /// until GetResult assigns it.
        /// </summary>
        public List<string> Words { get; set; }

        internal Page(long pageId, string link, string title, string language, string description, bool isProtected)
        {
            this.PageID = pageId;
            this.Link = link;
            this.Title = title;
            this.Language = language;
            this.Description = description;
            this.Protected = isProtected;
        }
    }
}
