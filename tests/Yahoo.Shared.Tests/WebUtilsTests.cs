/*
 * Tests WebUtils.TryDownloadUrlAndDeserialize against an HttpListener on a free loopback port.
 * xUnit creates a new instance for each test, so each test gets its own server and serving thread,
 * which Dispose shuts down. A successful download returns true with a deserialized Rsp, while a
 * 404 or a body that is not XML returns false with a null result.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Xunit;
using Yahoo.Shared;

namespace Yahoo.Shared.Tests
{
    public class WebUtilsTests : IDisposable
    {
        /// <summary>
        /// Mirrors the document that Serve writes for "/ok".
        /// </summary>
        [XmlRoot("rsp")]
        public class Rsp
        {
            [XmlAttribute("stat")] public string Stat;
            [XmlElement("echo")] public string Echo;
        }

        readonly HttpListener _http = new HttpListener();
        readonly string _base;

        public WebUtilsTests()
        {
            // A probe listener finds a free port and then releases it for the HttpListener prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _base = string.Format("http://{0}:{1}/", IPAddress.Loopback, port);
            _http.Prefixes.Add(_base);
            _http.Start();
            // A background thread does not keep the process alive. It blocks in GetContext between
            // requests.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        // "/ok" answers the request body (or "none") inside an XML document, "/bad" answers
        // text that is not XML, anything else 404.
        void Serve()
        {
            try {
                while (true) {
                    HttpListenerContext ctx = _http.GetContext();
                    string path = ctx.Request.Url.AbsolutePath;
                    // The body is read in full before answering. A GET has an empty body, so "/ok"
                    // echoes "none".
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    string text = path == "/ok" ? "<rsp stat=\"ok\"><echo>" + (body.Length > 0 ? body : "none") + "</echo></rsp>"
                        : path == "/bad" ? "not xml" : null;
                    // Paths other than "/ok" and "/bad" get 404 with an empty body.
                    ctx.Response.StatusCode = text == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception) {
                // listener stopped
            }
        }

        public void Dispose()
        {
            // Closing the listener makes GetContext throw, which ends the Serve loop.
            _http.Close();
        }

        [Fact]
        public void DownloadsAndDeserializesXml()
        {
            object result;
            // This overload sends no parameters, so the echo is "none".
            Assert.True(WebUtils.TryDownloadUrlAndDeserialize(_base + "ok", new CookieContainer(), 5000, false, typeof(Rsp), out result));
            Rsp rsp = Assert.IsType<Rsp>(result);
            Assert.Equal("ok", rsp.Stat);
            Assert.Equal("none", rsp.Echo);
        }

        [Fact]
        public void PostsEscapedParameters()
        {
            var ht = new Hashtable();
            ht["q"] = "a b&c";
            object result;
            // The server echoes the posted body, so the echo shows the encoding: a space becomes
            // %20 and & becomes %26.
            Assert.True(WebUtils.TryDownloadUrlAndDeserialize(_base + "ok", WebUtils.BuildUrlParamsFromHashtable(ht), new CookieContainer(), 5000, false, typeof(Rsp), out result));
            Assert.Equal("q=a%20b%26c", ((Rsp)result).Echo);
        }

        [Fact]
        public void HttpErrorsAndBadXmlGiveFalse()
        {
            object result;
            // A 404 and a non-XML body both give false and leave the result null.
            Assert.False(WebUtils.TryDownloadUrlAndDeserialize(_base + "missing", new CookieContainer(), 5000, false, typeof(Rsp), out result));
            Assert.Null(result);
            Assert.False(WebUtils.TryDownloadUrlAndDeserialize(_base + "bad", new CookieContainer(), 5000, false, typeof(Rsp), out result));
            Assert.Null(result);
        }
    }
}
