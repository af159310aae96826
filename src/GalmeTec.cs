/*
 * Fills Word templates through Aspose.Words. A template is copied to the output path and opened,
 * and its "{name}" placeholders are replaced from two parallel ArrayLists, where the name at index
 * i pairs with the value at the same index. Tables are grown by cloning rows and filled from JSON
 * or DataTable data, and the result is saved over the copy. The bid and clarification builders
 * also fill a contract template or pick a contract file, then splice that file in at a
 * "[CONTRACTCONTENTREPLACE]" marker. Replacement callbacks take no arguments, so the text or path
 * they need goes through static fields set just before each Replace call.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Aspose.Words;
using Aspose.Words.Tables;
using ZBTools.BLL;

#endregion

namespace ZBTools
{
    /// <summary>
    /// Holds only static members and static state, so every caller shares m_ContractPath and
    /// m_ReplaceValue, and each value stays until the next assignment. Tables are addressed by
    /// their index among all tables of a document, so the order of tables in each template is part
    /// of what every method depends on.
    /// </summary>
    public class GalmeTec
    {
        #region 全局变量

        private static string m_PBXZPath = string.Empty; //评标须知文件路径
        /// <summary>
        /// Path of the Word file that InsertDocumentAtReplaceHandler loads for each marker match.
        /// GetZBDocFile and GetDYDocFile assign it right before the marker replacement, and it
        /// keeps its last value between calls.
        /// </summary>
        private static string m_ContractPath = string.Empty; //合同文件路径
        /// <summary>
        /// Text that ReplaceWithHtmlEvaluator and ReplaceWithHtmlBREvaluator insert. Those
        /// callbacks are built without constructor arguments, so SetReplaceWithNewLine and
        /// GetDYDocFile store the value here immediately before each Range.Replace that uses them.
        /// </summary>
        private static string m_ReplaceValue = string.Empty; //替换回调中使用的替换值

        #endregion

        /// <summary>
        /// 答疑说明文件生成函数
        /// </summary>
        /// <param name="strTempletPath">模板文件路径</param>
        /// <param name="strDestPath">结果文件路径</param>
        /// <param name="ArrName">传入的替换内容文件</param>
        /// <param name="ArrDYOldValue">修改前内容</param>
        /// <param name="ArrDYNewValue">修改后内容</param>
        /// <param name="ArrDocumentName">修改文件章节</param>
        /// <param name="ArrParaName">修改条款名称</param>
        /// <param name="strCusWordPath">自定义Word文件路径</param>
        public static string GetDYDescriptionFile(string strTempletPath, string strDestPath, ref ArrayList ArrName,
                                                  ref ArrayList ArrDYOldValue, ref ArrayList ArrDYNewValue,
                                                  ref ArrayList ArrDocumentName, ref ArrayList ArrParaName,
                                                  string strCusWordPath)
        {
            // Stays true unless the user cancels the empty-content prompt below, and it alone
            // decides whether any file is produced.
            bool bResult = true;
            // The prompt appears only when there are no entries and no existing custom Word file.
            // A null or empty strCusWordPath makes File.Exists return false, so zero entries with
            // no custom path always asks. If either condition fails, generation goes ahead without
            // asking.
            if (ArrName.Count < 1 && !File.Exists(strCusWordPath))
            {
                //答疑文件数量为空
                DialogResult dlg = MessageBox.Show("答疑说明文件没有内容，确认制作空白的答疑说明PDF文件吗？", "提示",
                                                   MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (DialogResult.OK == dlg)
                {
                    bResult = true;
                }
                else { bResult = false; }
            }
            // A cancelled prompt returns an empty string before the template is copied, so no
            // output file is created or overwritten.
            if (!bResult) return "";

            // The output folder is created when missing. These steps and the copy below sit
            // outside the try block, so a missing template or an unwritable folder raises an
            // exception to the caller instead of showing a message box.
            string oDir = Path.GetDirectoryName(strDestPath);
            if (!Directory.Exists(oDir)) Directory.CreateDirectory(oDir);
            // The template overwrites any existing output file. All later edits work on this copy,
            // and the template itself is only read.
            File.Copy(strTempletPath, strDestPath, true);
            Document doc = new Document(strDestPath);
            DocumentBuilder builder = new DocumentBuilder(doc);
            // The first table anywhere in the document (deep search, index 0) receives the rows.
            // AddDYDescriptionCell also addresses table 0, so both refer to the same table only
            // while no other table comes before it.
            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table) doc.GetChild(NodeType.Table, 0, true);
            try
            {
                // The five lists are read in parallel by index. ArrDYOldValue, ArrDYNewValue,
                // ArrDocumentName and ArrParaName must each hold at least ArrName.Count items, or
                // the indexer throws and the catch below reports it.
                for (int i = 0; i < ArrName.Count; i++)
                {
                    // j is both the row index and the printed number. Row 0 is left alone, so
                    // entry i goes into row i + 1; for example the third entry (i = 2) is written
                    // to row 3 and numbered "3".
                    int j = i + 1; 
                    string strName = ArrName[i].ToString();
                    // HTML break tags in the old and new texts are turned into "\n" by
                    // ReplaceBRToWriteLine before they reach the cell, because builder.Write
                    // writes tags as literal text.
                    string strDYOldValue = ReplaceBRToWriteLine(ArrDYOldValue[i].ToString());
                    string strDYNewValue = ReplaceBRToWriteLine(ArrDYNewValue[i].ToString());
                    //变更对象格式为[章节-条款名称]格式
                    string strDocumentParaName = string.Format("{0}\n{1}", ArrDocumentName[i].ToString(), ArrParaName[i].ToString());
                    // A row is appended before writing, so row j exists when AddDYDescriptionCell
                    // moves to it. AddTableRow clones the current last row with its formatting and
                    // empties its cells.
                    AddTableRow(table);
                    // Column 1 receives strName and column 2 the chapter-and-clause text, even
                    // though the parameter list names the chapter text first. Swapping these two
                    // arguments swaps the two columns.
                    AddDYDescriptionCell(builder, j, j.ToString(), strDocumentParaName, strName, strDYOldValue, strDYNewValue);
                }
                builder.MoveToDocumentEnd();
                //增加自定义Word文件
                if (!string.IsNullOrEmpty(strCusWordPath))
                {
                    // A custom path that points to no file is skipped without any message.
                    if(File.Exists(strCusWordPath))
                        doc.AppendDocument(new Document(strCusWordPath), ImportFormatMode.KeepSourceFormatting);//将Word合并到当前Word中
                }
                // The edited copy is saved over itself. The returned path is the only success
                // signal; an empty string means either cancellation or an error.
                doc.Save(strDestPath);
            }
            catch (Exception exp)
            {
                // Failures inside are shown to the user, and an empty string is returned as when
                // the user cancels.
                MessageBox.Show(exp.Message);
                return "";
            }
            return strDestPath;
        }

        /// <summary>
        /// 生成投标人的标书文件(Word格式)
        /// </summary>
        /// <param name="strProjectDir">报名抽取目录地址</param>
        /// <param name="strTempletPath">模板文件路径</param>
        /// <param name="strDestPath">结果文件路径</param>
        /// <param name="ArrName">传入的替换内容文件</param>
        /// <param name="ArrValue">传入的替换内容值</param>
        public static string GetZBDocFile(string strProjectDir, string strTempletPath, string strDestPath,
                                          ref ArrayList ArrName, ref ArrayList ArrValue)
        {
            // Both folders serve the contract template: it is read from beside the bid template,
            // and its filled copy is written beside the output file.
            string strSrcDir = Path.GetDirectoryName(strTempletPath); //模板文件目录
            string strDstDir = Path.GetDirectoryName(strDestPath); //目标文件目录

            // Any failure of the copy, whatever its cause, is rethrown as a plain Exception with a
            // fixed message, and the original exception is not kept.
            try
            {
                File.Copy(strTempletPath, strDestPath, true);
            }
            catch (Exception)
            {
                throw new Exception("模板文件不存在或者没有访问权限！");
            }

            // The contract check runs after the template has been copied, so on failure the output
            // path holds the unfilled template while the method returns an empty string.
            if (!CheckHasContractFile(ArrName, ArrValue, strProjectDir))
            {
                MessageBox.Show("未上传第四章合同自拟文本！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
            // Order matters here. Placeholders are replaced first, with bHasTable true so the
            // supplementary-items JSON also extends table 0. SetPFMethodToWord then fills the
            // scoring rows into table 1, and the contract is spliced in last, so nothing in the
            // spliced file is searched by the earlier replacements.
            Document aDoc = new Document(strDestPath);
            SetTempletReplace(aDoc, ArrName, ArrValue, true);
            SetPFMethodToWord(aDoc, ArrName, ArrValue);
            string strSrcContractTempletPath = string.Empty;
            string strDestContractTempletPath = string.Empty;
            // Only the exact value "0" selects the contract template. A missing item makes
            // GetBiaoShuValue return an empty string, which is unequal to "0", so it takes the
            // self-drafted branch just like "1".
            if (0 == GetBiaoShuValue("采用合同格式", ArrName, ArrValue).CompareTo("0")) //采用的是合同范本
            {
                strSrcContractTempletPath = Path.Combine(strSrcDir, "第四章合同范本.doc");
                strDestContractTempletPath = Path.Combine(strDstDir, "第四章合同范本.doc");
                // The contract template is filled from the same name/value lists without table
                // extension and saved beside the output. The method's return value is not needed,
                // because strDestContractTempletPath already holds the path.
                GetContactTempletFile(strSrcContractTempletPath, strDestContractTempletPath, ArrName, ArrValue);
            }
            else //采用投标人自拟的合同范本
            {
                #region 用于打印目录时，将合同文档独立提示出来便于观察
                // The self-drafted contract is taken as it is from the project folder's word
                // subfolder; no placeholders in it are replaced.
                strDestContractTempletPath = Path.Combine(strProjectDir, "word\\第四章合同条款及格式自拟.doc");
                #endregion
            }
            // Must be assigned before the Replace call below, because
            // InsertDocumentAtReplaceHandler reads this static field when each marker is found.
            m_ContractPath = strDestContractTempletPath;
            // The regex escapes the square brackets so the literal marker text is matched. For
            // each match the handler inserts the contract body after the marker's paragraph and
            // deletes that paragraph, so any other text sharing the paragraph is removed too.
            aDoc.Range.Replace(new Regex(@"\[CONTRACTCONTENTREPLACE\]"),
                               new InsertDocumentAtReplaceHandler(), false);

            aDoc.Save(strDestPath);
            return strDestPath;
        }
        /// <summary>
        /// 检查合同自拟文本模式下投标文件是否上传
        /// </summary>
        /// <param name="ArrName"></param>
        /// <param name="ArrValue"></param>
        /// <param name="strPrjDir"></param>
        /// <returns></returns>
        public static bool CheckHasContractFile(ArrayList ArrName, ArrayList ArrValue, string strPrjDir)
        {
            string strDestContractTempletPath = string.Empty;
            // Only the value "1" triggers the file check. For "0", an empty value or any other
            // value, the method returns true without looking at the disk; in the "1" case the
            // result is simply whether the self-drafted file exists under strPrjDir.
            if (0 == GetBiaoShuValue("采用合同格式", ArrName, ArrValue).CompareTo("1")) //采用的合同自拟文本模式
            {
                #region 用于打印目录时，将合同文档独立提示出来便于观察
                strDestContractTempletPath = Path.Combine(strPrjDir, "word\\第四章合同条款及格式自拟.doc");
                if (File.Exists(strDestContractTempletPath)) return true;
                else return false;
                #endregion
            }
            else return true;
        }

        /// <summary>
        /// 生成投标人的标书文件(Word格式)
        /// </summary>
        /// <param name="strTempletPath">模板文件路径</param>
        /// <param name="strDestPath">结果文件路径</param>
        /// <param name="ArrName">传入的替换内容文件</param>
        /// <param name="ArrValue">传入的替换内容值</param>
        public static string GetBZJFile(string strTempletPath, string strDestPath, ArrayList ArrName, ArrayList ArrValue)
        {
            // Copies, fills and saves over the copy with bHasTable false, so the
            // supplementary-items value is only replaced as text and no table is extended. Any
            // exception from the copy, load or save reaches the caller unchanged.
            File.Copy(strTempletPath, strDestPath, true);

            Document aDoc = new Document(strDestPath);
            SetTempletReplace(aDoc, ArrName, ArrValue, false);
            aDoc.Save(strDestPath);
            return strDestPath;
        }

        /// <summary>
        /// 获取合同范本参数
        /// </summary>
        /// <param name="strTempletPath"></param>
        /// <param name="strDestPath"></param>
        /// <param name="ArrName"></param>
        /// <param name="ArrValue"></param>
        /// <returns></returns>
        private static string GetContactTempletFile(string strTempletPath, string strDestPath, ArrayList ArrName,
                                                    ArrayList ArrValue)
        {
            // Follows the same steps as GetBZJFile: the contract template is copied over
            // strDestPath, filled from the bid's name/value lists without table extension, and
            // saved. Callers rely on the file at strDestPath rather than on the return value.
            File.Copy(strTempletPath, strDestPath, true);
            Document aDoc = new Document(strDestPath);
            SetTempletReplace(aDoc, ArrName, ArrValue, false);
            aDoc.Save(strDestPath);
            return strDestPath;
        } 

        /// <summary>
        /// 将doc文件插入合并文件指定位置中
        /// </summary>
        /// <param name="insertAfterNode">要插入位置节点</param>
        /// <param name="srcDoc">被合并的文件</param>
        private static void InsertDocument(Node insertAfterNode, Document srcDoc)
        {
            //验证插入的节点是有效的
            if (!insertAfterNode.NodeType.Equals(NodeType.Paragraph) & !insertAfterNode.NodeType.Equals(NodeType.Table))
                throw new ArgumentException("定义的插入节点有误！");

            //获取插入节点的父节点
            CompositeNode dstStory = insertAfterNode.ParentNode;

            //获取导入格式
            NodeImporter importer = new NodeImporter(srcDoc, insertAfterNode.Document, ImportFormatMode.KeepSourceFormatting);

            //开始遍历文件的每一节
            foreach (Section srcSection in srcDoc.Sections)
            {
                // Only the body children of each source section, its paragraphs and tables, are
                // imported with KeepSourceFormatting, so the source's headers, footers and page
                // setup are not carried over. An empty paragraph that ends a section is skipped.
                // Each imported node goes after the previously inserted one, keeping source order:
                // nodes A, B, C placed after paragraph P give P, A, B, C. The insert point must be
                // a paragraph or table, and the nodes land in that node's parent.
                foreach (Node srcNode in srcSection.Body)
                {
                    //跳过节末尾的空段落
                    if (srcNode.NodeType.Equals(NodeType.Paragraph) &&
                        ((Paragraph) srcNode).IsEndOfSection &&
                        !((Paragraph) srcNode).HasChildNodes)
                        continue;

                    //导入把文件每一节内容载入当前节点之下
                    Node newNode = importer.ImportNode(srcNode, true);

                    //插入到插入节点之后
                    dstStory.InsertAfter(newNode, insertAfterNode);

                    //更新插入位置的节点为该节点
                    insertAfterNode = newNode;
                }
            }
        }

        #region GetBiaoShuValue 通过标书名称项查询对应的数据列表中的对应的值

        /// <summary>
        /// 通过标书名称项查询对应的数据列表中的对应的值
        /// </summary>
        /// <param name="strItemName">标书名称项</param>
        /// <param name="ArrName">传入的替换内容文件</param>
        /// <param name="ArrValue">传入的替换内容值</param>
        /// <returns></returns>
        private static string GetBiaoShuValue(string strItemName, ArrayList ArrName, ArrayList ArrValue)
        {
            string BiaoShuValue = string.Empty;
            // Searches the parallel lists in order; the first matching name wins and later
            // duplicates are ignored. When no name matches, an empty string comes back, which
            // callers treat as an ordinary value rather than an error.
            for (int i = 0; i < ArrName.Count; i++)
            {
                // string.Compare with two arguments is case-sensitive and culture-sensitive.
                // ArrValue must have an item at every index that ArrName has, or the read below
                // throws.
                if (0 == string.Compare(strItemName, ArrName[i].ToString()))
                {
                    BiaoShuValue = ArrValue[i].ToString();
                    break;
                }
            }
            return BiaoShuValue;
        }
        #endregion

        /// <summary>
        /// 补充通知的答疑文件编制
        /// </summary>
        /// <param name="strProjectDir">报名抽取目录地址</param>
        /// <param name="strTempletPath">模板文件路径</param>
        /// <param name="strDestPath">结果文件路径</param>
        /// <param name="ArrName">传入的替换内容文件</param>
        /// <param name="ArrValue">传入的替换内容值</param>
        /// <param name="ArrDYName">替换文件中的项目名称</param>
        /// <param name="ArrDYOldValue">替换文件中的修改前项目内容</param>
        /// <param name="ArrDYNewValue">替换文件中的修改后项目内容</param>
        /// <param name="ArrDocumentName">替换文件中的修改文件章节</param>
        public static string GetDYDocFile(string strProjectDir, string strTempletPath, string strDestPath,
                                          ref ArrayList ArrName, ref ArrayList ArrValue, ref ArrayList ArrDYName,
                                          ref ArrayList ArrDYOldValue, ref ArrayList ArrDYNewValue,
                                          ref ArrayList ArrDocumentName)
        {
            // As in GetZBDocFile, the two folders locate the contract template source and its
            // filled copy.
            string strSrcDir = Path.GetDirectoryName(strTempletPath); //模板文件目录
            string strDstDir = Path.GetDirectoryName(strDestPath); //目标文件目录

            try
            {
                File.Copy(strTempletPath, strDestPath, true);
            }
            catch (Exception)
            {
                throw new Exception("模板文件不存在或者没有访问权限！");
            }
            // Checked after the copy, so a failed check leaves the unfilled template at
            // strDestPath and returns an empty string.
            if (!CheckHasContractFile(ArrName, ArrValue, strProjectDir))
            {
                MessageBox.Show("未上传第四章合同自拟文本！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
            Document aDoc = new Document(strDestPath);
            // Changed items are replaced before SetTempletReplace runs, so each listed placeholder
            // takes its new value in red. By the time the general lists are applied, those
            // placeholders are gone and their ordinary values are not written.
            for (int i = 0; i < ArrDYName.Count; i++)
            {
                // The name goes into a regular expression unescaped. In .NET a brace that does not
                // form a quantifier is literal, so "{name}" matches the text itself as long as the
                // name has no regex metacharacters such as a period or parenthesis.
                string strReplaceRegex = "{" + ArrDYName[i].ToString() + "}";
                string strReplaceValue = ArrDYNewValue[i].ToString();

                // Both deadline items are reformatted by GetChineseDate type 0 before insertion.
                // An empty value stays empty, and a value DateTime.Parse cannot read throws out of
                // this method.
                if (0 == strReplaceRegex.CompareTo("{投标人提出疑问或澄清的截止时间}"))
                {
                    strReplaceValue = GetChineseDate(strReplaceValue, 0);
                }
                if (0 == strReplaceRegex.CompareTo("{投标截止时间}"))
                {
                    strReplaceValue = GetChineseDate(strReplaceValue, 0);
                }
                // Stored in the shared field immediately before the Replace that reads it; each
                // loop pass overwrites the previous value.
                m_ReplaceValue = strReplaceValue;
                // Each match is turned into red HTML text by ReplaceWithHtmlEvaluator, and the
                // false argument makes the search run forward through the document.
                aDoc.Range.Replace(new Regex(strReplaceRegex), new ReplaceWithHtmlEvaluator(), false);
            }


            // The general placeholders and the scoring table are filled after the changed items,
            // with bHasTable true so the supplementary-items JSON also extends table 0.
            SetTempletReplace(aDoc, ArrName, ArrValue, true);
            SetPFMethodToWord(aDoc, ArrName, ArrValue);

            string strSrcContractTempletPath = string.Empty;
            string strDestContractTempletPath = string.Empty;
            // From here on the contract choice and splicing follow the same rules as GetZBDocFile:
            // only "0" selects the template copy, and anything else selects the self-drafted file.
            if (0 == GetBiaoShuValue("采用合同格式", ArrName, ArrValue).CompareTo("0")) //采用的是合同范本
            {
                strSrcContractTempletPath = Path.Combine(strSrcDir, "第四章合同范本.doc");
                strDestContractTempletPath = Path.Combine(strDstDir, "第四章合同范本.doc");
                GetContactTempletFile(strSrcContractTempletPath, strDestContractTempletPath, ArrName, ArrValue);
            }
            else //采用投标人自拟的合同范本
            {
                #region 用于打印目录时，将合同文档独立提示出来便于观察
                strDestContractTempletPath = Path.Combine(strProjectDir, "word\\第四章合同条款及格式自拟.doc");
                #endregion
            }

            // Set just before the marker replacement that reads it.
            m_ContractPath = strDestContractTempletPath;
            aDoc.Range.Replace(new Regex(@"\[CONTRACTCONTENTREPLACE\]"),
                               new InsertDocumentAtReplaceHandler(), false);
            aDoc.Save(strDestPath);
            return strDestPath;
        }

        #region SetTempletReplace 文档替换内容

        /// <summary>
        /// 文档替换内容
        /// </summary>
        /// <param name="adoc"></param>
        /// <param name="ArrName"></param>
        /// <param name="ArrValue"></param>
        /// <param name="bHasTable">第二章和第三章增加供投标人自行增加的其它替换内容自拟表格</param>
        public static void SetTempletReplace(Document adoc, ArrayList ArrName, ArrayList ArrValue, bool bHasTable)
        {
            // Processes the pairs in list order, wrapping each name in braces. Names listed below
            // go through the HTML callback so line breaks in the value survive; all others go
            // through a plain text replace.
            for (int i = 0; i < ArrName.Count; i++)
            {
                string strReplaceRegex = "{" + ArrName[i].ToString() + "}"; //替换的正则表达式
                string strReplaceValue = ArrValue[i].ToString(); //替换的文本
                // True only for the multi-line descriptive items matched below. The comparisons
                // are exact and case-sensitive, so a name spelled any other way falls through to
                // the plain replace.
                bool hasJoinRN = false; //是否关联换行符-\r\n
                if (0 == strReplaceRegex.CompareTo("{投标人资质条件业绩要求描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{联合体投标描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{踏勘现场描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{投标保证金形式描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{投标保证金具体描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理大纲是否采用暗标评审描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理大纲横向暗标评审编制要求}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{投标人参加开标会人员要求描述}"))
                {
                    hasJoinRN = true;
                }
                // The 第三章 variants are separate placeholders with their own names, so each must be
                // listed here on its own to keep its line breaks.
                if (0 == strReplaceRegex.CompareTo("{第三章联合体投标描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{评标基准价计算方法描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{第三章投标人资质条件业绩要求描述}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理任务大纲施工阶段的工程监理}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理任务大纲其他阶段的相关服务}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理任务大纲勘察阶段}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理任务大纲设计阶段}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理任务大纲保修阶段}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理任务大纲其他}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理规范}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{工程专业规范}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{技术规范内容}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理范围}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{监理其他阶段服务范围}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{第三章监理范围}"))
                {
                    hasJoinRN = true;
                }
                if (0 == strReplaceRegex.CompareTo("{第三章监理其他阶段服务范围}"))
                {
                    hasJoinRN = true;
                }
                // With bHasTable true, the supplementary-items value is read as JSON and appended
                // as rows to table 0 by SetPlusItemsToWord.
                if (bHasTable)
                {
                    if (0 == strReplaceRegex.CompareTo("{第二章需要补充的其他内容}"))
                    {
                        SetPlusItemsToWord(adoc, strReplaceValue);
                    }
                }
                // The two deadline items are rewritten by GetChineseDate type 0; for example hour
                // 9 and minute 5 end in "9时5分" with no zero padding. An empty value stays empty.
                if (0 == strReplaceRegex.CompareTo("{投标人提出疑问或澄清的截止时间}"))
                {
                    strReplaceValue = GetChineseDate(strReplaceValue, 0);
                }
                if (0 == strReplaceRegex.CompareTo("{投标截止时间}"))
                {
                    strReplaceValue = GetChineseDate(strReplaceValue, 0);
                }
                // Multi-line items: the value is stored in m_ReplaceValue and inserted as blue
                // HTML with its line breaks kept.
                if (hasJoinRN)
                {
                    SetReplaceWithNewLine(adoc, strReplaceRegex, strReplaceValue);
                }
                else
                {
                    // Plain replacement of the literal placeholder. The two false arguments make
                    // it case-insensitive and not limited to whole words.
                    adoc.Range.Replace(strReplaceRegex, strReplaceValue, false, false);
                }
            }
        }

        /// <summary>
        /// Word替换内容并保留换行
        /// </summary>
        /// <param name="adoc"></param>
        /// <param name="strReplaceRegex"></param>
        /// <param name="strReplaceValue"></param>
        private static void SetReplaceWithNewLine(Document adoc, string strReplaceRegex, string strReplaceValue)
        {
            // The value must be stored before Replace is called, because
            // ReplaceWithHtmlBREvaluator reads it from the static field at each match. Every match
            // in the document therefore gets this same value.
            m_ReplaceValue = strReplaceValue;
            // strReplaceRegex is used as a pattern, so the brace-wrapped name matches literally
            // only while the name contains no regex metacharacters.
            adoc.Range.Replace(new Regex(strReplaceRegex), new ReplaceWithHtmlBREvaluator(), false);
        }
        #endregion

        /// <summary>
        /// 增加自定义添加项
        /// </summary>
        /// <param name="aDoc"></param>
        /// <param name="strJson"></param>
        public static void SetPlusItemsToWord(Document aDoc, string strJson)
        {
            // Works on the first table of the document; the note row and item rows are appended at
            // its end.
            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table)aDoc.GetChild(NodeType.Table, 0, true);
            DocumentBuilder builder = new DocumentBuilder(aDoc);
            ZBBLL zbbll = new ZBBLL();
            // ZBBLL turns the JSON into a DataTable, and the loop below expects the columns Xh,
            // TKName and TKContent.
            DataTable dt = zbbll.GetMultiRowDataTableFromJson(strJson);
            //在表格末尾增加行
            int irow = table.Rows.Count;
            // irow was taken before this append, so it equals the index of the row just added: a
            // table with rows 0 to 9 gets the new row at index 10, and irow is 10.
            AddTableRow(table);
            // The note row reads as one wide cell: column 0 starts a horizontal merge (First) and
            // columns 1 and 2 continue it (Previous).
            AddTableCellText(builder, 0, irow, 0, "注：本表下列内容为招标人需要补充的其它内容，不做为评标依据和评标标准使用。", "",
                             ParagraphAlignment.Center, false, Color.Black, CellMerge.First);
            AddTableCellText(builder, 0, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous);
            AddTableCellText(builder, 0, irow, 2, "", "", ParagraphAlignment.Left, false, Color.Black, CellMerge.Previous);

            // Item rows start right after the note row. With no items the method stops here,
            // leaving only the note.
            irow = irow + 1;
            if (dt.Rows.Count < 1) return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each item appends a row cloned from the current last row, which for the first
                // item is the merged note row. Marking every cell First cancels the copied merge
                // so the three columns stand apart. Item i lands in row irow + i, e.g. rows 11 and
                // 12 for the first two items when the note sits in row 10.
                AddTableRow(table);
                AddTableCellText(builder, 0, irow + i, 0, dt.Rows[i]["Xh"].ToString(), "", ParagraphAlignment.Center, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 0, irow + i, 1, dt.Rows[i]["TKName"].ToString(), "", ParagraphAlignment.Center, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 0, irow + i, 2, dt.Rows[i]["TKContent"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First);
            }
        }

        /// <summary>
        /// 合同的主要条款替换
        /// </summary>
        public static void SetContractPayItemsToWord(Document aDoc, string strJson)
        {
            // Works on the second table in the document (index 1), whereas SetPlusItemsToWord uses
            // the first.
            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table)aDoc.GetChild(NodeType.Table, 1, true);
            DocumentBuilder builder = new DocumentBuilder(aDoc);
            ZBBLL zbbll = new ZBBLL();
            // The DataTable is expected to hold PayCount, PayTime, PayScale and PaySum columns.
            DataTable dtPayItem = zbbll.GetContractRowDataTableFromJson(strJson);
            int irow = table.Rows.Count;//记录最后一行的行数
            // New rows go in just above the last row: with six rows (0 to 5), curRow is 4, each
            // clone of row 4 is inserted at 5, and the old last row moves down.
            int curRow = irow - 2; //从倒数第二行之后往上插入新行
            // With no items nothing changes and the table keeps its template rows.
            if (dtPayItem.Rows.Count < 1) return;
            // Items are added from last to first, each at the same position curRow + 1, so each
            // insert pushes the previous ones down and the final order matches the DataTable. With
            // items A, B, C and curRow 4: C goes to 5, then B to 5 (C to 6), then A to 5, giving
            // A, B, C in rows 5 to 7.
            for (int i = dtPayItem.Rows.Count - 1; i > -1; i--)
            {
                AddTableRow(table, curRow);
                AddTableCellText(builder, 1, curRow + 1, 0, dtPayItem.Rows[i]["PayCount"].ToString(), "",
                                 ParagraphAlignment.Center, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 1, curRow + 1, 1, dtPayItem.Rows[i]["PayTime"].ToString(), "",
                                 ParagraphAlignment.Left, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 1, curRow + 1, 2, dtPayItem.Rows[i]["PayScale"].ToString(), "",
                                 ParagraphAlignment.Center, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 1, curRow + 1, 3, dtPayItem.Rows[i]["PaySum"].ToString(), "",
                                 ParagraphAlignment.Right, false, Color.Blue, CellMerge.First);
            }
        }

        /// <summary>
        /// 增加评分办法详细替换
        /// </summary>
        private static void SetPFMethodToWord(Document aDoc, ArrayList ArrName, ArrayList ArrValue)
        {
            // All scoring rows go into the second table of the document (index 1). Sections are
            // written in a fixed order, and each takes one row per item, with at least one row
            // even when its data is empty.
            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table)aDoc.GetChild(NodeType.Table, 1, true);
            DocumentBuilder builder = new DocumentBuilder(aDoc);
            ZBBLL zbbll = new ZBBLL();
            //技术部分评分标准
            string strJson = string.Empty;
            DataTable dt = new DataTable();
            // Each section's JSON comes from the name/value lists. A missing item yields an empty
            // string, which is handed to ZBBLL unchanged.
            strJson = GetBiaoShuValue("评分标准监理方案评分标准", ArrName, ArrValue);
            dt = zbbll.GetJLFASelectDataTableFromJson(strJson);
            //以表格的末尾行做标准，该行固化在固定格式表格中
            int irow = table.Rows.Count - 1;
            string strPsys = "";
            string strPsbz = "";
            if (dt.Rows.Count > 0)
            {
                strPsys = dt.Rows[0]["Psys"].ToString();
                // Standard and description are joined with "<br />", which AddTableCellText splits
                // into separate paragraphs in column 4.
                strPsbz = string.Format("{0}<br />{1}", dt.Rows[0]["Psbz"].ToString(), dt.Rows[0]["PingFenDescription"].ToString());
            }
            // First row of the technical section: columns 0 and 1 begin vertical merges holding
            // the number and title, column 2 is merged horizontally into column 1, and columns 3
            // and 4 hold the first item.
            AddTableCellText(builder, 1, irow, 0, "2.2.3", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 1, "技术部分评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Left, false, Color.Black, CellMerge.Previous, CellMerge.First);
            AddTableCellText(builder, 1, irow, 3, strPsys, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            // Further items start at index 1 because data row 0 was written above. Each appends a
            // row and marks columns 0 to 2 as vertical Previous, so the number and title span the
            // whole section. With three items the section takes rows 4, 5 and 6 of a five-row
            // table.
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                AddTableRow(table);
                irow = irow + 1;
                AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 3, dt.Rows[i]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, irow, 4, string.Format("{0}<br />{1}", dt.Rows[i]["Psbz"].ToString(), dt.Rows[i]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }

            //项目人员配备综合素质评分标准
            strJson = string.Empty;
            dt = new DataTable();
            strPsys = "";
            strPsbz = "";
            // The personnel section continues the 2.2.3 merges in columns 0 and 1 (vertical
            // Previous), so it sits under the same number and title as the technical section.
            strJson = GetBiaoShuValue("评分标准项目人员配备综合素质评分标准", ArrName, ArrValue);
            dt = zbbll.GetJLFASelectDataTableFromJson(strJson);
            if (dt.Rows.Count > 0)
            {
                strPsys = dt.Rows[0]["Psys"].ToString();
                strPsbz = string.Format("{0}<br />{1}", dt.Rows[0]["Psbz"].ToString(), dt.Rows[0]["PingFenDescription"].ToString());
            }
            // One row is appended for this section even when dt is empty, leaving its item cells
            // blank.
            AddTableRow(table);
            irow = irow + 1;
            AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.First);
            AddTableCellText(builder, 1, irow, 3, strPsys, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                AddTableRow(table);
                irow = irow + 1;
                AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 3, dt.Rows[i]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, irow, 4, string.Format("{0}<br />{1}", dt.Rows[i]["Psbz"].ToString(), dt.Rows[i]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }

            //商务部分评分标准
            //企业业绩评分标准
            strJson = GetBiaoShuValue("评分标准企业业绩评分标准", ArrName, ArrValue);
            // The commercial sections read their JSON with GetDataTableFromJson, whereas the two
            // technical sections above use GetJLFASelectDataTableFromJson.
            dt = zbbll.GetDataTableFromJson(strJson);
            strPsys = "";
            strPsbz = "";
            if (dt.Rows.Count > 0)
            {
                strPsys = dt.Rows[0]["Psys"].ToString();
                strPsbz = string.Format("{0}<br />{1}", dt.Rows[0]["Psbz"].ToString(), dt.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(table);
            irow = irow + 1;
            // The 2.2.4 row starts new vertical merges in columns 0 and 1, and the following
            // commercial sections continue them with Previous.
            AddTableCellText(builder, 1, irow, 0, "2.2.4", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 1, "商务部分评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 3, strPsys, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                AddTableRow(table);
                irow = irow + 1;
                AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 3, dt.Rows[i]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, irow, 4, string.Format("{0}<br />{1}", dt.Rows[i]["Psbz"].ToString(), dt.Rows[i]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }

            //总监业绩评分标准
            strJson = GetBiaoShuValue("评分标准总监业绩评分标准", ArrName, ArrValue);
            dt = zbbll.GetDataTableFromJson(strJson);
            strPsys = "";
            strPsbz = "";
            if (dt.Rows.Count > 0)
            {
                strPsys = dt.Rows[0]["Psys"].ToString();
                strPsbz = string.Format("{0}<br />{1}", dt.Rows[0]["Psbz"].ToString(), dt.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(table);
            irow = irow + 1;
            AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 3, strPsys, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                AddTableRow(table);
                irow = irow + 1;
                AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 3, dt.Rows[i]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, irow, 4, string.Format("{0}<br />{1}", dt.Rows[i]["Psbz"].ToString(), dt.Rows[i]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }
           
            //监理机构人员（总监）评分标准
            strJson = GetBiaoShuValue("评分标准监理机构人员总监评分标准", ArrName, ArrValue);
            dt = zbbll.GetDataTableFromJson(strJson);
            strPsys = "";
            strPsbz = "";
            if (dt.Rows.Count > 0)
            {
                strPsys = dt.Rows[0]["Psys"].ToString();
                strPsbz = string.Format("{0}<br />{1}", dt.Rows[0]["Psbz"].ToString(), dt.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(table);
            irow = irow + 1;
            AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 3, strPsys, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                AddTableRow(table);
                irow = irow + 1;
                AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 3, dt.Rows[i]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, irow, 4, string.Format("{0}<br />{1}", dt.Rows[i]["Psbz"].ToString(), dt.Rows[i]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }
            //监理机构人员（总监代表）评分标准
            strJson = GetBiaoShuValue("评分标准监理机构人员总监代表评分标准", ArrName, ArrValue);
            dt = zbbll.GetDataTableFromJson(strJson);
            strPsys = "";
            strPsbz = "";
            if (dt.Rows.Count > 0)
            {
                strPsys = dt.Rows[0]["Psys"].ToString();
                strPsbz = string.Format("{0}<br />{1}", dt.Rows[0]["Psbz"].ToString(), dt.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(table);
            irow = irow + 1;
            AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 3, strPsys, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                AddTableRow(table);
                irow = irow + 1;
                AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 3, dt.Rows[i]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, irow, 4, string.Format("{0}<br />{1}", dt.Rows[i]["Psbz"].ToString(), dt.Rows[i]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }          
            //监理机构人员（其他人员）评分标准
            strJson = GetBiaoShuValue("评分标准监理机构人员其他人员评分标准", ArrName, ArrValue);
            dt = zbbll.GetDataTableFromJson(strJson);
            strPsys = "";
            strPsbz = "";
            if (dt.Rows.Count > 0)
            {
                strPsys = dt.Rows[0]["Psys"].ToString();
                strPsbz = string.Format("{0}<br />{1}", dt.Rows[0]["Psbz"].ToString(), dt.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(table);
            irow = irow + 1;
            AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 3, strPsys, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                AddTableRow(table);
                irow = irow + 1;
                AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
                AddTableCellText(builder, 1, irow, 3, dt.Rows[i]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, irow, 4, string.Format("{0}<br />{1}", dt.Rows[i]["Psbz"].ToString(), dt.Rows[i]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }
          
            //投标报价评分标准
            strPsbz = "";
            // Both numbers in the price rule come from the name/value lists: values "1" and "0.5"
            // give a deduction of 1 point per 1% above the base price and 0.5 per 1% below. A
            // missing value leaves a blank where its number would be.
            strPsbz = string.Format("投标报价等于评标基准价的得满分；偏离评标基准价的，投标报价每高于评标基准价1%扣{0}分，投标报价每低于评标基准价1%扣{1}分，偏离不足1%的，用插入法计算。", GetBiaoShuValue("评分标准投标报价高于基准价扣分标准", ArrName, ArrValue), GetBiaoShuValue("评分标准投标报价低于基准价扣分标准", ArrName, ArrValue));
            AddTableRow(table);
            irow = irow + 1;
            AddTableCellText(builder, 1, irow, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
            // This row has no data item: column 3 holds the section label in black and column 4
            // the rule text in blue.
            AddTableCellText(builder, 1, irow, 3, "投标报价评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);

            //多个标段同时招标定标描述没有进行评分，添加到了表2.24中
            strPsbz = "";
            // The multi-lot award text becomes its own 2.2.5 entry, with column 4 merged
            // horizontally into column 3 so the text spans both.
            strPsbz = GetBiaoShuValue("多个标段同时招标定标描述", ArrName, ArrValue);
            AddTableRow(table);
            irow = irow + 1;
            AddTableCellText(builder, 1, irow, 0, "2.2.5", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 1, "多个标段同时招标的定标", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 2, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous, CellMerge.Previous);
            AddTableCellText(builder, 1, irow, 3, strPsbz, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, irow, 4, "", "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.Previous, CellMerge.First);
        }

        #region GetPBMehtod 生成评标办法 评标办法现在已不包含在模板中
        /// <summary>
        /// 生成评标办法
        /// </summary>
        /// <param name="strTempletPath"></param>
        /// <param name="strDestPath"></param>
        /// <param name="ArrName"></param>
        /// <param name="ArrValue"></param>
        /// <returns></returns>
        public static string GetPBMehtod(string strTempletPath, string strDestPath, ref ArrayList ArrName,
                                         ref ArrayList ArrValue)
        {
            ZBBLL zbbll = new ZBBLL();
            DataTable dtResult = new DataTable();
            // ZBBLL builds the detail rows from the lists passed by reference. Rows are later
            // picked by their TYPE column and read through PSYS and PSBZ.
            dtResult = zbbll.GetXXPSDetail(ref ArrName, ref ArrValue);
            File.Copy(strTempletPath, strDestPath, true);
            Document aDoc = new Document(strDestPath);
            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table) aDoc.GetChild(NodeType.Table, 0, true);
            DocumentBuilder builder = new DocumentBuilder(aDoc);
            // Row 24 of the first table is the prototype for the first group. The index arithmetic
            // below requires the four prototype rows to be consecutive, at rows 24 to 27 of the
            // template.
            int nCurRow = 24; //从当前表格第24行开始操作
            int nCurRow1 = nCurRow;
            // Each prototype is held by reference so it can be removed at the end, however many
            // rows were inserted around it.
            Aspose.Words.Tables.Row currow = table.Rows[nCurRow];
            DataRow[] drs = dtResult.Select("TYPE='业绩评分'");
            // Each item clones the prototype with its content and formatting and inserts it after
            // the previous clone: with the prototype at 24 and two items, the clones go to rows 25
            // and 26.
            foreach (DataRow dr in drs)
            {
                Aspose.Words.Tables.Row cloneRow = (Aspose.Words.Tables.Row) currow.Clone(true);
                nCurRow++;
                table.Rows.Insert(nCurRow, cloneRow);
                AddPBMethodCell(builder, nCurRow, dr["PSYS"].ToString(), dr["PSBZ"].ToString());
            }

            // After k clones the original row 25 has moved to 25 + k, and nCurRow lands exactly
            // there, on the next group's prototype. With no items in the group this is row 25
            // itself.
            nCurRow++;
            int nCurRow2 = nCurRow;
            Aspose.Words.Tables.Row currow2 = table.Rows[nCurRow];
            drs = dtResult.Select("TYPE='财务状况评分'");
            foreach (DataRow dr in drs)
            {
                Aspose.Words.Tables.Row cloneRow = (Aspose.Words.Tables.Row) currow2.Clone(true);
                nCurRow++;
                table.Rows.Insert(nCurRow, cloneRow);
                AddPBMethodCell(builder, nCurRow, dr["PSYS"].ToString(), dr["PSBZ"].ToString());
            }

            nCurRow++;
            int nCurRow3 = nCurRow;
            Aspose.Words.Tables.Row currow3 = table.Rows[nCurRow];
            drs = dtResult.Select("TYPE='信誉评分'");
            foreach (DataRow dr in drs)
            {
                Aspose.Words.Tables.Row cloneRow = (Aspose.Words.Tables.Row) currow3.Clone(true);
                nCurRow++;
                table.Rows.Insert(nCurRow, cloneRow);
                AddPBMethodCell(builder, nCurRow, dr["PSYS"].ToString(), dr["PSBZ"].ToString());
            }

            nCurRow++;
            int nCurRow4 = nCurRow;
            Aspose.Words.Tables.Row currow4 = table.Rows[nCurRow];
            drs = dtResult.Select("TYPE='服务评分'");
            foreach (DataRow dr in drs)
            {
                Aspose.Words.Tables.Row cloneRow = (Aspose.Words.Tables.Row) currow4.Clone(true);
                nCurRow++;
                table.Rows.Insert(nCurRow, cloneRow);
                AddPBMethodCell(builder, nCurRow, dr["PSYS"].ToString(), dr["PSBZ"].ToString());
            }

            // The first clone of each group (prototype index + 1) gets VerticalMerge First in
            // column 2, and for the last group also in column 1. This replaces the Previous set by
            // AddPBMethodCell, so each group begins its own merged block. It must run before the
            // removals below, which shift row indices.
            builder.MoveToCell(0, nCurRow1 + 1, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;
            builder.MoveToCell(0, nCurRow2 + 1, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;
            builder.MoveToCell(0, nCurRow3 + 1, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;
            builder.MoveToCell(0, nCurRow4 + 1, 1, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;
            builder.MoveToCell(0, nCurRow4 + 1, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;

            // Prototypes are removed by reference, so the index shifts after each removal do not
            // matter.
            table.Rows.Remove(currow);
            table.Rows.Remove(currow2);
            table.Rows.Remove(currow3);
            table.Rows.Remove(currow4);
            string strYJPrice = string.Empty;
            string strYJXY = string.Empty;
            // Unlike GetBiaoShuValue, this loop does not stop at the first match, so when a name
            // appears twice the last value wins.
            for (int i = 0; i < ArrName.Count; i++)
            {
                if (ArrName[i].ToString() == "详细评审报价评分") strYJPrice = ArrValue[i].ToString();
                if (ArrName[i].ToString() == "详细评审招标文件响应评分") strYJXY = ArrValue[i].ToString();
            }
            // The response-score placeholder below is filled from the item named 详细评审招标文件响应评分, not
            // from an item with the placeholder's own name.
            aDoc.Range.Replace("{详细评审报价评分}", strYJPrice, false, false);
            aDoc.Range.Replace("{详细评审响应性评分}", strYJXY, false, false);
            aDoc.Save(strDestPath);
            return strDestPath;
        }


        /// <summary>
        /// 添加评标办法表格内容
        /// </summary>
        /// <param name="builder">word操作cells收集类</param>
        /// <param name="nIndex">行号</param>
        /// <param name="strpsys">评审因素</param>
        /// <param name="strpsbz">评分标准</param>
        private static void AddPBMethodCell(DocumentBuilder builder, int nIndex, string strpsys, string strpsbz)
        {
            // Columns 1 and 2 are merged with the row above (Previous), and the two text columns
            // are written top-aligned, left-aligned and blue. The builder keeps these formats
            // after the call, so later writes through it inherit them unless they set their own.
            // The cursor sits at character 0, so the text goes in front of anything the cloned
            // cell already holds.
            builder.MoveToCell(0, nIndex, 1, 0);
            builder.CellFormat.VerticalMerge = CellMerge.Previous;
            builder.MoveToCell(0, nIndex, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.Previous;
            builder.MoveToCell(0, nIndex, 3, 0);
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Font.Color = Color.Blue;
            builder.Write(strpsys);
            builder.MoveToCell(0, nIndex, 4, 0);
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Font.Color = Color.Blue;
            builder.Write(strpsbz);
        }
        #endregion

        /// <summary>
        /// 增加答疑内容表格
        /// </summary>
        /// <param name="builder"></param>
        private static void AddDYDescriptionCell(DocumentBuilder builder, int nIndex, string strxh, string strchapname, string strarrname, string stroldvalue,
                                                string strnewvalue)
        {
            // Writes one answer row of table 0: the number centred in column 0, then the item
            // name, chapter and clause, old text and new text left-aligned in columns 1 to 4.
            // nIndex must be an existing row, so the caller appends it first.
            builder.MoveToCell(0, nIndex, 0, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
            builder.Write(strxh);
            builder.MoveToCell(0, nIndex, 1, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Write(strarrname);
            builder.MoveToCell(0, nIndex, 2, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Write(strchapname);
            builder.MoveToCell(0, nIndex, 3, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Write(stroldvalue);
            builder.MoveToCell(0, nIndex, 4, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Write(strnewvalue);
        }

        #region GetChineseDate 生成中文日期

        /// <summary>
        /// 获取中文日期
        /// </summary>
        /// <param name="strdate">yyyy-MM-dd HH:mm:ss格式的日期</param>
        /// <param name="type">0-年月日时分 1-年月日 2-年月日时分秒</param>
        /// <returns></returns>
        public static string GetChineseDate(string strdate, int type)
        {
            string strResult = string.Empty;
            // A null or empty input returns an empty string instead of throwing.
            if (string.IsNullOrEmpty(strdate)) return strResult;
            // DateTime.Parse uses the current culture and throws FormatException for text it
            // cannot read.
            DateTime dt = DateTime.Parse(strdate);
            switch (type)
            {
                    // Type 0 prints year, month, day, hour and minute without zero padding; for
                    // example month 3, hour 9 and minute 5 give "3月" and "9时5分".
                    case 0:
                    strResult = string.Format("{0}年{1}月{2}日{3}时{4}分", dt.Year.ToString(), dt.Month.ToString(),
                                               dt.Day.ToString(), dt.Hour.ToString(), dt.Minute.ToString());
                    break;
                    // Type 1 keeps only year, month and day in the same unpadded form.
                    case 1:
                    strResult = string.Format("{0}年{1}月{2}日", dt.Year.ToString(), dt.Month.ToString(), dt.Day.ToString());
                    break;
                    // Type 2 uses a custom format with zero padding, 24-hour time, seconds and a
                    // space before the hour. Any other type value returns an empty string.
                    case 2:
                    strResult = dt.ToString("yyyy年MM月dd日 HH时mm分ss秒");
                    break;
            }
            return strResult;
        }
        #endregion

        /// <summary>
        /// 自建系统投标文件转换
        /// </summary>
        /// <param name="strSrcWord">要转换的Word范本</param>
        /// <param name="strDstWord">转换后保存的Word文件名</param>
        /// <param name="ArrName"></param>
        /// <param name="ArrValue"></param>
        public static void GetTBFile(string strSrcWord, string strDstWord, ref ArrayList ArrName, ref ArrayList ArrValue)
        {
            #region 解析数据

            //build the data source for the mail merge
            Dictionary<string, string> d = new Dictionary<string, string>();
            // Names become brace-wrapped keys. The indexer overwrites, so a repeated name keeps
            // its last value instead of throwing.
            for (int i = 0; i < ArrName.Count; i++)
            {
                d["{" + ArrName[i].ToString() + "}"] = ArrValue[i].ToString();
            }

            #endregion

            try
            {
                #region 文档数据替换

                // The source document is opened directly and never saved back; results go only to
                // strDstWord.
                Document doc = new Document(strSrcWord); //要转换到的Word文档
                DocumentBuilder builder = new DocumentBuilder(doc);
                // Keys are visited in Dictionary enumeration order, which the type does not
                // specify.
                foreach (string key in d.Keys)
                {
                    // A failure for one key is shown in a message box, and the loop continues with
                    // the next key.
                    try
                    {
                         // A table is rebuilt only when the source path contains that table's name
                         // and the key matches it. IndexOf > 0 means a path that begins with that
                         // name does not count.
                         if ((strSrcWord.IndexOf("监理机构人员表") > 0 && key == "{监理人员表}")
                            || (strSrcWord.IndexOf("完税证明表") > 0 && key == "{完税证明表}")
                            || (strSrcWord.IndexOf("业绩资料表") > 0 && key == "{业绩资料表}")
                            || (strSrcWord.IndexOf("信誉资料表") > 0 && key == "{获奖情况表}")
                            || (strSrcWord.IndexOf("拟投入的监理设施与设备表") > 0 && key == "{拟投入的设施与设备表}")
                            || (strSrcWord.IndexOf("资质证明表") > 0 && key == "{资质证明表}")
                            || (strSrcWord.IndexOf("其他证明文件表") > 0 && key == "{其他证明文件表}")
                            || (strSrcWord.IndexOf("供应商认为需要提供的其他资格证明文件和商务资料") > 0 && key == "{供应商认为需要提供的其他资格证明文件和商务资料表}")
                            || (strSrcWord.IndexOf("供应商根据编制投标文件需要提供的其他相关文件") > 0 && key == "{供应商根据编制投标文件需要提供的其他相关文件表}")
                            || (strSrcWord.IndexOf("投标函及投标函附录") > 0 && key == "{投标函附录表}")
                            || (strSrcWord.IndexOf("投标人对合同的保留意见") > 0 && key == "{合同保留意见表}")
                            )
                        {
                            //需要重写表格的情况
                            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 0, true);
                            // Rows are appended to the first table of the document and numbered
                            // from 1, since defaultRowIndex is 0.
                            WordTableAddRows(builder, table, key, d[key], 0, 0);
                            //信誉资料表在同一的word中添加了新的表格
                            if (strSrcWord.IndexOf("信誉资料表") > 0 && key == "{获奖情况表}")
                            {
                                // The second table receives {信誉情况表}. If that key is absent, the
                                // indexer throws and the inner catch reports it.
                                table = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 1, true);
                                WordTableAddRows(builder, table, "{信誉情况表}", d["{信誉情况表}"], 1, 0);
                            }
                            // break ends the loop over keys. Once one of these tables is rebuilt,
                            // no further key is processed for this document, including plain
                            // placeholder replacements.
                            break;//修改break时间，解决了监理机构人员表和信誉资料表不能同时转换的问题
                        }
                        // These tables are rebuilt the same way, but continue lets the remaining
                        // keys still be processed.
                        if ((strSrcWord.IndexOf("商务条款偏离表") > 0 && key == "{商务条款偏离表}")
                            || (strSrcWord.IndexOf("技术条款偏离表") > 0 && key == "{技术条款偏离表}")
                            || (strSrcWord.IndexOf("开标一览表") > 0 && key == "{开标一览表}")
                            || (strSrcWord.IndexOf("分项报价表") > 0 && key == "{分项报价表}"))
                        {
                            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 0, true);
                            WordTableAddRows(builder, table, key, d[key], 0, 0);
                            continue;
                        }

                        // Keys that carry table or other structured data are never text-replaced
                        // into the document here.
                        if (key == "{监理人员表}" || key == "{业绩资料表}" || key == "{获奖情况表}" || key == "{信誉情况表}" || key == "{拟投入的设施与设备表}"
                            || key == "{投标人基本情况表}" || key == "{招标人公钥}" || key == "{招标基本信息}" || key == "{加密锁信息}")
                        {
                            continue;
                        }

                        // The key is used as a regex pattern, so "{name}" matches literally only
                        // while the name holds no regex metacharacters. The value is inserted as
                        // plain text.
                        Regex regex = new Regex(key);
                        doc.Range.Replace(regex, d[key]);
                    }
                    catch (Exception exp)
                    {
                        MessageBox.Show(@"转换Word出错！" + exp.Message);
                    }
                }
                // An existing destination is deleted before saving, and a failure in either step
                // is caught by the outer handler and shown.
                if (File.Exists(strDstWord)) File.Delete(strDstWord);
                doc.Save(strDstWord);
                #endregion
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// 动态增加与文档数量一样多的WORD文档
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="builder"></param>
        /// <param name="afterTableIndex">从第几个表格开始克隆</param>
        /// <param name="key"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static int AddNewWordTable(Document doc, DocumentBuilder builder, int afterTableIndex, string key, string json)
        {
            //克隆表格要求表格式一样的，每个克隆的表格之间插入分页符
            int nResult = 0;
            // Null or empty JSON is treated as an empty array.
            if (string.IsNullOrEmpty(json)) json = "[]";
            // The array is wrapped so that DeserializeXmlNode gives one root element with a
            // TotalRows child per array item, each property becoming a child element:
            // [{"isSelect":true,"Age":"40"}] becomes
            // <root><TotalRows><isSelect>true</isSelect><Age>40</Age></TotalRows></root>.
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xd = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xd.DocumentElement;
            if (root == null) return nResult;
            // Counts only entries whose isSelect text is exactly "true"; this count decides how
            // many tables are cloned.
            XmlNodeList nodelist = root.SelectNodes("TotalRows/isSelect[text()='true']");
            if (nodelist == null) return nResult;
            int nStartIndex = 0;
            // With afterTableIndex 1 the existing table takes the first entry, so one clone fewer
            // is made. Three selected entries give two clones for index 1 but three for any other
            // index.
            if (afterTableIndex == 1)
            {
                nStartIndex = 1;
            }
            for (int i = nStartIndex; i < nodelist.Count; i++)
            {
                // The source table is fetched by the same index on every pass, so each clone and
                // its paragraph go directly after it, with the empty paragraph between the source
                // and that clone. After two passes the order is source, paragraph, clone,
                // paragraph, clone.
                Aspose.Words.Tables.Table copyTableNode = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, afterTableIndex, true);
                Aspose.Words.Tables.Table copyTableforInsert = (Aspose.Words.Tables.Table)copyTableNode.Clone(true);
                copyTableNode.ParentNode.InsertAfter(copyTableforInsert, copyTableNode);
                Paragraph addParagraph = new Paragraph(doc);
                copyTableNode.ParentNode.InsertAfter(addParagraph, copyTableNode);
                builder.MoveTo(addParagraph);
                // The page break goes into the new paragraph, so each clone starts on a new page.
                builder.InsertBreak(BreakType.PageBreak);
                // Counts clones; this is the return value, not the number of entries written.
                nResult++;
            }



            // All entries are read again here, selected or not; unselected ones are filtered out
            // in the writing loop.
            nodelist = root.SelectNodes("TotalRows");
            if (nodelist == null) return nResult;
            //对监理人员表解析，项目负责人应该排在第一列
            List<XmlNode> listNode = new List<XmlNode>();
            foreach (XmlNode node in nodelist)
            {
                // For the staff table, entries with isZongjian "true" move to the front. Several
                // such entries end up in reverse order because each is inserted at 0, e.g. B
                // (yes), C, D (yes) becomes D, B, C.
                if (key == "{监理人员表}")
                {
                    //监理人员的判断标准为：是否是总监反而不是职务分类
                    if (GetSingleNodeText(node, "isZongjian") == "true") //先行加载总监
                    {
                        listNode.Insert(0, node);
                    }
                    else
                    {
                        listNode.Add(node);
                    }
                }
                else
                {
                    listNode.Add(node);
                }
            }

            // x is the index of the table to write, raised before each selected entry. With
            // afterTableIndex 0 or 1 the first entry goes to table 1, and with afterTableIndex 3
            // it goes to table 4.
            int x = 0;
            if (afterTableIndex == 1)
            {
                x = 0;
            }
            else
            {
                x = afterTableIndex;
            }
            foreach (XmlNode node in listNode)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    x++;
                    #region switch (key)
                    // Only these two keys write text. For any other key the clones are made and
                    // left unchanged.
                    switch (key)
                    {
                        //业绩资料
                        case "{业绩资料表}":
                            // Each entry fills column 1 of rows 0 to 11 in its own table, one
                            // field per row.
                            AddTableCellText(builder, x, 0, 1, GetSingleNodeText(node, "BiaoDuanName"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 1, 1, GetSingleNodeText(node, "xiangmuArea"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 2, 1, GetSingleNodeText(node, "JianSheDanWeiName"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 3, 1, GetSingleNodeText(node, "fabaorenAddress"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 4, 1, GetSingleNodeText(node, "fabaorenPhone"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 5, 1, GetSingleNodeText(node, "TouziGuimo"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 6, 1, GetSingleNodeText(node, "KaiJungongDT"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 7, 1, GetSingleNodeText(node, "MainWork"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 8, 1, GetSingleNodeText(node, "xmQA"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 9, 1, GetSingleNodeText(node, "PName"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 10, 1, GetSingleNodeText(node, "XiangmuMiaoshu"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 11, 1, GetSingleNodeText(node, "XiangmuRemark"), "",
                                             ParagraphAlignment.Left, false);
                            break;
                        //拟用于本标段的监理人员
                        case "{监理人员表}":
                            // The staff form places several fields on each row: columns 1, 3 and 5
                            // of rows 1 and 2. The name is linked to its hyperlink when one is
                            // given.
                            AddTableCellText(builder, x, 0, 1, GetSingleNodeText(node, "ZJGangwei"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 1, 1, GetSingleNodeText(node, "PeopleName"),
                                             GetSingleNodeText(node, "hyperlink"), ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 1, 3, GetSingleNodeText(node, "ZJSex"), "", ParagraphAlignment.Left,
                                             false);
                            AddTableCellText(builder, x, 1, 5, GetSingleNodeText(node, "Age"), "", ParagraphAlignment.Left,
                                             false);
                            AddTableCellText(builder, x, 2, 1, GetSingleNodeText(node, "ZhiCheng"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 2, 3, GetSingleNodeText(node, "ZhuceZhuanye"), "",
                                             ParagraphAlignment.Left, false);
                            AddTableCellText(builder, x, 2, 5, GetSingleNodeText(node, "StudyZy"), "", ParagraphAlignment.Left,
                                             false);
                            // Certificate lists come from GetZhenghsu as lines joined with "<br
                            // />", which AddTableCellText splits into paragraphs.
                            AddTableCellText(builder, x, 3, 1, GetZhenghsu(node, "JLZigeZS"), "", ParagraphAlignment.Left,
                                             false);
                            AddTableCellText(builder, x, 4, 1, GetZhenghsu(node, "QTZhiYeInFo"), "", ParagraphAlignment.Left,
                                             false);
                            AddTableCellText(builder, x, 5, 1, GetZhenghsu(node, "GangweiZS"), "", ParagraphAlignment.Left,
                                             false);
                            break;
                    }
                    #endregion
                }

            }
            // Returns the number of cloned tables.
            return nResult;
        }

        /// <summary>
        /// 动态增加表格
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="table"></param>
        /// <param name="key"></param>
        /// <param name="json"></param>
        /// <param name="tableIndex">文档中表格的索引</param>
        /// <param name="defaultRowIndex">未插入行前的行数</param>
        public static int WordTableAddRows(DocumentBuilder builder, Aspose.Words.Tables.Table table, string key, string json, int tableIndex, int defaultRowIndex)
        {
            #region  监理人员的排序问题
            // Empty, "null" or "[]" data returns 0 and leaves the table as it is.
            if (string.IsNullOrEmpty(json) || json == "null" || json == "[]") return 0;
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xd = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xd.DocumentElement;
            if (root == null) return 0;
            XmlNodeList nodelist = root.SelectNodes("TotalRows");
            if (nodelist == null) return 0;
            // irow is the row to write and x the printed number; both are raised before each row,
            // so with defaultRowIndex 0 the first entry goes to row 1 numbered "1". AddTableRow
            // always appends at the table's end, so the two agree only when the table has
            // defaultRowIndex + 1 rows before the first append.
            int irow = defaultRowIndex;
            int x = irow; //计序号
            //新增计数
            if (key == "{投标函附录表}" || key == "{合同保留意见表}")
            {
                // For these two keys both counters start at 3, so the first entry goes to row 4
                // and is numbered "4". This matches the appended row when the table starts with
                // four rows.
                x = irow = 3;  //将序号计数初始为3，这样可以重置到第4行生成
            }

            //对监理人员表解析，项目负责人应该排在第一列
            List<XmlNode> listNode = new List<XmlNode>();
            // Staff entries marked isZongjian "true" are moved to the front, as in
            // AddNewWordTable.
            foreach (XmlNode node in nodelist)
            {
                if (key == "{监理人员表}")
                {
                    //监理人员的判断标准为：是否是总监反而不是职务分类
                    if (GetSingleNodeText(node, "isZongjian") == "true")//先行加载总监
                    {
                        listNode.Insert(0, node);
                    }
                    else
                    {
                        listNode.Add(node);
                    }
                }
                else
                {
                    listNode.Add(node);
                }
            }

            foreach (XmlNode node in listNode)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                // Unselected entries add no row and do not move the numbering. The bid-appendix and
                // contract-reservation entries get their one row from the switch further down.
                if (strIsSelect != null && strIsSelect == "true" && key != "{投标函附录表}" && key != "{合同保留意见表}")
                {
                    x++;
                    irow++;
                    //增加表格的行 
                    AddTableRow(table);
                    // Column 0 receives the running number, written blue and centred by
                    // AddTableCellText.
                    AddTableCellText(builder, tableIndex, irow, 0, x.ToString());
                    // A missing hyperlink yields "", which makes the cell plain text, and each key
                    // links exactly one column. A key with no case below gets a row holding only
                    // the number.
                    string strHyperLinkUrl = GetSingleNodeText(node, "hyperlink");
                    //以key名称方式决定是添加单行或多行
                    #region switch (key)

                    switch (key)
                    {
                            //拟用于本标段的监理人员
                        case "{监理人员表}":

                            AddTableCellText(builder, tableIndex, irow, 1, GetSingleNodeText(node, "PeopleName"),
                                             strHyperLinkUrl);
                            AddTableCellText(builder, tableIndex, irow, 2, GetSingleNodeText(node, "ZJGangwei"));
                            AddTableCellText(builder, tableIndex, irow, 3, GetSingleNodeText(node, "Age"));
                            AddTableCellText(builder, tableIndex, irow, 4, GetSingleNodeText(node, "Xueli"));
                            AddTableCellText(builder, tableIndex, irow, 5, GetSingleNodeText(node, "ZhuceZhuanye"));  //注册专业
                            AddTableCellText(builder, tableIndex, irow, 6, GetSingleNodeText(node, "ZhiCheng"));//技术职称
                            AddTableCellText(builder, tableIndex, irow, 7, GetSingleNodeText(node, "ZyZsNameAndNO"));  //注册证书
                            AddTableCellText(builder, tableIndex, irow, 8, GetSingleNodeText(node, "JlServiceStep"));//服务阶段
                            break;
                        case "{业绩资料表}":
                            AddTableCellText(builder, tableIndex, irow, 1, GetSingleNodeText(node, "BiaoDuanName"),
                                             strHyperLinkUrl);
                            AddTableCellText(builder, tableIndex, irow, 2, GetSingleNodeText(node, "YezhuInfo"));
                            AddTableCellText(builder, tableIndex, irow, 3, GetSingleNodeText(node, "KaiJungongDT"));
                            AddTableCellText(builder, tableIndex, irow, 4, GetSingleNodeText(node, "PName"));
                            AddTableCellText(builder, tableIndex, irow, 5, GetSingleNodeText(node, "GongchengInfo"));
                            AddTableCellText(builder, tableIndex, irow, 6, GetSingleNodeText(node, "HetongMoney"));
                            break;
                        case "{获奖情况表}":
                            // Column 1 shows the award level text from GetAwardGrade, and the
                            // award date is shortened to year, month and day.
                            AddTableCellText(builder, tableIndex, irow, 1,
                                             GetAwardGrade(GetSingleNodeText(node, "AwardGrade")));
                            AddTableCellText(builder, tableIndex, irow, 2, GetSingleNodeText(node, "AwardName"),
                                             strHyperLinkUrl);
                            AddTableCellText(builder, tableIndex, irow, 3, GetSingleNodeText(node, "AwardProject"));
                            AddTableCellText(builder, tableIndex, irow, 4, GetSingleNodeText(node, "AwardDepartment"));
                            AddTableCellText(builder, tableIndex, irow, 5,
                                             GetChineseDate(GetSingleNodeText(node, "AwardDate"), 1)); //获奖时间
                            AddTableCellText(builder, tableIndex, irow, 6, GetSingleNodeText(node, "WenJianNo"));
                            AddTableCellText(builder, tableIndex, irow, 7, GetSingleNodeText(node, "remark"));
                            break;
                        case "{信誉情况表}":
                            AddTableCellText(builder, tableIndex, irow, 1, GetSingleNodeText(node, "AwardName"),
                                             strHyperLinkUrl);
                            AddTableCellText(builder, tableIndex, irow, 2, GetSingleNodeText(node, "AwardDepartment"));
                            AddTableCellText(builder, tableIndex, irow, 3,
                                             GetChineseDate(GetSingleNodeText(node, "AwardDate"), 1));
                            AddTableCellText(builder, tableIndex, irow, 4, GetSingleNodeText(node, "remark"));
                            break;
                        case "{财务情况表}":
                            AddTableCellText(builder, tableIndex, irow, 1, GetSingleNodeText(node, "MaterialName"),
                                             strHyperLinkUrl);
                            AddTableCellText(builder, tableIndex, irow, 2, GetSingleNodeText(node, "CWYear"));
                            AddTableCellText(builder, tableIndex, irow, 3, GetSingleNodeText(node, "ShenJiDanWeiName"));
                            AddTableCellText(builder, tableIndex, irow, 4, GetSingleNodeText(node, "remark"));
                            break;
                        case "{拟投入的设施与设备表}":
                            AddTableCellText(builder, tableIndex, irow, 1, GetSingleNodeText(node, "EquipName"),
                                             strHyperLinkUrl);
                            AddTableCellText(builder, tableIndex, irow, 2, GetSingleNodeText(node, "EquipGuiGe"));
                            AddTableCellText(builder, tableIndex, irow, 3, GetSingleNodeText(node, "Amount"));
                            AddTableCellText(builder, tableIndex, irow, 4, GetSingleNodeText(node, "remark"));
                            break;
                        case "{资质证明表}":
                            // Certificate rows carry no hyperlink, and the deadline is written as
                            // a date only.
                            AddTableCellText(builder, tableIndex, irow, 1, GetSingleNodeText(node, "ZhengShuNo"));
                            AddTableCellText(builder, tableIndex, irow, 2, GetSingleNodeText(node, "ShowZY"));
                            AddTableCellText(builder, tableIndex, irow, 3,
                                             GetChineseDate(GetSingleNodeText(node, "DeadlineDate"), 1));
                            break;
                    }

                    #endregion
                }
                // These two keys add a row for every entry, selected or not, with the clause name
                // and content left-aligned in columns 1 and 2.
                switch (key)
                {
                    case "{投标函附录表}":
                    case "{合同保留意见表}":
                        x++;
                        irow++;
                        //增加表格的行 
                        AddTableRow(table);
                        AddTableCellText(builder, tableIndex, irow, 0, x.ToString());
                        AddTableCellText(builder, tableIndex, irow, 1, GetSingleNodeText(node, "TKName"), "",
                                         ParagraphAlignment.Left, false);
                        AddTableCellText(builder, tableIndex, irow, 2, GetSingleNodeText(node, "TKContents"), "",
                                         ParagraphAlignment.Left, false);
                        break;
                }
            }
            // Returns the index of the last row written, or the start value when nothing was
            // written: three selected entries with defaultRowIndex 0 return 3.
            return irow;
            #endregion
        }

        /// <summary>
        /// 复制表格的行
        /// </summary>
        /// <param name="table"></param>
        private static void AddTableRow(Aspose.Words.Tables.Table table)
        {
            // Appends after the last row, so the new row copies the last row's formatting,
            // including any merge flags.
            AddTableRow(table, table.Rows.Count - 1);
        }

        private static void AddTableRow(Aspose.Words.Tables.Table table, int rowIndex)
        {
            // The deep clone keeps cell widths, borders and merge settings. The cells are then
            // emptied completely, so the caller writes into them afterwards. With rows 0 to 4 and
            // rowIndex 4, the clone is inserted at 5.
            Aspose.Words.Tables.Row cloneRow = (Aspose.Words.Tables.Row)table.Rows[rowIndex].Clone(true);
            foreach (Aspose.Words.Tables.Cell c in cloneRow.Cells)
            {
                c.RemoveAllChildren();
            }
            table.Rows.Insert(rowIndex + 1, cloneRow);
        }
        /// <summary>
        /// 更新数据-普通数据类型
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="tableIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="cellText"></param>
        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText)
        {
            // Shortest form: no link, centred, not bold.
            AddTableCellText(builder, tableIndex, rowIndex, columnIndex, cellText, "", ParagraphAlignment.Center, false);
        }

        /// <summary>
        /// 更新数据-超链接类型
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="tableIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="cellText"></param>
        /// <param name="cellUrl"></param>
        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl)
        {
            // Adds a hyperlink target; an empty cellUrl gives plain text.
            AddTableCellText(builder, tableIndex, rowIndex, columnIndex, cellText, cellUrl, ParagraphAlignment.Center, false);
        }

        /// <summary>
        /// 更新数据-自动加粗类型
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="tableIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="cellText"></param>
        /// <param name="cellUrl"></param>
        /// <param name="isBold"></param>
        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl, bool isBold)
        {
            // Adds bold control while staying centred.
            AddTableCellText(builder, tableIndex, rowIndex, columnIndex, cellText, cellUrl, ParagraphAlignment.Center, isBold);
        }

        /// <summary>
        /// 更新数据-对齐方式类型
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="tableIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="cellText"></param>
        /// <param name="cellUrl"></param>
        /// <param name="align"></param>
        /// <param name="isBold"></param>
        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl, ParagraphAlignment align, bool isBold)
        {
            // Each call looks the table up by its index among all tables in the document, nested
            // ones included, and the row and column must already exist.
            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table)builder.Document.GetChild(NodeType.Table, tableIndex, true);
            //消除单元格原有内容
            table.Rows[rowIndex].Cells[columnIndex].RemoveAllChildren();
            //移动到进行操作的单元格索引中
            builder.MoveToCell(tableIndex, rowIndex, columnIndex, 0);
            // Text colour is always blue in this form, and every format set here stays on the
            // builder after the call returns.
            builder.Font.Color = Color.Blue;
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
            builder.ParagraphFormat.Alignment = align;
            builder.Font.Bold = isBold;
            if (!string.IsNullOrEmpty(cellUrl))
            {
                //格式化为超链接文字
                builder.Font.Underline = Underline.Single;
                // The link is underlined only while it is inserted. The false argument marks
                // cellUrl as an external address rather than a bookmark name.
                builder.InsertHyperlink(cellText, cellUrl, false);
                builder.Font.Underline = Underline.None;
            }
            else
            {
                //将添加的数据中的换行转为带有<br />的字符传，然后再解析写入
                if (cellText.Contains("<br />"))
                {
                    // Only the exact "<br />" spelling splits, and empty pieces are dropped, so
                    // "a<br /><br />b" gives two lines. Writeln ends every piece with a paragraph
                    // break, which leaves an empty paragraph at the bottom of the cell.
                    string[] strRowValues = cellText.Split(new string[] { "<br />" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string strRowValue in strRowValues)
                    {
                        builder.Writeln(strRowValue);
                    }
                }
                else
                {
                    // Text without the tag is written in one piece.
                    builder.Write(cellText);
                }
            }

        }

        /// <summary>
        /// 更新数据-字符颜色类型
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="tableIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="cellText"></param>
        /// <param name="cellUrl"></param>
        /// <param name="align"></param>
        /// <param name="isBold"></param>
        /// <param name="fontColor"></param>
        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl, ParagraphAlignment align, bool isBold, Color fontColor, CellMerge cHorizontalMerge)
        {
            // Same steps as the form above, plus a horizontal merge flag for the cell, the 宋体 font
            // name and a caller-chosen colour.
            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table)builder.Document.GetChild(NodeType.Table, tableIndex, true);
            //消除单元格原有内容
            table.Rows[rowIndex].Cells[columnIndex].RemoveAllChildren();
            //移动到进行操作的单元格索引中
            builder.MoveToCell(tableIndex, rowIndex, columnIndex, 0);
            // The merge flag is set right after moving to the cell, so it applies to that cell.
            builder.CellFormat.HorizontalMerge = cHorizontalMerge;
            builder.Font.Name = "宋体";
            builder.Font.Color = fontColor;
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
            builder.ParagraphFormat.Alignment = align;
            builder.Font.Bold = isBold;
            if (!string.IsNullOrEmpty(cellUrl))
            {
                //格式化为超链接文字
                builder.Font.Underline = Underline.Single;
                builder.InsertHyperlink(cellText, cellUrl, false);
                builder.Font.Underline = Underline.None;
            }
            else
            {
                //将添加的数据中的换行转为带有<br />的字符传，然后再解析写入
                if (cellText.Contains("<br />"))
                {
                    string[] strRowValues = cellText.Split(new string[] { "<br />" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string strRowValue in strRowValues)
                    {
                        builder.Writeln(strRowValue);
                    }
                }
                else
                {
                    builder.Write(cellText);
                }
            }

        }

        /// <summary>
        /// 更新数据-字符颜色类型
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="tableIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="cellText"></param>
        /// <param name="cellUrl"></param>
        /// <param name="align"></param>
        /// <param name="isBold"></param>
        /// <param name="fontColor"></param>
        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl, ParagraphAlignment align, bool isBold, Color fontColor, CellMerge cHorizontalMerge, CellMerge cVerticalMerge)
        {
            // Adds a vertical merge flag, which the scoring tables use to let number and title
            // cells span several rows.
            Aspose.Words.Tables.Table table = (Aspose.Words.Tables.Table)builder.Document.GetChild(NodeType.Table, tableIndex, true);
            //消除单元格原有内容
            table.Rows[rowIndex].Cells[columnIndex].RemoveAllChildren();
            //移动到进行操作的单元格索引中
            builder.MoveToCell(tableIndex, rowIndex, columnIndex, 0);
            builder.CellFormat.VerticalMerge = cVerticalMerge;
            builder.CellFormat.HorizontalMerge = cHorizontalMerge;
            builder.Font.Name = "宋体";
            builder.Font.Color = fontColor;
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
            builder.ParagraphFormat.Alignment = align;
            builder.Font.Bold = isBold;
            if (!string.IsNullOrEmpty(cellUrl))
            {
                //格式化为超链接文字
                builder.Font.Underline = Underline.Single;
                builder.InsertHyperlink(cellText, cellUrl, false);
                builder.Font.Underline = Underline.None;
            }
            else
            {
                //将添加的数据中的换行转为带有<br />的字符传，然后再解析写入
                if (cellText.Contains("<br />"))
                {
                    string[] strRowValues = cellText.Split(new string[] { "<br />" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string strRowValue in strRowValues)
                    {
                        builder.Writeln(strRowValue);
                    }
                }
                else
                {
                    builder.Write(cellText);
                }
            }

        }
        /// <summary>
        /// 获得荣誉证书的级别
        /// </summary>
        /// <param name="strType"></param>
        /// <returns></returns>
        private static string GetAwardGrade(string strType)
        {
            string strResult = "";
            // Codes "1", "2", "4" and "6" map to level labels. Any other value, including an empty
            // string, is returned unchanged, so "3" stays "3".
            switch (strType)
            {
                    case "1":
                    strResult = "国家级";
                    break;
                    case "2":
                    strResult = "省部级";
                    break;
                    case "4":
                    strResult = "地市级";
                    break;
                    case "6":
                    strResult = "其他";
                    break;
                    default:
                    strResult = strType;
                    break;
            }
            return strResult;

        }

        /// <summary>
        /// 读取数据节点属性
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private static string GetZizhiLevelContents(string json)
        {
            string strResult = "";
            // Uses the same JSON-to-XML wrapping as AddNewWordTable; an empty input gives an empty
            // result.
            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xd = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xd.DocumentElement;
            if (root == null) return strResult;
            XmlNodeList nodelist = root.SelectNodes("TotalRows");
            if (nodelist == null) return strResult;
            // nIndex starts at -1, so the first selected entry gets no leading "<br />" and each
            // later one does.
            int nIndex = -1;
            foreach (XmlNode node in nodelist)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    nIndex++;
                    if (nIndex > 0)
                    {
                        strResult = strResult + "<br />";
                    }
                    // Each entry reads 主项 when IsMain is "1" and 增项 otherwise, followed by the
                    // code in full-width parentheses and the ShowZY text: IsMain "1", ZiZhiCode
                    // "A1" and ShowZY "S" give "主项（A1）S".
                    strResult = strResult + (GetSingleNodeText(node, "IsMain") == "1" ? "主项" : "增项");
                    strResult = strResult + "（" + GetSingleNodeText(node, "ZiZhiCode") + "）";
                    strResult = strResult + GetSingleNodeText(node, "ShowZY");
                }
            }

            return strResult;
        }
        /// <summary>
        /// 取出证书的名称和证书编号
        /// </summary>
        /// <param name="node"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string GetZhenghsu(XmlNode node, string type)
        {
            string strResult = "";
            // Each array item under the given property becomes a repeated child element of that
            // name, so SelectNodes returns one node per certificate.
            XmlNodeList zigeList = node.SelectNodes(type);
            if (zigeList == null || zigeList.Count == 0) return strResult;
            foreach (XmlNode node1 in zigeList)
            {
                try
                {
                    // Only entries with isSelect "true" are listed, joined by "<br />".
                    string strIsSelect = GetSingleNodeText(node1, "isSelect");
                    if (strIsSelect != null && strIsSelect == "true")
                    {
                        if (strResult != "") strResult = strResult + "<br />";
                        // Supervisor certificates use ZhengName, and all other types use ShowZy
                        // with a lowercase y. XML names are case-sensitive, so that is a different
                        // element from ShowZY.
                        if (type == "JLZigeZS")
                        {  //如果是取监理资格证的话，则和其他证不一样，用对应字段
                            strResult = strResult + GetSingleNodeText(node1, "ZhengName");
                        }
                        else
                        {
                             strResult = strResult + GetSingleNodeText(node1, "ShowZy");
                        }
                        // Each entry ends with its number in full-width parentheses, e.g.
                        // "N（123）". A failure inside one entry is ignored, and the loop moves on.
                        strResult = strResult + "（" + GetSingleNodeText(node1, "ZhengNO") + "）";
                    }
                }
                catch (Exception)
                {
                }
            }
            return strResult;
        }

        /// <summary>
        /// 获取节点值
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        private static string GetSingleNodeText(XmlNode parentNode, string xpath)
        {
            // Evaluates a relative XPath under the entry. A missing element gives "" rather than
            // null, and InnerText joins the text of all descendants.
            XmlNode node = parentNode.SelectSingleNode(xpath);
            if (node == null) return "";
            return node.InnerText;
        }

        /// <summary>
        /// 换行转换
        /// </summary>
        /// <param name="strTxt"></param>
        /// <returns></returns>
        private static string ReplaceBRToWriteLine(string strTxt)
        {
            // Four spellings are turned into "\n" one after another, and other forms such as
            // "<BR/>" are left as they are. For example, "a<br/>b<BR>c" becomes "a\nb\nc".
            if (strTxt.Contains("<BR>")) strTxt = strTxt.Replace("<BR>", "\n");
            if (strTxt.Contains("<br>")) strTxt = strTxt.Replace("<br>", "\n");
            if (strTxt.Contains("<br/>")) strTxt = strTxt.Replace("<br/>", "\n");
            if (strTxt.Contains("<br />")) strTxt = strTxt.Replace("<br />", "\n");
            return strTxt;
        }

        /// <summary>
        /// 文档转换接口，将10kb左右的Word先行转换一次，从9秒转到5秒
        /// </summary>
        /// <param name="strPath"></param>
        public static bool InitAsposePDFChange(string strPath)
        {
            // Converts a fixed file, initPDFChange.doc in the given folder, into initPDFChange.pdf
            // beside it. Returns false without converting when the folder argument is empty or the
            // file is missing, and otherwise returns what PDFHelper.MSWord2PDF reports.
            if (string.IsNullOrEmpty(strPath)) return false;
            string strWord = Path.Combine(strPath,"initPDFChange.doc");
            string strPDF = Path.Combine(strPath,"initPDFChange.pdf");
            if (!File.Exists(strWord)) return false;
            return PDFHelper.MSWord2PDF(strWord, strPDF);
        }

        #region 替换内容时插入文件

        /// <summary>
        /// 在替换内容时插入合同文件
        /// </summary>
        private class InsertDocumentAtReplaceHandler : IReplacingCallback
        {
            /// <summary>
            /// The contract file is loaded again for each match from the shared m_ContractPath, so
            /// a missing file makes the Document constructor throw out of Range.Replace. The
            /// match's parent is cast to Paragraph, so the marker must sit directly in a paragraph.
            /// </summary>
            public ReplaceAction Replacing(ReplacingArgs e)
            {
                //加载要代入的Word文件
                Document attachDoc = new Document(m_ContractPath);
                //获得当前段落
                Paragraph paragraph = (Paragraph)e.MatchNode.ParentNode;
                //插入文件
                InsertDocument(paragraph, attachDoc);
                //移除用于定位的文本
                paragraph.Remove();
                // The paragraph holding the marker has already been removed, so Skip tells
                // Aspose.Words not to replace the matched text itself.
                return ReplaceAction.Skip;
            }
        }

        /// <summary>
        /// word中替换内容及表格换行(基础方法)
        /// </summary>
        private class ReplaceWithHtmlEvaluator : IReplacingCallback
        {
            public ReplaceAction Replacing(ReplacingArgs e)
            {
                // A builder on the match's document is placed at the first matched node, so the
                // HTML is inserted there, ahead of the matched text.
                DocumentBuilder builder = new DocumentBuilder((Document)e.MatchNode.Document);
                builder.MoveTo(e.MatchNode);
                // The callback runs once per match and encodes the shared static value for this
                // match only, so every copy of a placeholder gets the same text.
                builder.InsertHtml(string.Format("<font color='red'>{0}</font>", HttpUtility.HtmlEncode(m_ReplaceValue)));
                //删除匹配节点中的文本
                e.Replacement = "";
                // The empty replacement removes the placeholder text, leaving only the inserted
                // HTML. The value is HTML-encoded, so characters such as "<" appear as typed, and
                // unlike ReplaceWithHtmlBREvaluator no line-break conversion is done.
                return ReplaceAction.Replace;
            }
        }

        /// <summary>
        /// word中替换内容及表格换行
        /// </summary>
        private class ReplaceWithHtmlBREvaluator : IReplacingCallback
        {
            public ReplaceAction Replacing(ReplacingArgs e)
            {
                DocumentBuilder builder = new DocumentBuilder((Document)e.MatchNode.Document);
                builder.MoveTo(e.MatchNode);
                // Encoding happens before the break tags are added, so the tags themselves are not
                // escaped while any markup in the value is.
                string strValue = HttpUtility.HtmlEncode(m_ReplaceValue);
                // "\r\n" is replaced before "\n" so a Windows line end yields one break: "a\r\nb"
                // becomes "a<br />b" with no carriage return left over.
                strValue = strValue.Replace("\r\n", "<br />");
                strValue = strValue.Replace("\n", "<br />");
                // "&#xA;" is the encoded form of a line feed in the incoming text. It is also
                // turned into a line break.
                strValue = strValue.Replace("&#xA;", "<br />");
                // Inserted in blue, whereas ReplaceWithHtmlEvaluator uses red for changed items.
                builder.InsertHtml(string.Format("<font color='blue'>{0}</font>", strValue));
                //删除匹配节点中的文本
                e.Replacement = "";
                // Removes the matched placeholder in the same way as ReplaceWithHtmlEvaluator.
                return ReplaceAction.Replace;
            }
        }
        #endregion
    }
}
