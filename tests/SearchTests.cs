/*
 * Checks what Search gives for a query, the ranks and matched stems of each page, and which pages
 * the result table keeps under Or and And, against Host's sample index.
 */
namespace SearchEngine.Tests
{
    using SearchEngine.Searching;
    using System.Data;
    using System.Linq;
    using Xunit;

    public class SearchTests
    {
        [Fact]
        public void QueryOfSpacesGivesNoPages()
        {
            Host.StartRequest();
            // Only a request context is set up here, with no data folder or connection, and a
            // query of only spaces must still give no pages.
            Assert.Empty(new SiteSearch().Search("   "));
        }

        [Fact]
        public void TwoWordQueryRanksEachPageWithItsWordsAndPhraseBonus()
        {
            var pages = Host.NewSearch().Search("search engine").ToDictionary(p => p.Link);

            // Search itself keeps /tips.html, which holds only one of the words; And filtering
            // happens later.
            Assert.Equal(new[] { "/indexing.html", "/search-engine.html", "/tips.html" }, pages.Keys.OrderBy(l => l));
            // Title holds the phrase: (10 + 1000 + 8 + 1000) x 5.
            Assert.Equal(10090, pages["/search-engine.html"].Rank);
            Assert.Equal(new[] { "engin", "search" }, pages["/search-engine.html"].Words.OrderBy(w => w));
            // Text holds the phrase: (5 + 1000 + 3 + 1000) x 2.
            Assert.Equal(4016, pages["/indexing.html"].Rank);
            // One word of two: no phrase bonus.
            Assert.False(pages["/tips.html"].ContainsAllWords);
            Assert.Equal(1006, pages["/tips.html"].Rank);
            Assert.Equal(new[] { "search" }, pages["/tips.html"].Words);
        }

        [Fact]
        public void ResultTableKeepsAllWordPagesWithAndOnlyInRankOrder()
        {
            SiteSearch search = Host.NewSearch();
            var result = search.Search("search engine");

            search.Using = SiteSearch.SearchUsing.Or;
            // Rows come in rank order: 10090, 4016, then 1006.
            Assert.Equal(new[] { "/search-engine.html", "/indexing.html", "/tips.html" }, Links(search.GetResultAsDataTable(result)));
            search.Using = SiteSearch.SearchUsing.And;
            // The same result list gives both tables, so Using acts only when the table is built.
            Assert.Equal(new[] { "/search-engine.html", "/indexing.html" }, Links(search.GetResultAsDataTable(result)));
            // A repeated word is one word to match.
            Assert.Equal(new[] { "/search-engine.html", "/indexing.html" }, Links(search.GetResultAsDataTable(search.Search("search search engine"))));
        }

        internal static string[] Links(DataTable table)
        {
            // Links come in the default view's order.
            return table.DefaultView.Cast<DataRowView>().Select(r => (string)r["Link"]).ToArray();
        }
    }
}
