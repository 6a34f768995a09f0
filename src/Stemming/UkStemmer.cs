namespace SearchEngine.Stemming
{
    using Lucene.Net.Tartarus.Snowball.Ext;

    /// <summary>
    /// English stems, from the Snowball PorterStemmer.
    /// </summary>
    public class UkStemmer : SnowballStemmer
    {
        public string stemTerm(string word)
        {
            return Run(new PorterStemmer(), word);
        }
    }
}
