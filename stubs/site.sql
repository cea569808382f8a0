-- Stand-in for the content site's database, as it stands before the upgrades: the tables and
-- columns that the parts read or change, with a few rows.
create table velvozo_relateKey (id integer primary key, name nvarchar(50), num int default 0);
insert into velvozo_relateKey (name, num) values ('新闻', 200), ('体育', 150), ('科技', 90), ('财经', 50), ('娱乐', 12), ('旅游', 3);

create table aClass (id integer primary key, name nvarchar(50), onepage int default 0, styleid int default 0, logo nvarchar(255));
insert into aClass (name, onepage, styleid) values ('新闻', 0, 1), ('关于我们', 1, 1), ('联系方式', -1, 1), ('下载', 2, 1);

-- config: a Hashtable serialized with BinaryFormatter (siteName, pageSize, loginVerify).
create table Aconfig (id integer primary key, config image);
insert into Aconfig (config) values (X'0001000000FFFFFFFF010000000000000004010000001C53797374656D2E436F6C6C656374696F6E732E486173687461626C65070000000A4C6F6164466163746F720756657273696F6E08436F6D70617265721048617368436F646550726F7669646572084861736853697A65044B6579730656616C756573000003030005050B081C53797374656D2E436F6C6C656374696F6E732E49436F6D70617265722453797374656D2E436F6C6C656374696F6E732E4948617368436F646550726F766964657208EC51383F040000000A0A0700000009020000000903000000100200000003000000060400000008736974654E616D650605000000087061676553697A6506060000000B6C6F67696E56657269667910030000000300000006070000000CE68891E79A84E7BD91E7AB990808140000000801010B');

create table groups (id integer primary key, name nvarchar(50), allowSorts ntext);
insert into groups (name, allowSorts) values ('管理员', ''), ('会员', '1,2');

create table style (id integer primary key, name nvarchar(50), path nvarchar(100), isdefault bit default 0,
	picMember nvarchar(255), cssMember nvarchar(50), picDayHot nvarchar(255), cssDayHot nvarchar(50), picWeekHot nvarchar(255), cssWeekHot nvarchar(50), picHot nvarchar(255), cssHot nvarchar(50), picSiteInfo nvarchar(255), cssSiteInfo nvarchar(50), picSiteMap nvarchar(255), cssSiteMap nvarchar(50), picPoll nvarchar(255), cssPoll nvarchar(50), picLink nvarchar(255), cssLink nvarchar(50), picHeadline nvarchar(255), cssHeadline nvarchar(50), picImgNews nvarchar(255), cssImgNews nvarchar(50), picSortNav nvarchar(255), cssSortNav nvarchar(50), picHotNews nvarchar(255), cssHotNews nvarchar(50), picTopic nvarchar(255), cssTopic nvarchar(50), picLeftNav nvarchar(255), cssLeftNav nvarchar(50), picSearch nvarchar(255), cssSearch nvarchar(50), picModify nvarchar(255), cssModify nvarchar(50), picActive nvarchar(255), cssActive nvarchar(50), picReg nvarchar(255), cssReg nvarchar(50), picFindPass nvarchar(255), cssFindPass nvarchar(50), picLogin nvarchar(255), cssLogin nvarchar(50), picProfile nvarchar(255), cssProfile nvarchar(50), picMemberNews nvarchar(255), cssMemberNews nvarchar(50), picMail nvarchar(255), cssMail nvarchar(50), picRelate nvarchar(255), cssRelate nvarchar(50), picRemarks nvarchar(255), cssRemarks nvarchar(50), picRemark nvarchar(255), cssRemark nvarchar(50), picReadNews nvarchar(255), cssReadNews nvarchar(50));
insert into style (name, path, isdefault) values ('默认风格', 'style/default/', 1);

create table article (articleid integer primary key, classid int, title nvarchar(200), dateandtime datetime default current_timestamp);
create index classid on article (classid);
insert into article (classid, title) values (1, '网站开通'), (4, '软件下载说明');

create table aGatherRule (id integer primary key, name nvarchar(100));
insert into aGatherRule (name) values ('新闻采集'), ('图片采集'), ('软件采集');

-- configs: the XML of a List<List<object>> written by XmlSerializer.
create table velvozo_config (id integer primary key, configs image, payConfig image);
insert into velvozo_config (configs) values (cast('<?xml version="1.0"?><ArrayOfArrayOfAnyType xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"><ArrayOfAnyType><anyType xsi:type="xsd:string">siteName</anyType><anyType xsi:type="xsd:string">我的网站</anyType></ArrayOfAnyType><ArrayOfAnyType><anyType xsi:type="xsd:string">pageSize</anyType><anyType xsi:type="xsd:int">20</anyType></ArrayOfAnyType></ArrayOfArrayOfAnyType>' as blob));
