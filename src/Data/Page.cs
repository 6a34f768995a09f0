/*
 * Maps each Pages row to a Page through LINQ to SQL attributes; the data context serves these
 * rows, and Word rows reach their page through PageID.
 */
namespace SearchEngine.Data
{
    using System.Data.Linq.Mapping;

    /// <summary>
    /// A row of the Pages table: one indexed page.
    /// </summary>
    [Table(Name = "Pages")]
    public partial class Page
    {
        [Column(DbType = "BigInt NOT NULL", IsPrimaryKey = true)]
        public long PageID { get; set; }

        [Column(DbType = "NVarChar(500)")]
        public string Link { get; set; }

        [Column(DbType = "NVarChar(500)")]
        public string Title { get; set; }

        [Column(DbType = "NVarChar(10)")]
        public string Language { get; set; }

        [Column(DbType = "NVarChar(1000)")]
        public string Description { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool Protected { get; set; }

        /// <summary>
        /// Left out of LINQ to SQL's update concurrency check, since SQL Server cannot compare
        /// NText values in a WHERE clause.
        /// </summary>
        [Column(DbType = "NText", UpdateCheck = UpdateCheck.Never)]
        public string Text { get; set; }
    }
}
