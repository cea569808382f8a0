// Stand-in for the OLE DB parameter of System.Data, which Mono does not implement (its
// constructors throw). Compiled into the pages that create one, it takes the place of the
// imported type there; the data helper passes its name and value on to SQLite.
using System.Data.Common;

namespace System.Data.OleDb {
	public enum OleDbType {
		Binary = 128
	}

	public class OleDbParameter : DbParameter {
		// SQLite stores the value as it is, so the type is not needed.
		public OleDbParameter(string name, OleDbType dataType) {
			ParameterName = name;
		}

		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; }
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; }
		public override object Value { get; set; }

		public override void ResetDbType() {
		}
	}
}
