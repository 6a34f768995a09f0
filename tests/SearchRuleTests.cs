/*
 * Checks search rules end to end: each test gets a fresh request and a SiteSearch on the sample
 * index from Host, then looks at the pages or result table it gives back.
 */
namespace SearchEngine.Tests
{
    using SearchEngine.Searching;
    using System.Linq;
    using Xunit;

    public class SearchRuleTests
    {
        [Fact]
        public void NoiseWordDoesNotStopAnAndMatch()
        {
            SiteSearch search = Host.NewSearch();

            // Expects the two pages that "search engine" gives under And, so adding "the" must
            // drop none.
            Assert.Equal(new[] { "/search-engine.html", "/indexing.html" }, SearchTests.Links(search.GetResultAsDataTable(search.Search("the search engine"))));
        }

        [Fact]
        public void TwoSpacesGiveTheSamePagesAsOne()
        {
            SiteSearch search = Host.NewSearch();

            Assert.Equal(SearchTests.Links(search.GetResultAsDataTable(search.Search("search engine"))), SearchTests.Links(search.GetResultAsDataTable(search.Search("search  engine"))));
        }

        [Fact]
        public void ProtectedPageOnlyWithSearchInProtectedPages()
        {
            SiteSearch search = Host.NewSearch();
            Assert.DoesNotContain(search.Search("search engine"), p => p.Protected);

            search.SearchInProtectedPages = true;
            // Exactly one protected page matches once the flag is set.
            Page page = Assert.Single(search.Search("search engine"), p => p.Protected);
            Assert.Equal("/intranet/search.html", page.Link);
        }

        [Fact]
        public void WordFoundOnlyThroughItsStemAndNotWithStemmingOff()
        {
            SiteSearch search = Host.NewSearch();
            var pages = search.Search("engines");
            Assert.Equal(new[] { "/indexing.html", "/search-engine.html" }, pages.Select(p => p.Link).OrderBy(l => l));
            // Both pages matched through the stem "engin" alone.
            Assert.All(pages, p => Assert.Equal(new[] { "engin" }, p.Words));

            search.UseStemming = false;
            // With stemming off the unstemmed word finds no page at all.
            Assert.Empty(search.Search("engines"));
        }
    }
}
