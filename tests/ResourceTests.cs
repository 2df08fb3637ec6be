/*
 * Builds a zip resource holding a profile markup entry, a plain text entry and an overlay entry,
 * with the markup and overlay names starting with an underscore. It checks that
 * ProdProfile.LoadResource and ProdOverlay.LoadResource each find their own part, and that a
 * missing resource throws.
 */
using System;
using System.IO;
using System.IO.Compression;
using Library;
using Xunit;

public class ResourceTests
{
    static String MakeResource()
    {
        String f = Data.Temp("profile.res");
        using (ZipArchive z = new ZipArchive(File.Create(f), ZipArchiveMode.Create))
        {
            using (StreamWriter w = new StreamWriter(z.CreateEntry("_products.xml").Open()))
                w.Write(Data.Markup);
            using (StreamWriter w = new StreamWriter(z.CreateEntry("readme.txt").Open()))
                w.Write("not markup");
            using (Stream s = z.CreateEntry("_update.overlay").Open())
            {
                // The overlay bytes come from OverlayTests, so the EU Set of Product(1).Price to
                // 12.50 is expected after ProdOverlay.LoadResource.
                byte[] b = File.ReadAllBytes(OverlayTests.MakeOverlay());
                s.Write(b, 0, b.Length);
            }
        }
        return f;
    }

    [Fact]
    public void LoadResourceLoadsProfileAndOverlay()
    {
        String f = MakeResource();
        ProdProfile p = new ProdProfile();
        p.LoadResource(f);
        Assert.Equal(new[] { "Product(1)", "Product(2)" }, p.ListRecord(String.Empty));
        Assert.Equal("Widget", p.GetString("Product(2).Name"));

        ProdOverlay.LoadResource(p, "EU", f);
        Assert.Equal(12.50m, p.GetDecimal("Product(1).Price"));
    }

    [Fact]
    public void MissingResourceFileThrows()
    {
        String f = Data.Temp("missing.res");
        Assert.Throws<Exception>(() => new ProdProfile().LoadResource(f));
        Assert.Throws<Exception>(() => ProdOverlay.LoadResource(new ProdProfile(), "*", f));
    }
}
