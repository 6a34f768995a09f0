namespace SearchEngine.Stemming
{
    using Lucene.Net.Tartarus.Snowball.Ext;

    /// <summary>
    /// Danish stems, from the Snowball DanishStemmer.
    /// </summary>
    public class DkStemmer : SnowballStemmer
    {
        public string Stem(string word)
        {
            return Run(new DanishStemmer(), word);
        }
    }
}
