/*
 * Sends data and chain as an URL-encoded form POST to Url and returns the whole response body as
 * text. Url and Timeout must be set before Service is called.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace Library
{
//	========================================================================
///	ManagerObj - posts a request to the product web service
//	========================================================================
public class ManagerObj
{
	public Form Parent;
	public string Url;
	public int Timeout;

	public string Service(string data, string chain)
		{
		byte[] body=Encoding.UTF8.GetBytes("data="+Uri.EscapeDataString(data)+"&chain="+Uri.EscapeDataString(chain));
		HttpWebRequest r=(HttpWebRequest)WebRequest.Create(Url);
		r.Method="POST";
		r.ContentType="application/x-www-form-urlencoded";
		// HttpWebRequest takes milliseconds; the same limit applies to getting the response and to
		// reading or writing the streams.
		r.Timeout=Timeout;
		r.ReadWriteTimeout=Timeout;
		using (Stream s=r.GetRequestStream()) s.Write(body, 0, body.Length);
		// A status that is not a success makes GetResponse throw a WebException, so no body is
		// returned then.
		using (WebResponse w=r.GetResponse())
		using (StreamReader sr=new StreamReader(w.GetResponseStream()))
			return sr.ReadToEnd();
		}
}   // class ManagerObj

}
