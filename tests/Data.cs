/*
 * Supplies the shared profile markup and two helpers that the other test classes build on. Temp
 * gives a fresh path under one temporary folder. Load writes markup to such a path and has a new
 * ProdProfile read it with LoadMarkup, using the root element name Profile.
 */
using System;
using System.IO;
using Library;

// The profile markup that the tests load, and their temporary files.
static class Data
{
    /// <summary>
    /// Product 2 carries Clone Data 1 and fewer entries of its own. Type String keeps values such
    /// as 007 and 42 as text rather than letting them be read as numbers.
    /// </summary>
    public const String Markup = @"<Profile>
  <Global>
    <Tax Data=""0.20""/>
    <Note Type=""String"" Data=""42""/>
    <Region Index=""0""><Name Data=""EU""/></Region>
    <Region Index=""1""><Name Data=""US""/></Region>
  </Global>
  <Product Index=""1"">
    <Index Data=""1""/>
    <Name Data=""Widget""/>
    <Price Data=""9.99""/>
    <Active Data=""True""/>
    <Added Data=""2026-01-15""/>
    <Code Type=""String"" Data=""007""/>
    <Clone/>
    <Option Index=""A""><Index Data=""A""/><Name Data=""Red""/></Option>
    <State Index=""CA""><Root Data=""Product(1)""/><Index Data=""CA""/><Sell Data=""False""/></State>
  </Product>
  <Product Index=""2"">
    <Index Data=""2""/>
    <Name Data=""Copy""/>
    <Price Data=""1.00""/>
    <Active Data=""False""/>
    <Added Data=""2026-02-01""/>
    <Code Type=""String"" Data=""x""/>
    <Clone Data=""1""/>
  </Product>
</Profile>";

    public static String Temp(String name)
    {
        String dir = Path.Combine(Path.GetTempPath(), "ProdProfileTests");
        Directory.CreateDirectory(dir);
        // A GUID in N form prefixes the name, so calls with the same name still get distinct
        // files. The folder is created if absent, and the files are not deleted afterwards.
        return Path.Combine(dir, Guid.NewGuid().ToString("N") + "-" + name);
    }

    public static ProdProfile Load(String markup = Markup)
    {
        String f = Temp("profile.xml");
        File.WriteAllText(f, markup);
        ProdProfile p = new ProdProfile();
        p.LoadMarkup(f, "Profile");
        return p;
    }
}
