namespace SearchEngine.Stemming
{
    using Lucene.Net.Tartarus.Snowball;

    /// <summary>
    /// Base of the language stemmers: runs one word through a Snowball stemmer of
    /// Lucene.Net.Analysis.Common and gives back the stem.
    /// </summary>
    public abstract class SnowballStemmer
    {
        protected static string Run(SnowballProgram stemmer, string word)
        {
            stemmer.SetCurrent(word);
            stemmer.Stem();
            return stemmer.Current;
        }
    }
}
