/*
 * Console example that loads products.xml from the executable's folder and prints each name
 * ListRecord returns. For each name it prints its entries with the value read by the key
 * "name.entry", then prints MarkupOut(false).
 */
using System;
using System.IO;
using Library;

// Loads products.xml, prints each product with its entries, then the markup.
class Program
{
    static void Main()
    {
        ProdProfile p = new ProdProfile();
        p.LoadMarkup(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "products.xml"), "Profile");
        foreach (String product in p.ListRecord(String.Empty))
        {
            Console.WriteLine(product);
            foreach (String entry in p.ListEntry(product))
                Console.WriteLine("  " + entry + " = " + p.GetString(product + "." + entry));
        }
        Console.Write(p.MarkupOut(false));
    }
}
