-- Stand-in for the content site's database, as it stands before the upgrades: the tables and
-- columns that the parts read or change, with a few rows.
create table velvozo_relateKey (id integer primary key, name nvarchar(50), num int default 0);
insert into velvozo_relateKey (name, num) values ('新闻', 200), ('体育', 150), ('科技', 90), ('财经', 50), ('娱乐', 12), ('旅游', 3);
