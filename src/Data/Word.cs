namespace SearchEngine.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    /// <summary>
    /// A row of the Words table: one indexed word of a page and its rank there.
    /// </summary>
    [Table(Name = "Words")]
    public partial class Word
    {
        private EntityRef<Page> page;

        [Column(DbType = "BigInt NOT NULL", IsPrimaryKey = true)]
        public long PageID { get; set; }

        [Column(Name = "Word", DbType = "NVarChar(100) NOT NULL", IsPrimaryKey = true)]
        public string Word1 { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Rank { get; set; }

        [Association(Name = "Page_Word", Storage = "page", ThisKey = "PageID", OtherKey = "PageID", IsForeignKey = true)]
        public Page Page
        {
            get
            {
                return this.page.Entity;
            }
            set
            {
                this.page.Entity = value;
            }
        }
    }
}
