/*
 * Builds the working data for a tender-document editor from a flat settings store made of two
 * parallel lists, where the name at index i pairs with the value at index i. BindZBFileTree,
 * generateZBXML and GetXXPSDetail each copy the caller's lists into the instance before any
 * lookup, and the private builders read settings only through GetBiaoShuValue, so one of those
 * entry points must run first. generateZBXML also stores g_nDYType, which the tender-file list
 * reads later in the same call. The XML is assembled top down: project attributes, numbered
 * bid-information items, the evaluation method with its check sections, scoring items taken from
 * JSON grid settings, and the list of tender files. The other members keep a project summary XML
 * file (list as JSON, add, update, delete), turn JSON grids and query strings into tables and
 * collections, and check settings, appending each problem to five parallel result lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using System.Data;
using XmlTools;
using ZBTools.Model;

namespace ZBTools.BLL
{
    /// <summary>
    /// Holds the settings lists and g_nDYType between calls, so the builders are not given the
    /// lists as arguments and one instance reflects whichever entry point loaded it last; two
    /// overlapping generations on one instance would share the same lists.
    /// </summary>
    class ZBBLL
    {
        bool g_IsContainsBill = false;

        bool g_IsZHPG = false;

        //答疑状态
        int g_nDYType = 0;

        /// <summary>
        /// Setting names, kept in the caller's order; the value for g_ArrName[i] is g_ArrValue[i],
        /// so both lists must stay the same length and order for lookups to pair correctly.
        /// </summary>
        private ArrayList g_ArrName = new ArrayList();
        /// <summary>
        /// Setting values parallel to g_ArrName; entries are converted with ToString when read, so
        /// any object type works as long as it is not null.
        /// </summary>
        private ArrayList g_ArrValue = new ArrayList();

        /// <summary>
        /// 取得标朔的键值
        /// </summary>
        /// <param name="strItemName"></param>
        /// <returns></returns>
        private string GetBiaoShuValue(string strItemName)
        {
            // An unknown name yields the empty string, and callers depend on it: "".CompareTo("0")
            // is not 0, so an absent flag takes the same branch as any value other than "0", while
            // a test against "1" treats it as off.
            string strReturn = string.Empty;

            for (int i = 0; i < this.g_ArrName.Count; i++)
            {
                // string.Compare without options is case-sensitive and culture-aware; the loop
                // stops at the first equal name, so when a name appears twice the earlier value
                // wins.
                if (0 == string.Compare(strItemName, this.g_ArrName[i].ToString()))
                {
                    // ToString is called on the stored value, so a null entry at a matching index
                    // throws NullReferenceException instead of yielding an empty string, and a
                    // value list shorter than the name list throws ArgumentOutOfRangeException.
                    strReturn = this.g_ArrValue[i].ToString();
                    break;
                }
            }

            return strReturn;
        }

        /// <summary>
        /// 绑定章节树
        /// </summary>
        /// <param name="zbTree"></param>
        public void BindZBFileTree(TreeView zbTree, ref ArrayList ArrName, ref ArrayList ArrValue, int nDYType)
        {
            // The caller's lists are copied, not kept, so later edits to them are not seen until
            // the next load; this method does not write to ArrName or ArrValue despite the ref.
            this.g_ArrName.Clear();
            this.g_ArrValue.Clear();

            // AddRange keeps the caller's order, which is what keeps index i of the name list
            // paired with index i of the value list.
            this.g_ArrName.AddRange(ArrName);
            this.g_ArrValue.AddRange(ArrValue);

            //生成XML
            string strZBXmlPath = FileBLL.GetZBXmlTemplatePath();

            XmlDataDocument doc = new XmlDataDocument();
            // Load throws if the template path does not exist or the file is not well-formed XML;
            // at that point the tree is still untouched, though the settings lists already hold
            // the new values.
            doc.Load(strZBXmlPath);

            // The template root must be lantenia; only direct group children of filetree become
            // top-level nodes.
            XmlNodeList nodes = doc.SelectNodes("lantenia/filetree/group");

            // With no group nodes the method returns before Clear, so the tree keeps whatever
            // nodes it had from an earlier bind.
            if (null == nodes || 0 == nodes.Count)
            {
                return;
            }

            // The tree is rebuilt from scratch on every successful bind, so any selection or
            // expansion the user made is lost.
            zbTree.Nodes.Clear();

            //遍历节点
            TreeNode preNode = null;

            // bAdd is reset at the top of each group so that a hidden group does not hide the
            // groups after it.
            bool bAdd = true;

            // Groups are visited in template order, and that order becomes the order of the
            // top-level nodes.
            foreach (XmlNode xn in nodes)
            {
                bAdd = true;

                // A group without a name attribute, or with an empty one, is skipped entirely and
                // does not become preNode, so it does not affect the same-name check below.
                if (null == xn.Attributes["name"])
                {
                    continue;
                }

                if (String.IsNullOrEmpty(xn.Attributes["name"].Value))
                {
                    continue;
                }

                // A group whose name equals the previously built group's name is ignored together
                // with its children, so of consecutive same-name groups only the first appears;
                // same-name groups separated by another name both appear. preNode is replaced even
                // for a group that is then hidden, so a following group with that name is ignored
                // as well.
                if (null == preNode || preNode.Text != xn.Attributes["name"].Value)
                {
                    // Image index 2 is shown normally and 3 when the node is selected; both refer
                    // to the image list the TreeView is given elsewhere.
                    preNode = new TreeNode(xn.Attributes["name"].Value, 2, 3);

                    // The url attribute becomes Name, which SetSelectNode matches against page
                    // URLs; a group without url keeps an empty Name and can never be selected that
                    // way.
                    if (null != xn.Attributes["url"])
                        preNode.Name = xn.Attributes["url"].Value;

                    // The bookmark attribute is stored in Tag; a group without it leaves Tag null.
                    if (null != xn.Attributes["bookmark"])
                        preNode.Tag = xn.Attributes["bookmark"].Value;

                    preNode.Expand();

                    // The deposit group is hidden only when the setting is exactly "0"; an absent
                    // setting leaves it shown.
                    if (preNode.Text == "保证金委托书")
                    {
                        if (GetBiaoShuValue("投标保证金是否委托代收代退") == "0")//不进行委托代收代退处理
                            bAdd = false;
                    }

                    // The 答疑 group is shown for nDYType 1 and above; 0 or a negative value hides
                    // it.
                    if (preNode.Text == "答疑说明文件")
                    {
                        if (nDYType < 1)
                            bAdd = false;
                    }

                    // Children are built before the add decision, so a hidden group still costs a
                    // full recursive pass over its subtree.
                    this.BindNodeFromXML(preNode, xn.ChildNodes);

                    if (bAdd)
                        zbTree.Nodes.Add(preNode);
                }
            }

            // TabStop is cleared after each rebuild, so the tree is passed over when focus moves
            // with the Tab key.
            zbTree.TabStop = false;
        }

        /// <summary>
        /// 绑定子章节树
        /// </summary>
        /// <param name="tn"></param>
        /// <param name="xnlst"></param>
        private void BindNodeFromXML(TreeNode tn, XmlNodeList xnlst)
        {
            // Both flags are reset for each child so one chapter-four redirect does not suppress
            // the children of the siblings after it.
            bool bAdd = true;
            bool bAddChildren = true;

            // Each child is read through the Attributes indexer, which needs an element: for a
            // comment or text node Attributes is null and the lookup throws
            // NullReferenceException, so the template's children must all be elements.
            foreach (XmlNode xn in xnlst)
            {
                bAdd = true;
                bAddChildren = true;

                // Children without a non-empty name attribute are skipped along with their whole
                // subtree.
                if (null == xn.Attributes["name"])
                {
                    continue;
                }

                if (String.IsNullOrEmpty(xn.Attributes["name"].Value))
                {
                    continue;
                }

                // Only elements whose type attribute is exactly "tree" become nodes; any other
                // type, or no type, drops the element and everything beneath it, even tree-typed
                // descendants.
                if (null == xn.Attributes["type"])
                {
                    continue;
                }

                if (xn.Attributes["type"].Value != "tree")
                {
                    continue;
                }

                // A TreeNode created without image indices uses the TreeView's default images
                // unless the template supplies them below.
                TreeNode child = new TreeNode();

                child.Text = xn.Attributes["name"].Value;

                // The bookmark goes into Tag, as for top-level groups; chapter four may clear it
                // again below.
                if (null != xn.Attributes["bookmark"])
                    child.Tag = xn.Attributes["bookmark"].Value;

                // imageindex and selectedimageindex are parsed with Convert.ToInt32 only when
                // present and non-empty; a non-numeric value throws FormatException and aborts the
                // whole bind.
                if (null != xn.Attributes["imageindex"]
                    && !string.IsNullOrEmpty(xn.Attributes["imageindex"].Value))
                    child.ImageIndex = System.Convert.ToInt32(xn.Attributes["imageindex"].Value);

                if (null != xn.Attributes["selectedimageindex"]
                    && !string.IsNullOrEmpty(xn.Attributes["selectedimageindex"].Value))
                    child.SelectedImageIndex = System.Convert.ToInt32(xn.Attributes["selectedimageindex"].Value);

                // The url attribute becomes Name so SetSelectNode can find this child by page
                // name.
                if (null != xn.Attributes["url"])
                    child.Name = xn.Attributes["url"].Value;

                // Any name containing the chapter-one marker takes its label from the settings
                // instead, which becomes an empty label when that setting is absent.
                if (xn.Attributes["name"].Value.Contains("第一章"))
                {
                    child.Text = this.GetBiaoShuValue("第一章标题描述");
                }

                // Chapter four keeps its template children only when 采用合同格式 is exactly "0"; any
                // other value, an absent one included, points the node at upcontract.html, colors
                // it, clears the bookmark and leaves out the children.
                if (xn.Attributes["name"].Value.Contains("第四章"))
                {
                    if (0 == this.GetBiaoShuValue("采用合同格式").CompareTo("0"))
                    {
                    }
                    else
                    {
                        child.Name = "upcontract.html";
                        child.ForeColor = Color.Blue;
                        child.BackColor = Color.LemonChiffon;
                        child.Tag = "";
                        bAddChildren = false;
                    }
                }

                // Recursion follows the template depth, and the same name, type and attribute
                // checks apply at every level.
                if (xn.HasChildNodes && bAddChildren)
                    BindNodeFromXML(child, xn.ChildNodes);

                // Every child starts collapsed, while the top-level groups were expanded by the
                // caller.
                child.Collapse();

                if (bAdd)
                    tn.Nodes.Add(child);
            }
        }

        /// <summary>
        /// 设置选中节点，根据URL
        /// </summary>
        /// <param name="zbTree"></param>
        /// <param name="url"></param>
        public void SetSelectNode(TreeView zbTree, string url)
        {
            // Both sides are compared without directory or extension, so a url of "x/ZBWJ2.html"
            // and a node Name of "ZBWJ2.html" both reduce to "ZBWJ2".
            url = Path.GetFileNameWithoutExtension(url);

            // Only two levels are searched: a top-level node that has children is never matched
            // itself, only its direct children are, and deeper nodes are never reached.
            foreach (TreeNode tn in zbTree.Nodes)
            {
                if (tn.Nodes.Count > 0)
                {
                    foreach (TreeNode tn1 in tn.Nodes)
                    {
                        // Child nodes built without a url attribute have an empty Name and are
                        // skipped by the emptiness check below.
                        string strName = Path.GetFileNameWithoutExtension(tn1.Name);

                        // The match is a substring test in either direction and the first hit in
                        // tree order wins: url "ZBWJ2" also matches a node named "ZBWJ21" if that
                        // node comes first. An empty url matches the first node with a non-empty
                        // name, and a null url throws once a named node is compared. With no match
                        // the selection is left as it was.
                        if (!string.IsNullOrEmpty(strName)
                            && (strName.IndexOf(url) >= 0 || url.IndexOf(strName) >= 0))
                        {
                            zbTree.SelectedNode = tn1;
                            return;
                        }
                    }
                }
                else
                {
                    // A top-level node without children is matched by the same substring rule as
                    // the children above.
                    string strName = Path.GetFileNameWithoutExtension(tn.Name);

                    if (!string.IsNullOrEmpty(strName)
                        && (strName.IndexOf(url) >= 0 || url.IndexOf(strName) >= 0))
                    {
                        zbTree.SelectedNode = tn;
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// 生成招标XML
        /// </summary>
        /// <param name="ArrName"></param>
        /// <param name="ArrValue"></param>
        /// <param name="strBillPDFPath"></param>
        /// <param name="nDYType"></param>
        /// <returns></returns>
        public XmlDocument generateZBXML(ref ArrayList ArrName, ref ArrayList ArrValue,
            string strBillPDFPath,int nDYType)
        {
            // Settings are loaded and g_nDYType stored before any element is built, because every
            // builder below reads the settings lists and getZBFileTender reads g_nDYType.
            this.g_ArrName.Clear();
            this.g_ArrValue.Clear();

            this.g_ArrName.AddRange(ArrName);
            this.g_ArrValue.AddRange(ArrValue);
            // g_nDYType keeps this value after the call returns; GetXXPSDetail and BindZBFileTree
            // do not change it.
            this.g_nDYType = nDYType;

            XmlDocument pDoc = new XmlDocument();

            // The declaration names UTF-8; the bytes actually written depend on how the caller
            // saves the document.
            XmlDeclaration xmldecl = pDoc.CreateXmlDeclaration("1.0", "UTF-8", null);

            pDoc.AppendChild(xmldecl);

            // The root carries project text from the settings plus fixed area, template, project
            // type and code attributes; an absent setting gives an empty attribute rather than
            // leaving the attribute out.
            XmlElement pNode = pDoc.CreateElement("", "XiangMuInfo", "");
            pNode.SetAttribute("XiangMuMC", this.GetBiaoShuValue("项目名称"));
            pNode.SetAttribute("BiaoDuanBM", this.GetBiaoShuValue("标段编号"));
            pNode.SetAttribute("BiaoDuanMC", this.GetBiaoShuValue("标段名称"));
            pNode.SetAttribute("ZhaoBiaoDL", this.GetBiaoShuValue("招标代理机构名称"));
            pNode.SetAttribute("JianSheDW", this.GetBiaoShuValue("招标人名称"));
            // These four attributes are constants and do not depend on any setting.
            pNode.SetAttribute("AreaName", "南京");
            pNode.SetAttribute("UseZBTempCode", "NJJL");
            pNode.SetAttribute("UseZBTempName", "南京监理");
            pNode.SetAttribute("ProjectType", "0205");
            pNode.SetAttribute("Version", "5.2");

            pDoc.AppendChild(pNode);

            // JingJiBiao is appended to the root empty, ahead of BiaoShu.
            XmlElement billNode = pDoc.CreateElement("", "JingJiBiao", "");

            pNode.AppendChild(billNode);

            XmlElement bsNode = pDoc.CreateElement("", "BiaoShu", "");

            pNode.AppendChild(bsNode);

            // Children of BiaoShu are appended in a fixed order: ZBInfo, PFMethod, NetFile,
            // ZBFileTender.
            bsNode.AppendChild(getZBInfoElement(pDoc));

            XmlElement pfMethodNode = pDoc.CreateElement("", "PFMethod", "");

            bsNode.AppendChild(pfMethodNode);

            // Inside PFMethod the order is PBBFSet, then the check sections chosen below, then
            // XXPS and FBTK.
            pfMethodNode.AppendChild(getPBBFSetElement(pDoc));

            // Only the exact value "0" selects the prequalification set of two check sections;
            // anything else, an absent setting included, selects the post-qualification set of
            // three, whose PSType values are 4, 5 and 6.
            if (0 == this.GetBiaoShuValue("资格审查方式").CompareTo("0"))
            {
                // 资格预审
                pfMethodNode.AppendChild(this.GetYSXingShiCheckElement(pDoc));
                pfMethodNode.AppendChild(this.getYSXiangYingXingCheckElement(pDoc));

            }
            else
            {
                //资格后审
                pfMethodNode.AppendChild(this.GetHSXingShiCheckElement(pDoc));
                pfMethodNode.AppendChild(this.GetHSZiGeCheckElement(pDoc));
                pfMethodNode.AppendChild(this.getHSXiangYingXingCheckElement(pDoc));
            }

            pfMethodNode.AppendChild(getXXPSElement(pDoc));
            pfMethodNode.AppendChild(getFBTKElement(pDoc));

            // NetFile comes after PFMethod so the file list stays last under BiaoShu.
            bsNode.AppendChild(getNetFileElement(pDoc));

            bsNode.AppendChild(this.getZBFileTender(pDoc));

            // The document is returned in memory only; saving it is left to the caller.
            return pDoc;
        }

        /// <summary>
        /// 生成招标信息节点
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getZBInfoElement(XmlDocument pDoc)
        {
            string strRYDCLX;

            #region 放xml
            // Each item is a ZBInfoMx element with a sequence number Xh, a bookmark name and a
            // value. Items 1 to 31 are written in this order on every call; optional items after
            // them take numbers from 32 without gaps.
            XmlElement pZBInfo = pDoc.CreateElement("", "ZBInfo", "");

            XmlElement subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "1");
            subEle.SetAttribute("BookMarkName", "开标时间");
            // FormatTimeString throws when the deadline setting is empty or not a date, which
            // aborts generateZBXML; the decryption time in item 2 is copied unformatted.
            subEle.SetAttribute("MarkValue", FormatTimeString(GetBiaoShuValue("投标截止时间")));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "2");
            subEle.SetAttribute("BookMarkName", "解密投标文件时间");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("解密投标文件时间"));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "3");
            subEle.SetAttribute("BookMarkName", "工程资金性质");

            // 工程资金性质, 1政府 2国有非政府 3其它
            string strGCZJXZ = "3";

            // The funding text is mapped to a code by exact match; any other text, or an absent
            // setting, keeps the default "3".
            switch (this.GetBiaoShuValue("建设资金性质"))
            {
                case "政府":
                    strGCZJXZ = "1";
                    break;
                case "国有非政府":
                    strGCZJXZ = "2";
                    break;
                case "其他":
                    strGCZJXZ = "3";
                    break;
            }

            subEle.SetAttribute("MarkValue", strGCZJXZ);
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "4");
            subEle.SetAttribute("BookMarkName", "是否联合体投标");
            // Items 4, 5 and 6 copy their settings verbatim, so an absent setting writes an empty
            // MarkValue.
            subEle.SetAttribute("MarkValue", this.GetBiaoShuValue("是否接受联合体投标"));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "5");
            subEle.SetAttribute("BookMarkName", "计划工期");
            subEle.SetAttribute("MarkValue", this.GetBiaoShuValue("计划工期"));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "6");
            subEle.SetAttribute("BookMarkName", "质量要求");
            subEle.SetAttribute("MarkValue", this.GetBiaoShuValue("质量要求"));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "7");
            subEle.SetAttribute("BookMarkName", "招标文件发售时间");
            // Item 7 goes through FormatTimeString like item 1, so an empty or unparseable sale
            // time also aborts generation.
            subEle.SetAttribute("MarkValue", FormatTimeString(GetBiaoShuValue("招标文件发售时间")));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "8");
            subEle.SetAttribute("BookMarkName", "保证金是否委托中心收取");
            // Item 8 writes the deposit flag itself, the same flag that decides whether the
            // deposit form appears in the tree and in the file list.
            subEle.SetAttribute("MarkValue", this.GetBiaoShuValue("投标保证金是否委托代收代退"));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "9");
            subEle.SetAttribute("BookMarkName", "需要缴纳的保证金");
            subEle.SetAttribute("MarkValue", this.GetBiaoShuValue("投标保证金的金额"));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "10");
            subEle.SetAttribute("BookMarkName", "保证金允许缴纳的方式");
            // The value starts at 905 and gains 1024 when the credit-promise flag is exactly "1",
            // giving 1929; otherwise 905 is written.
            int v = 905;//特有
            if (this.GetBiaoShuValue("投标保证金委托代收代退形式信用承诺") == "1")
                v = v + 1024;
            subEle.SetAttribute("MarkValue", v.ToString());
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "11");
            subEle.SetAttribute("BookMarkName", "答疑时间");
            // Items 11 to 15 copy their settings unformatted, including the 答疑 time, which is not
            // passed through FormatTimeString.
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("答疑时间"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "12");
            subEle.SetAttribute("BookMarkName", "招标文件的编制人姓名");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("招标文件编制人姓名"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "13");
            subEle.SetAttribute("BookMarkName", "招标文件的编制人职称");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("招标文件编制人职称ID"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "14");
            subEle.SetAttribute("BookMarkName", "招标文件的编制人注册资格");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("招标文件编制人注册资格ID"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "15");
            subEle.SetAttribute("BookMarkName", "招标文件的编制人的上岗证号");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("招标文件编制人上岗证书"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "16");
            subEle.SetAttribute("BookMarkName", "招标文件费用");
            // The document fee is the constant "300", and item 25 below writes the constant "1";
            // neither comes from the settings.
            subEle.SetAttribute("MarkValue", "300");
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "17");
            subEle.SetAttribute("BookMarkName", "是否本市各级政府投资工程建设项目");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("是否本市各级政府投资工程建设项目"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "18");
            subEle.SetAttribute("BookMarkName", "是否市和区（县）财政全额投资项目");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("是否市和区县财政全额投资项目"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "19");
            subEle.SetAttribute("BookMarkName", "是否采用远程评标");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("是否采用远程评标"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "20");
            subEle.SetAttribute("BookMarkName", "投标有效期");
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("投标有效期"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "21");
            subEle.SetAttribute("BookMarkName", "答疑结束时间");
            // Item 21 reads the clarification deadline key, not a key named after its bookmark.
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("投标人提出疑问或澄清的截止时间"));
            pZBInfo.AppendChild(subEle);

            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "22");
            subEle.SetAttribute("BookMarkName", "是否需要项目经理答辩");
            // Item 22 reads 是否需要负责人答辩 and writes it under a different bookmark name.
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("是否需要负责人答辩"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "23");
            subEle.SetAttribute("BookMarkName", "需要人员到场类型");
            // The attendance code is empty unless a flag is exactly "1". The legal-representative
            // check runs second, so when both flags are "1" the result is "1", not "0".
            strRYDCLX = "";
            if (0 == this.GetBiaoShuValue("投标人参加开标会人员委托代理人").CompareTo("1"))
            {
                strRYDCLX = "0";
            }
            if (0 == this.GetBiaoShuValue("投标人参加开标会人员法定代表人").CompareTo("1"))
            {
                strRYDCLX = "1";
            }
            subEle.SetAttribute("MarkValue", strRYDCLX);
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "24");
            subEle.SetAttribute("BookMarkName", "招标方式");
            // Item 24 copies the tendering-mode setting verbatim.
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("招标方式"));
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "25");
            subEle.SetAttribute("BookMarkName", "评标办法");
            subEle.SetAttribute("MarkValue", "1");
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            // Exactly "0" gives "1"; any other value, an absent one included, gives "2". This
            // reads 采用的合同范本格式, a different key from the 采用合同格式 used by the tree and by
            // ValidateCustomPage.
            string strMB = "1";
            if (0 == this.GetBiaoShuValue("采用的合同范本格式").CompareTo("0"))
            {
                strMB = "1";
            }
            else
            {
                strMB = "2";
            }
            subEle.SetAttribute("Xh", "26");
            subEle.SetAttribute("BookMarkName", "采用的合同范本格式");
            subEle.SetAttribute("MarkValue", strMB);
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            // Only the exact text 是 gives "1"; anything else, an absent setting included, gives
            // "0".
            string strSFTJZBR = "1";
            if (0 == this.GetBiaoShuValue("是否授权评标委员会确定中标人").CompareTo("是"))
            {
                strSFTJZBR = "1";
            }
            else
            {
                strSFTJZBR = "0";
            }
            subEle.SetAttribute("Xh", "27");
            subEle.SetAttribute("BookMarkName", "是否推荐中标人");
            subEle.SetAttribute("MarkValue", strSFTJZBR);
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "28");
            subEle.SetAttribute("BookMarkName", "投标文件组成");
            // The composition list joins numbers with the full-width comma. Items 1, 2, 3, 5, 6, 9
            // and 20 are always listed; each optional item is listed unless its flag is exactly
            // "0", so an absent flag adds it. With only the consortium and fixed-total flags not
            // "0", the value is "1，2，3，4，5，6，8，9，20".
            string strTBWJZC = string.Empty;
            strTBWJZC = "1，2，3";
            if (0 == this.GetBiaoShuValue("投标文件组成联合体协议书").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，4";
            }
            strTBWJZC = strTBWJZC + "，5，6";
            //投标报价表-固定费率要求
            if (0 == this.GetBiaoShuValue("投标文件组成投标报价表固定费率").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，7";
            }
            //投标报价表-固定总价
            if (0 == this.GetBiaoShuValue("投标文件组成投标报价表固定总价").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，8";
            }

            // Item 9 is listed unconditionally between the price-table items and the
            // bidder-information items, which keeps the numbers ascending.
            strTBWJZC = strTBWJZC + "，9";

            if (0 == this.GetBiaoShuValue("投标文件组成投标人基本情况").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，10";
            }
            //财务信息
            if (0 == this.GetBiaoShuValue("投标文件组成投标人财务资信表").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，11";
            }
            if (0 == this.GetBiaoShuValue("投标文件组成监理业绩表").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，12";
            }
            if (0 == this.GetBiaoShuValue("投标文件组成监理项目部人员配备表").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，13";
            }
            //投标文件组成监理项目管理部人员分工表
            if (0 == this.GetBiaoShuValue("投标文件组成监理项目管理部人员分工表").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，14";
            }
            //投标文件组成监理项目管理部组织结构图
            if (0 == this.GetBiaoShuValue("投标文件组成监理项目管理部组织结构图").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，15";
            }
            if (0 == this.GetBiaoShuValue("投标文件组成主要项目人员情况表").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，16";
            }
            if (0 == this.GetBiaoShuValue("投标文件组成监理项目管理部人员情况统计表").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，17";
            }
            if (0 == this.GetBiaoShuValue("投标文件组成拟投入现场的设备检测仪器").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，18";
            }
            //信誉资料及附件
            if (0 == this.GetBiaoShuValue("投标文件组成信誉资料及附件").CompareTo("0"))
            {
            }
            else
            {
                strTBWJZC = strTBWJZC + "，19";
            }
            // Item 20 closes the list unconditionally after the optional items.
            strTBWJZC = strTBWJZC + "，20";
            subEle.SetAttribute("MarkValue", strTBWJZC);
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "29");
            subEle.SetAttribute("BookMarkName", "监理大纲是否采用横向打分");
            // Item 29 reads the 横向暗标评审 key and writes it under the 横向打分 bookmark.
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("监理大纲是否采用横向暗标评审"));
            pZBInfo.AppendChild(subEle);
            decimal decFL = 0;
            decimal decGCGM = 0;
            string strMax = GetBiaoShuValue("投标报价最高限价");
            string strGCGM = GetBiaoShuValue("项目规模");
            // In fixed-rate mode the limit setting is a percentage: the cap becomes rate/100 ×
            // scale × 10000. For 2.5 and 8000 that is 0.025 × 8000 × 10000, written as
            // "2000000.000" because decimal multiplication keeps the operands' scale.
            // decimal.Parse uses the current culture and throws on an empty or non-numeric value,
            // aborting generation. In other modes the raw setting text is written.
            if (0 == this.GetBiaoShuValue("投标文件组成投标报价表固定费率").CompareTo("1")) //固定费率比例
            {
                decFL = decimal.Parse(strMax) / 100;
                decGCGM = decimal.Parse(strGCGM);
                strMax = (decFL * decGCGM * 10000).ToString();
            }
            else
            {
            }
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "30");
            subEle.SetAttribute("BookMarkName", "最高投标限价");
            subEle.SetAttribute("MarkValue", strMax);
            pZBInfo.AppendChild(subEle);
            subEle = pDoc.CreateElement("", "ZBInfoMx", "");
            subEle.SetAttribute("Xh", "31");
            subEle.SetAttribute("BookMarkName", "工程规模");
            // Item 31 writes the scale setting as stored, without the × 10000 used in the cap
            // calculation.
            subEle.SetAttribute("MarkValue", GetBiaoShuValue("项目规模"));
            pZBInfo.AppendChild(subEle);
            // Numbering continues after item 31. With fixed rate and method one both on, the extra
            // items are 32 rate cap, 33 K1, 34 K2 and 35 Q1; with neither on, nothing is added.
            int nXIndex = 32;

            if (0 == this.GetBiaoShuValue("投标文件组成投标报价表固定费率").CompareTo("1")) //固定费率比例
            {
                subEle = pDoc.CreateElement("", "ZBInfoMx", "");
                subEle.SetAttribute("Xh", nXIndex.ToString());
                subEle.SetAttribute("BookMarkName", "最高费率限价");
                // The rate is written as a fraction: a setting of 2.5 gives "0.025". The setting
                // is parsed again, so the same parse failure applies.
                decFL = decimal.Parse(GetBiaoShuValue("投标报价最高限价")) / 100;
                subEle.SetAttribute("MarkValue", decFL.ToString());
                pZBInfo.AppendChild(subEle);

                nXIndex++;
            }

            // Method one writes K1, K2 and Q1 from their settings. The checks for methods one and
            // two are independent, so both sets appear when both flags are "1".
            if (0 == this.GetBiaoShuValue("评分标准评标基准价计算方法一").CompareTo("1"))
            {
                subEle = pDoc.CreateElement("", "ZBInfoMx", "");
                subEle.SetAttribute("Xh", nXIndex.ToString());
                subEle.SetAttribute("BookMarkName", "K1");
                subEle.SetAttribute("MarkValue", GetBiaoShuValue("评标基准价K1值"));
                pZBInfo.AppendChild(subEle);
                nXIndex++;

                subEle = pDoc.CreateElement("", "ZBInfoMx", "");
                subEle.SetAttribute("Xh", nXIndex.ToString());
                subEle.SetAttribute("BookMarkName", "K2");
                subEle.SetAttribute("MarkValue", GetBiaoShuValue("评标基准价K2值"));
                pZBInfo.AppendChild(subEle);
                nXIndex++;

                subEle = pDoc.CreateElement("", "ZBInfoMx", "");
                subEle.SetAttribute("Xh", nXIndex.ToString());
                subEle.SetAttribute("BookMarkName", "Q1");
                subEle.SetAttribute("MarkValue", GetBiaoShuValue("评标基准价Q1值"));
                pZBInfo.AppendChild(subEle);
                nXIndex++;
            }

            // Method two writes its K item from the K1 setting, the same key method one uses.
            if (0 == this.GetBiaoShuValue("评分标准评标基准价计算方法二").CompareTo("1"))
            {
                subEle = pDoc.CreateElement("", "ZBInfoMx", "");
                subEle.SetAttribute("Xh", nXIndex.ToString());
                subEle.SetAttribute("BookMarkName", "K");
                subEle.SetAttribute("MarkValue", GetBiaoShuValue("评标基准价K1值"));
                pZBInfo.AppendChild(subEle);
                nXIndex++;
            }

            #endregion

            return pZBInfo;
        }

        /// <summary>
        /// 生成评标办法设置元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getPBBFSetElement(XmlDocument pDoc)
        {
            // Every attribute but one is a fixed code; IsAllowZGYS copies the qualification-mode
            // setting verbatim, so it is empty when that setting is absent.
            XmlElement pPBBFSet = pDoc.CreateElement("", "PBBFSet", "");

            // PBBFCode is constant, so the scoring layout below must stay consistent with it.
            pPBBFSet.SetAttribute("PBBFCode", "NJDTJL[F]");
            pPBBFSet.SetAttribute("IsAllowZGYS", GetBiaoShuValue("资格审查方式"));
            pPBBFSet.SetAttribute("TechAB", "0");
            pPBBFSet.SetAttribute("EconPFLX", "3");
            pPBBFSet.SetAttribute("TechPFLX", "1");
            pPBBFSet.SetAttribute("ZHPFLX", "1");
            pPBBFSet.SetAttribute("QTPFLX", "1");
            pPBBFSet.SetAttribute("PWS", "0");
            pPBBFSet.SetAttribute("EconomicPWS", "0");
            pPBBFSet.SetAttribute("ZhPWS", "0");
            pPBBFSet.SetAttribute("QTPWS", "0");
            pPBBFSet.SetAttribute("TechPassRate", "0");
            pPBBFSet.SetAttribute("TechAllPassRate", "0");
            pPBBFSet.SetAttribute("TechPassPoint", "0");
            pPBBFSet.SetAttribute("ZiGeYsPassPoint", "0");
            pPBBFSet.SetAttribute("IsDaFenPanDingPass", "0");
            pPBBFSet.SetAttribute("bIsNeedShuangXinFeng", "0");
            pPBBFSet.SetAttribute("Remark", "0");

            return pPBBFSet;
        }

        /// <summary>
        /// 生成形式性评审--资格预审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement GetYSXingShiCheckElement(XmlDocument pDoc)
        {
            XmlElement temp;
            XmlElement pCBPS = pDoc.CreateElement("", "CBPS", "");
            pCBPS.SetAttribute("PSType", "4");//4 = 形式性评审
            // xuhao counts the items actually appended, so Xh runs 1 to 6 without gaps whatever
            // the numbering in the item comments.
            int xuhao = 1;//序号

            //1冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标人名称");
            temp.SetAttribute("PSBZ", "与营业执照、资质证书一致");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1"); //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);
            //1冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标文件的数据电文");
            temp.SetAttribute("PSBZ", "“e路阳光”可接受的数据电文格式，数字证书认证符合要求");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "SJDW");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //2-5需求中无该行，不增加

            //6微模块TKXS内容----冲被tKXS中内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "联合体投标人 ");
            temp.SetAttribute("PSBZ", "提交联合体协议书，并明确联合体牵头人"); //冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.3");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //7冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "暗标");////需求 冲被TKXS 统一
            temp.SetAttribute("PSBZ", "符合招标文件第二章有关暗标的编制要求");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            // This item's PFDMapUrl is empty, unlike the other items in the section.
            temp.SetAttribute("PFDMapUrl", "");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);


            //8微模块TKXS内容 ----冲被tKXS中内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "项目监理机构人员配置");
            temp.SetAttribute("PSBZ", "与资格预审时一致"); //冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.6");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //9冲被TKXS内容,
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "报价唯一"); //冲被tKXS中内容
            temp.SetAttribute("PSBZ", "只能有一个投标文件及有效报价（招标文件要求提交备选投标的除外）");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);


            // The section is returned unattached; generateZBXML appends it to PFMethod.
            return pCBPS;
        }

        /// <summary>
        /// 生成响应性评审--资格预审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getYSXiangYingXingCheckElement(XmlDocument pDoc)
        {
            XmlElement temp;

            // Eight items follow, Xh 1 to 8; only the scope and quality items take text from the
            // settings, the rest are fixed text.
            XmlElement pCBPS = pDoc.CreateElement("", "CBPS", "");
            pCBPS.SetAttribute("PSType", "6");//6 = 响应性评审
            int xuhao = 1;//序号

            //10微模块
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "监理及相关服务的范围");//冲被tKXS中内容
            // The "&#xA;" marker is passed as plain text. SetAttribute escapes the ampersand, so
            // the saved attribute holds the characters &#xA; rather than a line break, and the
            // consumer reads that marker as it is.
            temp.SetAttribute("PSBZ",
                "监理范围包括：" + GetBiaoShuValue("监理范围") + "&#xA;其他阶段相关服务的范围包括：" + GetBiaoShuValue("监理其他阶段服务范围"));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //11TKXS
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "监理服务期限");
            temp.SetAttribute("PSBZ", "自收到建设管理单位中标通知书之日起，至工程保修期结束止");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //12微模块
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "质量要求");//冲被tKXS中内容
            // The quality text is written as stored, so it can be empty here, whereas the
            // post-qualification builder substitutes a single space.
            temp.SetAttribute("PSBZ", GetBiaoShuValue("质量要求"));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //13微模块
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标报价");//冲被tKXS中内容
            temp.SetAttribute("PSBZ", "1、不低于成本；&#xA;2、不高于招标文件设定的最高投标限价。");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //14微模块
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标保证金");//冲被tKXS中内容
            temp.SetAttribute("PSBZ", "符合第二章“投标人须知”第3.4.1项规定");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //15微模块
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "其他");//冲被tKXS中内容
            temp.SetAttribute("PSBZ", "无本章“评标办法”第3.2.4条所列情形");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            // This item's PFDMapUrl is "QT", where the other items here use "1.1".
            temp.SetAttribute("PFDMapUrl", "QT");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);


            //16微模块
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标有效期");//冲被tKXS中内容
            temp.SetAttribute("PSBZ", "符合第一章“投标人须知”第3.3.1项规定 ");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //17微模块
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "权利义务");
            temp.SetAttribute("PSBZ", "符合第四章“合同条款及格式”规定");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            return pCBPS;
        }

        /// <summary>
        /// 生成形式性评审--资格后审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement GetHSXingShiCheckElement(XmlDocument pDoc)
        {
            XmlElement temp;

            // Four items, Xh 1 to 4: the prequalification list without the sealed-bid and staffing
            // items.
            XmlElement pCBPS = pDoc.CreateElement("", "CBPS", "");
            pCBPS.SetAttribute("PSType", "4");//4 = 形式性评审
            int xuhao = 1;//序号

            //1冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标人名称");
            temp.SetAttribute("PSBZ", "与营业执照、资质证书一致");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1"); //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //1冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标文件的数据电文");
            temp.SetAttribute("PSBZ", "“e路阳光”可接受的数据电文格式，数字证书认证符合要求");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "SJDW");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //2-5需求中无该行，不增加

            //6微模块TKXS内容----冲被tKXS中内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "联合体投标人 ");
            temp.SetAttribute("PSBZ", "提交联合体协议书，并明确联合体牵头人"); //冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.3");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //9冲被TKXS内容,
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "报价唯一"); //冲被tKXS中内容
            temp.SetAttribute("PSBZ", "只能有一个投标文件及有效报价（招标文件要求提交备选投标的除外）");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);


            return pCBPS;
        }

        /// <summary>
        /// 生成资格评审--资格后审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement GetHSZiGeCheckElement(XmlDocument pDoc)
        {
            XmlElement temp;

            // Seven items, Xh 1 to 7, under PSType 5; this section exists only in the
            // post-qualification branch.
            XmlElement pCBPS = pDoc.CreateElement("", "CBPS", "");
            pCBPS.SetAttribute("PSType", "5");//5 = 资格后审

            int xuhao = 1;//序号
            //1冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "营业执照");
            temp.SetAttribute("PSBZ", "具备有效的营业执照");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.5");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //2冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "资质等级");
            // The grade text splices four settings between fixed words; an absent setting leaves
            // an empty gap in the sentence rather than failing.
            temp.SetAttribute("PSBZ", "具有独立订立合同的能力；" +
                "具备建设行政主管部门颁发的" +
                GetBiaoShuValue("投标人资质条件证书专业") +
                "专业" +
                GetBiaoShuValue("投标人资质条件证书等级") +
                "级及以上资质证书；或" +
                GetBiaoShuValue("投标人资质条件专业证书专业") +
                "专业" +
                GetBiaoShuValue("投标人资质条件专业证书等级") +
                "级及以上资质证书；或监理综合资质证书。");//冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.5");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //3冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "总监理工程师");
            // Written as the fixed prefix followed by the setting, or the prefix alone when the
            // setting is absent.
            temp.SetAttribute("PSBZ", "具备" + GetBiaoShuValue("投标人资质条件总监理工程师资格"));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.6");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //4微模块TKXS内容----冲被tKXS中内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "联合体投标人");
            // Only <br/> and <br /> become the &#xA; marker; any other markup in the text is
            // passed through unchanged.
            temp.SetAttribute("PSBZ", GetXMLMultiLineString(GetBiaoShuValue("联合体投标描述"))); //冲被tKXS中内容
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.3");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //5冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "业绩要求");
            // GetXMLMultiLineString receives the empty string for an absent setting and returns it
            // unchanged.
            temp.SetAttribute("PSBZ", GetXMLMultiLineString(GetBiaoShuValue("投标人资质条件业绩要求描述")));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.7");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //6冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "信誉要求");
            // An empty setting is replaced by one space, so PSBZ is never an empty attribute; the
            // setting is looked up twice.
            temp.SetAttribute("PSBZ", String.IsNullOrEmpty(GetBiaoShuValue("投标人资质条件业绩要求信誉要求"))
                ? " "
                : GetBiaoShuValue("投标人资质条件业绩要求信誉要求"));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.8");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //7冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "其他要求");
            // Same one-space rule as the reputation item above.
            temp.SetAttribute("PSBZ", String.IsNullOrEmpty(GetBiaoShuValue("投标人资质条件业绩要求其他要求"))
                ? " "
                : GetBiaoShuValue("投标人资质条件业绩要求其他要求"));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1"); //默认值
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);


            return pCBPS;
        }

        /// <summary>
        /// 生成响应性评审--资格后审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getHSXiangYingXingCheckElement(XmlDocument pDoc)
        {
            XmlElement temp;

            // Nine items, Xh 1 to 9, in the order scope, period, quality, price, contract,
            // validity, deposit, rights, other.
            XmlElement pCBPS = pDoc.CreateElement("", "CBPS", "");
            pCBPS.SetAttribute("PSType", "6");//6 = 响应性评审

            int xuhao = 1;//序号
            //1冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "监理及相关服务的范围");
            temp.SetAttribute("PSBZ",
                "监理范围包括：" + GetBiaoShuValue("监理范围") + "&#xA;其他阶段相关服务的范围包括：" + GetBiaoShuValue("监理其他阶段服务范围"));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //2冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "监理服务期限");
            // Unlike the prequalification list, the service period comes from a setting rather
            // than fixed text, and is written as stored.
            temp.SetAttribute("PSBZ", GetBiaoShuValue("监理服务期"));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //3冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "质量要求");
            // An empty quality setting becomes a single space, as in the qualification section.
            temp.SetAttribute("PSBZ", String.IsNullOrEmpty(GetBiaoShuValue("质量要求")) ? " " : GetBiaoShuValue("质量要求"));
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //4冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标报价");
            temp.SetAttribute("PSBZ", "1、不低于成本；&#xA;2、不高于招标文件设定的最高投标限价。");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //5冲被TKXS内容,需要菜单增加“合同条款“菜单
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "合同条款");
            // The contract item is fixed text with PFDMapUrl "1.6".
            temp.SetAttribute("PSBZ", "投标人对合同条款没有保留意见");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.6");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //6冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标有效期");
            // 天 is appended unless already present: "90" gives "90天", "90天" stays as it is, and an
            // absent setting gives "天" alone.
            temp.SetAttribute("PSBZ",
                GetBiaoShuValue("投标有效期").EndsWith("天")
                    ? GetBiaoShuValue("投标有效期")
                    : GetBiaoShuValue("投标有效期") + "天");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1"); //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //7-8冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "投标保证金");
            temp.SetAttribute("PSBZ", "符合第二章“投标人须知”第3.4.1项规定");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //9冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "权利义务");
            temp.SetAttribute("PSBZ", "符合第四章“合同条款及格式”规定");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            //10冲被TKXS内容
            temp = pDoc.CreateElement("", "CBPSMX", "");
            temp.SetAttribute("Xh", xuhao.ToString());
            temp.SetAttribute("PSYS", "其他"); //冲被tKXS中内容
            temp.SetAttribute("PSBZ", "无第三章“评标办法”第3.2.4条所列情形");
            temp.SetAttribute("PingFenMethod", "1");
            temp.SetAttribute("IsMustPass", "1");
            temp.SetAttribute("PFDMapUrl", "1.1");  //默认值 1.1
            temp.SetAttribute("PFDMapDesp", "");////解释
            xuhao++;
            pCBPS.AppendChild(temp);

            return pCBPS;
        }
        /// <summary>
        /// 将HTML字符串改成单行（XML 转义字符）
        /// </summary>
        /// <param name="strHtml"></param>
        /// <returns></returns>
        private string GetXMLMultiLineString(string strHtml)
        {
            // For example "a<br/>b<br />c" becomes "a&#xA;b&#xA;c"; <br> and upper-case forms stay
            // as they are, and null input throws NullReferenceException.
            return strHtml.Replace("<br/>", "&#xA;").Replace("<br />", "&#xA;");
        }
        #region 信誉评审

        /// <summary>
        /// 生成详细评审元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getXXPSElement(XmlDocument pDoc)
        {
            // Five children in fixed order: totals, business items, technical items, then Zhps and
            // Qtps, which this class appends without children.
            XmlElement pXXPS = pDoc.CreateElement("", "XXPS", "");

            pXXPS.AppendChild(this.getZFSetElement(pDoc));
            pXXPS.AppendChild(this.getEconomicPSElement(pDoc));
            pXXPS.AppendChild(this.getTechPSElement(pDoc));
            pXXPS.AppendChild(this.getZhpsElement(pDoc));
            pXXPS.AppendChild(this.getQtpsESElement(pDoc));

            return pXXPS;
        }

        /// <summary>
        /// 生成总分元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getZFSetElement(XmlDocument pDoc)
        {
            // The technical total is appended before the business total.
            XmlElement pZFSet = pDoc.CreateElement("", "ZFSet", "");
            pZFSet.AppendChild(this.GetTechPingFengElement(pDoc));
            pZFSet.AppendChild(this.GetEcomicPingFengElement(pDoc));

            return pZFSet;
        }

        /// <summary>
        /// 生成技术部分总分
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement GetTechPingFengElement(XmlDocument pDoc)
        {
            //技术部分总分
            string fz = String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准技术部分总分"))
                ? "0"
                : this.GetBiaoShuValue("评分标准技术部分总分");
            // ZfLx 2 marks the technical total; a blank setting writes "0". ValidateCustomPage
            // expects this total and the business total to add up to 100.
            XmlElement pZFMXTech = pDoc.CreateElement("", "ZFMX", "");
            pZFMXTech.SetAttribute("Xh", "1");
            pZFMXTech.SetAttribute("ZfName", "技术部分总分");
            pZFMXTech.SetAttribute("ZfLx", "2");
            pZFMXTech.SetAttribute("Fz", fz);

            return pZFMXTech;
        }

        /// <summary>
        /// 生成商务部分总分
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement GetEcomicPingFengElement(XmlDocument pDoc)
        {
            //商务部分总分
            string fz = String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分总分"))
                ? "0"
                : this.GetBiaoShuValue("评分标准商务部分总分");
            // ZfLx 1 marks the business total, with the same blank-to-"0" rule.
            XmlElement pZFMXEcomic = pDoc.CreateElement("", "ZFMX", "");
            pZFMXEcomic.SetAttribute("Xh", "1");
            pZFMXEcomic.SetAttribute("ZfName", "商务部分总分");
            pZFMXEcomic.SetAttribute("ZfLx", "1");
            pZFMXEcomic.SetAttribute("Fz", fz);

            return pZFMXEcomic;
        }

        /// <summary>
        /// 生成商务评审元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getEconomicPSElement(XmlDocument pDoc)
        {
            // The EconomicPS element is filled in place by getEconomicCSElement before it is
            // returned.
            XmlElement pEconomicES = pDoc.CreateElement("", "EconomicPS", "");
            this.getEconomicCSElement(pDoc,ref pEconomicES);
            return pEconomicES;
        }

        /// <summary>
        /// 生成商务评审内容元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="pEcomicES"></param>
        /// <returns></returns>
        private XmlElement getEconomicCSElement(XmlDocument pDoc, ref XmlElement pEcomicES)
        {
            string strJson = string.Empty;
            // This empty table is replaced by each GetDataTableFromJson call below.
            DataTable dt = new DataTable("json");

            // Output order: parent 1 followed by its rows numbered 1.1, 1.2 and so on, parent 2
            // with rows 2.x, the price item 3, then the optional parents 4, 5 and 6, each followed
            // by its rows. Parents carry a title and MaxDF; the rows come from JSON grid settings.
            XmlElement pec = pDoc.CreateElement("", "EconomicCS", "");
            pec.SetAttribute("Xh", "1");
            pec.SetAttribute("Psys", "监理机构人员（总监）");
            pec.SetAttribute("IsZJF", "0");
            pec.SetAttribute("AutoCalc", "0");
            pec.SetAttribute("DFFS", "1");
            pec.SetAttribute("MinDF", "0");
            // MaxDF is the parent's total from the settings, "0" when blank; the number is not
            // checked against the sum of the rows below.
            pec.SetAttribute("MaxDF",
                String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分监理机构人员总监总分"))
                    ? "0"
                    : this.GetBiaoShuValue("评分标准商务部分监理机构人员总监总分"));
            pec.SetAttribute("JZZGS", ""); // 计算公式
            pec.SetAttribute("JZZGSParams", ""); // 计算公式参数
            pec.SetAttribute("GS", ""); // 固定公式格式
            pec.SetAttribute("GSParams", ""); // 固定格式参数
            pec.SetAttribute("ZHDJGS", ""); // 组合等级公式
            pec.SetAttribute("ZHDJParams", ""); // 组合等级格式参数
            pec.SetAttribute("Psbz", " ");
            // EconomicPWS "-3", PingFenMethod "2" and IsMustPass "0" are the same fixed values on
            // every business item.
            pec.SetAttribute("EconomicPWS", "-3");
            pec.SetAttribute("PingFenMethod", "2");
            pec.SetAttribute("IsMustPass", "0");
            pec.SetAttribute("PFDMapUrl", "");//此处暂不需要赋值
            pec.SetAttribute("PFDDangCi", "0"); //默认0
            pec.SetAttribute("PFDMapDesp", "");
            pEcomicES.AppendChild(pec);

            //表2
            strJson = this.GetBiaoShuValue("评分标准监理机构人员总监评分标准");
            // The grid JSON becomes a table with all rows kept, selected or not; an empty setting
            // gives no rows, and a row lacking any expected field throws.
            dt = this.GetDataTableFromJson(strJson);
            // Rows of parent 1 take Xh "1.k" and carry the label passed here as PFDMapUrl.
            this.GetEcomicCSElement(pDoc, ref pEcomicES, dt, "1", "监理机构人员表_表2");

            pec = pDoc.CreateElement("", "EconomicCS", "");
            pec.SetAttribute("Xh", "2");
            pec.SetAttribute("Psys", "监理机构人员（其他人员）");
            pec.SetAttribute("IsZJF", "0");
            pec.SetAttribute("AutoCalc", "0");
            pec.SetAttribute("DFFS", "1");
            pec.SetAttribute("MinDF", "0");
            pec.SetAttribute("MaxDF",
                String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分监理机构人员其他人总分"))
                    ? "0"
                    : this.GetBiaoShuValue("评分标准商务部分监理机构人员其他人总分"));
            pec.SetAttribute("JZZGS", ""); // 计算公式
            pec.SetAttribute("JZZGSParams", ""); // 计算公式参数
            pec.SetAttribute("GS", ""); // 固定公式格式
            pec.SetAttribute("GSParams", ""); // 固定格式参数
            pec.SetAttribute("ZHDJGS", ""); // 组合等级公式
            pec.SetAttribute("ZHDJParams", ""); // 组合等级格式参数
            pec.SetAttribute("Psbz", " ");
            pec.SetAttribute("EconomicPWS", "-3");
            pec.SetAttribute("PingFenMethod", "2");
            pec.SetAttribute("IsMustPass", "0");
            pec.SetAttribute("PFDMapUrl", "");//此处暂不需要赋值
            pec.SetAttribute("PFDDangCi", "0"); //默认0
            pec.SetAttribute("PFDMapDesp", "");
            pEcomicES.AppendChild(pec);

            //表1
            strJson = this.GetBiaoShuValue("评分标准监理机构人员其他人员评分标准");
            dt = this.GetDataTableFromJson(strJson);
            // Rows of parent 2 take Xh "2.k"; the labels passed for parents 1 and 2 differ.
            this.GetEcomicCSElement(pDoc, ref pEcomicES, dt, "2", "监理机构人员表_表1");

            // The base-price formula and its text are chosen by four flags checked in order, and
            // each match overwrites the previous one, so with several flags at "1" the
            // highest-numbered method wins. Only methods three and four set parameters. With no
            // flag at "1" all three values stay empty.
            string strGS = string.Empty;
            string strGSParams = string.Empty;
            string strZHDJGBZXS = string.Empty;

            //投标报价
            if (0 == this.GetBiaoShuValue("评分标准评标基准价计算方法一").CompareTo("1"))
            {
                strGS = "avgdt1";
                strZHDJGBZXS = "以有效投标文件的投标价算术平均值为 A（若有效投标文件＜5家时，取所有有效投标价的算术平均值A；若9家＞有效投标文件≥5家时，去掉其中的一个最高价和一个最低价后取算术平均值为A；若有效投标文件≥9家时，去掉其中的二个最高价和二个最低价后取算术平均值为A），最高投标限价为B，则：评标基准价 =A×K1×Q1+B×K2×Q2，其中：K1取值为0.95～1.00；K2取值为0.95～1.00；Q1取值为50～100%；Q2=1-Q1";
            }

            if (0 == this.GetBiaoShuValue("评分标准评标基准价计算方法二").CompareTo("1"))
            {
                strGS = "avgdt2";
                strZHDJGBZXS = "以有效投标文件的投标价算术平均值为 A（若有效投标文件＜5家时，取所有有效投标价的算术平均值A；若9家＞有效投标文件≥5家时，去掉其中的一个最高价和一个最低价后取算术平均值为A；若有效投标文件≥9家时，去掉其中的二个最高价和二个最低价后取算术平均值为A），评标基准价=A×K，K值在开标前由投标人代表从几个数值中随机抽取确定或由招标人直接确定。K值的范围为96%、96.5%、97%、97.5%、98%、98.5%、99%、99.5%、100%。";
            }

            if (0 == this.GetBiaoShuValue("评分标准评标基准价计算方法三").CompareTo("1"))
            {
                strGS = "avg3([num1],[RemoveMin1],[RemoveMax1],[num2],[RemoveMin2],[RemoveMax2])";
                strGSParams = "[10],[2],[2],[7],[1],[1]";
                strZHDJGBZXS = this.GetBiaoShuValue("评标基准价其他方式文字");
            }

            if (0 == this.GetBiaoShuValue("评分标准评标基准价计算方法四").CompareTo("1"))
            {
                strGS = "avg4([num1],[RemoveMin1],[RemoveMax1],[num2],[RemoveMin2],[RemoveMax2])";
                strGSParams = "[10],[2],[2],[7],[1],[1]";
                // Method four's text depends on 是否采用远程开标 being exactly "1"; ZBInfo item 19 reads a
                // different key, 是否采用远程评标.
                if(0==GetBiaoShuValue("是否采用远程开标").CompareTo("1"))
                    strZHDJGBZXS = "当有效投标单位家数 ≥ 10 家，去掉其中的 2 个最高价和 2 个最低价；当 7 家≤有效投标单位＜ 10 家， 去掉其中的 1 个最高价和 1 个最低价）的算术平均值A。最高投标限价为B，则:评标基准价 C=A×Q1+B×Q2，Q2=1-Q1；Q1的取值范围为10%,15%,20%,25%,30%; Q1值在开标前由招标人在网上开标大厅中随机抽取确定";
                else
                    strZHDJGBZXS = "当有效投标单位家数 ≥ 10 家，去掉其中的 2 个最高价和 2 个最低价；当 7 家≤有效投标单位＜ 10 家， 去掉其中的 1 个最高价和 1 个最低价）的算术平均值A。最高投标限价为B，则:评标基准价 C=A×Q1+B×Q2，Q2=1-Q1；Q1的取值范围为10%,15%,20%,25%,30%; Q1值在开标前由投标人推选的代表随机抽取确定";
            }

            pec = pDoc.CreateElement("", "EconomicCS", "");
            pec.SetAttribute("Xh", "3");
            pec.SetAttribute("Psys", "投标报价");
            // IsZJF is "1" only on this price item; every other business item writes "0".
            pec.SetAttribute("IsZJF", "1");
            pec.SetAttribute("AutoCalc", "0");
            pec.SetAttribute("DFFS", "1");
            pec.SetAttribute("MinDF", "0");
            pec.SetAttribute("MaxDF",
                String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分投标报价总分"))
                    ? "0"
                    : this.GetBiaoShuValue("评分标准商务部分投标报价总分"));
            pec.SetAttribute("JZZGS", strGS); // 计算公式
            pec.SetAttribute("JZZGSParams", strGSParams); // 计算公式参数
            pec.SetAttribute("GS", "if([A1],[A2])"); // 固定公式格式
            // GSParams packs the two deduction settings with blanks as 0: low 2 and high 1 give
            // "[A1]:2,[A2]:1".
            pec.SetAttribute("GSParams",
                "[A1]:" + (String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准投标报价低于基准价扣分标准"))
                    ? "0"
                    : this.GetBiaoShuValue("评分标准投标报价低于基准价扣分标准")) + ",[A2]:" + (String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准投标报价高于基准价扣分标准"))
                    ? "0"
                    : this.GetBiaoShuValue("评分标准投标报价高于基准价扣分标准"))); // 固定格式参数
            pec.SetAttribute("ZHDJGS", ""); // 组合等级公式
            pec.SetAttribute("ZHDJParams", ""); // 组合等级格式参数
            // The chosen method's text becomes the item's description, or the empty string when no
            // method flag is "1".
            pec.SetAttribute("Psbz", strZHDJGBZXS);
            pec.SetAttribute("EconomicPWS", "-3");
            pec.SetAttribute("PingFenMethod", "2");
            pec.SetAttribute("IsMustPass", "0");
            // The price item is the only business item mapped to "A1".
            pec.SetAttribute("PFDMapUrl", "A1");
            pec.SetAttribute("PFDDangCi", "0"); //默认0
            pec.SetAttribute("PFDMapDesp", "");
            pEcomicES.AppendChild(pec);

            // Each optional parent is emitted only when its total parses to a non-zero number; an
            // empty total skips it, and a non-numeric one makes Double.Parse throw and aborts
            // generation. "0" and "0.0" both skip.
            bool bUserConfigZJDBGS = true;

            if (String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分监理机构人员总监代表总分")))
            {
                bUserConfigZJDBGS = false;
            }
            else
            {
                if (Double.Parse(this.GetBiaoShuValue("评分标准商务部分监理机构人员总监代表总分")) == 0)
                {
                    bUserConfigZJDBGS = false;
                }
            }

            // The parent and its rows are written together, so the rows never appear without their
            // parent.
            if (bUserConfigZJDBGS)
            {
                //表3
                pec = pDoc.CreateElement("", "EconomicCS", "");
                pec.SetAttribute("Xh", "4");
                pec.SetAttribute("Psys", "监理机构人员（总监代表）");
                pec.SetAttribute("IsZJF", "0");
                pec.SetAttribute("AutoCalc", "0");
                pec.SetAttribute("DFFS", "1");
                pec.SetAttribute("MinDF", "0");
                pec.SetAttribute("MaxDF",
                    String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分监理机构人员总监代表总分"))
                        ? "0"
                        : this.GetBiaoShuValue("评分标准商务部分监理机构人员总监代表总分"));
                pec.SetAttribute("JZZGS", ""); // 计算公式
                pec.SetAttribute("JZZGSParams", ""); // 计算公式参数
                pec.SetAttribute("GS", ""); // 固定公式格式
                pec.SetAttribute("GSParams", ""); // 固定格式参数
                pec.SetAttribute("ZHDJGS", ""); // 组合等级公式
                pec.SetAttribute("ZHDJParams", ""); // 组合等级格式参数
                pec.SetAttribute("Psbz", " ");
                pec.SetAttribute("EconomicPWS", "-3");
                pec.SetAttribute("PingFenMethod", "2");
                pec.SetAttribute("IsMustPass","0");
                pec.SetAttribute("PFDMapUrl", "");//此处暂不需要赋值
                pec.SetAttribute("PFDDangCi", "0"); //默认0
                pec.SetAttribute("PFDMapDesp", "");
                pEcomicES.AppendChild(pec);

                //表4
                strJson = this.GetBiaoShuValue("评分标准监理机构人员总监代表评分标准");
                dt = this.GetDataTableFromJson(strJson);
                // These rows map to "1.9"; the performance rows below map to "1.7".
                this.GetEcomicCSElement(pDoc, ref pEcomicES, dt, "4", "1.9");
            }

            bool bUserConfigQYYJ = true;

            if (String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分企业业绩总分")))
            {
                bUserConfigQYYJ = false;
            }
            else
            {
                if (Double.Parse(this.GetBiaoShuValue("评分标准商务部分企业业绩总分")) == 0)
                {
                    bUserConfigQYYJ = false;
                }
            }

            if (bUserConfigQYYJ)
            {
                //表2
                pec = pDoc.CreateElement("", "EconomicCS", "");
                pec.SetAttribute("Xh", "5");
                pec.SetAttribute("Psys", "企业业绩");
                pec.SetAttribute("IsZJF", "0");
                pec.SetAttribute("AutoCalc", "0");
                pec.SetAttribute("DFFS", "1");
                pec.SetAttribute("MinDF", "0");
                pec.SetAttribute("MaxDF",
                    String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分企业业绩总分"))
                        ? "0"
                        : this.GetBiaoShuValue("评分标准商务部分企业业绩总分"));
                pec.SetAttribute("JZZGS", ""); // 计算公式
                pec.SetAttribute("JZZGSParams", ""); // 计算公式参数
                pec.SetAttribute("GS", ""); // 固定公式格式
                pec.SetAttribute("GSParams", ""); // 固定格式参数
                pec.SetAttribute("ZHDJGS", ""); // 组合等级公式
                pec.SetAttribute("ZHDJParams", ""); // 组合等级格式参数
                pec.SetAttribute("Psbz", " ");
                pec.SetAttribute("EconomicPWS", "-3");
                pec.SetAttribute("PingFenMethod", "2");
                pec.SetAttribute("IsMustPass","0");
                pec.SetAttribute("PFDMapUrl", "");//此处暂不需要赋值
                pec.SetAttribute("PFDDangCi", "0"); //默认0
                pec.SetAttribute("PFDMapDesp", "");
                pEcomicES.AppendChild(pec);

                strJson = this.GetBiaoShuValue("评分标准企业业绩评分标准");
                dt = this.GetDataTableFromJson(strJson);
                // Rows of parent 5 take Xh "5.k" and map to "1.7".
                this.GetEcomicCSElement(pDoc, ref pEcomicES, dt, "5", "1.7");
            }

            bool bUserConfigZJYJ = true;

            if (String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分总监业绩总分")))
            {
                bUserConfigZJYJ = false;
            }
            else
            {
                if (Double.Parse(this.GetBiaoShuValue("评分标准商务部分总监业绩总分")) == 0)
                {
                    bUserConfigZJYJ = false;
                }
            }

            if (bUserConfigZJYJ)
            {
                //表3
                pec = pDoc.CreateElement("", "EconomicCS", "");
                pec.SetAttribute("Xh", "6");
                pec.SetAttribute("Psys", "总监业绩");
                pec.SetAttribute("IsZJF", "0");
                pec.SetAttribute("AutoCalc", "0");
                pec.SetAttribute("DFFS", "1");
                pec.SetAttribute("MinDF", "0");
                pec.SetAttribute("MaxDF",
                    String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准商务部分总监业绩总分"))
                        ? "0"
                        : this.GetBiaoShuValue("评分标准商务部分总监业绩总分"));
                pec.SetAttribute("JZZGS", ""); // 计算公式
                pec.SetAttribute("JZZGSParams", ""); // 计算公式参数
                pec.SetAttribute("GS", ""); // 固定公式格式
                pec.SetAttribute("GSParams", ""); // 固定格式参数
                pec.SetAttribute("ZHDJGS", ""); // 组合等级公式
                pec.SetAttribute("ZHDJParams", ""); // 组合等级格式参数
                pec.SetAttribute("Psbz", " ");
                pec.SetAttribute("EconomicPWS", "-3");
                pec.SetAttribute("PingFenMethod", "2");
                pec.SetAttribute("IsMustPass","0");
                pec.SetAttribute("PFDMapUrl", "");//此处暂不需要赋值
                pec.SetAttribute("PFDDangCi", "0"); //默认0
                pec.SetAttribute("PFDMapDesp", "");
                pEcomicES.AppendChild(pec);

                strJson = this.GetBiaoShuValue("评分标准总监业绩评分标准");
                dt = this.GetDataTableFromJson(strJson);
                // Rows of parent 6 take Xh "6.k" and map to "1.7", the same label as parent 5.
                this.GetEcomicCSElement(pDoc, ref pEcomicES, dt, "6", "1.7");
            }

            return pEcomicES;
        }

        /// <summary>
        /// 生成技术评审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getTechPSElement(XmlDocument pDoc)
        {
            XmlElement pTechEs = pDoc.CreateElement("", "TechPS", "");
            this.getTechCSElement(pDoc, ref pTechEs);
            return pTechEs;
        }

        /// <summary>
        /// 生成技术评审内容
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="pTechEs"></param>
        /// <returns></returns>
        private XmlElement getTechCSElement(XmlDocument pDoc, ref XmlElement pTechEs)
        {
            string strJson = "";
            DataTable dt = new DataTable("json");
            // Two parents, Xh 1 and 2, each followed by its rows. Only rows marked selected in the
            // grid JSON are kept and they are renumbered from 1, so a grid with rows selected, not
            // selected, selected yields 1.1 and 1.2.
            XmlElement pec = pDoc.CreateElement("", "TechCS", "");
            pec.SetAttribute("Xh", "1");
            pec.SetAttribute("Psys", "监理方案");
            pec.SetAttribute("Psbz", " ");
            pec.SetAttribute("MaxDF",
                String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准技术部分监理方案总分"))
                    ? "0"
                    : this.GetBiaoShuValue("评分标准技术部分监理方案总分"));
            pec.SetAttribute("MinDF", "0");
            pec.SetAttribute("TechPWS", "0");
            pec.SetAttribute("PingFenMethod", "0"); //默认0
            pec.SetAttribute("PFDMapUrl", "");//此处暂不需要赋值
            pec.SetAttribute("IsMustPass", "0");
            pec.SetAttribute("PFDDangCi", "");
            pec.SetAttribute("PFDMapDesp", "");
            pTechEs.AppendChild(pec);

            strJson = this.GetBiaoShuValue("评分标准监理方案评分标准");
            // GetJLFASelectDataTableFromJson drops unselected rows, unlike the business grids,
            // which keep every row.
            dt = this.GetJLFASelectDataTableFromJson(strJson);
            this.GetTechCSElement(pDoc, ref pTechEs, dt, "1", "");

            //表3
            pec = pDoc.CreateElement("", "TechCS", "");
            pec.SetAttribute("Xh", "2");
            pec.SetAttribute("Psys", "项目人员配备、综合素质");
            pec.SetAttribute("Psbz", " ");
            pec.SetAttribute("MaxDF",
                String.IsNullOrEmpty(this.GetBiaoShuValue("评分标准技术部分项目人员配备综合素质总分"))
                    ? "0"
                    : this.GetBiaoShuValue("评分标准技术部分项目人员配备综合素质总分"));
            pec.SetAttribute("MinDF", "0");
            pec.SetAttribute("TechPWS", "0");
            pec.SetAttribute("PingFenMethod", "0");//默认0
            pec.SetAttribute("PFDMapUrl", "");//此处暂不需要赋值
            pec.SetAttribute("IsMustPass", "0");
            pec.SetAttribute("PFDDangCi", "");
            pec.SetAttribute("PFDMapDesp", "");
            pTechEs.AppendChild(pec);

            strJson = this.GetBiaoShuValue("评分标准项目人员配备综合素质评分标准");
            dt = this.GetJLFASelectDataTableFromJson(strJson);
            // Rows of parent 2 follow it directly, numbered "2.k".
            this.GetTechCSElement(pDoc, ref pTechEs, dt, "2", "");

            return pTechEs;
        }

        /// <summary>
        /// 生成商务评审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="pEcomicPS"></param>
        /// <param name="dt"></param>
        /// <param name="strZXH"></param>
        /// <param name="strPFDMapUrl"></param>
        private void GetEcomicCSElement(XmlDocument pDoc, ref XmlElement pEcomicPS, DataTable dt, string strZXH,
            string strPFDMapUrl)
        {
            // Each table row becomes one EconomicCS appended to the given parent element in table
            // order; Psys, Psbz and MaxDF are copied from the row.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int iIndex = i + 1;
                // The parent number and a one-based position form Xh: parent "2" with three rows
                // gives 2.1, 2.2 and 2.3.
                string strXh = String.Format("{0}.{1}", strZXH, iIndex.ToString());
                string strPsys = dt.Rows[i]["Psys"].ToString();
                string strPsbz = dt.Rows[i]["Psbz"].ToString();
                string strMaxDF = dt.Rows[i]["MaxDF"].ToString();
                string strMinDF = dt.Rows[i]["MinDF"].ToString();

                XmlElement pec = pDoc.CreateElement("", "EconomicCS", "");
                pec.SetAttribute("Xh", strXh);
                pec.SetAttribute("Psys", strPsys);
                pec.SetAttribute("IsZJF", "0");
                pec.SetAttribute("AutoCalc", "0");
                pec.SetAttribute("DFFS", "1");
                pec.SetAttribute("MinDF", "0");
                pec.SetAttribute("MaxDF", strMaxDF);
                pec.SetAttribute("JZZGS", ""); // 计算公式
                pec.SetAttribute("JZZGSParams", ""); // 计算公式参数
                pec.SetAttribute("GS", ""); // 固定公式格式
                pec.SetAttribute("GSParams", ""); // 固定格式参数
                pec.SetAttribute("ZHDJGS", ""); // 组合等级公式
                pec.SetAttribute("ZHDJParams", ""); // 组合等级格式参数
                pec.SetAttribute("Psbz", strPsbz);
                pec.SetAttribute("EconomicPWS", "-3");
                pec.SetAttribute("PingFenMethod", "2");
                pec.SetAttribute("IsMustPass","0");
                pec.SetAttribute("PFDMapUrl", strPFDMapUrl);
                pec.SetAttribute("PFDDangCi", "0"); //默认0
                pec.SetAttribute("PFDMapDesp", "");
                pEcomicPS.AppendChild(pec);
            }
        }

         /// <summary>
        /// 生成技术评审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="pTechPS"></param>
        /// <param name="dt"></param>
        /// <param name="strZXH"></param>
        /// <param name="strPFDMapUrl"></param>
        private void GetTechCSElement(XmlDocument pDoc, ref XmlElement pTechPS, DataTable dt, string strZXH, string strPFDMapUrl)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int iIndex = i + 1;
                string strXh = String.Format("{0}.{1}", strZXH, iIndex.ToString());
                string strPsys = dt.Rows[i]["Psys"].ToString();
                string strPsbz = dt.Rows[i]["Psbz"].ToString();
                string strMaxDF = dt.Rows[i]["MaxDF"].ToString();
                string strMinDF = dt.Rows[i]["MinDF"].ToString();
                string strPingFenMethod = dt.Rows[i]["PingFenMethod"].ToString();

                string strZDFZPFDangCi = "";
                // PingFenMethod decides how MaxDF and the grade text are built: "3" and "4" derive
                // both from the grade columns, any other value keeps the row's MaxDF and an empty
                // grade text.
                switch (strPingFenMethod)
                {
                    case "2":
                        break;
                    case "3":
                        {
                            // Method 3: MaxDF is the top grade score, and the grade text lists the
                            // four scores in column order, blanks as 0. YouFen 10, LiangFen 8,
                            // ZhongFen 6 and an empty ChaFen give MaxDF "10" and
                            // "优(~10);中(~8);差(~6);无(~0)".
                            strMaxDF = !string.IsNullOrEmpty(dt.Rows[i]["YouFen"].ToString()) ? dt.Rows[i]["YouFen"].ToString() : "0";
                            strZDFZPFDangCi = String.Format("优(~{0});中(~{1});差(~{2});无(~{3})", strMaxDF
                                , string.IsNullOrEmpty(dt.Rows[i]["LiangFen"].ToString()) ? "0" : dt.Rows[i]["LiangFen"].ToString()
                                , string.IsNullOrEmpty(dt.Rows[i]["ZhongFen"].ToString()) ? "0" : dt.Rows[i]["ZhongFen"].ToString()
                                , string.IsNullOrEmpty(dt.Rows[i]["ChaFen"].ToString()) ? "0" : dt.Rows[i]["ChaFen"].ToString());
                        }
                        break;
                    case "4":
                        {
                            // Method 4: MaxDF is the top range's maximum and the text lists each
                            // range as min~max, with the last range running from 0 to ChaMinFen.
                            // YouMinFen 8, YouMaxFen 10, LiangMinFen 6, LiangMaxFen 8, ZhongMinFen
                            // 3, ZhongMaxFen 6 and ChaMinFen 1 give
                            // "优(8~10);中(6~8);差(3~6);无(0~1)".
                            strMaxDF = !string.IsNullOrEmpty(dt.Rows[i]["YouMaxFen"].ToString()) ? dt.Rows[i]["YouMaxFen"].ToString() : "0";

                            string strYouMinFen = string.IsNullOrEmpty(dt.Rows[i]["YouMinFen"].ToString()) ? "0" : dt.Rows[i]["YouMinFen"].ToString();
                            string strLiangMaxFen = string.IsNullOrEmpty(dt.Rows[i]["LiangMaxFen"].ToString()) ? "0" : dt.Rows[i]["LiangMaxFen"].ToString();
                            string strLiangMinFen = string.IsNullOrEmpty(dt.Rows[i]["LiangMinFen"].ToString()) ? "0" : dt.Rows[i]["LiangMinFen"].ToString();
                            string strZhongMaxFen = string.IsNullOrEmpty(dt.Rows[i]["ZhongMaxFen"].ToString()) ? "0" : dt.Rows[i]["ZhongMaxFen"].ToString();
                            string strZhongMinFen = string.IsNullOrEmpty(dt.Rows[i]["ZhongMinFen"].ToString()) ? "0" : dt.Rows[i]["ZhongMinFen"].ToString();
                            string strChaMaxFen = string.IsNullOrEmpty(dt.Rows[i]["ChaMaxFen"].ToString()) ? "0" : dt.Rows[i]["ChaMaxFen"].ToString();
                            string strChaMinFen = string.IsNullOrEmpty(dt.Rows[i]["ChaMinFen"].ToString()) ? "0" : dt.Rows[i]["ChaMinFen"].ToString();
                            strZDFZPFDangCi = String.Format("优({0}~{1});中({2}~{3});差({4}~{5});无(0~{6})"
                                , strYouMinFen, strMaxDF, strLiangMinFen, strLiangMaxFen, strZhongMinFen, strZhongMaxFen, strChaMinFen);
                        }
                        break;
                }

                XmlElement pec = pDoc.CreateElement("", "TechCS", "");
                pec.SetAttribute("Xh", strXh);
                pec.SetAttribute("Psys", strPsys);
                pec.SetAttribute("Psbz", strPsbz);
                // MaxDF is the row's own value only for methods other than 3 and 4, and MinDF is
                // taken from the row here, unlike the business rows.
                pec.SetAttribute("MaxDF", strMaxDF);
                pec.SetAttribute("MinDF", strMinDF);
                pec.SetAttribute("TechPWS", "0");
                pec.SetAttribute("PingFenMethod", strPingFenMethod);
                // Every technical row writes the PFDMapUrl it was given, which is empty for both
                // callers.
                pec.SetAttribute("PFDMapUrl", strPFDMapUrl);
                pec.SetAttribute("IsMustPass","0");
                pec.SetAttribute("PFDDangCi", strZDFZPFDangCi);
                pec.SetAttribute("PFDMapDesp", "");
                pTechPS.AppendChild(pec);
            }
        }

        /// <summary>
        /// 生成技术评审
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="pEsElement"></param>
        /// <param name="strJson"></param>
        private void getZJPFTechCSElement(XmlDocument pDoc, ref XmlElement pEsElement, string strJson)
        {
            XmlDocument doc = JsonConvert.DeserializeXmlNode(strJson, "root");
            XmlNode Node = doc.SelectSingleNode("root");
            XmlNodeList rowXNodeList = Node.SelectNodes("rows");
            foreach (XmlNode rowNode in rowXNodeList)
            {
                //评分因素 ；评分标准 ；最高分 ；最低分
                XmlNode xuhaoNode = rowNode.SelectSingleNode("xuhao");
                string strXuhao = string.Format("1.{0}", xuhaoNode.InnerText);

                XmlNode PingFenYinSuNode = rowNode.SelectSingleNode("PingFenYinSu");
                string strPsys = PingFenYinSuNode.InnerText;

                XmlNode PingFenBiaoZhunNode = rowNode.SelectSingleNode("PingFenBiaoZhun");
                string strPsbz = PingFenBiaoZhunNode.InnerText;

                XmlNode ZuiGaoFenNode = rowNode.SelectSingleNode("ZuiGaoFen");
                string strMaxDF = ZuiGaoFenNode.InnerText;

                XmlNode ZuiDiFenNode = rowNode.SelectSingleNode("ZuiDiFen");
                string strMinDF = ZuiDiFenNode.InnerText;

                XmlElement pec = pDoc.CreateElement("", "TechCS", "");
                pec.SetAttribute("Xh", strXuhao);
                pec.SetAttribute("Psys", strPsys);
                pec.SetAttribute("Psbz", strPsbz);
                pec.SetAttribute("MaxDF", strMaxDF);
                pec.SetAttribute("MinDF", strMinDF);
                pec.SetAttribute("TechPWS", "0");
                pec.SetAttribute("PingFenMethod", "2");
                pec.SetAttribute("PFDMapUrl", "1.22");
                pec.SetAttribute("IsMustPass","0");
                pec.SetAttribute("PFDDangCi", " ");
                pec.SetAttribute("PFDMapDesp", "");
                pEsElement.AppendChild(pec);
            }
        }
        /// <summary>
        /// 生成综合评审元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getZhpsElement(XmlDocument pDoc)
        {
            XmlElement pZHPS = pDoc.CreateElement("", "Zhps", "");
            return pZHPS;
        }

        /// <summary>
        /// 生成其他评审元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getQtpsESElement(XmlDocument pDoc)
        {
            XmlElement pQtEs = pDoc.CreateElement("", "Qtps", "");
            return pQtEs;
        }

        #endregion
        #region 生成废标条款元素
        /// <summary>
        /// 生成废标条款元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getFBTKElement(XmlDocument pDoc)
        {
            XmlElement pEle = pDoc.CreateElement("", "FBTK", "");

            return pEle;
        }
        #endregion

        #region 生成网厅发包条款元素
        /// <summary>
        /// 生成网厅材料清单
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getNetFileElement(XmlDocument pDoc)
        {
            XmlElement pEle = pDoc.CreateElement("", "NetFile", "");

            return pEle;
        }

        /// <summary>
        /// 生成发包条款明细元素
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getFBTKMXElement(XmlDocument pDoc)
        {
            XmlElement temp = pDoc.CreateElement("", "FBTKMX", "");
            temp.SetAttribute("Xh", "1");
            //FBNR
            temp.SetAttribute("FBNR", " ");

            return temp;
        }
        #endregion

        /// <summary>
        /// 生成招标文件清单
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        private XmlElement getZBFileTender(XmlDocument pDoc)
        {
            // xuhao counts only the files actually listed, so when the deposit entry is absent the
            // 答疑 file takes number 2.
            int xuhao = 1;
            XmlElement pZBFileTender = pDoc.CreateElement("", "ZBFileTender", "");
            XmlElement pZBFileTenderMX = pDoc.CreateElement("", "ZBFile", "");
            pZBFileTenderMX.SetAttribute("Xh", xuhao.ToString());
            pZBFileTenderMX.SetAttribute("FileName", "招标文件文字部分");
            pZBFileTenderMX.SetAttribute("FileLx", "1");
            pZBFileTenderMX.SetAttribute("TenderLx", "1");
            pZBFileTenderMX.SetAttribute("TenderName", "招标文件文字部分.pdf");
            pZBFileTender.AppendChild(pZBFileTenderMX);

            xuhao++;

            // The deposit form is listed only when the flag is exactly "1", whereas the tree hides
            // its node only for "0"; with the flag absent, the node shows but no file entry is
            // written.
            if (0 == this.GetBiaoShuValue("投标保证金是否委托代收代退").CompareTo("1"))
            {
                pZBFileTenderMX = pDoc.CreateElement("", "ZBFile", "");
                pZBFileTenderMX.SetAttribute("Xh", xuhao.ToString());
                pZBFileTenderMX.SetAttribute("FileName", "保证金委托书");
                pZBFileTenderMX.SetAttribute("FileLx", "1");
                pZBFileTenderMX.SetAttribute("TenderLx", "7");
                pZBFileTenderMX.SetAttribute("TenderName", "保证金委托书.pdf");
                pZBFileTender.AppendChild(pZBFileTenderMX);

                xuhao++;
            }

            // g_nDYType is the value generateZBXML stored at its start; any positive value lists
            // the 答疑 file.
            if (this.g_nDYType > 0)
            {
                pZBFileTenderMX = pDoc.CreateElement("", "ZBFile", "");
                pZBFileTenderMX.SetAttribute("Xh", xuhao.ToString());
                pZBFileTenderMX.SetAttribute("FileName", "答疑说明文件");
                pZBFileTenderMX.SetAttribute("FileLx", "1");
                pZBFileTenderMX.SetAttribute("TenderLx", "8");
                pZBFileTenderMX.SetAttribute("TenderName", "答疑说明文件.pdf");
                pZBFileTender.AppendChild(pZBFileTenderMX);

                xuhao++;
            }

            // The text-part file is always entry 1, so the list holds one to three entries.
            return pZBFileTender;
        }

        /// <summary>
        /// 设置NavBar的选中
        /// </summary>
        /// <param name="xnb"></param>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        public string SetNavNodeSelect(DevExpress.XtraNavBar.NavBarControl xnb, string strUrl)
        {
            return "";
        }

        /// <summary>
        /// 获取完整时间格式
        /// </summary>
        /// <returns></returns>
        public string FormatTimeString(string strTime)
        {
            // Convert.ToDateTime parses with the current culture and throws FormatException for an
            // empty or unparseable string. In the custom format the T is copied literally and HH
            // is the 24-hour clock, so an input holding only a date yields T00:00:00.
            return System.Convert.ToDateTime(strTime).ToString("yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>
        /// 获取招标项目汇总的Json
        /// </summary>
        /// <returns></returns>
        public string GetZBProjectSummaryJson()
        {
            // No try block here: a missing or malformed summary file throws to the caller, unlike
            // the other summary methods.
            string strXmlPath = FileBLL.GetZBProjectSummaryXmlPath();
            XmlDataDocument doc = new XmlDataDocument();
            doc.Load(strXmlPath);
            XmlNode Node = doc.DocumentElement;

            string strJson = "";

            // With no ITEM children the method returns the empty string, not "[]".
            XmlNodeList nodes = Node.SelectNodes("ITEM");
            if (null != nodes && nodes.Count > 0)
            {
                List<string> list = new List<string>();

                foreach (XmlNode xn in nodes)
                {
                    // Json.NET wraps each element in its name and marks attributes with @. <ITEM
                    // ProjectName="A" ProjectPath="p"/> serializes to
                    // {"ITEM":{"@ProjectName":"A","@ProjectPath":"p"}}; removing the wrapper
                    // prefix and the last brace, then each quote-@ pair, leaves
                    // {"ProjectName":"A","ProjectPath":"p"}.
                    string strTemp = JsonConvert.SerializeXmlNode(xn);
                    // Strings of ten characters or fewer are added unchanged, wrapper included.
                    if (strTemp.Length > 10)
                    {
                        strTemp = strTemp.Replace("{\"ITEM\":", "");
                        strTemp = strTemp.Substring(0, strTemp.Length - 1);
                        strTemp = strTemp.Replace("\"@", "\"");
                    }

                    list.Add(strTemp);
                }

                // The objects are joined with commas in document order, so the most recently
                // prepended project comes first in the array.
                strJson = "[" + string.Join(",", list.ToArray()) + "]";
            }

            return strJson;
        }

        /// <summary>
        /// 删除招标项目汇总中的工程
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool DeleteZBProjectSummary(string path)
        {
            // Only a found and removed item returns true; every other path ends here with false.
            bool bReturn = false;

            try
            {
                string strXmlPath = FileBLL.GetZBProjectSummaryXmlPath();
                XmlDataDocument doc = new XmlDataDocument();
                doc.Load(strXmlPath);
                XmlNode Node = doc.DocumentElement;
                // The path is looked up as given and then with each backslash doubled, because
                // AddZBProjectSummary stores doubled backslashes while UpdateLastProject stores
                // the path as given. The path sits inside single quotes, so a path containing an
                // apostrophe makes the expression invalid; the exception is caught and false is
                // returned.
                XmlNode selectNode = Node.SelectSingleNode("ITEM[@ProjectPath='" + path + "']");
                if (null == selectNode)
                {
                    selectNode = Node.SelectSingleNode("ITEM[@ProjectPath='" + path.Replace("\\", "\\\\") + "']");
                }
                if (null != selectNode)
                {
                    // Only the first matching ITEM is removed and the file is rewritten only then;
                    // false means either no match or an error.
                    Node.RemoveChild(selectNode);
                    doc.Save(strXmlPath);
                    return true;
                }
            }
            catch
            {
                // Load, lookup and save failures all end here and report false, leaving the file
                // as it was unless the save itself failed partway.
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// 招标工程汇总添加新节点
        /// </summary>
        /// <param name="model"></param>
        public bool AddZBProjectSummary(ProjectModel model)
        {
            bool bReturn = false;

            try
            {
                string strXmlPath = FileBLL.GetZBProjectSummaryXmlPath();
                XmlDataDocument doc = new XmlDataDocument();
                doc.Load(strXmlPath);
                XmlNode Node = doc.DocumentElement;

                // A new ITEM is added on each call without checking for an existing entry, so
                // adding the same project twice leaves two items.
                XmlElement itemChildNode = doc.CreateElement("ITEM");
                itemChildNode.SetAttribute("ProjectName", model.ProjectName);
                // Backslashes are doubled before storing: C:\a\b.x is written as C:\\a\\b.x, which
                // is why the lookups also try the doubled form.
                itemChildNode.SetAttribute("ProjectPath", model.ProjectPath.Replace("\\", "\\\\"));
                // LastTime uses local time in a format with literal 年, 月 and 日 characters and a
                // 24-hour clock.
                itemChildNode.SetAttribute("LastTime", System.DateTime.Now.ToString("yyyy年MM月dd日HH:mm:ss"));

                // PrependChild puts the newest item first in the file and therefore first in the
                // JSON list.
                doc.DocumentElement.PrependChild(itemChildNode);
                doc.Save(strXmlPath);

                bReturn = true;
            }
            catch
            {
                // Any failure, including a null model or path, a missing file or a failed save, is
                // reported as false.
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// 更新工程信息的最后时间
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateZBProjectSummary(ProjectModel model)
        {
            bool bReturn = false;

            try
            {
                string strXmlPath = FileBLL.GetZBProjectSummaryXmlPath();
                XmlDataDocument doc = new XmlDataDocument();
                doc.Load(strXmlPath);
                XmlNode Node = doc.DocumentElement;
                // Same two-step lookup as DeleteZBProjectSummary; only LastTime changes, and
                // ProjectName stays as stored.
                string strPrjPath = model.ProjectPath;
                XmlNode selectNode = Node.SelectSingleNode("ITEM[@ProjectPath='" + strPrjPath + "']");
                if (null == selectNode)
                {
                    selectNode = Node.SelectSingleNode("ITEM[@ProjectPath='" + strPrjPath.Replace("\\", "\\\\") + "']");
                }
                if (null != selectNode)
                {
                    XmlElement selectElement = (XmlElement)selectNode;
                    selectElement.SetAttribute("LastTime", System.DateTime.Now.ToString("yyyy年MM月dd日HH:mm:ss"));
                    doc.Save(strXmlPath);

                    // true only when an item was found and the file saved; no match returns false
                    // without writing.
                    bReturn = true;
                }
            }
            catch
            {
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// 刷新工程文件中的Last工程
        /// </summary>
        /// <param name="strPrjPath"></param>
        public void UpdateLastProject(string strPrjPath)
        {
            // Every exception is swallowed, so the caller cannot tell whether the summary changed.
            try
            {
                string strXmlPath = FileBLL.GetZBProjectSummaryXmlPath();
                XmlDataDocument doc = new XmlDataDocument();
                doc.Load(strXmlPath);
                XmlNode Node = doc.DocumentElement;

                // Found: name and time are refreshed. Not found: a new item is prepended with the
                // path as given, not with doubled backslashes as AddZBProjectSummary writes it.
                XmlNode selectNode = Node.SelectSingleNode("ITEM[@ProjectPath='" + strPrjPath + "']");
                if (null == selectNode)
                {
                    selectNode = Node.SelectSingleNode("ITEM[@ProjectPath='" + strPrjPath.Replace("\\", "\\\\") + "']");
                }

                if (null != selectNode)
                {
                    // The name is read from the project file on each call; when that read fails
                    // the stored name becomes empty.
                    XmlHelper.SetAttributeInnerTxt(selectNode, "ProjectName", GetXMMC(strPrjPath));
                    XmlHelper.SetAttributeInnerTxt(selectNode, "LastTime", System.DateTime.Now.ToString("yyyy年MM月dd日HH:mm:ss"));
                    doc.Save(strXmlPath);
                }
                else
                {
                    XmlElement itemChildNode = doc.CreateElement("ITEM");
                    itemChildNode.SetAttribute("ProjectName", this.GetXMMC(strPrjPath));
                    // This item stores the raw path, so later lookups find it on their first,
                    // unescaped attempt.
                    itemChildNode.SetAttribute("ProjectPath", strPrjPath);
                    itemChildNode.SetAttribute("LastTime", System.DateTime.Now.ToString("yyyy年MM月dd日HH:mm:ss"));

                    doc.DocumentElement.PrependChild(itemChildNode);
                    doc.Save(strXmlPath);
                }
            }
            catch
            {
            }
        }

        public string GetXMMC(string strPrjPath)
        {
            string strReturn = string.Empty;
            try
            {
                XmlDocument docPrj = new XmlDocument();
                // The project file is opened by path; a missing or malformed file lands in the
                // catch below.
                docPrj.Load(strPrjPath);
                // The project file must have its root named lantenia; only the first matching item
                // is used.
                XmlNode projectNode = docPrj.SelectSingleNode("lantenia/displayfield/item[@field='XMMC']");
                if (null != projectNode)
                {
                    // Any load or lookup failure leaves the empty string, the same result as a
                    // project file without that field.
                    strReturn = XmlHelper.GetAttributeInnerTxt(projectNode, "value");
                }
            }
            catch (Exception)
            {
            }
            return strReturn;
        }

        /// <summary>
        /// 初始化工程信息
        /// </summary>
        /// <returns></returns>
        public ProjectModel InitProjectModel()
        {
            // Only the GUID and creation time are set; the path fields stay unset until
            // UpdateProjectModel is called.
            return new ProjectModel()
            {
                strGuid = System.Guid.NewGuid().ToString(),
                CreateTime = System.DateTime.Now
            };
        }

        /// <summary>
        /// 更新工程信息
        /// </summary>
        /// <param name="model"></param>
        public void UpdateProjectModel(ProjectModel model, string projectPath)
        {
            // All four fields derive from one path. For D:\work\abc.x the name is abc, the
            // directory D:\work and the temp folder D:\work\abcydtbtmp~.
            model.ProjectPath = projectPath;
            model.ProjectName = Path.GetFileNameWithoutExtension(projectPath);
            model.ProjectDir = Path.GetDirectoryName(projectPath);
            // The temp folder is only named here, next to the project file; nothing is created on
            // disk.
            model.TempDir = Path.Combine(model.ProjectDir, model.ProjectName + "ydtbtmp~");
        }

        /// <summary>
        /// 核查工程变化
        /// </summary>
        /// <param name="ArrName"></param>
        /// <param name="ArrOldValue"></param>
        /// <param name="ArrNewValue"></param>
        /// <param name="ArrPageName"></param>
        public void ComparePreProject(ref ArrayList ArrName, ref ArrayList ArrOldValue, ref ArrayList ArrNewValue, ref ArrayList ArrPageName)
        {
            // The four lists receive two entries each on every call, with empty old and new
            // values, whatever they already contain; a second call appends the same two entries
            // again.
            ArrName.Add("招标内容");
            ArrOldValue.Add("");
            ArrNewValue.Add("");
            ArrPageName.Add("2.html");//页面中心

            ArrName.Add("付款条件");
            ArrOldValue.Add("");
            ArrNewValue.Add("");
            ArrPageName.Add("5.html");//页面中心
        }

        /// <summary>
        /// 获取详细评审明细
        /// </summary>
        /// <param name="ArrName"></param>
        /// <param name="ArrNewValue"></param>
        public DataTable GetXXPSDetail(ref ArrayList ArrName, ref ArrayList ArrNewValue)
        {
            // Loads the settings like generateZBXML but leaves g_nDYType as it was, so the file
            // list of a later generation is unaffected.
            this.g_ArrName.Clear();
            this.g_ArrValue.Clear();

            this.g_ArrName.AddRange(ArrName);
            this.g_ArrValue.AddRange(ArrNewValue);

            // ID numbers run across all categories: two performance rows then one finance row get
            // 1, 2 and 3, because each helper uses the table's current row count.
            DataTable dt = new DataTable();
            dt.Columns.Add("ID");
            dt.Columns.Add("TYPE");
            dt.Columns.Add("PSYS");
            dt.Columns.Add("PSBZ");

            string strJson = string.Empty;
            string strMethodID = string.Empty;
            string strMethodDescription = string.Empty;

            //业绩评审
            strMethodID = this.GetBiaoShuValue("详细评审业绩评分方法ID");
            strJson = this.GetBiaoShuValue("详细评审业绩评分");
            // Method IDs "2", "3" and "4" pick the description style; any other value, an absent
            // one included, adds no rows for that category. The categories are added in the order
            // performance, finance, reputation, service.
            switch (strMethodID)
            {
                case "2":
                    this.GetZJPFMS(ref dt, "业绩评分", strJson);//字典评分
                    break;
                case "3":
                    this.GetDJPFMS(ref dt, "业绩评分", strJson);//等级评分
                    break;
                case "4":
                    this.GetDJZJPFMS(ref dt, "业绩评分", strJson);//等级区间分
                    break;
                default:
                    break;
            }

            //财务状况评审
            strMethodID = this.GetBiaoShuValue("详细评审财务状况评分方法ID");
            strJson = this.GetBiaoShuValue("详细评审财务状况评分");
            switch (strMethodID)
            {
                case "2":
                    this.GetZJPFMS(ref dt, "财务状况评分", strJson);//字典评分
                    break;
                case "3":
                    this.GetDJPFMS(ref dt, "财务状况评分", strJson);//等级评分
                    break;
                case "4":
                    this.GetDJZJPFMS(ref dt, "财务状况评分", strJson);//等级区间分
                    break;
                default:
                    break;
            }

            //信誉评审
            strMethodID = this.GetBiaoShuValue("详细评审信誉评分方法ID");
            strJson = this.GetBiaoShuValue("详细评审信誉评分");
            switch (strMethodID)
            {
                case "2":
                    this.GetZJPFMS(ref dt, "信誉评分", strJson);//字典评分
                    break;
                case "3":
                    this.GetDJPFMS(ref dt, "信誉评分", strJson);//等级评分
                    break;
                case "4":
                    this.GetDJZJPFMS(ref dt, "信誉评分", strJson);//等级区间分
                    break;
                default:
                    break;
            }

            //服务评审
            strMethodID = this.GetBiaoShuValue("详细评审服务评分方法ID");
            strJson = this.GetBiaoShuValue("详细评审服务评分");
            switch (strMethodID)
            {
                case "2":
                    this.GetZJPFMS(ref dt, "服务评分", strJson);//字典评分
                    break;
                case "3":
                    this.GetDJPFMS(ref dt, "服务评分", strJson);//等级评分
                    break;
                case "4":
                    this.GetDJZJPFMS(ref dt, "服务评分", strJson);//等级区间分
                    break;
                default:
                    break;
            }

            return dt;
        }

        /// <summary>
        /// 返回字典评分
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="strType"></param>
        /// <param name="strJson"></param>
        private void GetZJPFMS(ref DataTable dt, string strType, string strJson)
        {
            // An empty JSON setting adds nothing and leaves the table as it was.
            if (string.IsNullOrEmpty(strJson)) return;

            // Json.NET turns each element of the rows array into a repeated <rows> element under
            // <root>, so the loop sees one node per row, and JSON without a rows property yields
            // none. A row lacking any of the four fields throws NullReferenceException at its
            // InnerText.
            XmlDocument doc = JsonConvert.DeserializeXmlNode(strJson, "root");
            XmlNode Node = doc.SelectSingleNode("root");
            XmlNodeList rowXNodeList = Node.SelectNodes("rows");
            foreach (XmlNode rowNode in rowXNodeList)
            {
                //评分因素 ；评分标准 ；最高分 ；最低分
                XmlNode PingFenYinSuNode = rowNode.SelectSingleNode("PingFenYinSu");
                string strPsys = PingFenYinSuNode.InnerText;

                XmlNode PingFenBiaoZhunNode = rowNode.SelectSingleNode("PingFenBiaoZhun");
                string strPsbz = PingFenBiaoZhunNode.InnerText;

                XmlNode ZuiGaoFenNode = rowNode.SelectSingleNode("ZuiGaoFen");
                string strZuiGaoFen = ZuiGaoFenNode.InnerText;

                XmlNode ZuiDiFenNode = rowNode.SelectSingleNode("ZuiDiFen");
                string strZuiDiFen = ZuiDiFenNode.InnerText;

                // The maximum is appended on a new line: text "X" with ZuiGaoFen 5 becomes "X"
                // followed by a newline and （满分5分）.
                strPsbz = string.Format("{0}\n（满分{1}分）", strPsbz, strZuiGaoFen);

                DataRow dr = dt.NewRow();
                // ID is one more than the rows already present, so numbering continues across the
                // categories added before.
                dr["ID"] = (dt.Rows.Count + 1);
                dr["TYPE"] = strType;
                dr["PSYS"] = strPsys;
                dr["PSBZ"] = strPsbz;

                dt.Rows.Add(dr);
            }
        }

        /// <summary>
        /// 返回等级分评分
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="strType"></param>
        /// <param name="strJson"></param>
        private void GetDJPFMS(ref DataTable dt, string strType, string strJson)
        {
            // Same empty-input rule and rows layout as GetZJPFMS; each row must carry all six
            // fields read below.
            if (string.IsNullOrEmpty(strJson)) return;

            XmlDocument doc = JsonConvert.DeserializeXmlNode(strJson, "root");
            XmlNode Node = doc.SelectSingleNode("root");
            XmlNodeList rowXNodeList = Node.SelectNodes("rows");
            foreach (XmlNode rowNode in rowXNodeList)
            {
                XmlNode PingFenYinSuNode = rowNode.SelectSingleNode("PingFenYinSu");
                string strPsys = PingFenYinSuNode.InnerText;

                XmlNode PingFenBiaoZhunNode = rowNode.SelectSingleNode("PingFenBiaoZhun");
                string strPsbz = PingFenBiaoZhunNode.InnerText;

                XmlNode YouFenNode = rowNode.SelectSingleNode("YouFen");
                string strYouFen = YouFenNode.InnerText;

                XmlNode LiangFenNode = rowNode.SelectSingleNode("LiangFen");
                string strLiangFen = LiangFenNode.InnerText;

                XmlNode ZhongFenNode = rowNode.SelectSingleNode("ZhongFen");
                string strZhongFen = ZhongFenNode.InnerText;

                XmlNode ChaFenNode = rowNode.SelectSingleNode("ChaFen");
                string strChaFen = ChaFenNode.InnerText;

                // YouFen 10, LiangFen 8, ZhongFen 6 and ChaFen 0 give "优(~10);中(~8);差(~6);无(~0)",
                // appended after a newline with the 等级分 label. Empty scores are not replaced by 0
                // here, unlike GetTechCSElement.
                string strDJFRemark = string.Format("优(~{0});中(~{1});差(~{2});无(~{3})"
                    , strYouFen, strLiangFen, strZhongFen, strChaFen);

                strPsbz = string.Format("{0}\n（等级分：{1}）", strPsbz, strDJFRemark);

                DataRow dr = dt.NewRow();
                dr["ID"] = (dt.Rows.Count + 1);
                dr["TYPE"] = strType;
                dr["PSYS"] = strPsys;
                dr["PSBZ"] = strPsbz;

                dt.Rows.Add(dr);
            }
        }

        /// <summary>
        /// 返回等级区间分评分
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="strType"></param>
        /// <param name="strJson"></param>
        private void GetDJZJPFMS(ref DataTable dt, string strType, string strJson)
        {
            // Same empty-input rule and rows layout; every row must carry all ten fields read
            // below.
            if (string.IsNullOrEmpty(strJson)) return;

            XmlDocument doc = JsonConvert.DeserializeXmlNode(strJson, "root");
            XmlNode Node = doc.SelectSingleNode("root");
            XmlNodeList rowXNodeList = Node.SelectNodes("rows");
            foreach (XmlNode rowNode in rowXNodeList)
            {
                XmlNode PingFenYinSuNode = rowNode.SelectSingleNode("PingFenYinSu");
                string strPsys = PingFenYinSuNode.InnerText;

                XmlNode PingFenBiaoZhunNode = rowNode.SelectSingleNode("PingFenBiaoZhun");
                string strPsbz = PingFenBiaoZhunNode.InnerText;

                XmlNode YouMaxFenNode = rowNode.SelectSingleNode("YouMaxFen");
                string strYouMaxFen = YouMaxFenNode.InnerText;

                XmlNode YouMinFenNode = rowNode.SelectSingleNode("YouMinFen");
                string strYouMinFen = YouMinFenNode.InnerText;

                XmlNode LiangMaxFenNode = rowNode.SelectSingleNode("LiangMaxFen");
                string strLiangMaxFen = LiangMaxFenNode.InnerText;

                XmlNode LiangMinFenNode = rowNode.SelectSingleNode("LiangMinFen");
                string strLiangMinFen = LiangMinFenNode.InnerText;

                XmlNode ZhongMaxFenNode = rowNode.SelectSingleNode("ZhongMaxFen");
                string strZhongMaxFen = ZhongMaxFenNode.InnerText;

                XmlNode ZhongMinFenNode = rowNode.SelectSingleNode("ZhongMinFen");
                string strZhongMinFen = ZhongMinFenNode.InnerText;

                XmlNode ChaMaxFenNode = rowNode.SelectSingleNode("ChaMaxFen");
                string strChaMaxFen = ChaMaxFenNode.InnerText;

                XmlNode ChaMinFenNode = rowNode.SelectSingleNode("ChaMinFen");
                string strChaMinFen = ChaMinFenNode.InnerText;

                // The last range runs from 0 to ChaMinFen. With 8~10, 6~8, 3~6 and ChaMinFen 1 the
                // text is "优(8~10);中(6~8);差(3~6);无(0~1)", appended after a newline with the 等级区间分
                // label.
                string strDJQJFRemark = string.Format("优({0}~{1});中({2}~{3});差({4}~{5});无(0~{6})"
                    , strYouMinFen, strYouMaxFen, strLiangMinFen, strLiangMaxFen, strZhongMinFen, strZhongMaxFen, strChaMinFen);

                strPsbz = string.Format("{0}\n（等级区间分：{1}）", strPsbz, strDJQJFRemark);

                DataRow dr = dt.NewRow();
                dr["ID"] = (dt.Rows.Count + 1);
                dr["TYPE"] = strType;
                dr["PSYS"] = strPsys;
                dr["PSBZ"] = strPsbz;

                dt.Rows.Add(dr);
            }
        }

        //-----创建工程临时目录
        private void CreateZBtempDir(ProjectModel model)
        {
            if (string.IsNullOrEmpty(model.TempDir) || System.IO.File.Exists(model.TempDir)) return;
            string strDir = model.TempDir;
            if (System.IO.Directory.Exists(strDir)) return;

            System.IO.Directory.CreateDirectory(strDir);
        }

         /// <summary>
        /// 解析查询字符串
        /// </summary>
        /// <param name="queryString"></param>
        /// <returns></returns>
        public NameValueCollection GetQueryString(string queryString)
        {
            // Equivalent to passing no encoding and isEncoded true, so each key and value is
            // decoded with the encoding MyUrlDeCode guesses.
            return GetQueryString(queryString, null, true);
        }

        /// <summary>
        /// 解析查询字符串
        /// </summary>
        /// <param name="queryString"></param>
        /// <param name="encoding"></param>
        /// <param name="isEncoded"></param>
        /// <returns></returns>
        public NameValueCollection GetQueryString(string queryString, Encoding encoding, bool isEncoded)
        {
            // Every ? is removed, not only a leading one, so a value containing ? loses it. A null
            // queryString throws here.
            queryString = queryString.Replace("?", "");
            // Keys compare ignoring case: "A=1&a=2" yields one key whose value is "2".
            NameValueCollection result = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(queryString))
            {
                int length = queryString.Length;
                // The outer loop starts each segment at i; the inner loop advances i to the next &
                // or the end, remembering only the first =. The outer i++ then steps past the &.
                for (int i = 0; i < length; i++)
                {
                    int startIndex = i;
                    int index = -1;
                    while (i < length)
                    {
                        char item = queryString[i];
                        if (item == '=')
                        {
                            // Only the first = is recorded, so later = characters stay part of the
                            // value.
                            if (index < 0)
                            {
                                index = i;
                            }
                        }
                        else if (item == '&')
                        {
                            break;
                        }
                        i++;
                    }
                    string key = null;
                    string value = null;
                    // "a=1&b&c=x=y" gives a = "1", b = null and c = "x=y". A leading & makes an
                    // empty first segment, so "&id=c" also stores the empty key with a null value.
                    if (index >= 0)
                    {
                        key = queryString.Substring(startIndex, index - startIndex);
                        // The value runs from just after = up to the & or end: for "a=1&", index 1
                        // and i 3 give Substring(2, 1), which is "1".
                        value = queryString.Substring(index + 1, (i - index) - 1);
                    }
                    else
                    {
                        key = queryString.Substring(startIndex, i - startIndex);
                    }
                    // Key and value are URL-decoded only when isEncoded is set, and a null value
                    // stays null. Assigning through the indexer replaces an earlier value, so for
                    // a repeated key the last one wins. When the string ends with '&', the check
                    // that follows adds the empty segment after it under the empty key, so
                    // "id=c&" yields id = "c" and "" = "".
                    if (isEncoded)
                    {
                        // Decoding happens per key and value, so an encoded & or = inside them is
                        // decoded only after the split and does not act as a separator.
                        result[MyUrlDeCode(key, encoding)] = MyUrlDeCode(value, encoding);
                    }
                    else
                    {
                        result[key] = value;
                    }
                    //这个判断主要是为了处理这种类型的字符 &id=c&
                    if (i == length - 1 && queryString[i] == '&')
                        result[string.Empty] = string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// 自定义UrlDecode编码
        /// </summary>
        /// <param name="str">查询参数字符串</param>
        /// <param name="encoding">字符编码</param>
        /// <returns></returns>
        public static string MyUrlDeCode(string str, Encoding encoding)
        {
            // Null and empty strings are returned unchanged, which keeps a null value from
            // GetQueryString null.
            if (string.IsNullOrEmpty(str))
                return str;

            // An explicit encoding skips the guess and is used directly.
            if (encoding == null)
            {
                //先假设str是utf8编码的字符串
                Encoding utf8 = Encoding.UTF8;
                // Guessing the encoding: decode the upper-cased text as UTF-8, encode it again and
                // compare the result with the upper-cased str, so letters and escapes of either
                // case pass. Otherwise GB2312 is used, which decodes plain ASCII the same way.
                string tempStr = HttpUtility.UrlDecode(str.ToUpper(), utf8);
                // Plain ASCII often fails this round trip because UrlEncode writes a space as +:
                // "a%20b" upper-cases to "A%20B", decodes to "A B" and re-encodes to "A+B", which
                // differs, so GB2312 is chosen and still decodes the input to "a b".
                if (str.ToUpper() == HttpUtility.UrlEncode(tempStr, utf8).ToUpper())
                    encoding = Encoding.UTF8;
                else
                    encoding = Encoding.GetEncoding("gb2312");
            }
            // HttpUtility.UrlDecode also turns + into a space.
            return HttpUtility.UrlDecode(str, encoding);
        }

        /// <summary>
        /// 将StrJson转化为DataTable（仅保留选中行）
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public DataTable GetJLFASelectDataTableFromJson(string strJson)
        {
            // The column set matches GetDataTableFromJson, so both tables can feed the same row
            // readers in the builders.
            DataTable dt = new DataTable();
            dt.Columns.Add("Xh");
            dt.Columns.Add("IsSelect");
            dt.Columns.Add("Psys");
            dt.Columns.Add("Psbz");
            dt.Columns.Add("MaxDF");
            dt.Columns.Add("MinDF");
            dt.Columns.Add("YouFen");
            dt.Columns.Add("LiangFen");
            dt.Columns.Add("ZhongFen");
            dt.Columns.Add("ChaFen");
            dt.Columns.Add("YouMaxFen");
            dt.Columns.Add("YouMinFen");
            dt.Columns.Add("LiangMaxFen");
            dt.Columns.Add("LiangMinFen");
            dt.Columns.Add("ZhongMaxFen");
            dt.Columns.Add("ZhongMinFen");
            dt.Columns.Add("ChaMaxFen");
            dt.Columns.Add("ChaMinFen");
            dt.Columns.Add("PingFenMethod");
            dt.Columns.Add("PingFenDescription");

            // An empty JSON string returns the table with its columns and no rows.
            if (string.IsNullOrEmpty(strJson)) return dt;

            XmlDocument doc = JsonConvert.DeserializeXmlNode(strJson, "root");
            XmlNode Node = doc.SelectSingleNode("root");
            XmlNodeList rowXNodeList = Node.SelectNodes("rows");
            foreach (XmlNode rowNode in rowXNodeList)
            {
                XmlNode xuhaoNode = rowNode.SelectSingleNode("Xh");
                string strXh = xuhaoNode.InnerText;

                XmlNode IsSelectNode = rowNode.SelectSingleNode("IsSelect");
                // A row without IsSelect counts as "0" and is dropped; every other field must be
                // present or its InnerText throws NullReferenceException.
                string strIsSelect = "0";
                if (IsSelectNode != null)
                {
                    strIsSelect = IsSelectNode.InnerText;
                }

                XmlNode PsysNode = rowNode.SelectSingleNode("Psys");
                string strPsys = PsysNode.InnerText;

                XmlNode PsbzNode = rowNode.SelectSingleNode("Psbz");
                string strPsbz = PsbzNode.InnerText;

                XmlNode MaxDFNode = rowNode.SelectSingleNode("MaxDF");
                string strMaxDF = MaxDFNode.InnerText;

                XmlNode MinDFNode = rowNode.SelectSingleNode("MinDF");
                string strMinDF = MinDFNode.InnerText;

                XmlNode YouFenNode = rowNode.SelectSingleNode("YouFen");
                string strYouFen = YouFenNode.InnerText;

                XmlNode LiangFenNode = rowNode.SelectSingleNode("LiangFen");
                string strLiangFen = LiangFenNode.InnerText;

                XmlNode ZhongFenNode = rowNode.SelectSingleNode("ZhongFen");
                string strZhongFen = ZhongFenNode.InnerText;

                XmlNode ChaFenNode = rowNode.SelectSingleNode("ChaFen");
                string strChaFen = ChaFenNode.InnerText;

                XmlNode YouMaxFenNode = rowNode.SelectSingleNode("YouMaxFen");
                string strYouMaxFen = YouMaxFenNode.InnerText;

                XmlNode YouMinFenNode = rowNode.SelectSingleNode("YouMinFen");
                string strYouMinFen = YouMinFenNode.InnerText;

                XmlNode LiangMaxFenNode = rowNode.SelectSingleNode("LiangMaxFen");
                string strLiangMaxFen = LiangMaxFenNode.InnerText;

                XmlNode LiangMinFenNode = rowNode.SelectSingleNode("LiangMinFen");
                string strLiangMinFen = LiangMinFenNode.InnerText;

                XmlNode ZhongMaxFenNode = rowNode.SelectSingleNode("ZhongMaxFen");
                string strZhongMaxFen = ZhongMaxFenNode.InnerText;

                XmlNode ZhongMinFenNode = rowNode.SelectSingleNode("ZhongMinFen");
                string strZhongMinFen = ZhongMinFenNode.InnerText;

                XmlNode ChaMaxFenNode = rowNode.SelectSingleNode("ChaMaxFen");
                string strChaMaxFen = ChaMaxFenNode.InnerText;

                XmlNode ChaMinFenNode = rowNode.SelectSingleNode("ChaMinFen");
                string strChaMinFen = ChaMinFenNode.InnerText;

                XmlNode PingFenMethodNode = rowNode.SelectSingleNode("PingFenMethod");
                string strPingFenMethod = PingFenMethodNode.InnerText;

                XmlNode PingFenDescriptionNode = rowNode.SelectSingleNode("PingFenDescription");
                string strPingFenDescription = PingFenDescriptionNode.InnerText;

                // Kept values are true, yes and 1 in any letter case; a JSON boolean true arrives
                // as the text "true". Any other value drops the row.
                switch (strIsSelect.ToLower())
                {
                    case "true":
                    case "yes":
                    case "1":
                        {
                            DataRow dr = dt.NewRow();
                            // Kept rows are renumbered from 1, so rows selected, not selected,
                            // selected get Xh 1 and 2; IsSelect keeps its original text.
                            dr["Xh"] = (dt.Rows.Count + 1);
                            dr["IsSelect"] = strIsSelect;
                            dr["Psys"] = strPsys;
                            dr["Psbz"] = strPsbz;
                            dr["MaxDF"] = strMaxDF;
                            dr["MinDF"] = strMinDF;
                            dr["YouFen"] = strYouFen;
                            dr["LiangFen"] = strLiangFen;
                            dr["ZhongFen"] = strZhongFen;
                            dr["ChaFen"] = strChaFen;
                            dr["YouMaxFen"] = strYouMaxFen;
                            dr["YouMinFen"] = strYouMinFen;
                            dr["LiangMaxFen"] = strLiangMaxFen;
                            dr["LiangMinFen"] = strLiangMinFen;
                            dr["ZhongMaxFen"] = strZhongMaxFen;
                            dr["ZhongMinFen"] = strZhongMinFen;
                            dr["ChaMaxFen"] = strChaMaxFen;
                            dr["ChaMinFen"] = strChaMinFen;
                            dr["PingFenMethod"] = strPingFenMethod;
                            dr["PingFenDescription"] = strPingFenDescription;

                            dt.Rows.Add(dr);
                        }
                        break;
                }
            }

            return dt;
        }

        /// <summary>
        /// 将StrJson转化为DataTable
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public DataTable GetDataTableFromJson(string strJson)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Xh");
            dt.Columns.Add("IsSelect");
            dt.Columns.Add("Psys");
            dt.Columns.Add("Psbz");
            dt.Columns.Add("MaxDF");
            dt.Columns.Add("MinDF");
            dt.Columns.Add("YouFen");
            dt.Columns.Add("LiangFen");
            dt.Columns.Add("ZhongFen");
            dt.Columns.Add("ChaFen");
            dt.Columns.Add("YouMaxFen");
            dt.Columns.Add("YouMinFen");
            dt.Columns.Add("LiangMaxFen");
            dt.Columns.Add("LiangMinFen");
            dt.Columns.Add("ZhongMaxFen");
            dt.Columns.Add("ZhongMinFen");
            dt.Columns.Add("ChaMaxFen");
            dt.Columns.Add("ChaMinFen");
            dt.Columns.Add("PingFenMethod");
            dt.Columns.Add("PingFenDescription");

            // An empty JSON string returns the table with its columns and no rows.
            if (string.IsNullOrEmpty(strJson)) return dt;

            XmlDocument doc = JsonConvert.DeserializeXmlNode(strJson, "root");
            XmlNode Node = doc.SelectSingleNode("root");
            XmlNodeList rowXNodeList = Node.SelectNodes("rows");
            // Every row is kept in JSON order and renumbered from 1; IsSelect is stored as text,
            // "0" when absent, and every other field must be present.
            foreach (XmlNode rowNode in rowXNodeList)
            {
                XmlNode xuhaoNode = rowNode.SelectSingleNode("Xh");
                string strXh = xuhaoNode.InnerText;

                XmlNode IsSelectNode = rowNode.SelectSingleNode("IsSelect");
                string strIsSelect = "0";
                if ( IsSelectNode != null)
                {
                    strIsSelect = IsSelectNode.InnerText;
                }

                XmlNode PsysNode = rowNode.SelectSingleNode("Psys");
                string strPsys = PsysNode.InnerText;

                XmlNode PsbzNode = rowNode.SelectSingleNode("Psbz");
                string strPsbz = PsbzNode.InnerText;

                XmlNode MaxDFNode = rowNode.SelectSingleNode("MaxDF");
                string strMaxDF = MaxDFNode.InnerText;

                XmlNode MinDFNode = rowNode.SelectSingleNode("MinDF");
                string strMinDF = MinDFNode.InnerText;

                XmlNode YouFenNode = rowNode.SelectSingleNode("YouFen");
                string strYouFen = YouFenNode.InnerText;

                XmlNode LiangFenNode = rowNode.SelectSingleNode("LiangFen");
                string strLiangFen = LiangFenNode.InnerText;

                XmlNode ZhongFenNode = rowNode.SelectSingleNode("ZhongFen");
                string strZhongFen = ZhongFenNode.InnerText;

                XmlNode ChaFenNode = rowNode.SelectSingleNode("ChaFen");
                string strChaFen = ChaFenNode.InnerText;

                XmlNode YouMaxFenNode = rowNode.SelectSingleNode("YouMaxFen");
                string strYouMaxFen = YouMaxFenNode.InnerText;

                XmlNode YouMinFenNode = rowNode.SelectSingleNode("YouMinFen");
                string strYouMinFen = YouMinFenNode.InnerText;

                XmlNode LiangMaxFenNode = rowNode.SelectSingleNode("LiangMaxFen");
                string strLiangMaxFen = LiangMaxFenNode.InnerText;

                XmlNode LiangMinFenNode = rowNode.SelectSingleNode("LiangMinFen");
                string strLiangMinFen = LiangMinFenNode.InnerText;

                XmlNode ZhongMaxFenNode = rowNode.SelectSingleNode("ZhongMaxFen");
                string strZhongMaxFen = ZhongMaxFenNode.InnerText;

                XmlNode ZhongMinFenNode = rowNode.SelectSingleNode("ZhongMinFen");
                string strZhongMinFen = ZhongMinFenNode.InnerText;

                XmlNode ChaMaxFenNode = rowNode.SelectSingleNode("ChaMaxFen");
                string strChaMaxFen = ChaMaxFenNode.InnerText;

                XmlNode ChaMinFenNode = rowNode.SelectSingleNode("ChaMinFen");
                string strChaMinFen = ChaMinFenNode.InnerText;

                XmlNode PingFenMethodNode = rowNode.SelectSingleNode("PingFenMethod");
                string strPingFenMethod = PingFenMethodNode.InnerText;

                XmlNode PingFenDescriptionNode = rowNode.SelectSingleNode("PingFenDescription");
                string strPingFenDescription = PingFenDescriptionNode.InnerText;

                DataRow dr = dt.NewRow();
                dr["Xh"] = (dt.Rows.Count + 1);
                dr["IsSelect"] = strIsSelect;
                dr["Psys"] = strPsys;
                dr["Psbz"] = strPsbz;
                dr["MaxDF"] = strMaxDF;
                dr["MinDF"] = strMinDF;
                dr["YouFen"] = strYouFen;
                dr["LiangFen"] = strLiangFen;
                dr["ZhongFen"] = strZhongFen;
                dr["ChaFen"] = strChaFen;
                dr["YouMaxFen"] = strYouMaxFen;
                dr["YouMinFen"] = strYouMinFen;
                dr["LiangMaxFen"] = strLiangMaxFen;
                dr["LiangMinFen"] = strLiangMinFen;
                dr["ZhongMaxFen"] = strZhongMaxFen;
                dr["ZhongMinFen"] = strZhongMinFen;
                dr["ChaMaxFen"] = strChaMaxFen;
                dr["ChaMinFen"] = strChaMinFen;
                dr["PingFenMethod"] = strPingFenMethod;
                dr["PingFenDescription"] = strPingFenDescription;

                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// 将StrJson转化为条款DataTable
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public DataTable GetMultiRowDataTableFromJson(string strJson)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Xh");
            dt.Columns.Add("TKName");
            dt.Columns.Add("TKContent");

            // An empty JSON string returns an empty three-column table.
            if (string.IsNullOrEmpty(strJson)) return dt;

            XmlDocument doc = JsonConvert.DeserializeXmlNode(strJson, "root");
            XmlNode Node = doc.SelectSingleNode("root");
            XmlNodeList rowXNodeList = Node.SelectNodes("rows");
            foreach (XmlNode rowNode in rowXNodeList)
            {
                XmlNode xuhaoNode = rowNode.SelectSingleNode("Xh");
                string strXh = xuhaoNode.InnerText;

                XmlNode TKNameNode = rowNode.SelectSingleNode("TKName");
                string strTKName = TKNameNode.InnerText;

                XmlNode TKContentNode = rowNode.SelectSingleNode("TKContent");
                string strTKContent = TKContentNode.InnerText;

                DataRow dr = dt.NewRow();
                // Xh is kept as given in the JSON rather than renumbered.
                dr["Xh"] = strXh;
                dr["TKName"] = strTKName;
                dr["TKContent"] = strTKContent;

                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// 将StrJson转化为合同付款DataTable
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public DataTable GetContractRowDataTableFromJson(string strJson)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Xh");
            dt.Columns.Add("PayCount");
            dt.Columns.Add("PayTime");
            dt.Columns.Add("PayScale");
            dt.Columns.Add("PaySum");

            // An empty JSON string returns an empty five-column table.
            if (string.IsNullOrEmpty(strJson)) return dt;

            // The JSON must contain the text total somewhere, as a key or inside any value, or the
            // empty table is returned before parsing.
            if (!strJson.Contains("total")) return dt;

            XmlDocument doc = JsonConvert.DeserializeXmlNode(strJson, "root");
            XmlNode Node = doc.SelectSingleNode("root");
            XmlNodeList rowXNodeList = Node.SelectNodes("rows");
            foreach (XmlNode rowNode in rowXNodeList)
            {
                XmlNode xuhaoNode = rowNode.SelectSingleNode("Xh");
                string strXh = xuhaoNode.InnerText;

                XmlNode PayCountNode = rowNode.SelectSingleNode("PayCount");
                string strPayCount = PayCountNode.InnerText;

                XmlNode PayTimeNode = rowNode.SelectSingleNode("PayTime");
                string strPayTime = PayTimeNode.InnerText;

                XmlNode PayScaleNode = rowNode.SelectSingleNode("PayScale");
                string strPayScale = PayScaleNode.InnerText;

                XmlNode PaySumNode = rowNode.SelectSingleNode("PaySum");
                string strPaySum = PaySumNode.InnerText;

                DataRow dr = dt.NewRow();
                dr["Xh"] = strXh;
                dr["PayCount"] = strPayCount;
                dr["PayTime"] = strPayTime;
                dr["PayScale"] = strPayScale;
                dr["PaySum"] = strPaySum;

                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// 验证自定义页面
        /// </summary>
        /// <param name="arrNameTotal"></param>
        /// <param name="arrValueTotal"></param>
        /// <param name="ArrName"></param>
        /// <param name="ArrUrl"></param>
        /// <param name="ArrError"></param>
        /// <param name="ArrType"></param>
        /// <param name="ArrContent"></param>
        public void ValidateCustomPage(string strprjPath, ArrayList arrNameTotal, ArrayList arrValueTotal, ref ArrayList ArrName, ref ArrayList ArrUrl, ref ArrayList ArrError, ref ArrayList ArrType, ref ArrayList ArrContent)
        {
            // Each problem appends one entry to each of the five result lists at the same index,
            // holding the page name, the page to open, the error flag, the type and the message;
            // nothing is cleared, so results accumulate across calls on the same lists.
            bool bError = false;

            //二章
            string strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "投标文件组成投标报价表固定费率");
            // The rate is checked only in fixed-rate mode: it must parse and lie within 0 to 100
            // inclusive, so "100" passes and "100.5" or "abc" fail.
            if (0 == strTMP.CompareTo("1"))
            {
                try
                {
                    //判断是否有填写
                    string strfixedrate = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "投标报价最高限价");
                    // Parse failures land in the catch and count as an error, the same as an
                    // out-of-range value.
                    if (decimal.Parse(strfixedrate.Trim()) < 0 || decimal.Parse(strfixedrate.Trim()) > 100)
                        bError = true;
                }
                catch (Exception)
                {
                    bError = true;
                }

                if (bError)
                {
                    ArrName.Add("第二章 投标人须知");
                    ArrUrl.Add("ZBWJ2.html");
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add("3.2固定费率的值不在0~100范围内！");
                }
            }

            // An error is added unless the cash option flag is exactly "1".
            if (0 == CommonBLL.GetValue(arrNameTotal, arrValueTotal, "投标保证金委托代收代退形式现金").CompareTo("1"))
            {
            }
            else
            {
                ArrName.Add("第二章 投标人须知");
                ArrUrl.Add("ZBWJ2.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("3.4.1投标保证金允许缴纳的方式选择有误，请重新选择！");
            }

            strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "解密投标文件时间");
            // Only emptiness is checked for the decryption time; its format is not.
            if (string.IsNullOrEmpty(strTMP))
            {
                ArrName.Add("第二章 投标人须知");
                ArrUrl.Add("ZBWJ2.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("5.2.4解密投标文件时间数值设置不正确！");
            }

            //三章
            string strT = String.IsNullOrEmpty(CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评分标准技术部分总分"))
                ? "0"
                : CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评分标准技术部分总分");
            string strE = String.IsNullOrEmpty(CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评分标准商务部分总分"))
                ? "0"
                : CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评分标准商务部分总分");

            Decimal decT = 0;
            Decimal decE = 0;
            // TryParse leaves 0 on failure, so an unparseable total counts as 0.
            if (Decimal.TryParse(strT, out decT))
                decT = Decimal.Parse(strT);
            if (Decimal.TryParse(strE, out decE))
                decE = Decimal.Parse(strE);

            // The sum must be exactly 100: 60 and 40 pass, 60 and 30 or 60.5 and 40 fail.
            if (decT + decE != 100)
            {
                ArrName.Add("第三章 评标办法");
                ArrUrl.Add("ZBWJ3.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("技术部分和商务部分总分不等于100分！");
            }

            //检查选择评标方法
            bError = false;
            // bSelectOne records whether any of methods one to four is chosen; bError has just
            // been reset so the rate check above cannot leak into method one's message.
            bool bSelectOne = false;


            // Methods one to four all count as a selection for the "none chosen" check below;
            // methods three and four have no parameters to check.
            strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评分标准评标基准价计算方法一");
            if (0 == strTMP.CompareTo("1"))
            {
                bSelectOne = true;

                // K1, K2 and Q1 must each be non-empty, numeric and no more than 1: Q1 "0.5"
                // passes, "50" fails.
                strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评标基准价K1值");
                if (string.IsNullOrEmpty(strTMP.Trim()))
                {
                    bError = true;
                }
                else
                {
                    try
                    {
                        if (decimal.Parse(strTMP.Trim()) > 1)
                            bError = true;
                    }
                    catch (Exception)
                    {
                        bError = true;
                    }
                }

                strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评标基准价K2值");
                if (string.IsNullOrEmpty(strTMP.Trim()))
                {
                    bError = true;
                }
                else
                {
                    try
                    {
                        if (decimal.Parse(strTMP.Trim()) > 1)
                            bError = true;
                    }
                    catch (Exception)
                    {
                        bError = true;
                    }
                }

                strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评标基准价Q1值");
                if (string.IsNullOrEmpty(strTMP.Trim()))
                {
                    bError = true;
                }
                else
                {
                    try
                    {
                        if (decimal.Parse(strTMP.Trim()) > 1)
                            bError = true;
                    }
                    catch (Exception)
                    {
                        bError = true;
                    }
                }
            }

            // One message covers all three parameters of method one, however many of them failed.
            if (bError)
            {
                ArrName.Add("第三章 评标办法");
                ArrUrl.Add("ZBWJ3.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("评标方法一的参数不在规定范围！");
            }

            // Reset so a method-one error does not produce a method-two message.
            bError = false;
            strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评分标准评标基准价计算方法二");
            if (0 == strTMP.CompareTo("1"))
            {
                bSelectOne = true;

                // Method two checks only the K1 setting, which is the key generateZBXML writes as
                // K.
                strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评标基准价K1值");
                if (string.IsNullOrEmpty(strTMP.Trim()))
                {
                    bError = true;
                }
                else
                {
                    try
                    {
                        if (decimal.Parse(strTMP.Trim()) > 1)
                            bError = true;
                    }
                    catch (Exception)
                    {
                        bError = true;
                    }
                }
            }
            if (bError)
            {
                ArrName.Add("第三章 评标办法");
                ArrUrl.Add("ZBWJ3.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("评标方法二的参数不在规定范围！");
            }

            // Methods three and four only mark a selection here and add no error of their own.
            bError = false;
            strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评分标准评标基准价计算方法三");
            if (0 == strTMP.CompareTo("1"))
            {
                bSelectOne = true;
            }
            // The method-four flag is read right after method three's, with no parameter check
            // between them.
            strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "评分标准评标基准价计算方法四");
            if (0 == strTMP.CompareTo("1"))
            {
                bSelectOne = true;
            }

            // bSelectOne is not reset between the method checks, so any one of methods one to
            // four satisfies it.
            if (!bSelectOne)
            {
                ArrName.Add("第三章 评标办法");
                ArrUrl.Add("ZBWJ3.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("未选择评标方法！");
            }

            //四章
            strTMP = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "采用合同格式");
            // When 采用合同格式 is exactly "1", the document must exist under the word folder of
            // strprjPath, which is used as a directory here.
            if (0 == strTMP.CompareTo("1"))
            {
                string strContractWord = Path.Combine(strprjPath, "word\\第四章合同条款及格式自拟.doc");
                if (!File.Exists(strContractWord))
                {
                    ArrName.Add("第四章 合同条款及格式-自拟文本");
                    ArrUrl.Add("upcontract.html");
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add("未上传WORD文档！");
                }
            }
        }
    }
}
