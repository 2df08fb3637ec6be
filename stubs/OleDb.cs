// Stand-in for the Jet OLE DB provider (System.Data.OleDb with
// Provider=Microsoft.Jet.OLEDB.4.0), which exists only on Windows: under Mono
// OleDbConnection throws NotImplementedException. The library compiles this
// file in only where the OS is not Windows_NT. Its "Data Source" is a DataSet
// XML file written with its schema (DataSet.WriteXml(path,
// XmlWriteMode.WriteSchema)); it holds only the members that ProdProfile calls.
using System.Data.Common;
using System.Linq;

namespace System.Data.OleDb
{
	public static class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
	}

	public class OleDbConnection
	{
		private readonly string file;
		internal DataSet Data;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder b = new DbConnectionStringBuilder();
			b.ConnectionString = connectionString;
			file = (string)b["Data Source"];
		}
		public void Open()
		{
			Data = new DataSet();
			Data.ReadXml(file, XmlReadMode.ReadSchema);
		}
		public void Close()
		{
			Data = null;
		}
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			DataTable t = new DataTable("Tables");
			t.Columns.Add("TABLE_NAME");
			t.Columns.Add("TABLE_TYPE");
			foreach (DataTable d in Data.Tables)
				t.Rows.Add(d.TableName, "TABLE");
			return t;
		}
	}

	public class OleDbCommand
	{
		private readonly string text;
		private readonly OleDbConnection connection;

		public OleDbCommand(string text, OleDbConnection connection)
		{
			this.text = text;
			this.connection = connection;
		}
		// SELECT * FROM `T` ORDER BY C1, C2
		public OleDbDataReader ExecuteReader()
		{
			string[] part = text.Split('`');
			string order = part[2].Substring(part[2].IndexOf("ORDER BY", StringComparison.OrdinalIgnoreCase) + 8);
			DataView v = new DataView(connection.Data.Tables[part[1]]);
			v.Sort = string.Join(",", order.Split(',').Select(c => "[" + c.Trim() + "]"));
			return new OleDbDataReader(new DataTableReader(v.ToTable()));
		}
	}

	public class OleDbDataReader
	{
		private readonly DataTableReader reader;

		internal OleDbDataReader(DataTableReader reader)
		{
			this.reader = reader;
		}
		public bool Read() { return reader.Read(); }
		public DataTable GetSchemaTable() { return reader.GetSchemaTable(); }
		public int FieldCount { get { return reader.FieldCount; } }
		public string GetName(int i) { return reader.GetName(i); }
		public object GetValue(int i) { return reader.GetValue(i); }
		public object this[string name] { get { return reader[name]; } }
		public void Close() { reader.Close(); }
	}
}
