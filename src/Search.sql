-- The page index that the indexer fills and SiteSearch reads.
CREATE TABLE Pages (
    PageID bigint NOT NULL PRIMARY KEY,
    Link nvarchar(500),
    Title nvarchar(500),
    Language nvarchar(10),
    Description nvarchar(1000),
    Protected bit NOT NULL,
    Text ntext
);

CREATE TABLE Words (
    PageID bigint NOT NULL REFERENCES Pages (PageID),
    Word nvarchar(100) NOT NULL,
    Rank int NOT NULL,
    PRIMARY KEY (PageID, Word)
);
