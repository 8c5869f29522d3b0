/*
 * Checks CaptchaFilter.GetResponse against a one-shot HTTP server on loopback. A successful reply
 * comes back as the response. A 403 whose body holds Error=CaptchaRequired becomes a plain
 * Exception carrying that body. Any other failure reaches the caller as the WebException, with the
 * server's status code.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RalroRex;
using Xunit;

public class CaptchaFilterTests
{
    // A loopback listener answers one request with status and body; returns the body the filter hands back.
    static string Call(int status, string body)
    {
        // Binding to port 0 lets the OS pick a free port. The listener is then stopped so that
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // The server answers exactly one request on a worker thread, so this thread can make the
        // call and wait for it.
        var server = Task.Run(() =>
        {
            var ctx = listener.GetContext();
            byte[] data = Encoding.ASCII.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        });
        try
        {
            var request = WebRequest.Create(url);
            // A null proxy sends the request straight to the loopback server rather than through
            // any configured proxy.
            request.Proxy = null;
            using (var response = CaptchaFilter.GetResponse(request))
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
        finally { server.Wait(5000); listener.Close(); }
    }

    [Fact]
    public void ReturnsTheResponseOfASuccessfulRequest() => Assert.Equal("ok", Call(200, "ok"));

    [Fact]
    public void CaptchaReplyBecomesAnExceptionWithTheBody()
    {
        var e = Assert.Throws<Exception>(() => Call(403, "Url=x\nError=CaptchaRequired\n"));
        Assert.Equal("Url=x\nError=CaptchaRequired\n", e.Message);
    }

    /// <summary>
    /// Both parts of the captcha check are needed. A 403 with another error, or a 500 with the
    /// captcha error, stays a WebException.
    /// </summary>
    [Theory]
    [InlineData(403, "Error=BadAuthentication")]
    [InlineData(500, "Error=CaptchaRequired")]
    public void OtherFailuresReachTheCallerAsTheWebException(int status, string body)
    {
        var e = Assert.Throws<WebException>(() => Call(status, body));
        Assert.Equal(status, (int)((HttpWebResponse)e.Response).StatusCode);
    }
}
