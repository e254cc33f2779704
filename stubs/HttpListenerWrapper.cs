// Stand-in for the DCI host program and its HTTP listener. Started from the repository root
// (mono web/bin/Stubs.exe [prefix]), it creates the ASP.NET application over the web root web/,
// and in that application domain builds the configuration and the log, gets
// "SkyTiger_SHARP_CSImportApp" from the Spring context, calls init(), runs start() on a thread of
// its own, and serves the web service from an HttpListener at the prefix (default
// http://127.0.0.1:8080/). Enter or Ctrl+C calls stop() and waits for start() to end.
namespace vs.com.dalbero.easbg.easbu.dci.wse
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Web;
    using System.Web.Hosting;
    using Spring.Context;
    using Spring.Context.Support;
    using vs.com.dalbero.easbg.easbu.dci.ped.impl;
    using vs.com.dalbero.easbg.easbu.dci.ped.util;

    public class HttpListenerWrapper : MarshalByRefObject
    {
        private DCIApplicationBase m_app;
        private Thread m_thStart;
        private HttpListener m_hl;

        public static IApplicationContext SpringContext
        {
            get { return ContextRegistry.GetContext(); }
        }

        public static void Main(string[] args)
        {
            string sPrefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            var hlw = (HttpListenerWrapper)ApplicationHost.CreateApplicationHost(
                typeof(HttpListenerWrapper), "/", Path.GetFullPath("web"));
            hlw.startApp();
            hlw.serve(sPrefix);
            Console.WriteLine("Serving {0}ASMX_DDSApp.asmx; press Enter or Ctrl+C to stop.", sPrefix);

            var mreStop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; mreStop.Set(); };
            new Thread(() => { if (Console.ReadLine() != null) mreStop.Set(); }) { IsBackground = true }.Start();
            mreStop.WaitOne();
            hlw.stop();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        //===========================================================================
        public void startApp()
        {
            m_app = (DCIApplicationBase)SpringContext.GetObject("SkyTiger_SHARP_CSImportApp",
                new object[] { new DCIConfiguration(), new DCILog() });
            m_app.init();
            m_thStart = new Thread(() => m_app.start()) { IsBackground = true };
            m_thStart.Start();
        }

        //===========================================================================
        public void serve(string sPrefix)
        {
            m_hl = new HttpListener();
            m_hl.Prefixes.Add(sPrefix);
            m_hl.Start();
            new Thread(() =>
            {
                while (m_hl.IsListening)
                {
                    try
                    {
                        var ctx = m_hl.GetContext();
                        ThreadPool.QueueUserWorkItem(o => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(ctx)));
                    }
                    catch (Exception exp)
                    {
                        if (m_hl.IsListening)
                            Console.WriteLine("HttpListenerWrapper: {0}", exp.Message);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        //===========================================================================
        public void stop()
        {
            if (m_hl != null)
                m_hl.Stop();
            m_app.stop();
            m_thStart.Join();
        }
    }

    /// <summary>
    /// Hands one HttpListener request to ASP.NET, and its response back when the response is
    /// flushed for the last time.
    /// </summary>
    internal class ListenerWorkerRequest : HttpWorkerRequest
    {
        private readonly HttpListenerContext m_ctx;
        private readonly byte[] m_abyBody;
        private readonly MemoryStream m_msResponse = new MemoryStream();

        public ListenerWorkerRequest(HttpListenerContext ctx)
        {
            m_ctx = ctx;
            using (var ms = new MemoryStream())
            {
                ctx.Request.InputStream.CopyTo(ms);
                m_abyBody = ms.ToArray();
            }
        }

        public override string GetUriPath() { return m_ctx.Request.Url.AbsolutePath; }
        public override string GetFilePath() { return GetUriPath(); }
        public override string GetQueryString() { return m_ctx.Request.Url.Query.TrimStart('?'); }
        public override string GetRawUrl() { return m_ctx.Request.RawUrl; }
        public override string GetHttpVerbName() { return m_ctx.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + m_ctx.Request.ProtocolVersion; }
        public override string GetRemoteAddress() { return m_ctx.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return m_ctx.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return m_ctx.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return m_ctx.Request.LocalEndPoint.Port; }
        public override string GetAppPath() { return HttpRuntime.AppDomainAppVirtualPath; }
        public override string GetAppPathTranslated() { return HttpRuntime.AppDomainAppPath; }
        public override string MapPath(string sVirtualPath) { return Path.Combine(HttpRuntime.AppDomainAppPath, sVirtualPath.TrimStart('/')); }
        public override string GetKnownRequestHeader(int index) { return m_ctx.Request.Headers[GetKnownRequestHeaderName(index)]; }
        public override string GetUnknownRequestHeader(string name) { return m_ctx.Request.Headers[name]; }
        public override byte[] GetPreloadedEntityBody() { return m_abyBody; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            m_ctx.Response.StatusCode = statusCode;
            m_ctx.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // The length is set from the whole body when the response is sent.
            if (!name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                m_ctx.Response.AddHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            m_msResponse.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var fs = File.OpenRead(filename))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                var aby = new byte[length];
                m_msResponse.Write(aby, 0, fs.Read(aby, 0, aby.Length));
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException();
        }

        public override void FlushResponse(bool finalFlush)
        {
            if (!finalFlush)
                return;
            m_ctx.Response.ContentLength64 = m_msResponse.Length;
            m_msResponse.WriteTo(m_ctx.Response.OutputStream);
            m_ctx.Response.Close();
        }

        public override void EndOfRequest()
        {
        }
    }
}
