/*
 * Exercises ProdProfile's entry store, whose typed entries are addressed by dotted paths such as
 * Product(1).Option(A).Name and resolved relative to Root. The tests cover listing and dropping
 * records and entries, loading markup with its Clone and type rules, round trips through markup
 * and the binary values file, and Import and ImportRecord. They also check the small helpers
 * MyStateTest, MyRange, ProductDraw and ProductItem.
 */
using System;
using System.IO;
using Library;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void EntriesAreTypedAndRelativeToRoot()
    {
        ProdProfile p = new ProdProfile();
        // A string that reads as a number is stored as Decimal. An Int64 given with an empty type
        // stays Int64, and later sets convert to the entry's type, so "7" reads back as 7L.
        p.AddData("Product(1).Price", "9.99");
        p.AddData("Product(1).Qty", 5L, "");
        // ImportItem with an empty type keeps the value's own type. The second call passes false,
        // so it does not replace the DateTime already at Added.
        p.ImportItem(new DateTime(2026, 1, 15), "", "Product(1).Added");
        p.ImportItem("x", "String", "Product(1).Added", false);
        // From here, paths are relative to Root: Price means Product(1).Price.
        p.Root = "Product(1)";

        Assert.Equal("Decimal", p.GetType("Price"));
        Assert.Equal(9.99m, p.GetDecimal("Price"));
        Assert.Equal("Int64", p.GetType("Qty"));
        p["Qty"] = "7";
        Assert.Equal(7L, p["Qty"]);
        Assert.Equal(7, p.GetInt32("Qty"));
        Assert.Equal((short)7, p.GetInt16("Qty"));
        Assert.Equal(7d, p.GetDouble("Qty"));
        Assert.Equal(7f, p.GetSingle("Qty"));
        // A text that does not convert to the entry's Decimal type is stored as 0 rather than
        // raising an error.
        p.SetData("Price", "not a number");
        Assert.Equal(0m, p.GetData("Price"));
        Assert.Equal(new DateTime(2026, 1, 15), p.GetDateTime("Added"));
        Assert.Equal(String.Empty, p.GetSchema("Added"));
        Assert.True(p.Exists("Qty"));
        Assert.False(p.Exists("Missing"));
        // The typed getters return a default on a missing path, while AddData on an existing path,
        // and GetData or SetData on a missing one, throw.
        Assert.Equal(String.Empty, p.GetString("Missing"));
        Assert.False(p.GetBoolean("Missing"));

        Assert.Throws<Exception>(() => p.AddData("Price", "1"));
        Assert.Throws<Exception>(() => p.GetData("Missing"));
        Assert.Throws<Exception>(() => p.SetData("Missing", 1));
    }

    [Fact]
    public void ListRecordAndListEntry()
    {
        ProdProfile p = Data.Load();
        Assert.Equal(new[] { "Product(1)", "Product(2)" }, p.ListRecord(String.Empty));
        Assert.Equal(new[] { "Option(A)", "State(CA)" }, p.ListRecord("Product(1)"));
        p.Root = "Product(1)";
        // ListEntry names the entries of a record relative to Root, and a record that does not
        // exist throws.
        Assert.Equal(new[] { "Index", "Name" }, p.ListEntry("Option(A)"));
        Assert.Throws<Exception>(() => p.ListEntry("Option(B)"));
    }

    [Fact]
    public void DropEntryDropRecordAndReset()
    {
        ProdProfile p = Data.Load();
        p.DropEntry("Product(1).Name");
        Assert.False(p.Exists("Product(1).Name"));
        Assert.Equal(9.99m, p.GetDecimal("Product(1).Price"));
        // Dropping a record also removes its sub-records. Dropping it again, or dropping an entry
        // under it, throws.
        p.DropRecord("Product(1)");
        Assert.Equal(new[] { "Product(2)" }, p.ListRecord(String.Empty));
        Assert.False(p.Exists("Product(1).Option(A).Name"));
        Assert.Throws<Exception>(() => p.DropRecord("Product(1)"));
        Assert.Throws<Exception>(() => p.DropEntry("Product(1).Name"));

        p.Root = "Product(2)";
        // Reset clears records, Global and Root.
        p.Reset();
        Assert.Empty(p.ListRecord(String.Empty));
        Assert.Equal(String.Empty, p.Root);
        Assert.True(p.Global.IsEmpty);
    }

    [Fact]
    public void LoadMarkupTypesEntriesAndResolvesClone()
    {
        ProdProfile p = Data.Load();
        Assert.Equal("Decimal", p.GetType("Product(1).Price"));
        Assert.Equal("Boolean", p.GetType("Product(1).Active"));
        Assert.Equal(new DateTime(2026, 1, 15), p.GetData("Product(1).Added"));
        Assert.Equal("007", p.GetData("Product(1).Code"));
        Assert.Equal("Red", p.GetString("Product(1).Option(A).Name"));

        // Name and Price come from Product(1) even though Product(2) has its own. Index stays 2,
        // and Clone reads null.
        Assert.Equal("Widget", p.GetString("Product(2).Name"));
        Assert.Equal(9.99m, p.GetDecimal("Product(2).Price"));
        Assert.Equal(2, p.GetInt32("Product(2).Index"));
        Assert.Null(p.GetData("Product(2).Clone"));

        // Two products that clone each other must throw with Circular in the message.
        String circular = "<Profile><Product Index=\"1\"><Clone Data=\"2\"/></Product><Product Index=\"2\"><Clone Data=\"1\"/></Product></Profile>";
        Assert.Contains("Circular", Assert.Throws<Exception>(() => Data.Load(circular)).Message);
        Assert.Throws<Exception>(() => new ProdProfile().LoadMarkup(Data.Temp("missing.xml"), "Profile"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MarkupOutReadsBackByMarkupIn(bool has_type)
    {
        ProdProfile p = Data.Load();
        ProdProfile q = new ProdProfile();
        q.MarkupIn("<Profile>" + p.MarkupOut(has_type) + "</Profile>", "Profile");

        // An empty type is compared as String. Every entry's type and value must survive the round
        // trip, whether types are written or not.
        Func<String, String> type = t => t.Length == 0 ? "String" : t;
        Assert.Equal(p.l_bank.Count, q.l_bank.Count);
        foreach (ProdProfile.ProdProfileEntry e in p.l_bank)
        {
            Assert.Equal(type(e.Type), type(q.GetType(e.Path)));
            Assert.Equal(e.Data, q.GetData(e.Path));
        }
    }

    [Fact]
    public void ProfileFileRestoresValues()
    {
        ProdProfile p = Data.Load();
        p.SetData("Product(1).Price", 5m);
        String f = Data.Temp("values.bin");
        // ProfileOut writes every entry of one record and ProfileWrite writes a single path and
        // value. A record that does not exist throws, and the using block closes the file.
        using (FileStream s = p.ProfileMake(f))
        {
            p.ProfileOut(s, "Product(1)");
            p.ProfileWrite(s, "Product(2).Name", "Gadget");
            Assert.Throws<Exception>(() => p.ProfileOut(s, "Product(9)"));
        }

        ProdProfile q = Data.Load();
        // ProfileIn applies the file, read from a path or from its bytes, to a profile already
        // loaded from markup. An overlay file is refused.
        q.ProfileIn(f);
        Assert.Equal(5m, q.GetDecimal("Product(1).Price"));
        Assert.Equal("Gadget", q.GetString("Product(2).Name"));
        ProdProfile r = Data.Load();
        r.ProfileIn(File.ReadAllBytes(f));
        Assert.Equal(5m, r.GetDecimal("Product(1).Price"));

        String o = Data.Temp("other.overlay");
        ProdOverlay.FileMake(o).Close();
        Assert.Throws<Exception>(() => r.ProfileIn(o));
    }

    [Fact]
    public void ImportAndImportRecord()
    {
        ProdProfile b = new ProdProfile();
        b.AddData("Product(1).Name", "New");
        b.AddData("Product(1).Option(A).Name", "Blue");
        b.AddData("Product(3).Name", "Third");

        ProdProfile a = Data.Load();
        // Import without overwrite adds Product(3) but keeps Widget, while the default overwrites.
        // Importing into an empty profile also copies Global.
        a.Import(b, false);
        Assert.Equal("Widget", a.GetString("Product(1).Name"));
        Assert.Equal("Third", a.GetString("Product(3).Name"));
        a.Import(b);
        Assert.Equal("New", a.GetString("Product(1).Name"));

        ProdProfile c = new ProdProfile();
        c.Import(a);
        Assert.Equal("Blue", c.GetString("Product(1).Option(A).Name"));
        Assert.Equal(0.20m, c.Global["Tax"]);

        ProdProfile d = Data.Load();
        // ImportRecord copies only the named record from b, so Product(1).Name stays Widget. A
        // record that neither profile holds throws.
        d.ImportRecord("Product(1).Option(A)", b, false);
        Assert.Equal("Red", d.GetString("Product(1).Option(A).Name"));
        d.ImportRecord("Product(1).Option(A)", b);
        Assert.Equal("Blue", d.GetString("Product(1).Option(A).Name"));
        Assert.Equal("Widget", d.GetString("Product(1).Name"));
        Assert.Throws<Exception>(() => d.ImportRecord("Product(9)", b));
    }

    [Fact]
    public void TestProdIndexAsksLoadProdIndex()
    {
        ProdProfile p = Data.Load();
        // An index that a product already has gives true. Otherwise the LoadProdIndex handler is
        // asked and its answer returned, and without a handler the result is false.
        Assert.True(p.TestProdIndex("1"));
        Assert.False(p.TestProdIndex("A"));
        String asked = null;
        p.LoadProdIndex += i => { asked = i; return i == "9"; };
        Assert.True(p.TestProdIndex("9"));
        Assert.Equal("9", asked);
        Assert.False(p.TestProdIndex("8"));
    }

    [Fact]
    public void StateTestReadsStateRecord()
    {
        ProdProfile p = Data.Load();
        // State(CA) has Sell False, so CA is invalid. NY has no State record and is valid.
        Assert.False(MyStateTest.IsValid(p, "Product(1).", "CA", "Sell", true));
        Assert.True(MyStateTest.IsValid(p, "Product(1).", "NY", "Sell", true));
    }

    [Fact]
    public void RangeDrawAndItem()
    {
        // The range runs 1 to 10 with both ends valid, and 0.5 lies below it. Validate clamps, so
        // 12 gives 10 and -3 gives 1. ProductItem compares its second value ignoring case.
        MyRange r = new MyRange(1, 10);
        Assert.True(r.IsValid(10));
        Assert.False(r.IsValid(0.5m));
        Assert.Equal(10, r.Validate(12));
        Assert.Equal(1, r.Validate(-3));
        Assert.True(new ProductDraw("1", false, false).IsValid);
        Assert.False(new ProductDraw("1", true, false).IsValid);
        Assert.False(new ProductDraw("1", false, true).IsValid);
        Assert.True(new ProductItem("Widget", "a1").IsEqual("A1"));
        Assert.False(new ProductItem("Widget", "a1").IsEqual("A2"));
    }
}
