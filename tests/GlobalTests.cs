/*
 * Checks the Global packet of a profile: values and indexed arrays read from markup, a MarkupOut
 * to MarkupIn round trip, how Import merges with and without overwrite, and that Reset empties it.
 */
using System;
using Library;
using Xunit;

public class GlobalTests
{
    [Fact]
    public void LoadMarkupReadsGlobalValuesAndArrays()
    {
        Packet g = Data.Load().Global;
        Assert.Equal(0.20m, g["Tax"]);
        Assert.Equal("42", g["Note"]);
        Assert.True(g.TestArray("Region"));
        Assert.False(g.TestArray("Missing"));
        Assert.Equal(2, g.SizeArray("Region"));
        Assert.Equal("US", g["Region", 1]["Name"]);
    }

    [Fact]
    public void MarkupOutAndMarkupInRestoreGlobal()
    {
        ProdProfile q = new ProdProfile();
        // MarkupOut gives the content without the root element, so it is wrapped in <Profile>
        // before MarkupIn reads it.
        q.MarkupIn("<Profile>" + Data.Load().MarkupOut(false) + "</Profile>", "Profile");
        Packet h = q.Global;
        Assert.Equal(0.20m, h["Tax"]);
        Assert.Equal("42", h["Note"]);
        Assert.Equal("EU", h["Region", 0]["Name"]);
        Assert.Equal("US", h["Region", 1]["Name"]);
    }

    [Fact]
    public void ImportMergesGlobalAndResetEmptiesIt()
    {
        ProdProfile b = new ProdProfile();
        b.Global["Tax"] = 0.25m;
        b.Global["Currency"] = "EUR";
        Packet region = new Packet();
        region["Name"] = "ASIA";
        // Index 2 is set before index 0, so region fills only slots 0 and 2. After the import
        // without overwrite, a keeps its own EU at slot 0 and gains ASIA at slot 2.
        b.Global["Region", 2] = region;
        b.Global["Region", 0] = region;

        ProdProfile a = Data.Load();
        // With false, existing values win (Tax stays 0.20) and only missing ones such as Currency
        // are added. With true, b's values replace them.
        a.Import(b, false);
        Assert.Equal(0.20m, a.Global["Tax"]);
        Assert.Equal("EUR", a.Global["Currency"]);
        Assert.Equal("EU", a.Global["Region", 0]["Name"]);
        Assert.Equal("ASIA", a.Global["Region", 2]["Name"]);
        a.Import(b, true);
        Assert.Equal(0.25m, a.Global["Tax"]);
        Assert.Equal("ASIA", a.Global["Region", 0]["Name"]);

        a.Reset();
        Assert.True(a.Global.IsEmpty);
        Assert.Null(a.Global["Tax"]);
    }
}
