namespace SearchEngine.Tests
{
    using SearchEngine.Searching;
    using Xunit;

    public class SearchTests
    {
        [Fact]
        public void QueryOfSpacesGivesNoPages()
        {
            Host.StartRequest();
            Assert.Empty(new SiteSearch().Search("   "));
        }
    }
}
