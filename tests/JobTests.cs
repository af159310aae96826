/*
 * Drives the bidding tool's main form through the same commands a user would trigger, one job per
 * test. Each test builds a fresh Env and opens a Bid on it: with a project, without one, or with a
 * start-up argument. It then invokes one menu item, navigation link, tree click or page callback
 * by its handler name. It checks what the user would see or keep afterwards: the last navigated
 * page, dialog text, form values, files in the project's temporary folder and the saved project
 * file. The helpers above the tests read saved values back from disk, find navigation links by
 * caption and write throwaway PDFs. Tests that change application settings reset them in finally
 * blocks, and every test sits in the "ZBTools" xUnit collection, so none of them runs in parallel
 * with another.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraNavBar;
using Xunit;
using ZBTools;
using ZBTools.BLL;

/// <summary>One test a user job, started where the user starts it.</summary>
[Collection("ZBTools")]
public class JobTests
{
    /// <summary>
    /// Reads from the project file on disk, not from the form, so a passing check proves the value
    /// was actually written by a save or by project creation. It selects the value attribute of the
    /// displayfield item whose name attribute matches, and returns null when there is no such item
    /// or attribute.
    /// </summary>
    static string Stored(string ymtf, string name) =>
        Load(ymtf).SelectSingleNode($"lantenia/displayfield/item[@name='{name}']/@value")?.Value;

    /// <summary>
    /// A new document is loaded on every call, so each read sees the file as it is now, after
    /// whatever the form just wrote.
    /// </summary>
    static XmlDocument Load(string path)
    {
        var d = new XmlDocument();
        d.Load(path);
        return d;
    }

    /// <summary>
    /// Searches only the links of the navBarGroupZB group and matches the caption exactly. It
    /// returns null when no link has that caption, which the tests use with Assert.NotNull to show
    /// that a command added a link.
    /// </summary>
    static NavBarItemLink Link(Bid b, string caption) =>
        Priv.Get<NavBarGroup>(b.Frm, "navBarGroupZB").ItemLinks.FirstOrDefault(l => l.Caption == caption);

    /// <summary>
    /// The parent folder is created first because File.WriteAllBytes throws when the directory is
    /// missing, and the temporary subfolders need not exist yet. The bytes come from Env.Pdf with
    /// the requested page count, one by default.
    /// </summary>
    static void Pdf(string path, int pages = 1)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Env.Pdf(pages));
    }

    [Fact]
    public void Start_with_a_project_argument_opens_it_and_shows_the_start_page() => Ui.Run(() =>
    {
        using (var env = new Env())
        {
            string ymtf;
            // The first Bid only saves its project so that a real .YMTF file exists, and it is
            // disposed before the second Bid opens with no project and that path as its start-up
            // argument.
            using (var b = new Bid(env)) { b.Call("SaveProject", false); ymtf = b.Ymtf; }
            using (var b = new Bid(env, project: false, arg: ymtf))
            {
                Assert.Equal(ymtf, b.Project.ProjectPath);
                // The unpacked tender XML in the temporary ZBFile folder shows that opening from
                // the argument rebuilt the temporary files from the saved project.
                Assert.True(File.Exists(b.Temp("ZBFile", "PBZB.xml")));
                Assert.Equal("BD-1", b.Value("标段编号"));
                Assert.EndsWith("/start.html", b.Nav.Last());
                Assert.Contains("版本号", Priv.Get<BarStaticItem>(b.Frm, "lblFooterMsg").Caption);
                // The application settings file is expected under the environment's config folder
                // after start-up.
                Assert.True(File.Exists(env.P("config", "ZBTools", "App.xml")));
            }
        }
    });

    [Fact]
    public void New_makes_the_project_from_the_chosen_tender_file() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            string zb = env.TenderFile();
            // Only FrmAddTB is handled here: any other form returns false. For the new-project
            // form the callback fills in the tender file, the project name and the target folder,
            // presses the confirm button and returns true.
            b.Dlg.Handle = f =>
            {
                if (!(f is FrmAddTB)) return false;
                Priv.Get<TextBox>(f, "txtZBFile").Text = zb;
                Priv.Get<TextBox>(f, "txtName").Text = "新项目";
                Priv.Get<TextBox>(f, "txtDir").Text = env.Dir;
                f.Controls.OfType<Button>().First(x => x.Text == "确定").PerformClick();
                return true;
            };
            b.Click("bNew_ItemClick");

            // The project file is expected in the chosen folder, named after the typed project
            // name with the .YMTF extension.
            string ymtf = env.P("新项目.YMTF");
            Assert.Equal(ymtf, b.Project.ProjectPath);
            // These values are read from the saved file straight after creation, with no explicit
            // save, so creating a project must copy the tender's fields and the tenderer's public
            // key into the new file.
            Assert.Equal("BD-1", Stored(ymtf, "标段编号"));
            Assert.Equal("地铁一号线监理", Stored(ymtf, "项目名称"));
            Assert.Equal("固定费率", Stored(ymtf, "投标报价表类型"));
            Assert.Equal("2030-01-01 09:30:00", Stored(ymtf, "开标时间"));
            Assert.Equal(Shared.TendererCertBase64, Stored(ymtf, "招标人公钥"));
            Assert.True(File.Exists(b.Temp("ZBFile", "zb.pdf")));
            Assert.NotNull(Link(b, "招标文件"));
            // The project summary JSON now names the new project, so creation also records it in
            // the project list shown on the start page.
            Assert.Contains("\"ProjectName\":\"新项目\"", new TBBLL().GetTBProjectSummaryJson());
            Assert.NotEmpty(Priv.Get<TreeView>(b.Frm, "tvwTBFile").Nodes);
            Assert.EndsWith("/招标文件基本信息.html", b.Nav.Last());
        }
    });

    [Fact]
    public void Open_rebuilds_the_temporary_folder_and_the_tree() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // The project is saved first so that there is a file to reopen. The temporary folder
            // is then removed, and SetControlState is called with both flags false, so the open
            // command must rebuild everything from the file alone.
            b.Call("SaveProject", false);
            string temp = b.Project.TempDir;
            b.Call("RemoveProjectDir");
            Assert.False(Directory.Exists(temp));
            b.Call("SetControlState", false, false);

            // The queued path is what the open command's file dialog returns.
            b.Dlg.Files.Enqueue(b.Ymtf);
            b.Click("bOpen_ItemClick");

            Assert.True(File.Exists(Path.Combine(temp, "ZBFile", "PBZB.xml")));
            Assert.Equal("BD-1", b.Value("标段编号"));
            var tree = Priv.Get<TreeView>(b.Frm, "tvwTBFile");
            // After opening, the first tree node is selected, and the browser shows the page named
            // by the Tag of that node's first child.
            Assert.Same(tree.Nodes[0], tree.SelectedNode);
            Assert.EndsWith("/" + tree.Nodes[0].Nodes[0].Tag, b.Nav.Last());
            Assert.Contains(b.Ymtf, b.Frm.Text);
            // The project GUID must not be empty after reopening.
            Assert.NotEqual("", b.Value("工程Guid"));
        }
    });

    [Fact]
    public void Save_writes_the_values_and_the_temporary_files_into_the_project_file() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // One displayed value is changed and a PDF is placed in the temporary BiaoShu1 folder,
            // so the save has to carry both a form value and a temporary file.
            b.Set("小写人民币", "150000");
            Pdf(b.Temp("BiaoShu1", "技术建议书.pdf"));
            b.Click("bSave_ItemClick");

            Assert.True(b.Dlg.Saw("保存工程成功！"), b.Dlg.All);
            Assert.Equal("150000", Stored(b.Ymtf, "小写人民币"));
            // The packfiles entries are keyed by their path attribute. ToDictionary throws if two
            // entries share a path, so the check also requires that each packed path appears once.
            var packed = Load(b.Ymtf).SelectNodes("lantenia/packfiles/file").Cast<XmlElement>()
                .ToDictionary(e => e.GetAttribute("path"), e => e.InnerText);
            // Packed paths are relative to the temporary folder and use backslashes. The element
            // text must be the Base64 of the file's current bytes.
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(b.Temp("BiaoShu1", "技术建议书.pdf"))), packed[@"BiaoShu1\技术建议书.pdf"]);
            Assert.Contains(@"ZBFile\PBZB.xml", packed.Keys);
        }
    });

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Save_as_copies_the_saved_project_file(bool held) => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            b.Set("小写人民币", "160000");
            string copy = env.P("副本.YMTF");
            b.Dlg.Files.Enqueue(copy);
            // While another program holds the project file open for reading, saving fails: no stale copy is made.
            using (held ? File.Open(b.Ymtf, FileMode.Open, FileAccess.Read, FileShare.Read) : null)
                b.Click("bSaveAs_ItemClick");

            Assert.True(b.Dlg.Saw(held ? "另存工程失败！" : "另存工程成功！"), b.Dlg.All);
            // When the file was held, the copy must either be absent or lack the value. Otherwise
            // the copy must carry the value set before Save As.
            Assert.Equal(held ? null : "160000", File.Exists(copy) ? Stored(copy, "小写人民币") : null);
        }
    });

    [Fact]
    public void Close_project_saves_on_yes_removes_the_temporary_folder_and_shows_the_start_page() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string temp = b.Project.TempDir;
            b.Set("小写人民币", "170000");
            // Yes is the answer to the save prompt, so closing must save before it tears down the
            // project.
            b.Dlg.Answer = DialogResult.Yes;
            b.Click("bClosePrj_ItemClick");

            Assert.True(b.Dlg.Saw("是否保存当前工程？"), b.Dlg.All);
            // The value is read from disk, which proves the Yes answer led to a save.
            Assert.Equal("170000", Stored(b.Ymtf, "小写人民币"));
            Assert.False(Directory.Exists(temp));
            // The form's project flag is cleared along with the temporary folder.
            Assert.False(Priv.Get<bool>(b.Frm, "g_bProject"));
            Assert.EndsWith("/start.html", b.Nav.Last());
        }
    });

    [Fact]
    public void Exit_asks_to_save_then_removes_the_temporary_folder_and_closes() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string temp = b.Project.TempDir;
            // No skips saving. The temporary folder must still be removed.
            b.Dlg.Answer = DialogResult.No;
            b.Click("bExit_ItemClick");

            Assert.True(b.Dlg.Saw("是否保存当前工程？"), b.Dlg.All);
            Assert.False(Directory.Exists(temp));
            // A disposed form and a hidden one both count as closed.
            Assert.True(b.Frm.IsDisposed || !b.Frm.Visible);
        }
    });

    [Fact]
    public void Import_answer_file_applies_its_values_and_shows_its_pdf() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // The bid is marked as generated and a made PDF is put in place first, so the import
            // can be seen to undo both: the flag goes back to "0" and that PDF is deleted.
            b.Set("投标文件是否已生成", "1");
            Pdf(b.Temp("BiaoShu1", "联合体协议书.pdf"));
            b.Dlg.Files.Enqueue(env.AnswerFile());
            b.Click("bDayi_ItemClick");

            Assert.Equal("DY-GUID-1", b.Value("招标Guid"));
            Assert.Equal("180000", b.Value("最高投标限价"));
            Assert.Equal("固定总价", b.Value("投标报价表类型"));
            Assert.Equal("0", b.Value("投标文件是否已生成"));
            Assert.False(File.Exists(b.Temp("BiaoShu1", "联合体协议书.pdf")));
            Assert.NotNull(Link(b, "答疑文件一"));
            Assert.True(b.Dlg.Saw("dy.pdf"), b.Dlg.All);
        }
    });

    [Fact]
    public void Update_enterprise_data_fetches_the_locks_credit_data() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            env.EnterpriseData();
            // The existing row's remark holds a quote pair and a backslash. The C# literal yields
            // JSON text whose remark decodes to "重点" C:\业绩, which must come back unchanged after
            // the update.
            b.Set("业绩资料表", "[{\"RowGuid\":\"YJ-1\",\"isSelect\":\"true\",\"remark\":\"\\\"重点\\\" C:\\\\业绩\"}]");
            b.Click("bUpdateLock_ItemClick");

            Assert.True(b.Dlg.Saw("已成功获取数字证书中的内容！"), b.Dlg.All);
            // The column is parsed as JSON rather than compared as text, so the escaping must
            // survive the merge of fetched data: a quote or backslash that is escaped twice, or
            // not escaped, would give a different string.
            Assert.Equal("\"重点\" C:\\业绩", (string)Newtonsoft.Json.Linq.JArray.Parse(b.Value("业绩资料表"))[0]["remark"]);
            Assert.Equal("南京市中山路1号", b.Value("投标人地址"));
            Assert.Equal("张三", b.Value("法定代表人姓名"));
            Assert.Equal("DW-GUID-1", b.Value("投标人Guid"));
            Assert.Equal(env.LockNo, b.Value("加密锁锁号"));
            Assert.Contains("二号线监理", b.Value("业绩资料表"));
            Assert.Contains("王五", b.Value("监理人员表"));
            // Exactly one WebService_*.xml file in the temporary TBFile folder is expected after
            // one fetch.
            Assert.Single(Directory.GetFiles(b.Temp("TBFile"), "WebService_*.xml"));
        }
    });

    [Fact]
    public void CA_certificate_shows_the_keys_certificate() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            b.Click("btnGetCA_ItemClick");
            Ui.WaitFor(() => b.Dlg.Saw("[FrmCA]"), 10, () => b.Dlg.All);
            // Either the lock number or the company name is enough to show that the key's
            // certificate reached the dialog.
            Assert.True(b.Dlg.Saw(env.LockNo) || b.Dlg.Saw("某监理公司"), b.Dlg.All);
        }
    });

    [Fact]
    public void Export_tender_pdfs_copies_them_to_the_chosen_folder() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string dir = Directory.CreateDirectory(env.P("out")).FullName;
            b.Dlg.Files.Enqueue(dir);
            b.Click("btnExport_ItemClick");

            Assert.True(b.Dlg.Saw("导出PDF文件成功！"), b.Dlg.All);
            // The exported tender PDF must match the temporary copy byte for byte.
            Assert.Equal(File.ReadAllBytes(b.Temp("ZBFile", "zb.pdf")), File.ReadAllBytes(Path.Combine(dir, "zb.pdf")));
        }
    });

    [Fact]
    public void DWG_to_PDF_starts_the_converter_from_the_program_folder() => Ui.Run(() =>
    {
        string exe = Path.Combine(Application.StartupPath, "DWG2PDF.exe");
        // Converter processes are found by reading each process's command line from the Linux
        // /proc file system. The arguments there are NUL-separated, and one of them must equal the
        // converter's full path in the program folder. Processes that exit meanwhile, or whose
        // entry cannot be read, throw and count as no match.
        Func<Process[]> converters = () => Process.GetProcesses().Where(p =>
        {
            try { return File.ReadAllText($"/proc/{p.Id}/cmdline").Split('\0').Contains(exe); } catch (Exception) { return false; }
        }).ToArray();
        // Process IDs that already run the converter are recorded first, so only a process started
        // by the click counts.
        var before = converters().Select(p => p.Id).ToList();
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            b.Click("btnDWG2PDF_ItemClick");
            Process[] started = null;
            // The loop polls up to 50 times at 100 ms, about five seconds in all, and stops as
            // soon as at least one new converter process appears.
            for (int i = 0; i < 50 && (started = converters().Where(p => !before.Contains(p.Id)).ToArray()).Length == 0; i++) System.Threading.Thread.Sleep(100);
            // Every new converter is killed before the assertions, so a failed check still leaves
            // no process running.
            foreach (var p in started) p.Kill();
            Assert.Single(started);
            // No dialog was shown, so starting the converter raised no error message.
            Assert.Empty(b.Dlg.Shown);
        }
    });

    [Fact]
    public void Help_and_FAQ_show_their_pages() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            b.Click("bHelp_ItemClick");
            Assert.EndsWith("/帮助.html", b.Nav.Last());
            b.Click("btnFAQ_ItemClick");
            Assert.EndsWith("/FAQ.html", b.Nav.Last());
            // Both pages must exist at the destination path the navigation uses.
            Assert.True(File.Exists(FileBLL.GetTBDstUrlPath("帮助.html")) && File.Exists(FileBLL.GetTBDstUrlPath("FAQ.html")));
        }
    });

    [Fact]
    public void View_bid_file_shows_the_TB_xml_it_holds() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            // A minimal TB.xml with only the project name and section code attributes and an empty
            // BiaoShu element. It is zipped as the sole entry of a .nJDTF file.
            string tb = "<?xml version=\"1.0\" encoding=\"utf-8\"?><XiangMuInfo XiangMuMC=\"地铁一号线监理\" BiaoDuanBM=\"BD-1\"><BiaoShu/></XiangMuInfo>";
            string njdtf = env.P("投标.nJDTF");
            File.WriteAllBytes(njdtf, Env.Zip(("TB.xml", System.Text.Encoding.UTF8.GetBytes(tb))));
            b.Dlg.Files.Enqueue(njdtf);
            b.Click("btnQueryTB_ItemClick");

            // The detail form's title is built from the project name in the XiangMuMC attribute.
            Assert.True(b.Dlg.Saw("[FrmTBDetail] 查看投标文件 - 地铁一号线监理"), b.Dlg.All);
        }
    });

    [Fact]
    public void Burn_CD_without_a_recorder_says_none_was_found() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // OK confirms the burn prompt. Without a recorder, the next message must say that none
            // was found.
            b.Dlg.Answer = DialogResult.OK;
            b.Click("bCD_ItemClick");
            Assert.True(b.Dlg.Saw("确定要刻录光盘吗?"), b.Dlg.All);
            Assert.True(b.Dlg.Saw("未找到可刻录的光盘"), b.Dlg.All);
        }
    });

    [Fact]
    public void Skin_choice_is_applied_and_kept_in_the_settings() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            var gallery = Priv.Get<RibbonGalleryBarItem>(b.Frm, "rgbSkins").Gallery;
            // The last item across all gallery groups is used.
            var item = gallery.Groups.Cast<GalleryItemGroup>().SelectMany(g => g.Items.Cast<GalleryItem>()).Last();
            try
            {
                // The gallery handler is invoked directly, with event arguments built around the
                // chosen item.
                b.Call("rgbSkins_Gallery_ItemClick", gallery, Priv.New<GalleryItemClickEventArgs>(item));
                // The item's caption is what gets stored as the TBSkinName setting. The finally
                // block sets it back to an empty string.
                Assert.Equal(item.Caption, ConfigAppSettings.GetValue("TBSkinName"));
            }
            finally { ConfigAppSettings.SetValue("TBSkinName", ""); }
        }
    });

    [Fact]
    public void App_button_icon_changes_on_hover() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            var ribbon = Priv.Get<ApplicationMenu>(b.Frm, "pmAppMain").Ribbon;
            b.Call("ribbonControl1_MouseHover", ribbon, EventArgs.Empty);
            // The icon is captured while hovered, so it can be compared with the icon after
            // MouseLeave.
            var hover = ribbon.ApplicationIcon;
            b.Call("ribbonControl1_MouseLeave", ribbon, EventArgs.Empty);
            Assert.NotNull(hover);
            // NotSame compares references, so leaving must assign a different image object, not
            // just redraw the same one.
            Assert.NotSame(hover, ribbon.ApplicationIcon);
        }
    });

    [Fact]
    public void Save_reminder_settings_are_kept_and_drive_the_timer() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            var chk = Priv.Get<BarEditItem>(b.Frm, "chkEnableRemind");
            var txt = Priv.Get<BarEditItem>(b.Frm, "txtRemindTime");
            var timer = Priv.Get<Timer>(b.Frm, "m_Timer_Remind");
            try
            {
                chk.EditValue = true;
                // An interval of "0" is entered on purpose.
                txt.EditValue = "0";
                b.Call("txtRemindTime_EditValueChanged", txt, EventArgs.Empty);
                // Zero is not kept: the stored interval becomes 15 minutes, and the timer runs at
                // 15 × 60000 = 900000 ms.
                Assert.Equal("15", ConfigAppSettings.GetValue("TBSaveRemindTime"));
                Assert.Equal(15 * 60000, timer.Interval);
                // Unchecking stores "False" and stops the reminder timer.
                chk.EditValue = false;
                b.Call("chkEnableRemind_EditValueChanged", chk, EventArgs.Empty);
                Assert.Equal("False", ConfigAppSettings.GetValue("EnableTBSaveRemind"));
                Assert.False(timer.Enabled);
            }
            finally
            {
                // Both reminder settings are reset to fixed values even when an assertion fails.
                ConfigAppSettings.SetValue("EnableTBSaveRemind", "True");
                ConfigAppSettings.SetValue("TBSaveRemindTime", "15");
            }
        }
    });

    [Fact]
    public void Tender_base_info_shows_its_page_with_the_tender_basics() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // The handler is called with null sender and arguments, so it must not depend on
            // either.
            b.Call("ZBBaseInfo_LinkClicked", null, null);
            Assert.EndsWith("/招标文件基本信息.html", b.Nav.Last());
            // The JSON is built from the temporary ZBFile folder as a list of Name/Value objects.
            // The checks match exact fragments, so key order and spacing matter.
            string json = new TBBLL().GetZBBaseInfoJson(b.Temp("ZBFile"));
            Assert.Contains("{\"Name\":\"项目名称\",\"Value\":\"地铁一号线监理\"}", json);
            Assert.Contains("{\"Name\":\"最高投标限价\",\"Value\":\"200000\"}", json);
        }
    });

    [Fact]
    public void Tender_pdf_link_opens_the_pdf_in_the_viewer() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            var link = Link(b, "招标文件");
            // The link's own event arguments are built around the link, as the navigation bar
            // would build them.
            b.Call("ViewPDF_LinkClicked", link, Priv.New<NavBarLinkEventArgs>(link));
            Assert.True(b.Dlg.Saw("查看PDF - zb.pdf"), b.Dlg.All);
        }
    });

    [Fact]
    public void Credit_data_links_show_their_pages() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // Each pair joins a handler prefix to the page it must show. The handler name is the
            // prefix plus "_LinkClicked", and the page is the name plus ".html".
            var pages = new[] { ("baseInfo", "基本信息"), ("ZizhiLevel", "企业资质"), ("xmZongjian", "项目总监"), ("xmJianli", "项目监理"),
                ("yejiInfo", "业绩资料"), ("huojiangInfo", "获奖情况"), ("QyXinyu", "企业信誉"), ("sheshiShebei", "设施设备") };
            foreach (var (handler, page) in pages)
            {
                b.Call(handler + "_LinkClicked", null, null);
                Assert.EndsWith("/" + page + ".html", b.Nav.Last());
                // Each page must exist at its destination path. The page name is the failure
                // message.
                Assert.True(File.Exists(FileBLL.GetTBDstUrlPath(page + ".html")), page);
            }
        }
    });

    [Fact]
    public void Check_errors_shows_the_error_page() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // The check-errors link goes to the error page with isValidPDF=False and shows no
            // dialog.
            b.Call("CheckError_LinkClicked", null, null);
            Assert.EndsWith("/error.html?isValidPDF=False", b.Nav.Last());
            Assert.Empty(b.Dlg.Shown);
        }
    });

    [Fact]
    public void Sign_and_preview_goes_to_the_error_page_while_pages_are_unfilled_and_preview_to_the_pdf_page() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // A tree item that makes no PDF may carry no pdf attribute at all.
            ((XmlElement)b.Xml.SelectSingleNode("lantenia/filetree/item[@name='基本信息']")).RemoveAttribute("pdf");
            // Saving writes the changed file tree before the sign link reads it.
            b.Call("SaveProject", false);
            b.Call("navBarSignTBFile_LinkClicked", null, null);
            // The sign link stops at the error page with isValidPDF=False while pages remain
            // unfilled.
            Assert.EndsWith("/error.html?isValidPDF=False", b.Nav.Last());
            // onshowmakepdf: the preview without the checks.
            b.Call("GenTBFile", false);
            Assert.EndsWith("/pdf.html", b.Nav.Last());
        }
    });

    [Fact]
    public void Generate_bid_link_stops_at_the_error_page_on_errors() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // Unlike the sign link, the generate link opens the error page with isValidPDF=True.
            b.Call("NavBarGenTB_LinkClicked", null, null);
            Assert.EndsWith("/error.html?isValidPDF=True", b.Nav.Last());
        }
    });

    [Fact]
    public void Upload_platform_link_opens_the_platform() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env, project: false))
        {
            b.Call("navBarItemUpPlat_LinkClicked", null, null);
            // Only the start of the address is checked.
            Assert.StartsWith("http://ggzy.njzwfw.gov.cn/", b.Nav.Last());
        }
    });

    [Fact]
    public void Group_caption_click_opens_that_group_and_closes_the_others() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            var bar = Priv.Get<NavBarControl>(b.Frm, "navBarCtrl_Left");
            var group = bar.Groups.Last();
            // The last group is collapsed first, so only the click can expand it again.
            group.Expanded = false;
            var r = Priv.Get<Rectangle>(group, "CaptionBounds");
            // The click lands in the middle of the caption bounds. For example, bounds at X 0, Y
            // 200, width 180 and height 24 give a click at (90, 212).
            b.Call("navBarCtrl_Left_MouseDown", bar, new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0));
            Assert.True(group.Expanded);
            // Every other group must end up collapsed, which gives an accordion behaviour.
            Assert.All(bar.Groups.Where(g => g != group), g => Assert.False(g.Expanded));
        }
    });

    [Fact]
    public void Tree_click_shows_the_nodes_page_or_its_upload_page() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            Priv.Get<Timer>(b.Frm, "m_Timer").Enabled = true;  // as after a page has loaded
            // The first node whose Tag is a string ending in ".html" is used, so the test needs no
            // particular page name.
            var page = Bid.All(Priv.Get<TreeView>(b.Frm, "tvwTBFile").Nodes).First(n => n.Tag is string s && s.EndsWith(".html"));
            b.Call("tvwTBFile_NodeMouseClick", null, new TreeNodeMouseClickEventArgs(page, MouseButtons.Left, 1, 0, 0));
            Assert.EndsWith("/" + page.Tag, b.Nav.Last());
            // A document node leads to the upload page, with the node's text as the nodeText query
            // value.
            var up = b.Node("技术建议书");
            b.Call("tvwTBFile_NodeMouseClick", null, new TreeNodeMouseClickEventArgs(up, MouseButtons.Left, 1, 0, 0));
            Assert.EndsWith("/up.html?nodeText=技术建议书", b.Nav.Last());
        }
    });

    [Fact]
    public void Make_one_pdf_fills_the_word_template_and_converts_it() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // This document has a Word template, so making it fills the template and converts it.
            b.Call("OnMakePDF", "投标函及投标函附录.pdf");

            Assert.True(b.Dlg.Saw("生成成功！"), b.Dlg.All);
            string pdf = b.Temp("BiaoShu1", "投标函及投标函附录.pdf");
            Assert.True(File.Exists(pdf), b.Dlg.All);
            // The first four bytes must be "%PDF", the header every PDF file begins with.
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
            // The filled .doc in the temporary TBFile folder must contain the project name.
            Assert.Contains("地铁一号线监理", Env.DocxText(b.Temp("TBFile", "投标函及投标函附录.doc")));
            // A document with no template is copied from its blank PDF.
            b.Call("OnMakePDF", "服务承诺.pdf");
            // The result must equal the blank PDF byte for byte.
            Assert.Equal(File.ReadAllBytes(FileBLL.GetTBDstUrlPath(@"pdf_Empty\服务承诺.pdf")), File.ReadAllBytes(b.Temp("BiaoShu1", "服务承诺.pdf")));
        }
    }, 180);

    [Fact]
    public void Make_all_pdfs_converts_each_template_in_turn() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // Two documents keep the run short.
            var items = b.Xml.SelectNodes("lantenia/filetree/item[@xpdf!='']").Cast<XmlElement>().ToList();
            foreach (var e in items.Skip(2)) e.RemoveAttribute("pdf");
            b.Call("OnBatPDF");
            Ui.WaitFor(() => b.Dlg.Saw("PDF生成完毕"), 240, () => b.Dlg.All);

            foreach (var e in items.Take(2))
                Assert.True(File.Exists(b.Temp(e.GetAttribute("pdf").Split('\\'))), e.GetAttribute("pdf") + "\n" + b.Dlg.All);
            // The batch's OnBatPDF.txt file must be gone once the run has finished.
            Assert.False(File.Exists(b.Temp("OnBatPDF.txt")));
        }
    }, 300);

    [Fact]
    public void Upload_copies_the_chosen_pdf_and_marks_the_node() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string src = env.P("建议书.pdf");
            // A two-page source is used, so the copy has to keep the whole file.
            Pdf(src, 2);
            b.Dlg.Files.Enqueue(src);
            b.Call("OnUpPDF", "技术建议书.pdf");

            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(b.Temp("BiaoShu1", "技术建议书.pdf")));
            // A green node marks a document that has an uploaded PDF.
            Assert.Equal(Color.Green, b.Node("技术建议书").ForeColor);
        }
    });

    [Fact]
    public void Sign_adds_the_seals_and_records_the_signed_state() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string pdf = b.Temp("BiaoShu1", "投标函及投标函附录.pdf");
            Pdf(pdf);
            b.Dlg.Handle = f =>
            {
                if (!(f is FrmSign)) return false;
                // The 签章 button is pressed twice before the form is closed and the callback
                // returns true, so two seals are expected.
                var sign = Bid.Controls(f).OfType<Button>().First(x => x.Text == "签章");
                sign.PerformClick();
                sign.PerformClick();
                f.Close();
                return true;
            };
            b.Call("OnSignPDF", "投标函及投标函附录.pdf");

            // The pack entry for the PDF records it as signed.
            Assert.True((bool)b.Call("IsPackFileSign", pdf));
            int count = 0;
            // IsSignPDF checks the file through the form's PDF reader control and passes the
            // number of seals back by ref. Here that number must be 2, one per press.
            Assert.True(new TBBLL().IsSignPDF(pdf, Priv.Get<AxiWebPDF.AxPDFReader>(b.Frm, "axPDF"), ref count));
            Assert.Equal(2, count);
        }
    });

    [Fact]
    public void View_opens_the_made_pdf_read_only() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            Pdf(b.Temp("BiaoShu1", "技术建议书.pdf"));
            b.Call("OnViewPDF", "技术建议书.pdf");
            // The read-only view opens in FrmSign, with the PDF's name in the title.
            Assert.True(b.Dlg.Saw("[FrmSign] 查看PDF - 技术建议书.pdf"), b.Dlg.All);
        }
    });

    [Fact]
    public void Delete_removes_the_uploaded_file_and_its_pack_entry() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string pdf = b.Temp("BiaoShu1", "技术建议书.pdf");
            Pdf(pdf);
            // The file is registered as a pack entry first, so the delete must remove both the
            // file and the entry.
            b.Call("AddPackFile", pdf);
            b.Call("OnDeletePDF", "技术建议书.pdf");

            Assert.False(File.Exists(pdf));
            Assert.False((bool)b.Call("HasPackFile", pdf));
        }
    });

    [Fact]
    public void Navigate_and_check_page_go_to_the_page_and_select_its_node() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // Checking a page navigates to it, sets the form's validate flag and selects the tree
            // node named after the page without its extension.
            b.Call("OnValidatePage", "投标函及投标函附录.html");
            Assert.EndsWith("/投标函及投标函附录.html", b.Nav.Last());
            Assert.True(Priv.Get<bool>(b.Frm, "g_bValidate"));
            Assert.Equal("投标函及投标函附录", Priv.Get<TreeView>(b.Frm, "tvwTBFile").SelectedNode.Text);
            // A ".pdf" name with a query becomes the upload page. For example, 技术建议书.pdf?isUp=1
            // gives up.html?nodeText=技术建议书&isUp=1, with the extra query carried over.
            b.Call("OnNavigate", "技术建议书.pdf?isUp=1");
            Assert.EndsWith("/up.html?nodeText=技术建议书&isUp=1", b.Nav.Last());
        }
    });

    [Fact]
    public void Generate_writes_TB_xml_the_zip_and_both_bid_files() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // The bidder name is set so that it can be found again as the TBDW attribute of
            // TB.xml.
            b.Set("投标人名称", "某监理公司");
            Pdf(b.Temp("BiaoShu1", "投标函及投标函附录.pdf"));
            b.Call("GenerateTBFile");

            Assert.True(b.Dlg.Saw("生成投标文件成功！"), b.Dlg.All);
            Assert.Equal("1", b.Value("投标文件是否已生成"));
            Assert.Equal("1", Stored(b.Ymtf, "投标文件是否已生成"));
            // The .nJDTF file is a zip, and its entries are keyed by their path inside the
            // archive.
            var zip = Env.Unzip(File.ReadAllBytes(env.P("投标项目.nJDTF")));
            Assert.Contains("BiaoShu/投标函.pdf", zip.Keys);
            var tb = new XmlDocument();
            // Encoding.GetString keeps a leading byte order mark, and XmlDocument.LoadXml would
            // fail on it, so it is trimmed first.
            tb.LoadXml(System.Text.Encoding.UTF8.GetString(zip["TB.xml"]).TrimStart('\uFEFF'));
            Assert.Equal("地铁一号线监理", tb.DocumentElement.GetAttribute("XiangMuMC"));
            Assert.Equal("BD-1", tb.DocumentElement.GetAttribute("BiaoDuanBM"));
            Assert.Equal("某监理公司", tb.DocumentElement.GetAttribute("TBDW"));
            // The .JDTF file is plain XML. It links the bid to the tender through the GUID and to
            // the lock through its number.
            var jdtf = Load(env.P("投标项目.JDTF")).DocumentElement;
            Assert.Equal("ZB-GUID-1", jdtf["UseZBFileGuid"].InnerText);
            Assert.Equal(env.LockNo, jdtf["UserIdentifier"].InnerText);
        }
    });

    [Fact]
    public void Export_pdfs_copies_the_chosen_documents() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            Pdf(b.Temp("BiaoShu1", "技术建议书.pdf"));
            string dir = Directory.CreateDirectory(env.P("out")).FullName;
            b.Dlg.Files.Enqueue(dir);
            // Two names are passed, separated by a pipe, but only one PDF exists, so a missing
            // file is skipped and only the other is copied.
            b.Call("ExportTbPDF", "投标函及投标函附录.pdf|技术建议书.pdf");

            Assert.True(b.Dlg.Saw("导出投标PDF文件成功！"), b.Dlg.All);
            Assert.Equal(new[] { "技术建议书.pdf" }, Directory.GetFiles(dir).Select(Path.GetFileName));

            // Export all: the bid's PDFs into the named subfolder, which is then opened (no desktop opener here).
            Pdf(b.Temp("BiaoShu", "投标函.pdf"));
            string all = Directory.CreateDirectory(env.P("all")).FullName;
            b.Dlg.Files.Enqueue(all);
            // The exception is recorded and not rethrown, so the test still reaches the check that
            // the files were copied.
            Record.Exception(() => b.Call("ExportAllTBPDF", "投标文件PDF"));
            Assert.True(File.Exists(Path.Combine(all, "投标文件PDF", "投标函.pdf")));
        }
    });

    [Fact]
    public void Export_bid_files_copies_the_generated_files() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // The bid files are generated first, so there is something to export.
            b.Call("GenerateTBFile");
            string dir = Directory.CreateDirectory(env.P("out")).FullName;
            b.Dlg.Files.Enqueue(dir);
            b.Call("ExportTBFile");

            Assert.True(b.Dlg.Saw("导出已生成的投标文件成功！"), b.Dlg.All);
            // The exported .JDTF must match the generated file byte for byte. For the .nJDTF, the
            // test only checks that it exists.
            Assert.Equal(File.ReadAllBytes(env.P("投标项目.JDTF")), File.ReadAllBytes(Path.Combine(dir, "投标项目.JDTF")));
            Assert.True(File.Exists(Path.Combine(dir, "投标项目.nJDTF")));
        }
    });

    [Fact]
    public void Unlock_editing_deletes_the_made_pdfs_and_keeps_uploads() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            Pdf(b.Temp("BiaoShu1", "投标函及投标函附录.pdf"));
            Pdf(b.Temp("BiaoShu1", "技术建议书.pdf"));
            b.Set("投标文件是否已生成", "1");
            // Unlocking deletes the made PDF, keeps the uploaded one and resets the generated flag
            // to "0".
            b.Call("OnSetEditorUnlock");

            Assert.False(File.Exists(b.Temp("BiaoShu1", "投标函及投标函附录.pdf")));
            Assert.True(File.Exists(b.Temp("BiaoShu1", "技术建议书.pdf")));
            Assert.Equal("0", b.Value("投标文件是否已生成"));
        }
    });

    [Fact]
    public void Project_list_delete_removes_the_entry_and_reloads_the_start_page() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            var bll = Priv.Get<TBBLL>(b.Frm, "tbBll");
            var item = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JArray.Parse(bll.GetTBProjectSummaryJson())[0];
            // ondeleteproject (src/TBFrm.cs): the page sends "ProjectPath\fLastTime".
            Assert.True(bll.DeleteTBProjectSummary(item["ProjectPath"] + "\f" + item["LastTime"]));
            // SetControlState with false then true reloads the start page after the deletion.
            b.Call("SetControlState", false, true);

            // An empty list yields an empty string, not an empty JSON array.
            Assert.Equal("", bll.GetTBProjectSummaryJson());
            Assert.EndsWith("/start.html", b.Nav.Last());
            // Viewing a project file that no longer exists must report that it is missing.
            b.Call("OnViewZBFile", env.P("gone.YMTF"));
            Assert.True(b.Dlg.Saw("文件不存在或已被移除！"), b.Dlg.All);
        }
    });

    [Fact]
    public void Countdown_shows_the_time_left_to_the_opening() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // With the project's future opening time, the caption counts down.
            b.Call("m_TimerMsg_Tick", null, EventArgs.Empty);
            Assert.StartsWith("距离开标时间还有", Priv.Get<BarStaticItem>(b.Frm, "lblDateMsg").Caption);
            // A past opening time is shown verbatim in the already-opened message.
            b.Set("开标时间", "2020-01-01 09:30:00");
            b.Call("m_TimerMsg_Tick", null, EventArgs.Empty);
            Assert.Equal("此项目已经开标，开标时间为：2020-01-01 09:30:00", Priv.Get<BarStaticItem>(b.Frm, "lblDateMsg").Caption);
        }
    });

    [Fact]
    public void Save_reminder_timer_shows_the_reminder() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // One tick shows the reminder form, and the timer stays enabled, so the next reminder
            // still comes.
            b.Call("m_Timer_Remind_Tick", null, EventArgs.Empty);
            Ui.WaitFor(() => b.Dlg.Saw("[FrmRemind]"), 10, () => b.Dlg.All);
            Assert.True(b.Dlg.Saw("请及时保存投标项目"), b.Dlg.All);
            Assert.True(Priv.Get<Timer>(b.Frm, "m_Timer_Remind").Enabled);
        }
    });
}
