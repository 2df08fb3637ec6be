// Stand-in for the product web service that ProdProfile.LoadService asks: a
// host this project does not have. It listens on a loopback URL, checks each
// POST's chain (Base64 of the MD5 of data + key) and Gate, and answers Service
// "Product", Command "GetProductAll" with the <Profile> element of a profile
// markup file; anything else gets <Data><Error Data="..."/></Data>.
// Usage: ProductService.exe URL KEY GATE PROFILE.XML
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace ProductService
{
    public class ProductService
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly String key;
        private readonly String gate;
        private readonly String fname;

        public ProductService(String url, String key, String gate, String fname)
        {
            listener.Prefixes.Add(url);
            this.key = key;
            this.gate = gate;
            this.fname = fname;
        }

        public static void Main(String[] args)
        {
            new ProductService(args[0], args[1], args[2], args[3]).Start();
            Console.WriteLine("ProductService listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }

                String body = new StreamReader(c.Request.InputStream).ReadToEnd();
                String data = String.Empty, chain = String.Empty;
                foreach (String pair in body.Split('&'))
                {
                    String[] kv = pair.Split(new[] { '=' }, 2);
                    String v = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : String.Empty;
                    if (kv[0] == "data") data = v;
                    if (kv[0] == "chain") chain = v;
                }

                byte[] reply = Encoding.UTF8.GetBytes(Reply(data, chain));
                c.Response.ContentType = "text/xml; charset=utf-8";
                c.Response.OutputStream.Write(reply, 0, reply.Length);
                c.Response.Close();
            }
        }

        public String Reply(String data, String chain)
        {
            try
            {
                String expect = Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(data + key)));
                if (chain != expect)
                    throw new Exception("Wrong chain");

                XmlDocument d = new XmlDocument();
                d.LoadXml(data);
                if (d["Data"]["Gate"].GetAttribute("Data") != gate)
                    throw new Exception("Wrong gate");
                String service = d["Data"]["Service"].GetAttribute("Data");
                if (service != "Product")
                    throw new Exception("Unknown service \"" + service + "\"");
                String command = d["Data"]["Command"].GetAttribute("Data");
                if (command != "GetProductAll")
                    throw new Exception("Unknown command \"" + command + "\"");

                XmlDocument p = new XmlDocument();
                p.Load(fname);
                return "<Data>" + p["Profile"].OuterXml + "</Data>";
            }
            catch (Exception e)
            {
                return "<Data><Error Data=\"" + SecurityElement.Escape(e.Message) + "\"/></Data>";
            }
        }
    }
}
