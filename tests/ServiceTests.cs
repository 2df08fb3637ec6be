/*
 * Runs the local ProductService on the shared markup and checks that LoadService fills records and
 * Global from its reply. A wrong key must surface the service's error, prefixed with
 * Library.ProdProfile.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Library;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void LoadServiceLoadsTheServicesProducts()
    {
        // Port 0 lets the OS pick a free port, and the listener is stopped so that ProductService
        // can bind it.
        TcpListener t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        String url = "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
        t.Stop();
        String f = Data.Temp("service.xml");
        File.WriteAllText(f, Data.Markup);
        ProductService.ProductService s = new ProductService.ProductService(url, "key", "gate", f);
        s.Start();
        try
        {
            ProdProfile p = new ProdProfile();
            // The Form is null and the timeout is 5000. The gate and key must match those given to
            // the service.
            p.LoadService((Form)null, new ProxySetup(), url, 5000, "gate", "key");
            Assert.Equal(new[] { "Product(1)", "Product(2)" }, p.ListRecord(String.Empty));
            Assert.Equal("Red", p.GetString("Product(1).Option(A).Name"));
            Assert.Equal(0.20m, p.Global["Tax"]);

            Exception e = Assert.Throws<Exception>(() => new ProdProfile().LoadService((Form)null, new ProxySetup(), url, 5000, "gate", "wrong"));
            Assert.Equal("Library.ProdProfile - Wrong chain", e.Message);
        }
        finally
        {
            // Closing the listener makes GetContext fail, which ends the background serving
            // thread.
            s.Stop();
        }
    }
}
