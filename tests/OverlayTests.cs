/*
 * Writes an overlay file of tagged Set, Add, DropEntry and DropRecord items. It checks that
 * FileOverlay, given a path or the file's bytes, applies only the items whose tag matches, that *
 * takes every item, and that other files are refused.
 */
using System;
using System.IO;
using Library;
using Xunit;

public class OverlayTests
{
    /// <summary>
    /// Public so that ResourceTests can embed the same overlay. The stream from FileMake is
    /// disposed to finish the file before anything reads it.
    /// </summary>
    public static String MakeOverlay()
    {
        String f = Data.Temp("update.overlay");
        using (FileStream s = ProdOverlay.FileMake(f))
        {
            ProdOverlay.FileWrite(s, OverlayType.Set, "EU", "Product(1).Price", "12.50");
            ProdOverlay.FileWrite(s, OverlayType.Add, "EU", "Product(1).Color", "Blue");
            // An Add on an entry that already exists is expected to be skipped: the EU profile
            // still reads Widget.
            ProdOverlay.FileWrite(s, OverlayType.Add, "EU", "Product(1).Name", "Duplicate");
            ProdOverlay.FileWrite(s, OverlayType.DropEntry, "US", "Product(1).Name", null);
            ProdOverlay.FileWrite(s, OverlayType.DropRecord, "EU", "Product(1).Option(A)", null);
        }
        return f;
    }

    [Fact]
    public void FileOverlayAppliesTheTagsItems()
    {
        String f = MakeOverlay();

        ProdProfile eu = Data.Load();
        ProdOverlay.FileOverlay(eu, "EU", f);
        Assert.Equal(12.50m, eu.GetDecimal("Product(1).Price"));
        Assert.Equal("Blue", eu.GetString("Product(1).Color"));
        Assert.Equal("Widget", eu.GetString("Product(1).Name"));
        Assert.False(eu.Exists("Product(1).Option(A).Name"));

        ProdProfile us = Data.Load();
        // The tag is matched without regard to case: "us" picks the US item that drops Name. No EU
        // item applies, so Price stays 9.99 and Color never appears.
        ProdOverlay.FileOverlay(us, "us", File.ReadAllBytes(f));
        Assert.False(us.Exists("Product(1).Name"));
        Assert.False(us.Exists("Product(1).Color"));
        Assert.Equal(9.99m, us.GetDecimal("Product(1).Price"));

        ProdProfile all = Data.Load();
        // * applies items of every tag, so both the EU Add and the US drop take effect.
        ProdOverlay.FileOverlay(all, "*", f);
        Assert.False(all.Exists("Product(1).Name"));
        Assert.Equal("Blue", all.GetString("Product(1).Color"));
    }

    [Fact]
    public void FileOverlayRefusesOtherFiles()
    {
        ProdProfile p = Data.Load();
        String f = Data.Temp("values.bin");
        // A values file made by ProfileMake is not an overlay, so FileOverlay must reject it, just
        // as it rejects a missing path.
        p.ProfileMake(f).Close();
        Assert.Throws<Exception>(() => ProdOverlay.FileOverlay(p, "*", f));
        Assert.Throws<Exception>(() => ProdOverlay.FileOverlay(p, "*", Data.Temp("missing.overlay")));
    }
}
