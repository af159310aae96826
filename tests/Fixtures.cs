/*
 * Test fixtures for the ZBTools program. Env gives each test a temp folder, points the per-user
 * config folder and the CA key at it through environment variables, and writes tender (.JDZF) and
 * answer (.JNCF) files: an XML wrapper around a zip of PBZB.xml and blank PDFs, base64-encoded.
 * Shared makes self-signed certificates with openssl once per process and starts a local credit
 * service, whose data Env.EnterpriseData writes. Ui runs test bodies on one STA thread with a
 * message loop, where Bid opens the main form and Dialogs closes the dialogs that pop up and
 * records their text. Priv and NavLog reach private members by reflection and log WebBrowser
 * navigations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using ZBTools;
using ZBTools.BLL;
using Xunit;

/// <summary>One test's world: a temp folder (also the per-user data folder), the CA key, the credit service.</summary>
public sealed class Env : IDisposable
{
    /// <summary>
    /// Eight hex digits of a new GUID, so each Env gets its own folder under the temp path.
    /// </summary>
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "zbt-" + Guid.NewGuid().ToString("N").Substring(0, 8));
    /// <summary>
    /// Shared.Ca is static, so every test in the process sees the same lock number; EnterpriseData
    /// names its file after it.
    /// </summary>
    public string LockNo => Shared.Ca.SerialNumber;

    public Env(bool caKey = true)
    {
        Directory.CreateDirectory(Dir);
        // Environment variables are process-wide, so each new Env repoints these for all code
        // still running; this holds only because the tests run one after another in a single
        // collection.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", P("config"));
        // With caKey false the variable names nokey.pfx inside Dir, a file this class never
        // writes.
        Environment.SetEnvironmentVariable("ZBTOOLS_CA_PFX", caKey ? Shared.CaPfx : P("nokey.pfx"));
        Environment.SetEnvironmentVariable("ZBTOOLS_CA_PASSWORD", "");
        // Only the first Env in a process starts the service; later calls return at once.
        Shared.StartCreditService();
    }

    /// <summary>
    /// P() with no parts gives Dir itself; P("a", "b") gives Dir/a/b.
    /// </summary>
    public string P(params string[] parts) => Path.Combine(new[] { Dir }.Concat(parts).ToArray());

    public void Dispose()
    {
        // Errors are swallowed, so a file still held open leaves the folder behind instead of
        // failing the test.
        try { Directory.Delete(Dir, true); } catch (Exception) { }
    }

    /// <summary>A tender file (.JDZF); <paramref name="drop"/> names a required element to leave out.</summary>
    public string TenderFile(string drop = null)
    {
        // The embedded PBZB.xml has 最高投标限价 200000, 是否联合体投标 "0" and 投标文件组成 "1，7" (a full-width
        // comma), and lists zb.pdf, which the zip carries as a one-page blank PDF.
        var pbzb = Pbzb("200000", "0", "1，7", "<ZBFile FileName=\"招标文件\" FileLx=\"1\" TenderLx=\"1\" TenderName=\"zb.pdf\"/>");
        string content = Convert.ToBase64String(Zip(("PBZB.xml", Encoding.UTF8.GetBytes(pbzb)), ("zb.pdf", Pdf(1))));
        var fields = new List<(string, string)> {
            ("ZBGuid", "ZB-GUID-1"), ("UserIdentifier", "U1"), ("ZBRPublicKey", "K1"),
            ("ZBREncryptPublicKey", Shared.TendererCertBase64), ("ZBFileDigitalSignal", "S1"),
            ("BiaoDuanNo", "BD-1"), ("BiaoDuanName", "一标段"), ("CreateData", "2024-01-01T00:00:00") };
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><ZBFile>");
        // drop is matched against element names, so a name not in the list drops nothing, and
        // ZBFileContent, written after the loop, can never be dropped.
        foreach (var (k, v) in fields)
            if (k != drop) sb.AppendFormat("<{0}>{1}</{0}>", k, v);
        sb.AppendFormat("<ZBFileContent>{0}</ZBFileContent></ZBFile>", content);
        // The path is fixed, so a second call in the same test overwrites the first file.
        string path = P("tender.JDZF");
        File.WriteAllText(path, sb.ToString());
        return path;
    }

    /// <summary>An answer file (.JNCF) of 标段 <paramref name="biaoDuanNo"/>: new 最高投标限价 and a 答疑 PDF.</summary>
    public string AnswerFile(string biaoDuanNo = "BD-1", string lianheti = "0")
    {
        // This PBZB lists both the tender document and 答疑文件一, while the zip below carries only
        // dy.pdf.
        var pbzb = Pbzb("180000", lianheti, "1，8",
            "<ZBFile FileName=\"招标文件\" FileLx=\"1\" TenderLx=\"1\" TenderName=\"zb.pdf\"/>" +
            "<ZBFile FileName=\"答疑文件一\" FileLx=\"1\" TenderName=\"dy.pdf\"/>");
        string content = Convert.ToBase64String(Zip(("PBZB.xml", Encoding.UTF8.GetBytes(pbzb)), ("dy.pdf", Pdf(1))));
        string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><DYFile><DYGuid>DY-GUID-1</DYGuid><UserIdentifier>U1</UserIdentifier>" +
            "<ZBRPublicKey>K1</ZBRPublicKey><ZBREncryptPublicKey>" + Shared.TendererCertBase64 + "</ZBREncryptPublicKey>" +
            "<DYFileDigitalSignal>S1</DYFileDigitalSignal><BiaoDuanNo>" + biaoDuanNo + "</BiaoDuanNo><BiaoDuanName>一标段</BiaoDuanName>" +
            "<CreateData>2024-02-01T00:00:00</CreateData><UnitName>招标代理</UnitName><Version>4.0</Version><SoftName>ZB</SoftName>" +
            "<DYFileContent>" + content + "</DYFileContent></DYFile>";
        // The file name includes the 标段 number, so answers for different 标段 can sit side by side
        // in one folder.
        string path = P("answer-" + biaoDuanNo + ".JNCF");
        File.WriteAllText(path, xml);
        return path;
    }

    /// <summary>
    /// Project attributes and the other ZBInfoMx values are fixed; only the price, the 联合体 flag,
    /// the parts list and the ZBFileTender entries vary, and they are pasted in without escaping.
    /// </summary>
    static string Pbzb(string maxPrice, string lianheti, string parts, string files) =>
        "<?xml version=\"1.0\" encoding=\"utf-8\"?><XiangMuInfo XiangMuMC=\"地铁一号线监理\" BiaoDuanBM=\"BD-1\" BiaoDuanMC=\"一标段\" ZhaoBiaoDL=\"某招标代理\" JianSheDW=\"某地铁公司\" ProjectType=\"0205\"><BiaoShu><ZBInfo>" +
        "<ZBInfoMx BookMarkName=\"开标时间\" MarkValue=\"2030-01-01T09:30:00\"/><ZBInfoMx BookMarkName=\"是否联合体投标\" MarkValue=\"" + lianheti + "\"/>" +
        "<ZBInfoMx BookMarkName=\"需要缴纳的保证金\" MarkValue=\"10000\"/><ZBInfoMx BookMarkName=\"投标有效期\" MarkValue=\"90\"/>" +
        "<ZBInfoMx BookMarkName=\"招标方式\" MarkValue=\"公开招标\"/><ZBInfoMx BookMarkName=\"投标文件组成\" MarkValue=\"" + parts + "\"/>" +
        "<ZBInfoMx BookMarkName=\"监理服务期\" MarkValue=\"36个月\"/><ZBInfoMx BookMarkName=\"最高投标限价\" MarkValue=\"" + maxPrice + "\"/></ZBInfo>" +
        "<ZBFileTender>" + files + "</ZBFileTender></BiaoShu></XiangMuInfo>";

    /// <summary>The lock's enterprise data, served by the credit service for this key.</summary>
    public void EnterpriseData()
    {
        // One row each of enterprise data, qualification, performance record and expert.
        string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><root><NewDataSet>" +
            "<QYInfoList><DanWeiName>某监理公司</DanWeiName><Address>南京市中山路1号</Address><FaRen>张三</FaRen><BaoZhengJinBank>工商银行</BaoZhengJinBank>" +
            "<BaoZhengJinCount>6222000011112222</BaoZhengJinCount><DanWeiGuid>DW-GUID-1</DanWeiGuid></QYInfoList>" +
            "<QyZiZhiList><RowGuid>ZZ-1</RowGuid><ZiZhiCode>A01</ZiZhiCode><ZiZhiName>工程监理综合资质</ZiZhiName></QyZiZhiList>" +
            "<QyYejiList><RowGuid>YJ-1</RowGuid><BiaoDuanName>二号线监理</BiaoDuanName><PName>李四</PName></QyYejiList>" +
            "<ZJListInfo><RowGuid>ZJ-1</RowGuid><ZJName>王五</ZJName><Birthday>1970-05-01</Birthday><ZJSex>男</ZJSex><ZhiCheng>101</ZhiCheng></ZJListInfo>" +
            "</NewDataSet></root>";
        // The credit service was given CreditDataDir, and the file is named after this key's
        // serial number, so each test's data replaces the last one's.
        File.WriteAllText(Path.Combine(Shared.CreditDataDir, LockNo + ".xml"), xml);
    }

    public static byte[] Zip(params (string name, byte[] data)[] entries)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipOutputStream(ms))
        {
            foreach (var (name, data) in entries)
            {
                // IsUnicodeText stores the entry name as UTF-8 and sets the zip flag that says so.
                zip.PutNextEntry(new ZipEntry(name) { IsUnicodeText = true });
                zip.Write(data, 0, data.Length);
                zip.CloseEntry();
            }
        }
        // Read only after the using block: disposing the zip stream writes the central directory,
        // and ToArray still works on a closed MemoryStream.
        return ms.ToArray();
    }

    public static Dictionary<string, byte[]> Unzip(byte[] data)
    {
        var result = new Dictionary<string, byte[]>();
        using (var zip = new ZipInputStream(new MemoryStream(data)))
        {
            ZipEntry e;
            while ((e = zip.GetNextEntry()) != null)
            {
                var ms = new MemoryStream();
                zip.CopyTo(ms);
                // Entries with the same name overwrite each other; the last one wins.
                result[e.Name] = ms.ToArray();
            }
        }
        return result;
    }

    /// <summary>A PDF of <paramref name="pages"/> blank pages.</summary>
    public static byte[] Pdf(int pages)
    {
        var doc = new PdfSharp.Pdf.PdfDocument();
        for (int i = 0; i < pages; i++) doc.AddPage();
        var ms = new MemoryStream();
        // false leaves ms open so ToArray can read it.
        doc.Save(ms, false);
        return ms.ToArray();
    }

    /// <summary>The text of a .docx (Word XML paragraphs joined by new lines, tables' cells by '|').</summary>
    public static string DocxText(string path)
    {
        var xml = new XmlDocument();
        // Throws KeyNotFoundException when the package has no word/document.xml.
        xml.LoadXml(Encoding.UTF8.GetString(Unzip(File.ReadAllBytes(path))["word/document.xml"]));
        var ns = new XmlNamespaceManager(xml.NameTable);
        ns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        var sb = new StringBuilder();
        foreach (XmlNode p in xml.SelectNodes("//w:p", ns))
            sb.Append(string.Concat(p.SelectNodes(".//w:t", ns).Cast<XmlNode>().Select(t => t.InnerText))).Append(p.ParentNode.LocalName == "tc" ? "|" : "\n");
        return sb.ToString();
    }
}

/// <summary>All tests run in one collection; at its end the shared folder goes.</summary>
[CollectionDefinition("ZBTools")]
public sealed class Cleanup : ICollectionFixture<Cleanup>, IDisposable
{
    /// <summary>
    /// xUnit makes one Cleanup for the collection and disposes it after the last test, so the
    /// certificates and credit data stay available until then; errors are ignored.
    /// </summary>
    public void Dispose()
    {
        try { Directory.Delete(Shared.Dir, true); } catch (Exception) { }
    }
}

/// <summary>What all tests share: the software CA key, the tenderer's key pair, the credit service.</summary>
public static class Shared
{
    /// <summary>
    /// Keyed by process id, so two runner processes do not share certificates or credit data.
    /// </summary>
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "zbt-shared-" + Process.GetCurrentProcess().Id);
    /// <summary>
    /// Static field initializers run in textual order before the static constructor body, so Dir
    /// and then CreditDataDir are set before the constructor creates the folder and writes into
    /// Dir.
    /// </summary>
    public static readonly string CaPfx, CreditDataDir = Path.Combine(Dir, "qy");
    public static readonly X509Certificate2 Ca, Tenderer;
    /// <summary>
    /// The DER bytes of the tenderer's certificate, base64-encoded; tender and answer files carry
    /// it as ZBREncryptPublicKey.
    /// </summary>
    public static string TendererCertBase64 => Convert.ToBase64String(Tenderer.RawData);
    static CreditServer server;

    static Shared()
    {
        Directory.CreateDirectory(CreditDataDir);
        // The CA key is loaded Exportable with an empty password, matching the PFX that MakePfx
        // writes with an empty export password.
        CaPfx = MakePfx("ca", "/CN=某监理公司/O=某监理公司");
        Ca = new X509Certificate2(CaPfx, "", X509KeyStorageFlags.Exportable);
        Tenderer = new X509Certificate2(MakePfx("tenderer", "/CN=某地铁公司"), "", X509KeyStorageFlags.Exportable);
    }

    static string MakePfx(string name, string subject)
    {
        string key = Path.Combine(Dir, name + ".key"), crt = Path.Combine(Dir, name + ".crt"), pfx = Path.Combine(Dir, name + ".pfx");
        // A self-signed 2048-bit RSA certificate with an unencrypted key (-nodes), valid 3650
        // days; -utf8 lets the Chinese subject through.
        Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -utf8 -days 3650 -subj \"{subject}\" -keyout \"{key}\" -out \"{crt}\"");
        // Mono reads PKCS#12 only with the legacy SHA1/3DES protection.
        Run("openssl", $"pkcs12 -export -in \"{crt}\" -inkey \"{key}\" -out \"{pfx}\" -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
        return pfx;
    }

    static void Run(string exe, string args)
    {
        // Standard error is read to the end before WaitForExit, and its text goes into the
        // exception when openssl exits non-zero.
        var psi = new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
        using (var p = Process.Start(psi))
        {
            string err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception(exe + " " + args + ": " + err);
        }
    }

    /// <summary>Starts the credit service once, on a free port, and points QyServiceUrl at it.</summary>
    public static void StartCreditService()
    {
        if (server != null) return;
        // Port 0 lets the system pick a free port; the listener is stopped again so CreditServer
        // can bind that port.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        server = new CreditServer(port, CreditDataDir);
        server.Start();
        // With -noappdomain the program's settings file is the runner's (xunit.console.exe.config).
        ConfigAppSettings.SetValue("QyServiceUrl", $"http://127.0.0.1:{port}/qy/");
    }
}

/// <summary>
/// Runs test bodies on one UI (STA) thread with a message loop, as the program's Main does, with a time limit.
/// One thread for all: Mono's WinForms keeps its synchronization context on the first UI thread.
/// </summary>
public static class Ui
{
    /// <summary>
    /// Created on the UI thread; its handle is what BeginInvoke uses to post test bodies to that
    /// thread.
    /// </summary>
    static Control host;

    static void Start()
    {
        var ready = new ManualResetEvent(false);
        var t = new Thread(() =>
        {
            // CreateControl makes the handle now, so BeginInvoke works before any form exists.
            host = new Control();
            host.CreateControl();
            // Signalled only after the handle exists, so Run never posts to a control without one.
            ready.Set();
            // With no main form, this loop runs until the process ends; IsBackground lets the
            // process exit anyway.
            Application.Run();
        }) { IsBackground = true };
        // The apartment state must be set before Start.
        t.SetApartmentState(ApartmentState.STA);
        t.Start();
        ready.WaitOne();
    }

    /// <summary>
    /// Set when a timed-out body still had not finished 15 s after its forms were closed; from then
    /// on every Run fails at once with the forms that were open.
    /// </summary>
    static string blocked;

    public static void Run(Action body, int seconds = 120)
    {
        if (host == null) Start();
        if (blocked != null) throw new InvalidOperationException("the UI thread is still held by an earlier test: " + blocked);
        Exception error = null;
        var done = new ManualResetEvent(false);
        // The body runs on the UI thread; its exception is caught there and rethrown on the test's
        // thread below.
        host.BeginInvoke(new MethodInvoker(() =>
        {
            try { body(); }
            catch (Exception e) { error = e; }
            finally { done.Set(); }
        }));
        // Default limit 120 s, given in seconds and converted to milliseconds.
        if (!done.WaitOne(seconds * 1000))
        {
            string forms = "";
            // OpenForms is copied into an ArrayList before enumerating; any error while reading
            // the titles leaves the list empty.
            try { forms = string.Join(", ", new ArrayList(Application.OpenForms).Cast<Form>().Select(f => f.GetType().Name + " '" + f.Text + "'")); }
            catch (Exception) { }
            // Close what it waits on, so the next tests get the thread back.
            host.BeginInvoke(new MethodInvoker(() =>
            {
                // Every open form except the main window is closed, so a body waiting in a modal
                // dialog can return.
                foreach (Form f in new ArrayList(Application.OpenForms))
                    if (!(f is TBFrm)) f.Close();
            }));
            // The body gets 15 more seconds after its forms are closed before the thread counts as
            // held.
            if (!done.WaitOne(15000)) blocked = forms;
            throw new TimeoutException("test body still running after " + seconds + " s; open forms: " + forms);
        }
        // The message carries the original type and message, and the original exception is kept as
        // the inner one.
        if (error != null) throw new Exception(error.GetType().Name + ": " + error.Message, error);
    }

    /// <summary>Pumps messages until <paramref name="done"/> holds.</summary>
    public static void WaitFor(Func<bool> done, int seconds = 60, Func<string> why = null)
    {
        // Meant for use inside a body on the UI thread; the condition is checked before the first
        // wait, and why is called only when the time runs out.
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.Now > end) throw new TimeoutException("condition not met in " + seconds + " s " + why?.Invoke());
            // DoEvents lets handlers and timers, the Dialogs timer included, run while the body
            // waits; the 20 ms sleep keeps the loop from spinning.
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }
}

/// <summary>
/// Closes each dialog/message box that opens on this thread while a job runs and records its text;
/// answers message boxes with <see cref="Answer"/>, file/folder dialogs from <see cref="Files"/> (cancels when empty),
/// and lets <see cref="Handle"/> take a form first. Progress dialogs are left to finish.
/// </summary>
public sealed class Dialogs : IDisposable
{
    /// <summary>
    /// Texts in the order their dialogs were handled.
    /// </summary>
    public readonly List<string> Shown = new List<string>();
    public readonly List<Exception> Errors = new List<Exception>();
    /// <summary>
    /// Given to every message box that opens.
    /// </summary>
    public DialogResult Answer = DialogResult.OK;
    /// <summary>
    /// Each file or folder dialog takes one path from the front of the queue.
    /// </summary>
    public readonly Queue<string> Files = new Queue<string>();
    /// <summary>
    /// Returns true when it has dealt with the form itself; otherwise the form is recorded and
    /// closed.
    /// </summary>
    public Func<Form, bool> Handle;
    /// <summary>
    /// A Windows Forms timer ticks through the message loop of the thread that made it, so a
    /// Dialogs must be made on the UI thread, and it acts only while that thread pumps messages, as
    /// a modal dialog's own loop or Ui.WaitFor does.
    /// </summary>
    readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
    readonly HashSet<Form> seen = new HashSet<Form>();
    /// <summary>
    /// The runtime's MessageBox shows a private nested form type; this lookup lets Act tell message
    /// boxes from other forms.
    /// </summary>
    static readonly Type MsgBoxForm = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);

    public Dialogs()
    {
        timer.Tick += (s, e) =>
        {
            seen.RemoveWhere(x => !x.Visible);   // a dialog shown again (the form's own folder dialog) is handled again
            foreach (Form f in new ArrayList(Application.OpenForms))
            {
                // Skipped: the main window, progress dialogs, forms of other threads, hidden or
                // disposed forms, and forms already handled, since HashSet.Add returns false for
                // those.
                if (f is TBFrm || f is FrmProgressBar || f.InvokeRequired || !f.Visible || f.IsDisposed || !seen.Add(f)) continue;
                // Act runs as a message posted to the form's thread, not inside the tick.
                f.BeginInvoke(new MethodInvoker(() => Act(f)));
            }
        };
        timer.Start();
    }

    public string All => string.Join("\n", Shown);
    public bool Saw(string text) => Shown.Any(s => s.Contains(text));

    void Act(Form f)
    {
        try
        {
            if (MsgBoxForm.IsInstanceOfType(f))
            {
                Shown.Add(f.Text + ": " + Priv.Get(f, "msgbox_text"));
                // Setting DialogResult on a form shown modally closes it and makes ShowDialog
                // return that value.
                f.DialogResult = Answer;
                return;
            }
            // File and folder dialogs share a form type whose private owner field holds the dialog
            // object.
            if (f.GetType().Name == "DialogForm")
            {
                object dlg = Priv.Get(f, "owner");
                Shown.Add("[" + dlg.GetType().Name + "] " + f.Text);
                // With no path queued, the dialog is cancelled.
                if (Files.Count == 0) { f.DialogResult = DialogResult.Cancel; f.Close(); return; }
                string path = Files.Dequeue();
                if (dlg is FolderBrowserDialog fb)
                {
                    // The path is put into the dialog and its OK or Open button clicked, as a user
                    // would.
                    fb.SelectedPath = path;
                    ((Button)Priv.Get(fb, "okButton")).PerformClick();
                }
                else
                {
                    ((ComboBox)Priv.Get(dlg, "fileNameComboBox")).Text = path;
                    ((Button)Priv.Get(dlg, "openSaveButton")).PerformClick();
                }
                return;
            }
            // Handle gets the first say over forms that are neither message boxes nor file
            // dialogs.
            if (Handle != null && Handle(f)) return;
            Shown.Add("[" + f.GetType().Name + "] " + f.Text + " " + string.Join(" ", Texts(f)));
            f.Close();
        }
        catch (Exception e)
        {
            // Errors are kept for Bid.Dispose to assert on, and the form is still closed so the
            // body can go on.
            Errors.Add(e);
            f.Close();
        }
    }

    /// <summary>
    /// Depth-first over all child controls: label and text-box texts, and every sub-item of a
    /// ListView, whose first sub-item is the item's own text.
    /// </summary>
    static IEnumerable<string> Texts(Control c)
    {
        foreach (Control k in c.Controls)
        {
            if (k is Label || k is TextBoxBase) yield return k.Text;
            if (k is ListView lv)
                foreach (ListViewItem i in lv.Items)
                    foreach (ListViewItem.ListViewSubItem sub in i.SubItems) yield return sub.Text;
            foreach (var t in Texts(k)) yield return t;
        }
    }

    public void Dispose()
    {
        // Only the timer stops; Shown and Errors stay readable after Dispose.
        timer.Stop();
        timer.Dispose();
    }
}

/// <summary>Reflection on private members (TBFrm's handlers and fields).</summary>
public static class Priv
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// GetField does not return private fields declared on base classes, so each type in the chain
    /// is searched in turn, most derived first.
    /// </summary>
    static FieldInfo Field(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        return null;
    }

    /// <summary>
    /// A field is tried first, then a property of the runtime type; when neither exists,
    /// MissingMemberException is thrown.
    /// </summary>
    public static object Get(object o, string name)
    {
        var f = Field(o.GetType(), name);
        if (f != null) return f.GetValue(o);
        var p = o.GetType().GetProperty(name, All);
        if (p == null) throw new MissingMemberException(o.GetType().Name, name);
        return p.GetValue(o);
    }

    public static T Get<T>(object o, string name) => (T)Get(o, name);

    /// <summary>Makes an object through its non-public constructor (the stand-ins' event arguments).</summary>
    public static T New<T>(params object[] args) =>
        (T)Activator.CreateInstance(typeof(T), All, null, args, null);

    public static object Call(object o, string name, params object[] args)
    {
        // Overloads are told apart only by name and parameter count; when several match, the first
        // one GetMethods returns is called.
        var ms = o.GetType().GetMethods(All).Where(m => m.Name == name && m.GetParameters().Length == args.Length).ToArray();
        if (ms.Length == 0) throw new MissingMethodException(o.GetType().Name, name);
        // The reflection wrapper is removed so callers see the method's own exception.
        try { return ms[0].Invoke(o, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }
}

/// <summary>Records the addresses a WebBrowser is sent to (Mono's null browser keeps none): a proxy around its host.</summary>
public sealed class NavLog : RealProxy
{
    readonly object target;
    public readonly List<string> Urls;

    NavLog(Type t, object target, List<string> urls) : base(t) { this.target = target; Urls = urls; }

    public static List<string> Attach(WebBrowser wb)
    {
        // The browser's private host field is swapped for a transparent proxy of the field's
        // declared type; calls through it reach Invoke below.
        var fi = typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance);
        var log = new NavLog(fi.FieldType, fi.GetValue(wb), new List<string>());
        fi.SetValue(wb, log.GetTransparentProxy());
        return log.Urls;
    }

    public override IMessage Invoke(IMessage msg)
    {
        var call = (IMethodCallMessage)msg;
        var m = (MethodInfo)call.MethodBase;
        // Only Go calls whose first argument is a string are logged, with backslashes turned into
        // slashes, so C:\a\b.htm is logged as C:/a/b.htm.
        if (m.Name == "Go" && call.ArgCount > 0 && call.Args[0] is string url) Urls.Add(url.Replace('\\', '/'));
        object r;
        // The call goes on to the real host; an exception it throws is returned in the message so
        // the caller sees the original.
        try { r = m.Invoke(target, call.Args); }
        catch (TargetInvocationException e) { return new ReturnMessage(e.InnerException, call); }
        // The navigation object is wrapped too, sharing the same list, so Go calls made through it
        // are logged as well.
        if (m.Name == "get_Navigation" && r != null) r = new NavLog(m.ReturnType, r, Urls).GetTransparentProxy();
        // Passing the arguments back carries out and ref values to the caller.
        return new ReturnMessage(r, call.Args, call.ArgCount, call.LogicalCallContext, call);
    }
}

/// <summary>The main window with a bid project made from <see cref="Env.TenderFile"/>, its dialogs closed by <see cref="Dlg"/>.</summary>
public sealed class Bid : IDisposable
{
    public readonly TBFrm Frm;
    public readonly Dialogs Dlg = new Dialogs();
    public readonly List<string> Nav;
    public string Ymtf;

    public Bid(Env env, bool project = true, string arg = null)
    {
        // With arg, the form's one-argument constructor is used.
        Frm = arg == null ? new TBFrm() : new TBFrm(arg);
        // The log is attached before Show, so navigations during loading are recorded.
        Nav = NavLog.Attach(Priv.Get<WebBrowser>(Frm, "WebMain"));
        Frm.Show();
        // Processes the messages Show queued before the project is added.
        Application.DoEvents();
        if (!project) return;
        Ymtf = env.P("投标项目.YMTF");
        // Builds the project from a fresh tender file, saved as 投标项目.YMTF in the test folder.
        Frm.AddNewTBProject(env.TenderFile(), Ymtf);
        // Cleared so a test sees only the dialogs and navigations that follow setup.
        Dlg.Shown.Clear();
        Nav.Clear();
    }

    public ZBTools.Model.ProjectModel Project => Priv.Get<ZBTools.Model.ProjectModel>(Frm, "currentProject");
    public string Temp(params string[] parts) => Path.Combine(new[] { Project.TempDir }.Concat(parts).ToArray());

    /// <summary>A display value, as the form hands it to pages (the first of the name; null when absent).</summary>
    public string Value(string name)
    {
        // The form's serialized values are split into two parallel lists; IndexOf finds the first
        // entry with that name.
        ArrayList names = new ArrayList(), values = new ArrayList();
        Call("SplitSeralValue", Call("SerialValueFromXml"), names, values);
        int i = names.IndexOf(name);
        return i < 0 ? null : (string)values[i];
    }

    /// <summary>Sets a display value, as a page's input does.</summary>
    public void Set(string name, string value) => Priv.Call(Frm, "SetValueByDisplayName", name, value);

    /// <summary>The project XML in memory.</summary>
    public XmlDocument Xml => Priv.Get<XmlDocument>(Frm, "g_strXmlPrj");

    /// <summary>Calls a private handler or method of the form.</summary>
    public object Call(string method, params object[] args) => Priv.Call(Frm, method, args);

    /// <summary>Clicks a ribbon button: its ItemClick handler.</summary>
    public void Click(string handler) => Priv.Call(Frm, handler, Frm, null);

    /// <summary>
    /// Searches the whole tree, depth-first, for an exact text match; null when there is none.
    /// </summary>
    public TreeNode Node(string text) => All(Priv.Get<TreeView>(Frm, "tvwTBFile").Nodes).FirstOrDefault(n => n.Text == text);

    /// <summary>
    /// Pre-order over all descendants; c itself is not returned.
    /// </summary>
    public static IEnumerable<Control> Controls(Control c)
    {
        foreach (Control k in c.Controls)
        {
            yield return k;
            foreach (var g in Controls(k)) yield return g;
        }
    }

    public static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
    {
        foreach (TreeNode n in nodes)
        {
            yield return n;
            foreach (var k in All(n.Nodes)) yield return k;
        }
    }

    public void Dispose()
    {
        // Message boxes raised while the form closes are answered No.
        Dlg.Answer = DialogResult.No;
        if (!Frm.IsDisposed)
        {
            Frm.Close();
            Frm.Dispose();
        }
        // The timer stops before the assertion, which fails the test if any Act call threw.
        Dlg.Dispose();
        Assert.Empty(Dlg.Errors);
    }
}
