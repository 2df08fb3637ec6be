/*
 * Builds a DataSet with typed and length-limited columns, writes it as XML with its schema, and
 * checks what ProdProfile.LoadDatabase makes of it. It expects records keyed by Root and Index,
 * the schemas TEXT(n), DECIMAL and BIT, Clone resolution, dropped orphan rows, and !Global rows
 * collected into Global arrays.
 */
using System;
using System.Data;
using Library;
using Xunit;

public class DatabaseTests
{
    /// <summary>
    /// columns alternates a name and a spec: an Int32 spec makes a String column with that
    /// MaxLength, and any other spec is taken as the column's Type. For example, "Name", 40 gives a
    /// String column with MaxLength 40, which the test later expects as schema TEXT(40).
    /// </summary>
    static DataTable Table(DataSet d, String name, params Object[] columns)
    {
        DataTable t = d.Tables.Add(name);
        for (int i = 0; i < columns.Length; i += 2)
        {
            DataColumn c = t.Columns.Add((String)columns[i], columns[i + 1] is Int32 ? typeof(String) : (Type)columns[i + 1]);
            if (columns[i + 1] is Int32)
                c.MaxLength = (Int32)columns[i + 1];
        }
        return t;
    }

    [Fact]
    public void LoadDatabaseReadsTablesCloneOrphansAndGlobal()
    {
        DataSet d = new DataSet("Products");
        Table(d, "Product", "Root", 20, "Index", 10, "Name", 40, "Price", typeof(Decimal), "Active", typeof(Boolean), "Clone", 10);
        // Rows are added 2 before 1 and Product 2 clones 1, yet ListRecord returns them in index
        // order and Product(2).Price reads 9.99 from the clone rather than its own 1.
        d.Tables["Product"].Rows.Add(null, "2", "Copy", 1m, false, "1");
        d.Tables["Product"].Rows.Add(null, "1", "Widget", 9.99m, true, null);
        Table(d, "Option", "Root", 20, "Index", 10, "Name", 40);
        d.Tables["Option"].Rows.Add("Product(1)", "A", "Red");
        // Product(9) has no record, so this Option row is expected to be left out: Product(1)
        // lists only Option(A).
        d.Tables["Option"].Rows.Add("Product(9)", "B", "Orphan");
        Table(d, "Setting", "Root", 20, "Index", 10, "Tax", typeof(Decimal));
        // Rows whose Root is !Global do not become records, so Setting(0).Tax does not exist.
        // Instead the two rows form the Global array Setting, with index 1 holding 0.05.
        d.Tables["Setting"].Rows.Add("!Global", "0", 0.20m);
        d.Tables["Setting"].Rows.Add("!Global", "1", 0.05m);
        String f = Data.Temp("products.xml");
        d.WriteXml(f, XmlWriteMode.WriteSchema);

        ProdProfile p = new ProdProfile();
        p.LoadDatabase(f);
        Assert.Equal(new[] { "Product(1)", "Product(2)" }, p.ListRecord(String.Empty));
        Assert.Equal("String", p.GetType("Product(1).Name"));
        Assert.Equal("TEXT(40)", p.GetSchema("Product(1).Name"));
        Assert.Equal("DECIMAL", p.GetSchema("Product(1).Price"));
        Assert.Equal("BIT", p.GetSchema("Product(1).Active"));
        Assert.Equal("Boolean", p.GetType("Product(1).Active"));
        Assert.Equal(9.99m, p.GetData("Product(2).Price"));
        Assert.Equal("Widget", p.GetString("Product(2).Name"));
        Assert.Equal("Red", p.GetString("Product(1).Option(A).Name"));
        Assert.Equal(new[] { "Option(A)" }, p.ListRecord("Product(1)"));
        Assert.False(p.Exists("Setting(0).Tax"));
        Assert.Equal(2, p.Global.SizeArray("Setting"));
        Assert.Equal(0.05m, p.Global["Setting", 1]["Tax"]);

        // A data source that does not exist must fail with exactly Exception, since Assert.Throws
        // rejects derived exception types.
        Assert.Throws<Exception>(() => new ProdProfile().LoadDatabase(Data.Temp("missing.xml")));
    }
}
