namespace SearchEngine.Stemming
{
    using Lucene.Net.Tartarus.Snowball.Ext;

    /// <summary>
    /// German stems, from the Snowball GermanStemmer.
    /// </summary>
    public class DeStemmer : SnowballStemmer
    {
        public string Stem(string word)
        {
            return Run(new GermanStemmer(), word);
        }
    }
}
