/*
 * Checks the bid tool's rules and error paths: tender files missing a required element, answer
 * files for another section, save-and-reopen round trips of display values and packed temporary
 * files, page and PDF seal checks, Word template filling, the encrypted bid envelope, the project
 * list, and the enterprise-data and CA prompts. Most tests run inside Ui.Run with an Env and a Bid
 * opened on it. They drive the form through Bid's Set, Call and Click, and read results back
 * through Value, Temp, Node and the Dlg record of shown messages. The Collection attribute puts
 * every test in one xUnit collection, so none of them run in parallel with each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using Xunit;
using ZBTools;
using ZBTools.BLL;
using ZBTools.Model;

/// <summary>The rules and error paths the jobs rest on.</summary>
[Collection("ZBTools")]
public class RuleTests
{
    /// <summary>
    /// Each case names the one element the built tender file lacks, and loadZBFile must return
    /// false for every one of them.
    /// </summary>
    [Theory]
    [InlineData("ZBGuid")]
    [InlineData("UserIdentifier")]
    [InlineData("ZBRPublicKey")]
    [InlineData("ZBREncryptPublicKey")]
    [InlineData("ZBFileDigitalSignal")]
    [InlineData("BiaoDuanNo")]
    [InlineData("BiaoDuanName")]
    [InlineData("CreateData")]
    public void Tender_file_without_a_required_element_is_refused(string missing)
    {
        using (var env = new Env())
        {
            // The ZBFile folder exists beforehand, so the later File.Exists check tests only
            // whether PBZB.xml was written.
            Directory.CreateDirectory(env.P("tmp", "ZBFile"));
            ArrayList names = new ArrayList(), values = new ArrayList();
            // names and values are filled by ref, so an empty names list after the refusal shows
            // that no field was read from the incomplete file.
            Assert.False(new TBBLL().loadZBFile(env.P("tmp"), env.TenderFile(missing), ref names, ref values));
            Assert.Empty(names);
            Assert.False(File.Exists(env.P("tmp", "ZBFile", "PBZB.xml")));
        }
    }

    [Fact]
    public void Answer_file_of_another_section_is_refused_with_its_message() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // "BD-2" differs from the tender's section number. The answer file must be refused,
            // must not be copied into ZBFile, and the tender's own field values must stay.
            string answer = env.AnswerFile("BD-2");
            b.Dlg.Files.Enqueue(answer);
            b.Click("bDayi_ItemClick");

            // The expected message is two lines joined by Environment.NewLine. Passing b.Dlg.All
            // as the failure text lists every shown message when the assert fails.
            Assert.True(b.Dlg.Saw("该答疑文件的标段编号与招标文件中的标段编号不同！" + Environment.NewLine + "加载答疑文件失败，重新导入答疑文件！"), b.Dlg.All);
            Assert.False(File.Exists(b.Temp("ZBFile", Path.GetFileName(answer))));
            Assert.Equal("ZB-GUID-1", b.Value("招标Guid"));
            Assert.Equal("200000", b.Value("最高投标限价"));
        }
    });

    [Fact]
    public void Display_values_keep_json_line_breaks_and_markup_through_save_and_open() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // The values cover JSON with escaped quotes, angle brackets and an ampersand, mixed
            // \r\n and \n breaks, a literal <br /> tag, and leading spaces with a trailing tab.
            var values = new[]
            {
                ("业绩资料表", "[{\"RowGuid\":\"YJ-1\",\"isSelect\":\"true\",\"remark\":\"a \\\"b\\\" <c> & d\"}]"),
                ("监理人员分工", "总监：全面负责\r\n专监：土建\n监理员：巡视"),
                ("委托期限", "自开标之日起<br />至合同签订"),
                ("法人姓名", "  张 三\t"),
            };
            // Setting "旧值" first means each field changes twice, so the saved file must hold the
            // last value and not the first.
            foreach (var (n, v) in values) b.Set(n, "旧值");
            foreach (var (n, v) in values) b.Set(n, v);
            // The project is saved, its folder removed and the controls reset before reopening
            // from b.Ymtf, so every value read afterwards can only come from the saved file.
            b.Call("SaveProject", false);
            b.Call("RemoveProjectDir");
            b.Call("SetControlState", false, false);
            b.Call("OnOpenProject", b.Ymtf);

            foreach (var (n, v) in values) Assert.Equal(v, b.Value(n));
            // Setting a field twice must still leave exactly one displayfield item for that name.
            Assert.Single(b.Xml.SelectNodes("lantenia/displayfield/item[@name='监理人员分工']").Cast<XmlNode>());
        }
    });

    [Fact]
    public void Project_file_packs_the_temporary_files_and_unpacks_them_on_open() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string signed = b.Temp("BiaoShu1", "授权委托书.pdf"), upload = b.Temp("BiaoShu1", "技术建议书.pdf");
            File.WriteAllBytes(signed, Env.Pdf(1));
            File.WriteAllBytes(upload, Env.Pdf(3));
            File.WriteAllText(b.Temp("TB.xml"), "<x/>");
            // Only the first PDF is marked as signed; the second serves as the unsigned case
            // checked after reopening.
            b.Call("SetPackFileSign", signed, true);
            var bytes = new[] { File.ReadAllBytes(signed), File.ReadAllBytes(upload) };
            b.Call("SaveProject", false);
            // The temporary folder's path is kept before RemoveProjectDir, so the next asserts can
            // show the folder is really gone.
            string temp = b.Project.TempDir;
            b.Call("RemoveProjectDir");
            b.Call("SetControlState", false, false);
            Assert.False(Directory.Exists(temp));

            b.Call("OnOpenProject", b.Ymtf);
            Assert.Equal(bytes[0], File.ReadAllBytes(signed));
            Assert.Equal(bytes[1], File.ReadAllBytes(upload));
            // The tender's zb.pdf is restored on open, while TB.xml, written directly into the
            // temporary folder, is not brought back.
            Assert.True(File.Exists(b.Temp("ZBFile", "zb.pdf")));
            Assert.False(File.Exists(b.Temp("TB.xml")));
            Assert.True((bool)b.Call("IsPackFileSign", signed));
            Assert.False((bool)b.Call("IsPackFileSign", upload));
        }
    });

    /// <summary>投标函及投标函附录.html: required 小写/大写人民币, 联合体牵头人, 联合体成员名称; four optional fields.
    /// The template skips the two consortium names unless 是否联合体投标 is "1".</summary>
    [Theory]
    [InlineData("0", "150000", null)]
    [InlineData("1", "150000", "2")]
    [InlineData("0", "", "2")]
    public void Page_check_counts_empty_required_fields_after_the_skip_rules_and_optional_ones_as_warnings(string lianheti, string price, string errors) => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            b.Set("是否联合体投标", lianheti);
            b.Set("小写人民币", price);
            // The uppercase amount is filled only when the lowercase one is, so the "" case leaves
            // both required price fields empty.
            b.Set("大写人民币", price == "" ? "" : "壹拾伍万元整");
            // This fills one of the four optional fields, so every case expects exactly three
            // optional warnings.
            b.Set("监理酬金", "100000");

            // Rows for this page are keyed by type, so ToDictionary would throw if the page
            // reported two error rows or two warning rows. Worked cases: "0" with a price gives no
            // error row; "1" leaves both consortium names empty, so the count is 2; "0" with no
            // price leaves both amounts empty, so the count is again 2.
            var rows = Check(b, false).Where(r => r.name == "投标函及投标函附录" && r.url == "投标函及投标函附录.html")
                .ToDictionary(r => r.type, r => r.count + " " + r.content);
            Assert.Equal(errors == null ? null : errors + " 【必填项】未填写！", rows.TryGetValue("错误", out var e) ? e : null);
            Assert.Equal("3 【非必填项】未填写！", rows["警告"]);
        }
    });

    [Theory]
    [InlineData(0, "未进行签章！")]
    [InlineData(1, "必须包含单位公章和法人章！")]
    [InlineData(2, null)]
    public void Bid_letter_pdf_must_carry_two_seals(int seals, string message) => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string pdf = b.Temp("BiaoShu1", "投标函及投标函附录.pdf");
            File.WriteAllBytes(pdf, Env.Pdf(1));
            Sign(pdf, seals);
            b.Call("SaveProject", false);

            // Passing true adds the PDF checks to the page checks.
            var rows = Check(b, true);
            var letter = rows.Where(r => r.url == "pdf.html?nodeText=投标函及投标函附录").ToList();
            // SingleOrDefault allows at most one row for the bid letter PDF; with two seals there
            // is none, so the expected message is null.
            Assert.Equal(message, letter.Select(r => r.content).SingleOrDefault());
            if (message != null) Assert.Equal("错误", letter[0].type);
            // The other checked PDFs, not made, are reported as such.
            Assert.Contains(rows, r => r.name == "技术建议书" && r.content == "未上传附件！" && r.type == "错误");
        }
    });

    /// <summary>ValidateAllPage's five lists (as error.html gets them) as rows.</summary>
    static List<(string name, string url, string count, string type, string content)> Check(Bid b, bool pdf)
    {
        // ValidateAllPage fills five parallel lists by ref, and row i is built from the i-th entry
        // of each list.
        ArrayList name = new ArrayList(), url = new ArrayList(), count = new ArrayList(), type = new ArrayList(), content = new ArrayList();
        b.Frm.ValidateAllPage(ref name, ref url, ref count, ref type, ref content, pdf);
        return Enumerable.Range(0, name.Count).Select(i => ((string)name[i], (string)url[i], (string)count[i], (string)type[i], (string)content[i])).ToList();
    }

    /// <summary>Seals a PDF the way the reader's 签章 button does.</summary>
    static void Sign(string pdf, int seals)
    {
        // The reader opens the PDF with signing allowed, clicks its btnSign button once per seal,
        // then closes the file.
        using (var reader = new AxiWebPDF.AxPDFReader())
        {
            reader.AllowSign = true;
            reader.WebOpenLocalFile(pdf);
            for (int i = 0; i < seals; i++) Priv.Get<Button>(reader, "btnSign").PerformClick();
            reader.WebClose();
        }
    }

    [Fact]
    public void Word_template_placeholders_take_the_display_values()
    {
        string text = Fill("授权委托书.doc",
            new ArrayList { "法人姓名", "投标人名称", "代理人姓名", "项目名称", "标段名称", "委托期限" },
            new ArrayList { "张三", "某监理公司", "李四", "地铁一号线监理", "一标段", "90日" });
        // The agent's ID number is not among the names passed in, so its {代理人身份证号} placeholder is
        // left in the text unchanged.
        Assert.Contains("本人张三系某监理公司的法定代表人，现委托李四（身份证号码：{代理人身份证号}）", text);
        Assert.Contains("修改地铁一号线监理一标段投标文件", text);
        Assert.Contains("委托期限：90日。", text);
    }

    [Fact]
    public void Word_table_templates_get_one_row_per_selected_entry()
    {
        string text = Fill("业绩资料表.doc",
            new ArrayList { "投标人名称", "业绩资料表" },
            new ArrayList { "某监理公司",
                "[{\"isSelect\":\"true\",\"BiaoDuanName\":\"二号线监理\",\"YezhuInfo\":\"某地铁公司\",\"KaiJungongDT\":\"2019-2022\",\"PName\":\"李四\",\"GongchengInfo\":\"地下车站\",\"HetongMoney\":\"300万\"}," +
                "{\"isSelect\":\"\",\"BiaoDuanName\":\"未选业绩\"}]" });
        // The selected entry becomes row 1 with its six fields in order; the entry whose isSelect
        // is empty must not appear anywhere in the text.
        Assert.Contains("1|二号线监理|某地铁公司|2019-2022|李四|地下车站|300万|", text);
        Assert.DoesNotContain("未选业绩", text);
        Assert.Contains("投标人：某监理公司（盖单位章）", text);
        // The appendix table gets one row per entry, selected or not, numbered on from its fixed rows.
        text = Fill("投标函及投标函附录.doc", new ArrayList { "投标函附录表" },
            new ArrayList { "[{\"isSelect\":\"true\",\"TKName\":\"工期\",\"TKContents\":\"36个月\"},{\"TKName\":\"质量\",\"TKContents\":\"合格\"}]" });
        // The two entries are numbered 4 and 5. The second one has no isSelect field at all and is
        // still written.
        Assert.Contains("|4|工期|36个月|5|质量|合格|", text);
    }

    /// <summary>Fills the web root's Word template <paramref name="doc"/> with the values, as OnMakePDF does; returns its text. No message may show.</summary>
    static string Fill(string doc, ArrayList names, ArrayList values)
    {
        // Fill runs its work inside Ui.Run and hands the document text out through this captured
        // variable.
        string text = null;
        Ui.Run(() =>
        {
            using (var env = new Env())
            using (var dlg = new Dialogs())
            {
                string dst = env.P(doc);
                // The template is read from the word folder under GetTBDstDir and filled into a
                // new file, so the template itself is left untouched.
                GalmeTec.GetTBFile(Path.Combine(FileBLL.GetTBDstDir(), "word", doc), dst, ref names, ref values);
                text = Env.DocxText(dst);
                // Any dialog raised while filling fails the test.
                Assert.Empty(dlg.Shown);
            }
        });
        return text;
    }

    [Fact]
    public void Bid_envelope_opens_again_with_the_tenderers_key() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            File.WriteAllBytes(b.Temp("BiaoShu1", "技术建议书.pdf"), Env.Pdf(2));
            b.Call("GenerateTBFile");
            var jdtf = new XmlDocument();
            jdtf.Load(env.P("投标项目.JDTF"));

            var rsa = (RSA)Shared.Tenderer.PrivateKey;
            // The envelope decrypts with the tenderer's RSA key using OAEP with SHA-1. The result
            // holds the AES key in its first 32 bytes and the IV in the bytes after them.
            byte[] keyIv = rsa.Decrypt(Convert.FromBase64String(jdtf.DocumentElement["DigitalEnvelope"].InnerText), RSAEncryptionPadding.OaepSHA1);
            byte[] enc = Convert.FromBase64String(jdtf.DocumentElement["Cryptograph"].InnerText);
            byte[] zip;
            using (var aes = Aes.Create())
            using (var dec = aes.CreateDecryptor(keyIv.Take(32).ToArray(), keyIv.Skip(32).ToArray()))
                zip = dec.TransformFinalBlock(enc, 0, enc.Length);

            // The decrypted bytes must equal the .nJDTF file written beside the .JDTF file.
            Assert.Equal(File.ReadAllBytes(env.P("投标项目.nJDTF")), zip);
            // The uploaded technical PDF is stored in the zip as BiaoShu/技术标文件.pdf.
            Assert.Equal(File.ReadAllBytes(b.Temp("BiaoShu1", "技术建议书.pdf")), Env.Unzip(zip)["BiaoShu/技术标文件.pdf"]);
            using (var sha1 = SHA1.Create())
                Assert.Equal(BitConverter.ToString(sha1.ComputeHash(enc)).Replace("-", ""), jdtf.DocumentElement["Ehash"].InnerText);
        }
    });

    [Fact]
    public void Project_list_adds_updates_and_deletes_by_path_and_time()
    {
        using (var env = new Env())
        {
            var bll = new TBBLL();
            var a = new ProjectModel { ProjectName = "甲", ProjectPath = @"D:\标书\甲.YMTF" };
            var c = new ProjectModel { ProjectName = "乙", ProjectPath = @"D:\标书\乙.YMTF" };
            Assert.True(bll.AddTBProjectSummary(a));
            Assert.True(bll.AddTBProjectSummary(c));
            var list = JArray.Parse(bll.GetTBProjectSummaryJson());
            // The project added last is listed first.
            Assert.Equal(new[] { "乙", "甲" }, list.Select(x => (string)x["ProjectName"]));
            // The verbatim expected string has doubled backslashes, so the JSON value itself still
            // carries them after parsing.
            Assert.Equal(@"D:\\标书\\甲.YMTF", (string)list[1]["ProjectPath"]);

            // An older time, so the update shows.
            string xml = FileBLL.GetTBProjectSummaryXmlPath();
            // The file's LastTime is set back to an old date so that the update's new time can be
            // seen.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace((string)list[1]["LastTime"], "2020年01月01日00:00:00"));
            Assert.True(bll.UpdateTBProjectSummary(a));
            list = JArray.Parse(bll.GetTBProjectSummaryJson());
            Assert.NotEqual("2020年01月01日00:00:00", (string)list[1]["LastTime"]);

            // A delete key is the project path, a form feed and the LastTime; it succeeds only
            // when both parts match, so the second call, given the wrong time, returns false and
            // deletes nothing.
            Assert.True(bll.DeleteTBProjectSummary(list[1]["ProjectPath"] + "\f" + list[1]["LastTime"]));
            Assert.False(bll.DeleteTBProjectSummary(list[0]["ProjectPath"] + "\f" + "2000年01月01日00:00:00"));
            Assert.Equal(new[] { "乙" }, JArray.Parse(bll.GetTBProjectSummaryJson()).Select(x => (string)x["ProjectName"]));
        }
    }

    [Fact]
    public void CA_certificate_without_a_key_asks_for_the_key() => Ui.Run(() =>
    {
        // This Env has no CA key, and this Bid opens no project.
        using (var env = new Env(caKey: false))
        using (var b = new Bid(env, project: false))
        {
            b.Click("btnGetCA_ItemClick");
            Assert.True(b.Dlg.Saw("请先插入加密锁！"), b.Dlg.All);
            // No "[FrmCA]" entry may be recorded, since the click must stop at the lock prompt.
            Assert.False(b.Dlg.Saw("[FrmCA]"));
        }
    });

    [Fact]
    public void Update_enterprise_data_is_refused_when_the_service_has_nothing_for_the_lock() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // Deleting the credit data file named after the lock number makes the lookup for this
            // lock find nothing.
            File.Delete(Path.Combine(Shared.CreditDataDir, env.LockNo + ".xml"));
            b.Click("bUpdateLock_ItemClick");
            Assert.True(b.Dlg.Saw("该加密锁没有招标服务类别的诚信库数据"), b.Dlg.All);
            Assert.Equal("", b.Value("投标人地址"));
        }
    });

    [Fact]
    public void Update_enterprise_data_with_another_lock_asks_first_and_stops_on_cancel() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            env.EnterpriseData();
            b.Set("加密锁锁号", "OTHER-LOCK");
            // The confirmation is answered with Cancel, so neither the new lock number nor the
            // address may be overwritten.
            b.Dlg.Answer = DialogResult.Cancel;
            b.Click("bUpdateLock_ItemClick");
            Assert.True(b.Dlg.Saw("当前加密锁与前一次获取诚信库的锁号不同，确定要重新获取吗？"), b.Dlg.All);
            Assert.Equal("OTHER-LOCK", b.Value("加密锁锁号"));
            Assert.Equal("", b.Value("投标人地址"));
        }
    });

    [Fact]
    public void Uploaded_image_becomes_a_pdf() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            string jpg = env.P("组织结构图.jpg");
            // A small 40×30 JPEG is queued as the file the upload dialog returns.
            using (var bmp = new System.Drawing.Bitmap(40, 30)) bmp.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
            b.Dlg.Files.Enqueue(jpg);
            b.Call("OnUpPDF", "监理项目管理部组织结构图.pdf");

            Assert.True(b.Dlg.Saw("上传成功！"), b.Dlg.All);
            var pdf = File.ReadAllBytes(b.Temp("BiaoShu1", "监理项目管理部组织结构图.pdf"));
            // The stored file must begin with the %PDF header, so the image was converted and not
            // copied as is.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
        }
    });

    [Fact]
    public void Tree_hides_the_price_table_of_the_other_type_and_the_consortium_agreement_unless_a_consortium() => Ui.Run(() =>
    {
        using (var env = new Env())
        using (var b = new Bid(env))
        {
            // The fixed-rate price table shows at first. After the consortium answer file is
            // loaded, the fixed-total table and the consortium agreement show instead.
            Assert.NotNull(b.Node("投标报价表（固定费率）"));
            Assert.Null(b.Node("投标报价表（固定总价）"));
            Assert.Null(b.Node("商务标文件"));
            Assert.Null(b.Node("联合体协议书"));
            b.Dlg.Files.Enqueue(env.AnswerFile(lianheti: "1"));
            b.Click("bDayi_ItemClick");
            Assert.Null(b.Node("投标报价表（固定费率）"));
            Assert.NotNull(b.Node("投标报价表（固定总价）"));
            Assert.NotNull(b.Node("联合体协议书"));
        }
    });
}
