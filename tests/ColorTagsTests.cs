/*
 * Checks that ColorTags.HotTags turns the most used rows of velvozo_relateKey into search links,
 * sorted by name, with each name HTML-encoded.
 */
using System.Data;
using BrisaZo;
using Xunit;

public class ColorTagsTests {
	static string Link(int id, int weight, string name) {
		return "<a class='weight" + weight + "' href=\"search.aspx?where=nkey&amp;keyword=" + id + "\">" + name + "</a>";
	}

	[Fact]
	public void ShowsTheMostUsedKeywordsByNameWeighted() {
		var db = SiteDb.Create();
		db.ExecuteNonQuery(CommandType.Text, "delete from velvozo_relateKey");
		db.ExecuteNonQuery(CommandType.Text, "insert into velvozo_relateKey (id, name, num) values "
			+ "(1, 'e', 200), (2, 'd', 140), (3, 'c', 80), (4, 'b', 40), (5, 'a<b>', 8), (6, 'z', 7), (7, 'y', 1)");
		// Weight 1 goes to e (num 200) and weight 5 to a<b> (num 8); with 0, z (num 7) joins at
		// weight 5 and y (num 1) stays out.
		string topFive = Link(5, 5, "a&lt;b&gt;") + Link(4, 4, "b") + Link(3, 3, "c") + Link(2, 2, "d") + Link(1, 1, "e");
		Assert.Equal(topFive, ColorTags.HotTags(5));
		Assert.Equal(topFive + Link(6, 5, "z"), ColorTags.HotTags(0));
	}
}
