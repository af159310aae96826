// Stand-in for the credit-library web service (not the real service): answers GET /qy/?lockNo=X with the
// content of <dataDir>/X.xml, an empty body when absent. Usage: mono CreditService.exe <port> <dataDir>
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// 诚信库服务（替身）入口
/// </summary>
public static class Program
{
    /// <summary>
    /// 启动服务，直到 Ctrl+C 或进程结束
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("用法：CreditService.exe <端口> <数据目录>");
            return 1;
        }
        CreditServer server = new CreditServer(int.Parse(args[0]), args[1]);
        server.Start();
        Console.WriteLine("诚信库服务已启动：http://127.0.0.1:{0}/qy/", args[0]);
        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.WaitOne();
        server.Stop();
        return 0;
    }
}

/// <summary>
/// 诚信库服务：按锁号返回数据目录中的 锁号.xml
/// </summary>
public class CreditServer
{
    private readonly HttpListener m_Listener = new HttpListener();
    private readonly string m_DataDir;
    private Thread m_Thread;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="port">端口</param>
    /// <param name="dataDir">数据目录（每个锁号一个 锁号.xml）</param>
    public CreditServer(int port, string dataDir)
    {
        m_DataDir = dataDir;
        m_Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/qy/", port));
    }

    /// <summary>
    /// 开始监听
    /// </summary>
    public void Start()
    {
        m_Listener.Start();
        m_Thread = new Thread(Serve) { IsBackground = true };
        m_Thread.Start();
    }

    /// <summary>
    /// 停止监听
    /// </summary>
    public void Stop()
    {
        m_Listener.Close();
        if (m_Thread != null) m_Thread.Join(5000);
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = m_Listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string lockNo = context.Request.QueryString["lockNo"] ?? "";
        byte[] body = new byte[0];
        if (lockNo.Length > 0 && lockNo.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
        {
            string path = Path.Combine(m_DataDir, lockNo + ".xml");
            if (File.Exists(path)) body = Encoding.UTF8.GetBytes(File.ReadAllText(path));
        }
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
