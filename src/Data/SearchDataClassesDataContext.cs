namespace SearchEngine.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    /// <summary>
    /// LINQ to SQL data context of the page index (src/Search.sql), mapped by attributes as the
    /// designer writes it.
    /// </summary>
    [Database(Name = "Search")]
    public partial class SearchDataClassesDataContext : DataContext
    {
        private static MappingSource mappingSource = new AttributeMappingSource();

        public SearchDataClassesDataContext(string connection) : base(connection, mappingSource)
        {
        }

        public Table<Page> Pages
        {
            get
            {
                return this.GetTable<Page>();
            }
        }

        public Table<Word> Words
        {
            get
            {
                return this.GetTable<Word>();
            }
        }
    }
}
