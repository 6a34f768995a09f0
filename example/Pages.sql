-- A small sample index, as the indexer would fill it: words are stored as stems.
INSERT INTO Pages (PageID, Link, Title, Language, Description, Protected, Text) VALUES
(1, '/search-engine.html', 'Search Engine Basics', 'uk', 'How a search engine finds pages.', 0, 'This page tells how a search engine finds pages.'),
(2, '/indexing.html', 'Indexing the Web', 'uk', 'How pages are read.', 0, 'Our search engine reads the pages of the web.'),
(3, '/tips.html', 'Search Tips', 'uk', 'Type a few words.', 0, 'Type a few words to search.'),
(4, '/intranet/search.html', 'Intranet Search Engine', 'uk', 'Only for staff.', 1, 'The intranet search engine finds staff pages.'),
(5, '/soegemaskine.html', 'Søgemaskine til hjemmesiden', 'dk', 'Sådan finder du sider.', 0, 'Søgemaskinen finder sider på hjemmesiden.'),
(6, '/om.html', 'Om hjemmesiden', 'dk', 'Hvem står bag.', 0, 'Hjemmesiden er lavet af os.');

INSERT INTO Words (PageID, Word, Rank) VALUES
(3, 'search', 6), (3, 'tip', 2), (3, 'word', 1),
(1, 'search', 10), (1, 'engin', 8), (1, 'basic', 3), (1, 'page', 2),
(2, 'index', 7), (2, 'web', 5), (2, 'search', 5), (2, 'engin', 3), (2, 'page', 2),
(4, 'intranet', 5), (4, 'search', 4), (4, 'engin', 4), (4, 'staff', 2),
(5, 'søgemaskin', 9), (5, 'hjemmesid', 4), (5, 'sid', 2),
(6, 'hjemmesid', 3), (6, 'lav', 1);
