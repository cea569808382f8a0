// Stand-in for the content site's data access classes, which are not in this repository: the
// serializers of its stored settings and the writer of the table style.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using AlleNex.Model;
using Mono.Data.Sqlite;
using VELVOZO.DAL;

namespace VELVOZO.DAL {
	public class Serialize {
		public static byte[] XmlSerializeObject(object obj, Type type) {
			MemoryStream ms = new MemoryStream();
			new XmlSerializer(type).Serialize(ms, obj);
			return ms.ToArray();
		}

		public static object XmlDeserializeObject(byte[] data, Type type) {
			return new XmlSerializer(type).Deserialize(new MemoryStream(data));
		}

		public static byte[] BinSerializeObject(object obj) {
			MemoryStream ms = new MemoryStream();
			new BinaryFormatter().Serialize(ms, obj);
			return ms.ToArray();
		}

		public static object BinDeserializeObject(byte[] data) {
			return new BinaryFormatter().Deserialize(new MemoryStream(data));
		}
	}
}

namespace AlleNex.DAL {
	public class Serialize : VELVOZO.DAL.Serialize {
	}

	public class Style {
		private readonly DbHelper dbHelper;

		public Style(DbHelper dbHelper) {
			this.dbHelper = dbHelper;
		}

		public void Insert(StyleInfo style) {
			List<string> columns = new List<string>();
			List<SqliteParameter> prams = new List<SqliteParameter>();
			foreach (FieldInfo field in typeof(StyleInfo).GetFields()) {
				columns.Add(field.Name == "Default" ? "isdefault" : field.Name);
				prams.Add(new SqliteParameter("@" + field.Name, field.GetValue(style)));
			}
			string sql = "insert into style (" + string.Join(", ", columns) + ") values ("
				+ string.Join(", ", prams.ConvertAll(p => p.ParameterName)) + ")";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql, prams.ToArray());
		}
	}
}
