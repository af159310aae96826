/*
 * Builds and checks a bid package around a hidden per-project temp directory and two parallel
 * ArrayLists of names and values that act as the shared store of project variables. Loading a
 * tender or Q&A file copies it into the temp area, checks its required header elements, appends
 * values to those lists and unpacks the embedded archive, whose PBZB.xml supplies more values.
 * Enterprise-library XML from a web service is merged with previously saved JSON rows, so the
 * user's selections and edits survive a refresh. For submission, ValidateTBXml must run first to
 * write TB.xml into the temp directory; generateTBFile then zips it with the BiaoShu and
 * JingJiBiao folders, encrypts the zip and writes the .JDTF envelope beside the project file.
 */
using System;
using System.Collections.Generic;
using ZBTools.Model;
using System.Xml;
using System.IO;
using System.Collections;
using ZBTools.BLL;
using System.Windows.Forms;
using Newtonsoft.Json;
using DevExpress.XtraNavBar;
using System.Drawing;
using System.Data;
using ZBTools.WebService;

namespace ZBTools.BLL
{
    public class TBBLL
    {
        #region 投标文件树
        /// <summary>
        /// 绑定投标文件树
        /// </summary>
        /// <param name="tbTree">树控件</param>
        /// <param name="xmlTemplatePath">投标文件模板</param>
        /// <param name="isLianheti">是否含有联合体</param>
        /// <param name="strTbbjbType">投标报价表类型</param>
        /// <param name="navBarGroupTBFile"></param>
        public void BindTBFileTree(TreeView tbTree, string xmlTemplatePath, bool isLianheti, string strTbbjbType, NavBarGroup navBarGroupTBFile, ProjectModel currentProject)
        {
            // The template lists tree entries as lantenia/filetree/item elements. The attributes
            // of each item (name, url, pdf, up, group, imageindex, selectedimageindex) decide
            // whether it becomes a node and how that node looks.
            XmlDataDocument templateDoc = new XmlDataDocument();
            templateDoc.Load(xmlTemplatePath);
            XmlNodeList list = templateDoc.SelectNodes("lantenia/filetree/item");
            // This return comes before Nodes.Clear, so a template with no items leaves whatever
            // the tree already shows untouched instead of emptying it.
            if (list == null || list.Count == 0) return;
            tbTree.Nodes.Clear();
            TreeNode node = null;
            // Counts every item that lands under a group node, whether or not it started a new
            // group. The final step uses it to grow the navigation group's client height.
            int addedHeightCount = 0;
            foreach (XmlNode xn in list)
            {
                // The consortium agreement entry is recognised by its exact pdf path. It is
                // dropped when the bid is not a consortium bid, so the tree has no node to select
                // for it.
                if (xn.Attributes["pdf"] != null && xn.Attributes["pdf"].Value == @"BiaoShu1\联合体协议书.pdf" && !isLianheti)
                {
                    //如果非联合体，则不添加联合体的文件树
                    continue;
                }

                // The business-bid entry is never shown in the tree, whatever the quote type.
                if (xn.Attributes["name"] != null && xn.Attributes["name"].Value == "商务标文件")
                {
                    continue;
                }

                // The quote type comes from the 投标报价表类型 value that AddZBExValue derives. For 固定费率
                // the fixed-total table is hidden, and for 固定总价 the fixed-rate table is hidden;
                // any other value, including empty, keeps both. These comparisons read the name
                // attribute without a null check, so every template item is expected to have one.
                if (strTbbjbType == "固定费率" && xn.Attributes["name"].Value == "投标报价表（固定总价）")
                {
                    continue;
                }
                else if (strTbbjbType == "固定总价" && xn.Attributes["name"].Value == "投标报价表（固定费率）")
                {
                    continue;
                }

                // Each surviving item becomes a node with Text from name and Tag from url. Items
                // that have a pdf attribute also get Name set to that relative pdf path.
                TreeNode myNode = new TreeNode();
                if (xn.Attributes["name"] != null)
                    myNode.Text = xn.Attributes["name"].Value;
                if (xn.Attributes["url"] != null)
                    myNode.Tag = xn.Attributes["url"].Value;
                if (xn.Attributes["imageindex"] != null && !string.IsNullOrEmpty(xn.Attributes["imageindex"].Value))
                    myNode.ImageIndex = Convert.ToInt32(xn.Attributes["imageindex"].Value);
                if (xn.Attributes["selectedimageindex"] != null && !string.IsNullOrEmpty(xn.Attributes["selectedimageindex"].Value))
                    myNode.SelectedImageIndex = Convert.ToInt32(xn.Attributes["selectedimageindex"].Value);
                if (xn.Attributes["pdf"] != null)
                {
                    // Node.Name holds the pdf path relative to the temp directory, for example
                    // BiaoShu1\something.pdf. SetSelectNode later compares the file-name part of
                    // Name with page urls.
                    myNode.Name = xn.Attributes["pdf"].Value;
                    // Items with up="1" are upload slots. The node turns green once the file
                    // exists under TempDir. A missing consortium agreement shows blue, and any
                    // other missing upload gets a third colour.
                    if (xn.Attributes["up"] != null && xn.Attributes["up"].Value == "1")
                    {
                        string path = Path.Combine(currentProject.TempDir, xn.Attributes["pdf"].Value);
                        if (File.Exists(path))
                        {
                            myNode.ForeColor = Color.Green;
                        }
                        else
                        {
                            if (myNode.Text == "4．联合体协议书（如有）")
                            {
                                myNode.ForeColor = Color.Blue;
                            }
                            else
                            {
                                myNode.ForeColor = Color.FromArgb(0xFC9157);
                            }
                        }
                    }
                }
                // This node has no pdf, so it gets a synthetic .html name. That lets SetSelectNode
                // match it against a 基本信息 page url.
                if (myNode.Text == "基本信息")
                    myNode.Name = "基本信息.html";

                // Items are grouped by comparing with the most recent group node only. A new
                // parent is created whenever the group text differs from it. For example, groups
                // A, A, B, A yield three parents A, B, A, and the second A is a separate node.
                if (xn.Attributes["group"] != null && !string.IsNullOrEmpty(xn.Attributes["group"].Value))
                {
                    addedHeightCount++;
                    if ((node == null) || (node.Text != xn.Attributes["group"].Value))
                    {
                        // The previous group is expanded before it stops being the current one, so
                        // every group ends up expanded. The last group is handled after the loop.
                        if (node != null)
                            node.Expand();
                        // Group parents use image indexes 2 and 3 and an empty Tag. Url-driven
                        // navigation can then tell them apart from leaf nodes, whose Tag carries a
                        // url.
                        node = new TreeNode(xn.Attributes["group"].Value, 2, 3);
                        node.Tag = "";
                        node.Expand();
                        tbTree.Nodes.Add(node);
                    }
                    node.Nodes.Add(myNode);
                }
                else
                {
                    // Ungrouped items go to the root but do not reset the current group. For
                    // example, groups A, none, A put both A items under the same parent, with the
                    // ungrouped node placed after that parent.
                    tbTree.Nodes.Add(myNode);
                }
            }
            // The loop expands a group only when the next group starts, so the last group created
            // has to be expanded here.
            if (node != null)
                node.Expand();

            tbTree.TabStop = false;

            //增加高度
            navBarGroupTBFile.GroupClientHeight += addedHeightCount * 11;
        }

        /// <summary>
        /// 灰化文件树节点
        /// </summary>
        /// <param name="tbTree"></param>
        /// <param name="disableItemList"></param>
        public void DisableTreeNode(TreeView tbTree, List<string> disableItemList, Color disabledNodeColor)
        {
            // Only root-level nodes are visited. Children inside groups keep their colour.
            // Matching is exact on node Text.
            foreach (TreeNode parentNode in tbTree.Nodes)
            {
                if (disableItemList.Contains(parentNode.Text))
                {
                    parentNode.ForeColor = disabledNodeColor;
                }
                else
                {
                    // Non-matching nodes are reset to black. Calling again with a shorter list
                    // therefore restores nodes that were greyed before, though it also overwrites
                    // any upload-state colour set by BindTBFileTree.
                    parentNode.ForeColor = Color.Black;
                }
            }
        }

        /// <summary>
        /// 移除节点
        /// </summary>
        /// <param name="tbTree"></param>
        /// <param name="disableItemList"></param>
        public void RemoveTreeNode(TreeView tbTree, List<string> disableItemList)
        {
            // The node collection is copied into an ArrayList first, because removing nodes while
            // enumerating tbTree.Nodes directly would invalidate the enumerator. Only root-level
            // nodes whose Text matches exactly are removed.
            foreach (TreeNode parentNode in new ArrayList(tbTree.Nodes))
            {
                if (disableItemList.Contains(parentNode.Text))
                {
                    parentNode.Remove();
                }
            }
        }

        public void SetSelectNode(TreeView tbTree, string url)
        {
            // The url is reduced to its file name without extension, so for example
            // pages/基本信息.html becomes 基本信息. That is the form compared against node names.
            url = Path.GetFileNameWithoutExtension(url);

            foreach (TreeNode parentNode in tbTree.Nodes)
            {
                // For a group parent only its children are tested, never the group node itself.
                // Leaf nodes at the root take the else branch.
                if (parentNode.Nodes.Count > 0)
                {
                    foreach (TreeNode node in parentNode.Nodes)
                    {
                        string selectedText = Path.GetFileNameWithoutExtension(node.Name);
                        // A match is containment in either direction, so a node named
                        // 投标函及投标函附录.pdf matches the url 投标函. An empty url is contained in every
                        // string, so it matches the first child that has a name.
                        if (!string.IsNullOrEmpty(selectedText) && (selectedText.IndexOf(url) >= 0 || url.IndexOf(selectedText) >= 0))
                        {
                            tbTree.SelectedNode = node;

                            //此页面为附件时，特殊判断
                            if (url.IndexOf("附件") > 0)
                            {
                                continue;
                            }

                            // This return leaves both loops, so the first matching child of the
                            // first matching group is kept as the selection.
                            return;
                        }
                    }
                }
                else
                {
                    // Root leaves can also match when the url contains the node's display Text.
                    // Nodes without a pdf-derived Name are still skipped by the emptiness check.
                    // The break stops the outer loop after the first match.
                    string selectedText = Path.GetFileNameWithoutExtension(parentNode.Name);
                    string nodeText = parentNode.Text;
                    if (!string.IsNullOrEmpty(selectedText) && (selectedText.IndexOf(url) >= 0 || url.IndexOf(selectedText) >= 0 || url.IndexOf(nodeText) >= 0))
                    {
                        tbTree.SelectedNode = parentNode;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 获取投标工程文件中信息
        /// </summary>
        /// <returns></returns>
        public string GetTBProjectSummaryJson()
        {
            // Returns an empty string when the summary file is missing and also when it has no
            // ITEM elements. Callers get "" rather than "[]" in both cases.
            string xmlPath = FileBLL.GetTBProjectSummaryXmlPath();
            if (!File.Exists(xmlPath)) return "";

            XmlDataDocument xmldoc = new XmlDataDocument();
            xmldoc.Load(xmlPath);
            XmlNode root = xmldoc.DocumentElement;
            string returnValue = "";

            XmlNodeList nodes = root.SelectNodes("ITEM");
            if (nodes != null && nodes.Count > 0)
            {
                List<string> jsonItems = new List<string>();
                foreach (XmlNode node in nodes)
                {
                    // Json.NET renders each element as {"ITEM":{"@ProjectName":"..",...}}.
                    // Removing the wrapper and its closing brace, then the @ attribute prefixes,
                    // gives {"ProjectName":"..",...}. Output of 10 characters or fewer is kept
                    // unchanged.
                    string json = JsonConvert.SerializeXmlNode(node);
                    if (json.Length > 10)
                    {
                        json = json.Replace("{\"ITEM\":", "");
                        json = json.Substring(0, json.Length - 1);
                        json = json.Replace("\"@", "\"");
                    }

                    jsonItems.Add(json);
                }

                // The per-item objects are joined into one JSON array in document order.
                // AddTBProjectSummary prepends new entries, so the newest come first.
                returnValue = "[" + string.Join(",", jsonItems.ToArray()) + "]";
            }

            return returnValue;
        }

        /// <summary>
        /// 删除投标箱的项目
        /// </summary>
        /// <param name="pathAndTime"></param>
        /// <returns></returns>
        public bool DeleteTBProjectSummary(string pathAndTime)
        {
            bool returnValue = false;
            try
            {
                // The argument carries the project path and the LastTime text separated by a
                // form-feed character. Without that separator arr[1] throws, and the catch turns
                // that into a false result.
                string[] arr= pathAndTime.Split('\f');
                string projectPath = arr[0];
                string lastTime = arr[1];

                string xmlPath = FileBLL.GetTBProjectSummaryXmlPath();

                XmlDataDocument xmldoc = new XmlDataDocument();
                xmldoc.Load(xmlPath);
                XmlNode root = xmldoc.DocumentElement;

                // The lookup first tries the path as given and then with every backslash doubled.
                // AddTBProjectSummary stores paths doubled, so C:\a\b.x is kept as C:\\a\\b.x.
                // Both the path and the time must match, which singles out one entry even when a
                // project was added more than once.
                XmlNode nodeDel = root.SelectSingleNode("ITEM[@ProjectPath=\"" + projectPath + "\" and @LastTime=\"" + lastTime + "\"]");
                if (nodeDel == null)
                {
                    nodeDel = root.SelectSingleNode("ITEM[@ProjectPath=\"" + projectPath.Replace("\\", "\\\\") + "\" and @LastTime=\"" + lastTime + "\"]");
                }
                if (nodeDel != null)
                {
                    root.RemoveChild(nodeDel);
                    xmldoc.Save(xmlPath);
                    // True only when an entry was found, removed and the file saved. No match
                    // falls through to false, and any load or save exception is also reported as
                    // false.
                    return true;
                }
            }
            catch
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// 添加投标箱项目
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddTBProjectSummary(ProjectModel model)
        {
            bool returnValue = false;
            try
            {
                string xmlPath = FileBLL.GetTBProjectSummaryXmlPath();
                // A missing summary file is created through FileBLL before loading, so the first
                // project added starts a fresh list.
                if (!File.Exists(xmlPath))
                {
                    FileBLL.AddTBProjectSummaryXmlPath();
                }
                XmlDataDocument xmldoc = new XmlDataDocument();
                xmldoc.Load(xmlPath);
                XmlNode root = xmldoc.DocumentElement;

                XmlElement itemElem = null;
                itemElem = xmldoc.CreateElement("ITEM");
                itemElem.SetAttribute("ProjectName", model.ProjectName);
                // The path is stored with each backslash doubled. The delete and update lookups
                // compensate by trying both forms.
                itemElem.SetAttribute("ProjectPath", model.ProjectPath.Replace("\\", "\\\\"));
                // LastTime uses the yyyy年MM月dd日HH:mm:ss pattern. DeleteTBProjectSummary must be
                // given this exact text to find the entry.
                itemElem.SetAttribute("LastTime", DateTime.Now.ToString("yyyy年MM月dd日HH:mm:ss"));              

                // PrependChild puts the new entry first, so the newest project leads the list.
                // Existing entries for the same path are not checked, so adding a project twice
                // gives two ITEM elements.
                XmlNode node = xmldoc.DocumentElement.PrependChild(itemElem);

                xmldoc.Save(xmlPath);
                returnValue = true;
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// 更新投标箱中项目的最新时间
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateTBProjectSummary(ProjectModel model)
        {
            bool returnValue = false;
            try
            {
                string xmlPath = FileBLL.GetTBProjectSummaryXmlPath();
                XmlDataDocument xmldoc = new XmlDataDocument();
                xmldoc.Load(xmlPath);
                XmlNode root = xmldoc.DocumentElement;

                string projectPath = model.ProjectPath;
                // The entry is found the same way as in DeleteTBProjectSummary, plain path first
                // and then the doubled form. Only the first matching ITEM is updated. If nothing
                // matches the file is not saved and the result is false.
                XmlNode node = root.SelectSingleNode("ITEM[@ProjectPath=\"" + projectPath + "\"]");
                if (node == null)
                {
                    node = root.SelectSingleNode("ITEM[@ProjectPath=\"" + projectPath.Replace("\\","\\\\") + "\"]");
                }
                if (node != null)
                {
                    XmlElement xmlElem = (XmlElement)node;
                    xmlElem.SetAttribute("LastTime", DateTime.Now.ToString("yyyy年MM月dd日HH:mm:ss"));
                    xmldoc.Save(xmlPath);
                    returnValue = true;
                }
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        #endregion

        #region 企业库

        /// <summary>
        /// 验证成员单位是否可用
        /// </summary>
        /// <returns></returns>
        public bool VaildateCertUnit(out string m_qyServiceXML)
        {
            // One web-service fetch serves both steps. The raw XML is handed back through the out
            // parameter so that GetCertUnitValues can parse it without calling the service again.
            m_qyServiceXML = QyService.GetQyXML();

            // A response without any < cannot be XML, for example a plain error message. It is
            // rejected before LoadXml, which would otherwise throw.
            if (!m_qyServiceXML.Contains("<"))
                return false;
            XmlDataDocument xmldoc = new XmlDataDocument();
            xmldoc.LoadXml(m_qyServiceXML);
            XmlNode root = xmldoc.DocumentElement;
            // A document whose root has no children is treated as an unusable enterprise record.
            if (root == null || root.ChildNodes.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取企业库JSON数据
        /// </summary>
        /// <param name="names"></param>
        /// <param name="m_qyServiceXML"></param>
        /// <returns></returns>
        public string[] GetCertUnitValues(string[] names, string m_qyServiceXML, string[] oldValues)
        {
            XmlDataDocument xmldoc = new XmlDataDocument();
            xmldoc.LoadXml(m_qyServiceXML);
            XmlNode root = xmldoc.DocumentElement;
            string jsonValue = "";
            // Results line up with names by index. oldValues is read at the same index, so it must
            // be at least as long as names.
            string[] returnValues = new string[names.Length];

            // Single-field lookups below read from the first NewDataSet/QYInfoList element. If
            // that element or one of its fields is missing, those cases throw instead of returning
            // an empty value.
            XmlNode unitNode = root.SelectSingleNode("NewDataSet/QYInfoList");

            for (int i = 0; i < names.Length; i++)
            {
                string oldValue = oldValues[i];

                // Table names map to enterprise XML lists. Each table is rebuilt through GetJSON
                // or GetJianliJSON with its previously saved JSON, so earlier selections are kept.
                // Unknown names give an empty string.
                switch (names[i])
                {
                    case "投标人基本情况表":
                        jsonValue = GetJSON(root, "NewDataSet", "QYInfoList", oldValue);
                        returnValues[i] = jsonValue;
                        break;
                    case "资质等级表":
                        jsonValue = GetJSON(root, "NewDataSet", "QyZiZhiList", oldValue);
                        returnValues[i] = jsonValue;
                        break;
                    case "业绩资料表":
                        jsonValue = GetJSON(root, "NewDataSet", "QyYejiList", oldValue);
                        returnValues[i] = jsonValue;
                        break;
                    case "获奖情况表":
                        jsonValue = GetJSON(root, "NewDataSet", "QyHuoJiangList", oldValue);
                        returnValues[i] = jsonValue;
                        break;
                    case "信誉情况表":
                        jsonValue = GetJSON(root, "NewDataSet", "QyXinYuInfoList", oldValue);
                        returnValues[i] = jsonValue;
                        break;
                    case "拟投入的设施与设备表":
                        jsonValue = GetJSON(root, "NewDataSet", "QySheBeiInfoList", oldValue);
                        returnValues[i] = jsonValue;
                        break;
                    case "监理人员表":
                        jsonValue = GetJianliJSON(root, "NewDataSet", oldValue);
                        returnValues[i] = jsonValue;
                        break;
                    case "加密锁锁号":
                        // The lock number comes from the CA key, not from the service XML, so it
                        // reflects whichever key is selected at the time.
                        returnValues[i] = UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁);
                        break;
                    case "投标人地址":
                        returnValues[i] = unitNode.SelectSingleNode("Address").InnerText;
                        break;
                    case "法定代表人姓名":
                        returnValues[i] = unitNode.SelectSingleNode("FaRen").InnerText;
                        break;
                    case "开户银行":
                        returnValues[i] = unitNode.SelectSingleNode("BaoZhengJinBank").InnerText;
                        break;
                    case "银行账号":
                        returnValues[i] = unitNode.SelectSingleNode("BaoZhengJinCount").InnerText;
                        break;
                    case "投标人Guid":
                        returnValues[i] = unitNode.SelectSingleNode("DanWeiGuid").InnerText;
                        break;
                    default:
                        returnValues[i] = "";
                        break;
                }
            }

            return returnValues;
        }

        /// <summary>
        /// Builds one JSON array of staff rows from both ZJListInfo and JLListInfo. Rows that were
        /// previously selected come first, in their saved selIndex order, followed by unselected
        /// rows in XML order. Each row is rebuilt from current XML data, with editable fields
        /// restored from the old JSON.
        /// </summary>
        private string GetJianliJSON(XmlNode root, string xpath, string oldValueJson)
        {
            // rowCount ends up as the number of previously selected rows. It sizes the slot list
            // into which re-selected rows are placed by their saved position.
            int rowCount = 0;
            XmlNodeList oldJsonList = null;
            if (oldValueJson != "" && oldValueJson != "[]")
            {
                // The old array is wrapped as {"root":{"TotalRows":[...]}} so that Json.NET turns
                // each array entry into one TotalRows element. An old value of [{..},{..}] gives
                // two TotalRows children under root.
                string json = "{\"root\":{\"TotalRows\":" + oldValueJson + "}}";
                XmlDocument oldJsonXml = JsonConvert.DeserializeXmlNode(json);
                XmlNode oldRoot = oldJsonXml.DocumentElement;
                oldJsonList = oldRoot.SelectNodes("TotalRows");

                foreach (XmlNode oldNode in oldJsonList)
                {
                    if (GetSingleNodeText(oldNode, "isSelect") == "true")
                    {
                        rowCount++;
                    }
                }
            }

            string jsonValue = "";

            List<string> jsons = new List<string>();
            // Each slot starts as an empty string so that a selected row can be written straight
            // to its saved selIndex position. Slots still empty at the end are skipped.
            List<string> selectedJsons = new List<string>(rowCount);
            for (int i = 0; i < rowCount; i++)
            {
                selectedJsons.Add("");
            }

            // New elements are created from the service document only so they can be serialized.
            // CreateElement does not attach them, so the source document is left unchanged.
            XmlDocument doc = root.OwnerDocument;

            string[] typeNames = new string[] { "ZJListInfo", "JLListInfo" };
            foreach (string typeName in typeNames)
            {
                XmlNodeList nodeList = root.SelectNodes(xpath + "/" + typeName);
                if (nodeList != null && nodeList.Count > 0)
                {
                    foreach (XmlNode node in nodeList)
                    {
                        List<string> oldJsonType = new List<string>();
                        List<string> oldJsonValue = new List<string>();
                        
                        XmlNode childNode;
                        // GetIsSelect finds the old row with the same RowGuid. childNode receives
                        // that old row, or null, whether or not it was selected. The two lists
                        // carry the old editable values only for selected rows.
                        bool isSelect = GetIsSelect(typeName, node, oldJsonList, ref oldJsonType, ref oldJsonValue, out childNode);

                        //不可修改的数据
                        int selIndex = 0;
                        string gwValue="",xlValue="",zyValue="",zyzsValue="",fwbzValue="";
                        // Post, education, registered major, certificate text, service step and
                        // position are carried over only for selected rows. An unselected row
                        // starts again with empty editable fields and selIndex 0.
                        if (isSelect)
                        {
                            gwValue=GetJsonValueByType("ZJGangwei", oldJsonType, oldJsonValue);
                            xlValue=GetJsonValueByType("Xueli", oldJsonType, oldJsonValue);
                            zyValue=GetJsonValueByType("ZhuceZhuanye", oldJsonType, oldJsonValue);
                            zyzsValue=GetJsonValueByType("ZyZsNameAndNO", oldJsonType, oldJsonValue);
                            fwbzValue = GetJsonValueByType("JlServiceStep", oldJsonType, oldJsonValue);                            
                            string selIndexStr=GetJsonValueByType("selIndex", oldJsonType, oldJsonValue);
                            if (!string.IsNullOrEmpty(selIndexStr))
                            {
                                selIndex = Convert.ToInt32(selIndexStr);
                            }
                        }

                        string isSelectValue = isSelect ? "true" : "";
                        // The chief-supervisor flag comes from the matched old row even when that
                        // row is not selected.
                        string isZongjianValue = GetIsZongjian(node, childNode) ? "true" : "";

                        // Chief-supervisor records keep the person's name in ZJName and other
                        // staff records in PeopleName. Both are written out as PeopleName, so
                        // later code reads one field name.
                        string rowName = (typeName == "ZJListInfo") ? GetSingleNodeText(node, "ZJName") : GetSingleNodeText(node, "PeopleName");
                        string attachName = (typeName == "ZJListInfo") ? "ZJAttach" : "JLAttach";
                        // The link collects attachment ids grouped by the first two characters of
                        // their file-type code. getNodeLink explains how codes outside the list
                        // are handled.
                        string hyperlinkValue = getNodeLink(node, attachName, new string[] { "D101", "D102", "D103", "D104", "D105", "D107", "D108", "D120", "D121", "D804", "D805", "D806", "D802", "D999", "D807" });

                        //附件
                        XmlNodeList attachNodeList = node.SelectNodes(attachName);

                        //构建资质信息
                        XmlNode staffNode = doc.CreateElement("", typeName, "");

                        XmlNode tempNode = doc.CreateElement("", "isSelect", "");
                        tempNode.InnerText = isSelectValue;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "type", "");
                        tempNode.InnerText = typeName;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "PeopleName", "");
                        tempNode.InnerText = rowName;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "Age", "");
                        tempNode.InnerText = GetAge(GetSingleNodeText(node, "Birthday"));
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "ZJSex", "");
                        tempNode.InnerText = GetSingleNodeText(node, "ZJSex");
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "ZhiCheng", "");
                        tempNode.InnerText = GetZhicheng(GetSingleNodeText(node, "ZhiCheng"));
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "RowGuid", "");
                        tempNode.InnerText = GetSingleNodeText(node, "RowGuid");
                        staffNode.AppendChild(tempNode);

                        // isHide is always empty and sortNum is always 0 on rebuild. Neither is
                        // carried over from the old JSON.
                        tempNode = doc.CreateElement("", "isHide", "");
                        tempNode.InnerText = "";
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "sortNum", "");
                        tempNode.InnerText = "0";
                        staffNode.AppendChild(tempNode);

                        //以下为可修改的变量
                        tempNode = doc.CreateElement("", "selIndex", "");
                        tempNode.InnerText = selIndex.ToString();
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "isZongjian", "");
                        tempNode.InnerText = isZongjianValue;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "ZJGangwei", "");
                        tempNode.InnerText = gwValue;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "Xueli", "");
                        tempNode.InnerText = xlValue;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "ZhuceZhuanye", "");
                        tempNode.InnerText = zyValue;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "ZyZsNameAndNO", "");
                        tempNode.InnerText = zyzsValue;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "JlServiceStep", "");
                        tempNode.InnerText = fwbzValue;
                        staffNode.AppendChild(tempNode);

                        tempNode = doc.CreateElement("", "hyperlink", "");
                        tempNode.InnerText = hyperlinkValue;
                        staffNode.AppendChild(tempNode);

                        //附件信息
                        if (attachNodeList != null && attachNodeList.Count > 0)
                        {
                            // Attachments from either ZJAttach or JLAttach are written as
                            // JLAttach. getTBNetFileInfoElement reads JLAttach for both staff
                            // tables.
                            foreach (XmlNode attachNode in attachNodeList)
                            {
                                tempNode = doc.CreateElement("", "JLAttach", "");

                                XmlNode attachChildNode = doc.CreateElement("", "Row_ID", "");
                                attachChildNode.InnerText = GetSingleNodeText(attachNode, "Row_ID");
                                tempNode.AppendChild(attachChildNode);

                                attachChildNode = doc.CreateElement("", "JSGC_FileType", "");
                                attachChildNode.InnerText = GetSingleNodeText(attachNode, "JSGC_FileType");
                                tempNode.AppendChild(attachChildNode);

                                attachChildNode = doc.CreateElement("", "FileGuid", "");
                                attachChildNode.InnerText = GetSingleNodeText(attachNode, "FileGuid");
                                tempNode.AppendChild(attachChildNode);

                                attachChildNode = doc.CreateElement("", "FileName", "");
                                attachChildNode.InnerText = GetSingleNodeText(attachNode, "FileName");
                                tempNode.AppendChild(attachChildNode);

                                attachChildNode = doc.CreateElement("", "OutGuid", "");
                                attachChildNode.InnerText = GetSingleNodeText(attachNode, "OutGuid");
                                tempNode.AppendChild(attachChildNode);

                                attachChildNode = doc.CreateElement("", "OperateDate", "");
                                attachChildNode.InnerText = GetSingleNodeText(attachNode, "OperateDate");
                                tempNode.AppendChild(attachChildNode);

                                attachChildNode = doc.CreateElement("", "URL", "");
                                attachChildNode.InnerText = GetSingleNodeText(attachNode, "URL");
                                tempNode.AppendChild(attachChildNode);

                                staffNode.AppendChild(tempNode);
                            }
                        }

                        //证书信息
                        string[] zsNames = typeName=="ZJListInfo" ? new string[] { "ZJJLZcInFoList", "ZJZhiYeInFo", "ZJGWInFoList" } : new string[] { "JLPZInFo", "JLZhiYeInFo", "JLGWInFo" };
                        foreach (string zsName in zsNames)
                        {
                            XmlNodeList zsList = node.SelectNodes(zsName);
                            if (zsList != null && zsList.Count > 0)
                            {
                                foreach (XmlNode zsNode in zsList)
                                {
                                    // A certificate's selection is restored only when the old row
                                    // holds a certificate of the same output type with equal
                                    // ZhengNO and FaZhengDate. Otherwise it starts unselected.
                                    string isSelectZsValue = GetIsZhengshuSelect(zsName, zsNode, childNode) ? "true" : "";
                                    string zsElementName="";
                                    string zsZhengName = "";
                                    string zsShowZy = "";
                                    if (zsName == "ZJJLZcInFoList")
                                    {
                                        zsElementName = "JLZigeZS";
                                        zsZhengName = GetSingleNodeText(zsNode, "GSZhengName");
                                        zsShowZy = "";
                                    }
                                    else if (zsName == "JLPZInFo")
                                    {
                                        zsElementName = "JLZigeZS";
                                        // For this list the certificate name is filled from ShowZy
                                        // as well, so ZhengName and ShowZy carry the same text.
                                        zsZhengName = GetSingleNodeText(zsNode, "ShowZy");
                                        zsShowZy = GetSingleNodeText(zsNode, "ShowZy");
                                    }
                                    else if (zsName == "ZJZhiYeInFo" || zsName=="JLZhiYeInFo")
                                    {
                                        zsElementName = "QTZhiYeInFo";
                                        zsZhengName = "";
                                        zsShowZy = GetSingleNodeText(zsNode, "ShowZy");
                                    }
                                    else if (zsName == "ZJGWInFoList")
                                    {
                                        zsElementName = "GangweiZS";
                                        zsZhengName = GetSingleNodeText(zsNode, "ZhengName");
                                        zsShowZy = GetSingleNodeText(zsNode, "ShowZy");
                                    }
                                    else if (zsName == "JLGWInFo")
                                    {
                                        zsElementName = "GangweiZS";
                                        zsZhengName = "";
                                        zsShowZy = GetSingleNodeText(zsNode, "ShowZy");
                                    }

                                    tempNode = doc.CreateElement("", zsElementName, "");

                                    XmlNode zsChildNode = doc.CreateElement("", "isSelect", "");
                                    zsChildNode.InnerText = isSelectZsValue;
                                    tempNode.AppendChild(zsChildNode);

                                    zsChildNode = doc.CreateElement("", "ZhengName", "");
                                    zsChildNode.InnerText = zsZhengName;
                                    tempNode.AppendChild(zsChildNode);

                                    zsChildNode = doc.CreateElement("", "ZhengNO", "");
                                    zsChildNode.InnerText = GetSingleNodeText(zsNode, "ZhengNO");
                                    tempNode.AppendChild(zsChildNode);

                                    zsChildNode = doc.CreateElement("", "ShowZy", "");
                                    zsChildNode.InnerText = zsShowZy;
                                    tempNode.AppendChild(zsChildNode);

                                    zsChildNode = doc.CreateElement("", "FaZhengOrg", "");
                                    zsChildNode.InnerText = GetSingleNodeText(zsNode, "FaZhengOrg");
                                    tempNode.AppendChild(zsChildNode);

                                    zsChildNode = doc.CreateElement("", "FaZhengDate", "");
                                    zsChildNode.InnerText = GetSingleNodeText(zsNode, "FaZhengDate");
                                    tempNode.AppendChild(zsChildNode);

                                    zsChildNode = doc.CreateElement("", "YouXiaoDate", "");
                                    zsChildNode.InnerText = GetSingleNodeText(zsNode, "YouXiaoDate");
                                    tempNode.AppendChild(zsChildNode);

                                    staffNode.AppendChild(tempNode);
                                }
                            }
                        }                        

                        // Serializing gives {"ZJListInfo":{...}}. Removing the {"ZJListInfo":
                        // prefix and the final brace leaves just the inner object. The length
                        // guard of the type name plus 6 leaves very short output untouched, and
                        // such output is then never added to either list.
                        string itemJson = JsonConvert.SerializeXmlNode(staffNode);
                        if (itemJson.Length > (typeName.Length + 6))
                        {
                            itemJson = itemJson.Replace("{\"" + typeName + "\":", "");
                            itemJson = itemJson.Substring(0, itemJson.Length - 1);

                            // A selected row goes to the slot at its saved selIndex. If that slot
                            // is taken, it goes to the first free slot instead. For example, old
                            // selIndex values A=1 and B=0 with XML order A, B give slots [B, A].
                            // When no slot is free, the row is dropped.
                            if (isSelect)
                            {
                                if (selectedJsons[selIndex] == "")
                                {
                                    selectedJsons[selIndex] = itemJson;
                                }
                                else
                                {
                                    for (int i = 0; i < selectedJsons.Count; i++)
                                    {
                                        if (selectedJsons[i] == "")
                                        {
                                            selectedJsons[i] = itemJson;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                jsons.Add(itemJson);
                            }
                        }
                    }
                }
            }

            // Empty slots, left by selected rows that no longer exist in the service data, are
            // skipped. The unselected rows are then appended after the ordered selected ones.
            List<string> orderJsons = new List<string>();
            foreach (string itemJson in selectedJsons)
            {
                if (itemJson != "")
                {
                    orderJsons.Add(itemJson);
                }
            }
            orderJsons.AddRange(jsons);

            jsonValue = "[" + string.Join(",", orderJsons.ToArray()) + "]";

            return jsonValue;
        }

        /// <summary>
        /// Same merge as GetJianliJSON for the other enterprise tables. Here the source element is
        /// serialized as it is and the extra fields are appended to its JSON text instead of
        /// building a new element.
        /// </summary>
        private string GetJSON(XmlNode root, string xpath, string itemName, string oldValueJson)
        {
            XmlNodeList oldJsonList = null;
            if (oldValueJson != "" && oldValueJson != "[]")
            {
                string json = "{\"root\":{\"TotalRows\":" + oldValueJson + "}}";
                XmlDocument oldJsonXml = JsonConvert.DeserializeXmlNode(json);
                XmlNode oldRoot = oldJsonXml.DocumentElement;
                oldJsonList = oldRoot.SelectNodes("TotalRows");
            }

            string jsonValue = "";

            // With no source elements the result is "" rather than "[]". GetCertUnitValues passes
            // that through unchanged.
            XmlNodeList nodeList = root.SelectNodes(xpath + "/" + itemName);
            if (nodeList != null && nodeList.Count > 0)
            {
                List<string> jsons = new List<string>();
                foreach (XmlNode node in nodeList)
                {
                    List<string> oldJsonType = new List<string>();
                    List<string> oldJsonValue = new List<string>();
                    XmlNode childNode;
                    bool isSelect = GetIsSelect(itemName, node, oldJsonList, ref oldJsonType, ref oldJsonValue, out childNode);

                    //不可修改的数据
                    string remark = "";
                    string yeZhuInfo = "";
                    string kaiJuanDate = "";
                    string gongChengInfo = "";
                    string hetongMoney = "";
                    if (isSelect)
                    {
                        // Remarks are restored for every selected row. Performance rows also get
                        // back their four editable project fields, and all of them stay empty for
                        // unselected rows.
                        remark = GetJsonValueByType("remark", oldJsonType, oldJsonValue);
                        if (itemName == "QyYejiList")
                        {
                            kaiJuanDate = GetJsonValueByType("KaiJungongDT", oldJsonType, oldJsonValue);
                            yeZhuInfo = GetJsonValueByType("YezhuInfo", oldJsonType, oldJsonValue);
                            gongChengInfo = GetJsonValueByType("GongchengInfo", oldJsonType, oldJsonValue);
                            hetongMoney = GetJsonValueByType("HetongMoney", oldJsonType, oldJsonValue);
                        }
                    }

                    //可修改的变量
                    string isSelectValue = isSelect ? "true" : "";
                    string hyperlinkValue = "";

                    // Json.NET gives {"QyYejiList":{"a":"1"}}. Removing the prefix and the last
                    // two characters leaves {"a":"1" with the object still open, so each case
                    // below appends fields and closes it. For example, appending
                    // ,"isSelect":"true"} gives {"a":"1","isSelect":"true"}.
                    string itemJson = JsonConvert.SerializeXmlNode(node);
                    if (itemJson.Length > (itemName.Length + 6))
                    {
                        itemJson = itemJson.Replace("{\"" + itemName + "\":", "");
                        itemJson = itemJson.Substring(0, itemJson.Length - 2);
                    }

                    switch (itemName)
                    {
                        case "QyYejiList":
                            hyperlinkValue = getNodeLink(node, "QyYeJiAttach", new string[] { "C301", "C401", "C501" });
                            // Free-text values go through JsonConvert.ToString, which adds quotes
                            // and escapes. isSelect and the link are placed between literal quotes
                            // without escaping.
                            itemJson += ",\"isSelect\":\"" + isSelectValue + "\",\"isHide\":\"\",\"remark\":" + JsonConvert.ToString(remark) + ",\"hyperlink\":\"" + hyperlinkValue + "\",\"KaiJungongDT\":" + JsonConvert.ToString(kaiJuanDate) + ",\"YezhuInfo\":" + JsonConvert.ToString(yeZhuInfo) + ",\"GongchengInfo\":" + JsonConvert.ToString(gongChengInfo) + ",\"HetongMoney\":" + JsonConvert.ToString(hetongMoney) + "}";
                            break;
                        case "QySheBeiInfoList":
                            hyperlinkValue = getNodeLink(node, "QySheBeiAttach", new string[] { "E799", "E899" });
                            // Equipment rows get one combined link covering both attachment codes,
                            // plus one separate link per code.
                            string fphUrl = getNodeLink(node, "QySheBeiAttach", new string[] { "E899" });
                            string jdggqkUrl = getNodeLink(node, "QySheBeiAttach", new string[] { "E799" });
                            itemJson += ",\"isSelect\":\"" + isSelectValue + "\",\"isHide\":\"\",\"remark\":" + JsonConvert.ToString(remark) + ",\"hyperlink\":\"" + hyperlinkValue + "\",\"fphzlhtUrl\":\"" + fphUrl + "\",\"jdggqkUrl\":\"" + jdggqkUrl + "\"}";
                            break;
                        case "QYInfoList":
                            string zuzhiUrl = getNodeLink(node, "QyZuZhiAttach", new string[] { "C006" });
                            string yingyeUrl = getNodeLink(node, "QyYinYeAttach", new string[] { "C002" });
                            string ziZhiUrl = getNodeLink(node, "QyZiZhiAttach", new string[] { "C009" });
                            string xinyongUrl = getNodeLink(node, "QyXinYongAttach", new string[] { "C003" });
                            string kaihuUrl = getNodeLink(node, "QyKaiHuAttach", new string[] { "C007" });
                            // Basic-information rows are never selectable, so isSelect is written
                            // empty. Instead they carry one link for each of five attachment
                            // kinds.
                            itemJson += ",\"isSelect\":\"\",\"isHide\":\"\",\"remark\":" + JsonConvert.ToString(remark) + ",\"unitOrgNumUrl\":\"" + zuzhiUrl + "\",\"zhizhaoUrl\":\"" + yingyeUrl + "\",\"qyZizhiUrl\":\"" + ziZhiUrl + "\",\"xinyongShouceUrl\":\"" + xinyongUrl + "\",\"kaihuXukezhengUrl\":\"" + kaihuUrl + "\"}";
                            break;
                        case "QyHuoJiangList":
                            hyperlinkValue = getNodeLink(node, "QyHuoJiangAttach", new string[] { "C702" });
                            itemJson += ",\"isSelect\":\"" + isSelectValue + "\",\"isHide\":\"\",\"remark\":" + JsonConvert.ToString(remark) + ",\"hyperlink\":\"" + hyperlinkValue + "\"}";
                            break;
                        case "QyXinYuInfoList":
                            hyperlinkValue = getNodeLink(node, "QyXinYuAttach", new string[] { "D799" });
                            itemJson += ",\"isSelect\":\"" + isSelectValue + "\",\"isHide\":\"\",\"remark\":" + JsonConvert.ToString(remark) + ",\"hyperlink\":\"" + hyperlinkValue + "\"}";
                            break;
                        case "QyZiZhiList":
                            // Qualification rows only gain isSelect. They are matched to old rows
                            // by ZiZhiCode rather than RowGuid.
                            itemJson += ",\"isSelect\":\"" + isSelectValue + "\"}";
                            break;
                        default:
                            itemJson += "}";
                            break;
                    }

                    jsons.Add(itemJson);
                }

                jsonValue = "[" + string.Join(",", jsons.ToArray()) + "]";
            }
            return jsonValue;
        }

        /// <summary>
        /// Returns whether the matching old row was selected. The out node is set to the first old
        /// row with an equal key, selected or not, and stays null when there is no old JSON or no
        /// match.
        /// </summary>
        private bool GetIsSelect(string itemName, XmlNode node, XmlNodeList oldValueNodeList, ref List<string> oldJsonType, ref List<string> oldJsonValue, out XmlNode oldJsonNode)
        {
            oldJsonNode = null;
            if (oldValueNodeList == null) return false;

            bool returnValue = false;
            int nodeIndex = -1;

            // The key is RowGuid for every list except qualifications, which use ZiZhiCode. If the
            // key is missing on both sides, both texts are empty and compare equal, so the first
            // old row without the key matches.
            string typeName = "RowGuid";
            if (itemName == "QyZiZhiList")
                typeName = "ZiZhiCode";

            foreach (XmlNode oldNode in oldValueNodeList)
            {
                nodeIndex++;
                if (GetSingleNodeText(node, typeName) == GetSingleNodeText(oldNode, typeName))
                {
                    oldJsonNode=oldNode;
                    //遍历node属性
                    returnValue = GetSingleNodeText(oldNode, "isSelect") == "true" ? true : false;
                    if (returnValue)
                    {
                        // oldJsonType and oldJsonValue are parallel lists of field names and
                        // values. GetJsonValueByType reads them back by name. They are filled only
                        // when the old row is selected.
                        oldJsonType.Add("remark");
                        oldJsonValue.Add(GetSingleNodeText(oldNode, "remark"));

                        switch (itemName)
                        {
                            case "QyYejiList":
                                oldJsonType.Add("YezhuInfo");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "YezhuInfo"));
                                oldJsonType.Add("KaiJungongDT");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "KaiJungongDT"));
                                oldJsonType.Add("GongchengInfo");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "GongchengInfo"));
                                oldJsonType.Add("HetongMoney");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "HetongMoney"));
                                break;
                            case "ZJListInfo":
                            case "JLListInfo":
                                oldJsonType.Add("ZJGangwei");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ZJGangwei"));
                                oldJsonType.Add("ZhuceZhuanye");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ZhuceZhuanye"));
                                oldJsonType.Add("Xueli");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Xueli"));
                                oldJsonType.Add("ZyZsNameAndNO");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ZyZsNameAndNO"));
                                oldJsonType.Add("JlServiceStep");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "JlServiceStep"));
                                oldJsonType.Add("selIndex");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "selIndex"));
                                break;
                            default:
                                break;
                        }
                    }                    

                    // Only the first old row with the same key is used, even if later rows share
                    // it.
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the value paired with the first occurrence of the name, or an empty string when
        /// the name was not recorded or the lists are empty.
        /// </summary>
        private string GetJsonValueByType(string type, List<string> oldJsonType, List<string> oldJsonValue)
        {
            if (oldJsonType == null || oldJsonType.Count == 0 || oldJsonValue == null || oldJsonValue.Count == 0)
                return "";

            int index = oldJsonType.IndexOf(type);
            if (index < 0)
                return "";
            else
                return oldJsonValue[index];
        }

        /// <summary>
        /// The old row was already matched on RowGuid, so this repeats that comparison and reads
        /// isZongjian. Any value other than "true" counts as false.
        /// </summary>
        private bool GetIsZongjian(XmlNode node, XmlNode oldJsonNode)
        {
            if (oldJsonNode == null) return false;

            bool returnValue = false;
            //遍历node属性
            if (GetSingleNodeText(node, "RowGuid") == GetSingleNodeText(oldJsonNode, "RowGuid"))
            {
                returnValue = GetSingleNodeText(oldJsonNode, "isZongjian") == "true" ? true : false;
            }
            return returnValue;
        }

        /// <summary>
        /// Maps the source certificate list to the output element name used in the rebuilt JSON. It
        /// then looks only among old certificates of that output type.
        /// </summary>
        private bool GetIsZhengshuSelect(string zsType, XmlNode zsNode, XmlNode oldJsonNode)
        {
            if (oldJsonNode == null) return false;

            bool returnValue = false;
            string zsElementName = "";
            switch (zsType)
            {
                case "ZJJLZcInFoList":
                case "JLPZInFo":
                    zsElementName = "JLZigeZS";
                    break;
                case "ZJZhiYeInFo":
                case "JLZhiYeInFo":
                    zsElementName = "QTZhiYeInFo";
                    break;
                case "ZJGWInFoList":
                case "JLGWInFo":
                    zsElementName = "GangweiZS";
                    break;
                default:
                    break;
            }

            XmlNodeList zsList = oldJsonNode.SelectNodes(zsElementName);
            if (zsList == null) return false;

            // A certificate matches an old one by equal ZhengNO and FaZhengDate. The first match
            // decides, and no match means not selected.
            foreach (XmlNode oldNode in zsList)
            {
                if (GetSingleNodeText(zsNode, "ZhengNO") == GetSingleNodeText(oldNode, "ZhengNO") &&
                    GetSingleNodeText(zsNode, "FaZhengDate") == GetSingleNodeText(oldNode, "FaZhengDate"))
                {
                    //遍历node属性
                    returnValue = GetSingleNodeText(oldNode, "isSelect") == "true" ? true : false;

                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Builds a query string of attachment Row_IDs grouped by the first two characters of each
        /// file-type code. It returns an empty string when the element has no attachments. Every
        /// code, in the list or not, must be at least two characters long.
        /// </summary>
        private string getNodeLink(XmlNode node, string attachName, string[] types)
        {
            XmlNodeList attachList = node.SelectNodes(attachName);
            if (attachList == null || attachList.Count == 0) return "";

            List<string> zlNames = new List<string>();
            List<string> zlLinks = new List<string>();
            // Groups are seeded in the order of the types list, with duplicate prefixes collapsed,
            // so listed groups keep a fixed order in the result.
            foreach (string type in types)
            {
                string typeName = type.Substring(0, 2);
                if (!zlNames.Contains(typeName))
                {
                    zlNames.Add(typeName);
                    zlLinks.Add("");
                }
            }

            // Every attachment contributes its Row_ID. Codes outside the list open a new group at
            // the end. For example, types {C301, C401} with attachments C301 id 5, C301 id 7 and
            // X999 id 9 give C3=5,7&X9=9, and C4 is dropped because it is empty.
            foreach (XmlNode attach in attachList)
            {
                // Each attachment must have JSGC_FileType and Row_ID elements. Their text is read
                // directly.
                string typeName = attach.SelectSingleNode("JSGC_FileType").InnerText;
                string rowId = attach.SelectSingleNode("Row_ID").InnerText;
                if (Array.IndexOf(types, typeName) < 0)
                {
                    string typePrefix = typeName.Substring(0, 2);
                    if (zlNames.IndexOf(typePrefix) < 0)
                    {
                        zlNames.Add(typePrefix);
                        zlLinks.Add("");
                    }
                }

                string zlName = typeName.Substring(0, 2);
                int idx = zlNames.IndexOf(zlName);
                if (zlLinks[idx] != "")
                {
                    zlLinks[idx] += ",";
                }
                zlLinks[idx] += rowId;
            }

            string hyperlink = "";
            for (int i = 0; i < zlNames.Count; i++)
            {
                if (zlLinks[i] == "")
                    continue;

                if (hyperlink != "")
                {
                    hyperlink = hyperlink + "&";
                }
                hyperlink = hyperlink + zlNames[i] + "=" + zlLinks[i];
            }
            // The joined groups become the query string of a fixed page address. When attachments
            // exist, at least one group is non-empty.
            hyperlink = "http://tender.example/JianLiWebservice/ShowZiLiao.aspx?" + hyperlink;
            return hyperlink;
        }

        #endregion      

        #region 生成投标文件

        /// <summary>
        /// 生成投标TB.xml文件
        /// </summary>
        /// <param name="arrName"></param>
        /// <param name="arrValue"></param>
        /// <param name="model"></param>
        /// <param name="handle"></param>
        /// <param name="jldgFiles"></param>
        /// <returns></returns>
        private bool generateTBXML(ArrayList arrName, ArrayList arrValue, ProjectModel model, long handle, string[] jldgFiles)
        {
            // Copies are refreshed into BiaoShu before TB.xml is written. zipTBFile later packs
            // every file in that folder along with TB.xml.
            GenTbPdf(model);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.Xml.XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(dec);

            // Header values are looked up by name in the parallel name and value lists. Most of
            // them come from the tender file loaders.
            XmlElement root = doc.CreateElement("", "XiangMuInfo", "");
            root.SetAttribute("XiangMuMC", CommonBLL.GetValue(arrName, arrValue, "项目名称"));
            root.SetAttribute("BiaoDuanBM", CommonBLL.GetValue(arrName, arrValue, "标段编号"));
            root.SetAttribute("BiaoDuanMC", CommonBLL.GetValue(arrName, arrValue, "标段名称"));
            root.SetAttribute("ZhaoBiaoDL", CommonBLL.GetValue(arrName, arrValue, "招标代理"));
            root.SetAttribute("JianSheDW", CommonBLL.GetValue(arrName, arrValue, "招标人名称"));
            root.SetAttribute("TBDW", CommonBLL.GetValue(arrName, arrValue, "投标人名称"));
            root.SetAttribute("MachineKey", CommonBLL.getMachineKey());
            root.SetAttribute("SoftWare", "示例");
            root.SetAttribute("CheckNo", "ExampleCorp约定");
            root.SetAttribute("Version", "4.0");
            root.SetAttribute("ZipContent", "1");
            doc.AppendChild(root);

            // The children are appended in this order: the economic-bid placeholder, the BiaoShu
            // element, eight TBInfo entries, then TBExtInfo.
            AddJingJiBiaoElement(doc, root, model);
            AddBiaoshuElement(doc, root, arrName, arrValue, model, handle, jldgFiles);
            AetTBInfoElement(doc, root, arrName, arrValue);
            AetTBExtInfoElement(doc, root, arrName, arrValue);

            // TB.xml is written at the fixed path from which zipTBFile reads it, so this must run
            // before generateTBFile. Failures surface as exceptions rather than a false result.
            String pathTB = model.TempDir + "\\TB.xml";
            doc.Save(pathTB);
            return true;
        }

        /// <summary>
        /// 添加标书节点到生成的报价
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="parentElement"></param>
        /// <param name="arrName"></param>
        /// <param name="arrValue"></param>
        /// <param name="model"></param>
        /// <param name="handle"></param>
        /// <param name="jldgFiles"></param>
        private void AddBiaoshuElement(XmlDocument pDoc, XmlElement parentElement, ArrayList arrName, ArrayList arrValue, ProjectModel model, long handle, string[] jldgFiles)
        {
            //创建标书时间
            String creatBiaoShuDate = CommonBLL.GetValue(arrName, arrValue, "工程创建时间");
            // A missing creation time falls back to now. Either value is then normalised to
            // yyyy-MM-ddTHH:mm:ss, and text that cannot be parsed as a date throws.
            if (string.IsNullOrEmpty(creatBiaoShuDate))
                creatBiaoShuDate = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            creatBiaoShuDate = Convert.ToDateTime(creatBiaoShuDate).ToString("yyyy-MM-ddTHH:mm:ss");

            //加密狗号
            String strDogNum = CommonBLL.getMachineKey();

            //获取总价
            String workerZJ = CommonBLL.GetValue(arrName, arrValue, "小写人民币");

            //是否联合体投标
            String isLianheti = CommonBLL.GetValue(arrName, arrValue, "是否联合体投标");

            //监理大纲是否采用横向打分
            String isJLDGHXDF = CommonBLL.GetValue(arrName, arrValue, "监理大纲是否采用横向打分");

            //生成TB.xml
            XmlElement ele_vipboot = pDoc.CreateElement("", "BiaoShu", "");
            ele_vipboot.SetAttribute("CreatBiaoShuDate", creatBiaoShuDate);            

            ele_vipboot.SetAttribute("EndBiaoShuDate", System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            ele_vipboot.SetAttribute("DogNum", strDogNum);

            // The check number is the MD5 of the price text, the machine key and the normalised
            // creation time joined with no separator. generateTBFile joins the same three pieces
            // for FileGLGuid but takes the time from model.CreateTime.
            string jym = workerZJ + strDogNum + creatBiaoShuDate;
            ele_vipboot.SetAttribute("JiaoYanNumber", CommonBLL.StringMD5Value(jym));
            
            ele_vipboot.SetAttribute("CreateGuid", CommonBLL.GetValue(arrName, arrValue, "工程Guid"));

            // The BiaoShu children are written in this order: selected-data listing, signed file
            // entries, check content, then performance items.
            getTBNetFileInfoElement(pDoc, ele_vipboot, arrName, arrValue);
            getTBFilesInfoElement(pDoc, ele_vipboot, model, isLianheti, handle, isJLDGHXDF);
            getCheckContentElement(pDoc, ele_vipboot);
            getYJQK(pDoc, ele_vipboot, CommonBLL.GetValue(arrName, arrValue, "业绩资料表"));

            parentElement.AppendChild(ele_vipboot);

        }

        /// <summary>
        /// 添加经济标标书列表
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="parentElement"></param>
        /// <param name="model"></param>
        private void AddJingJiBiaoElement(XmlDocument pDoc, XmlElement parentElement, ProjectModel model)
        {
            // Always writes an empty JingJiBiao element. The model argument is not read.
            XmlElement ele_vipboot = pDoc.CreateElement("", "JingJiBiao", "");
            parentElement.AppendChild(ele_vipboot);
        }

        /// <summary>
        /// 获取组成 投标详细清单 的自定义节点
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="parentElement"></param>
        /// <param name="arrName"></param>
        /// <param name="arrValue"></param>
        private void getTBNetFileInfoElement(XmlDocument pDoc, XmlElement parentElement, ArrayList arrName, ArrayList arrValue)
        {
            // Writes one TBNetFileBT per selected row across six tables under a single TBDWInfo
            // element. Xh is one counter that runs across all six tables, starting at 1.
            XmlElement ele_vipboot = pDoc.CreateElement("", "TBNetFileInfo", "");

            XmlElement ele_DW = pDoc.CreateElement("", "TBDWInfo", "");
            ele_DW.SetAttribute("DWName", CommonBLL.GetValue(arrName, arrValue, "投标人名称"));
            ele_DW.SetAttribute("DWGuid", CommonBLL.GetValue(arrName, arrValue, "投标人Guid"));

            int xh = 1;
            string[] jsonNames = new string[] { "总监人员表", "监理人员表", "业绩资料表", "获奖情况表", "信誉情况表", "拟投入的设施与设备表" };
            foreach (string jsonName in jsonNames)
            {
                string jsonValue = "";
                if (jsonName == "总监人员表")
                {
                    // 总监人员表 is a second pass over 监理人员表 that keeps only chief-supervisor rows. A
                    // selected chief supervisor therefore appears twice, once as A1 and again as
                    // A2.
                    jsonValue = CommonBLL.GetValue(arrName, arrValue, "监理人员表");
                }
                else
                {
                    jsonValue = CommonBLL.GetValue(arrName, arrValue, jsonName);
                }

                // An empty value becomes [], which yields no Rows elements, so that table adds
                // nothing.
                XmlDocument xmlDoc = DeserializeTBSelectedRow(jsonValue);
                XmlNode root = xmlDoc.DocumentElement;
                if (root == null) continue;

                XmlNodeList rowList = root.SelectNodes("Rows");
                if (rowList == null) continue;

                foreach (XmlNode rowNode in rowList)
                {
                    // The chief filter runs before the selection check. In the first pass both
                    // conditions must hold for a row to be written.
                    if (jsonName == "总监人员表" && GetSingleNodeText(rowNode, "isZongjian") != "true")
                    {
                        continue;
                    }

                    if (GetSingleNodeText(rowNode, "isSelect") != "true")
                        continue;

                    string zlmc = "";
                    string zllx = "";
                    string rowName = "";
                    string rowGuid=GetSingleNodeText(rowNode, "RowGuid");
                    XmlNodeList attachNodes = null;
                    XmlElement ele_People = pDoc.CreateElement("", "TBNetFileBT", "");
                    // Xh takes the current counter value, and the counter is increased only for
                    // rows that reach this point.
                    ele_People.SetAttribute("Xh", xh.ToString());

                    switch (jsonName)
                    {
                        case "总监人员表":
                            zlmc = "项目总监";
                            zllx = "A1";
                            rowName = GetSingleNodeText(rowNode, "PeopleName");
                            attachNodes = rowNode.SelectNodes("JLAttach");
                            break;
                        case "监理人员表":
                            zlmc = "项目监理";
                            zllx = "A2";
                            rowName = GetSingleNodeText(rowNode, "PeopleName");
                            attachNodes = rowNode.SelectNodes("JLAttach");
                            break;
                        case "业绩资料表":
                            zlmc = "业绩信息";
                            zllx = "A3";
                            rowName = GetSingleNodeText(rowNode, "BiaoDuanName");
                            attachNodes = rowNode.SelectNodes("QyYeJiAttach");
                            break;
                        case "获奖情况表":
                            zlmc = "获奖信息";
                            zllx = "A4";
                            rowName = GetSingleNodeText(rowNode, "AwardName");
                            attachNodes = rowNode.SelectNodes("QyHuoJiangAttach");
                            break;
                        case "信誉情况表":
                            zlmc = "信誉信息";
                            zllx = "A5";
                            rowName = GetSingleNodeText(rowNode, "AwardName");
                            attachNodes = rowNode.SelectNodes("QyXinYuAttach");
                            break;
                        case "拟投入的设施与设备表":
                            zlmc = "设备信息";
                            zllx = "A6";
                            rowName = GetSingleNodeText(rowNode, "EquipName");
                            attachNodes = rowNode.SelectNodes("QySheBeiAttach");
                            break;
                        default:
                            break;
                    }

                    xh++;

                    ele_People.SetAttribute("ZLMC", zlmc);
                    ele_People.SetAttribute("ZLLX", zllx);
                    ele_People.SetAttribute("Name", rowName);
                    ele_People.SetAttribute("NameGuid", rowGuid);

                    // The row's attachments become numbered TBNetFileMX children. Rows without
                    // attachments get none.
                    getTBNetFileMX(pDoc, ele_People, attachNodes);

                    ele_DW.AppendChild(ele_People);

                }

            }

            ele_vipboot.AppendChild(ele_DW);

            parentElement.AppendChild(ele_vipboot);
        }

        private void getTBNetFileMX(XmlDocument pDoc, XmlElement parentElement, XmlNodeList attachNodes)
        {
            if (attachNodes == null || attachNodes.Count == 0) return;

            // Attachment numbering restarts at 1 for each row. Each attachment gets one
            // TBScanFileMX child with a fixed Xh of 1.
            int xh = 1;
            foreach (XmlNode attachNode in attachNodes)
            {
                XmlElement ele_ZZInfo = pDoc.CreateElement("", "TBNetFileMX", "");
                ele_ZZInfo.SetAttribute("Xh", xh.ToString());
                ele_ZZInfo.SetAttribute("ZLMC", GetSingleNodeText(attachNode, "FileName"));
                ele_ZZInfo.SetAttribute("ZLLX", GetSingleNodeText(attachNode, "JSGC_FileType"));
                ele_ZZInfo.SetAttribute("ZLYXQ", GetSingleNodeText(attachNode, "OperateDate"));

                XmlElement ele_FMXInfo = pDoc.CreateElement("", "TBScanFileMX", "");
                ele_FMXInfo.SetAttribute("Xh", "1");
                ele_FMXInfo.SetAttribute("FileID", GetSingleNodeText(attachNode, "Row_ID"));
                ele_FMXInfo.SetAttribute("FileGuid", GetSingleNodeText(attachNode, "FileGuid"));
                ele_ZZInfo.AppendChild(ele_FMXInfo);

                parentElement.AppendChild(ele_ZZInfo);
                xh++;
            }
        }

        /// <summary>
        /// 获取加入加密锁的文件
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="parentElement"></param>
        /// <param name="model"></param>
        /// <param name="isLianheti"></param>
        /// <param name="handle"></param>
        /// <param name="isJLDGHXDF"></param>
        public void getTBFilesInfoElement(XmlDocument pDoc, XmlElement parentElement, ProjectModel model, string isLianheti, long handle, string isJLDGHXDF)
        {
            // Three parallel lists hold the sequence number, the PDF base name in BiaoShu and the
            // catalog code for each expected file. Index i in each list describes the same file.
            List<String> xh = new List<string>();
            List<String> filename = new List<string>();
            List<String> filectlgs = new List<string>(); //文件类型目录
            xh.Add("0");
            filename.Add("投标文件封面");
            filectlgs.Add("0");

            xh.Add("1");
            filename.Add("投标函及投标函附录");
            filectlgs.Add("1");

            xh.Add("2");
            filename.Add("法定代表人身份证明");
            filectlgs.Add("2");

            xh.Add("3");
            filename.Add("授权委托书");
            filectlgs.Add("11"); //授权委托书

            // The consortium agreement is listed only when 是否联合体投标 is exactly "1", so sequence
            // number 4 is missing for other bids.
            if (isLianheti == "1")
            {
                xh.Add("4");
                filename.Add("联合体协议书");
                filectlgs.Add("3");
            }

            xh.Add("5");
            filename.Add("投标保证金");
            filectlgs.Add("4");

            xh.Add("6");
            filename.Add("设计费用清单");
            filectlgs.Add("5");

            xh.Add("7");
            filename.Add("资格审查资料");
            filectlgs.Add("6");

            xh.Add("8");
            filename.Add("设计方案");
            filectlgs.Add("7");

            xh.Add("9");
            filename.Add("其他资料");
            filectlgs.Add("8");

            for (int i = 0; i < xh.Count; i++)
            {
                // The signing agent and certificate are fetched on every pass, before the
                // existence check. There is one fetch per listed name, including names whose PDF
                // is absent.
                CryptoKitLib.CryptoAgent axCryptoAgent = UsbKeyBLL.GetSignSC(handle);
                string certPem = UsbKeyBLL.GetSignCertContent(axCryptoAgent);

                string saveFileName = filename[i] + ".pdf";
                string pdfPath = Path.Combine(model.TempDir + "\\BiaoShu", saveFileName);
                // Missing PDFs are skipped without any entry or message. Only existing files get a
                // TBFiles element.
                if (!File.Exists(pdfPath))
                {
                    continue;
                }

                XmlElement ele_vipboot = pDoc.CreateElement("", "TBFiles", "");
                ele_vipboot.SetAttribute("Xh", xh[i]);
                ele_vipboot.SetAttribute("FileName", filename[i]);
                ele_vipboot.SetAttribute("TenderName", saveFileName);
                ele_vipboot.SetAttribute("TBFileLx", filectlgs[i]);
                ele_vipboot.SetAttribute("FileType", "1");
                // The catalog is 1. followed by the catalog code, so the authorization letter gets
                // 1.11.
                ele_vipboot.SetAttribute("FileCatalog", "1." + filectlgs[i]);
                // Each entry carries the file's signature made with the selected key, the signer's
                // certificate in PEM form and a SHA-1 hash of the file.
                ele_vipboot.SetAttribute("FileSignature", UsbKeyBLL.GetFileSignature(pdfPath, axCryptoAgent, certPem));
                ele_vipboot.SetAttribute("PbSignatureKey", certPem);
                ele_vipboot.SetAttribute("Ehash", CommonBLL.GetFileSHA1Hash(pdfPath));
                parentElement.AppendChild(ele_vipboot);
            }
        }

        private void GenTbPdf(ProjectModel model)
        {
            List<string> filenames = new List<string>(new string[]{ 
                "投标函.pdf","商务标文件.pdf","技术标文件.pdf"
            });
            foreach (string filename in filenames)
            {
                // The previous copy is deleted first, both because File.Copy here does not
                // overwrite and so that a target whose source is missing does not keep stale
                // content.
                string retFilePath = Path.Combine(model.TempDir, @"BiaoShu\" + filename);
                if (File.Exists(retFilePath))
                {
                    File.Delete(retFilePath);
                }

                // Targets come from BiaoShu1 under these names: 投标函 from 投标函及投标函附录, 技术标文件 from
                // 技术建议书, and 商务标文件 from the file of the same name. A missing source leaves the
                // target absent.
                string sourceFileName = filename;
                if (filename == "投标函.pdf")
                {
                    sourceFileName = "投标函及投标函附录.pdf";
                }
                else if (filename == "技术标文件.pdf")
                {
                    sourceFileName = "技术建议书.pdf";
                }

                if(sourceFileName!="")
                {
                    string sourceFile = Path.Combine(model.TempDir, @"BiaoShu1\" + sourceFileName);
                    if (File.Exists(sourceFile))
                    {
                        File.Copy(sourceFile, retFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// 生成自定义其他检查结果
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="parentElement"></param>
        public void getCheckContentElement(XmlDocument pDoc, XmlElement parentElement)
        {
            int xh = 1;
            XmlElement ele_vipboot = pDoc.CreateElement("", "CheckContent", "");
            parentElement.AppendChild(ele_vipboot);
        }

        private void getYJQK(XmlDocument pDoc, XmlElement parentElement, string yjJSON)
        {
            // Null or empty JSON adds no performance entries.
            if (string.IsNullOrEmpty(yjJSON)) return;

            XmlDocument xmlDoc = DeserializeTBSelectedRow(yjJSON);
            XmlNode root = xmlDoc.DocumentElement;
            if (root == null) return;

            XmlNodeList rowList = root.SelectNodes("Rows");
            if (rowList == null || rowList.Count == 0) return;

            foreach (XmlNode rowNode in rowList)
            {
                // The selection flag is read without a null check. Rows rebuilt by GetJSON for
                // this table always carry isSelect.
                if (rowNode.SelectSingleNode("isSelect").InnerText != "true")
                    continue;

                // One YJQK element per selected performance row, carrying its RowGuid, project
                // name and manager name, with its attachments nested below.
                XmlElement ele_ZZInfo = pDoc.CreateElement("", "YJQK", "");
                ele_ZZInfo.SetAttribute("YeJiGuid", GetSingleNodeText(rowNode, "RowGuid"));
                ele_ZZInfo.SetAttribute("XMMC", GetSingleNodeText(rowNode, "BiaoDuanName"));
                ele_ZZInfo.SetAttribute("PMName", GetSingleNodeText(rowNode, "PName"));

                getYJQKAttach(pDoc, ele_ZZInfo, rowNode.SelectNodes("QyYeJiAttach"));

                parentElement.AppendChild(ele_ZZInfo);
            }
        }

        private void getYJQKAttach(XmlDocument pDoc, XmlElement parentElement, XmlNodeList attachNodes)
        {
            if (attachNodes == null || attachNodes.Count == 0) return;

            foreach (XmlNode attachNode in attachNodes)
            {
                // The ZLMC attribute gets the attachment's file-type code, not its file name. The
                // file GUID goes into a nested Guid element.
                XmlElement ele_ZZInfo = pDoc.CreateElement("", "XMZL", "");
                ele_ZZInfo.SetAttribute("ZLMC", GetSingleNodeText(attachNode, "JSGC_FileType"));
                ele_ZZInfo.SetAttribute("ZLYXQ", GetSingleNodeText(attachNode, "OperateDate"));

                XmlElement ele_FMXInfo = pDoc.CreateElement("", "Guid", "");
                ele_FMXInfo.SetAttribute("Guid", GetSingleNodeText(attachNode, "FileGuid"));
                ele_ZZInfo.AppendChild(ele_FMXInfo);

                parentElement.AppendChild(ele_ZZInfo);
            }
        }

        /// <summary>
        /// 构造投标xml中TBInfo节点
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="parentElement"></param>
        /// <param name="arrName"></param>
        /// <param name="arrValue"></param>
        public void AetTBInfoElement(XmlDocument pDoc, XmlElement parentElement, ArrayList arrName, ArrayList arrValue)
        {
            // Eight fixed entries numbered 1 to 8 are written in a fixed order. Each Value is
            // looked up by name and stays empty when that name is absent or empty in the lists.
            XmlElement ele_Info = pDoc.CreateElement("", "TBInfo", "");
            ele_Info.SetAttribute("Xh", "1");
            ele_Info.SetAttribute("Key", "投标总价");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "小写人民币")); //总价金额
            ele_Info.SetAttribute("KeyExt", "元");
            ele_Info.SetAttribute("KeyType", "Tbzj");
            parentElement.AppendChild(ele_Info);

            ele_Info = pDoc.CreateElement("", "TBInfo", "");
            ele_Info.SetAttribute("Xh", "2");
            ele_Info.SetAttribute("Key", "投标项目总监");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "总监理工程师姓名"));
            ele_Info.SetAttribute("KeyExt", "");
            ele_Info.SetAttribute("KeyType", "Pm");
            parentElement.AppendChild(ele_Info);

            // The legal representative and the agent are joined with 、 as in A、B. With no agent
            // only the representative's name is written.
            string frGuest = CommonBLL.GetValue(arrName, arrValue, "法人姓名");
            string dlGuest = CommonBLL.GetValue(arrName, arrValue, "代理人姓名");
            if (!string.IsNullOrEmpty(dlGuest))
            {
                frGuest += "、" + dlGuest;
            }

            ele_Info = pDoc.CreateElement("", "TBInfo", "");
            ele_Info.SetAttribute("Xh", "3");
            ele_Info.SetAttribute("Key", "法定代表人、授权委托人");
            ele_Info.SetAttribute("Value", frGuest);
            ele_Info.SetAttribute("KeyExt", "");
            ele_Info.SetAttribute("KeyType", "Fr");
            parentElement.AppendChild(ele_Info);

            ele_Info = pDoc.CreateElement("", "TBInfo", "");
            ele_Info.SetAttribute("Xh", "4");
            ele_Info.SetAttribute("Key", "监理酬金");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "监理酬金"));
            ele_Info.SetAttribute("KeyExt", "元");
            ele_Info.SetAttribute("KeyType", "Jlcj");
            parentElement.AppendChild(ele_Info);

            ele_Info = pDoc.CreateElement("", "TBInfo", "");
            ele_Info.SetAttribute("Xh", "5");
            ele_Info.SetAttribute("Key", "相关服务酬金");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "相关服务酬金"));
            ele_Info.SetAttribute("KeyExt", "元");
            ele_Info.SetAttribute("KeyType", "XgfWcj");
            parentElement.AppendChild(ele_Info);

            ele_Info = pDoc.CreateElement("", "TBInfo", "");
            ele_Info.SetAttribute("Xh", "6");
            ele_Info.SetAttribute("Key", "投标项目总监Guid");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "投标项目总监Guid"));
            ele_Info.SetAttribute("KeyExt", "");
            ele_Info.SetAttribute("KeyType", "PmGuid");
            parentElement.AppendChild(ele_Info);

            ele_Info = pDoc.CreateElement("", "TBInfo", "");
            ele_Info.SetAttribute("Xh", "7");
            ele_Info.SetAttribute("Key", "总监资质等级");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "总监资质等级"));
            ele_Info.SetAttribute("KeyExt", "");
            ele_Info.SetAttribute("KeyType", "PMDengJi");
            parentElement.AppendChild(ele_Info);

            ele_Info = pDoc.CreateElement("", "TBInfo", "");
            ele_Info.SetAttribute("Xh", "8");
            ele_Info.SetAttribute("Key", "总监证书编号");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "总监证书编号"));
            ele_Info.SetAttribute("KeyExt", "");
            ele_Info.SetAttribute("KeyType", "PMCode");
            parentElement.AppendChild(ele_Info);
        }

        /// <summary>
        /// 构造投标xml中TBExtInfo节点
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="parentElement"></param>
        /// <param name="arrName"></param>
        /// <param name="arrValue"></param>
        public void AetTBExtInfoElement(XmlDocument pDoc, XmlElement parentElement, ArrayList arrName, ArrayList arrValue)
        {
            // Two extra entries, numbered 1 and 2, are nested in one TBExtInfo element.
            XmlElement ele_ExtInfoList = pDoc.CreateElement("", "TBExtInfo", "");

            XmlElement ele_Info = pDoc.CreateElement("", "TBExtInfoMX", "");
            ele_Info.SetAttribute("Xh", "1");
            ele_Info.SetAttribute("Key", "招标方式");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "招标方式"));
            ele_Info.SetAttribute("KeyExt", "");
            ele_Info.SetAttribute("KeyType", "zbfs");
            ele_ExtInfoList.AppendChild(ele_Info);

            ele_Info = pDoc.CreateElement("", "TBExtInfoMX", "");
            ele_Info.SetAttribute("Xh", "2");
            ele_Info.SetAttribute("Key", "资格审查方式");
            ele_Info.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "资格审查方式"));
            ele_Info.SetAttribute("KeyExt", "");
            ele_Info.SetAttribute("KeyType", "zgscfs");
            ele_ExtInfoList.AppendChild(ele_Info);

            parentElement.AppendChild(ele_ExtInfoList);
        }


        /// <summary>
        /// 生成TB.xml并返回错误信息
        /// </summary>
        /// <param name="arrName"></param>
        /// <param name="arrValue"></param>
        /// <param name="model"></param>
        /// <param name="handle"></param>
        /// <param name="jldgFiles"></param>
        /// <returns>错误信息，或者空串</returns>
        public string ValidateTBXml(ArrayList arrName, ArrayList arrValue, ProjectModel model, long handle, string[] jldgFiles)
        {
            // A full collection is forced before building TB.xml. The method returns an empty
            // string on success, and exceptions from generation propagate to the caller.
            System.GC.Collect();

            String errorInfo = String.Empty;            
                      
            bool ret = generateTBXML(arrName, arrValue, model, handle, jldgFiles);
            if (!ret)
            {
                errorInfo = "生成投标文件失败！";                
            } 

            return errorInfo;
        }

        /// <summary>
        /// 生成投标文件
        /// </summary>
        /// <returns>是否成功</returns>
        public bool generateTBFile(ArrayList arrName, ArrayList arrValue, ProjectModel model, int[] times)
        {
            // Forces a collection, zips the temp content into tb.zip, then writes one envelope per
            // entry in times. Every pass writes the same .JDTF path, so the file left on disk is
            // the one from the last pass.
            System.GC.Collect();


            string pMachineKey = CommonBLL.getMachineKey();
            string m_strTempDir = model.TempDir;
            CryptoKitLib.CryptoAgent axCryptoAgent = null;
            string pFilePathHtml = "";
            string m_strZipPath = m_strTempDir + "\\tb.zip";

            // The zip is built once, before the loop. Each pass encrypts and hashes that same
            // archive.
            if (!zipTBFile(m_strTempDir, model.ProjectDir, m_strZipPath))
                return false;

            XmlDocument tbEnvelopDoc;
            XmlDeclaration dec;
            XmlElement rootTB;
            XmlElement childTB;
            string tbSignData;
            string cryptograph;
            string backEncrypt;
            string pFilePathEnc;
            XmlTextWriter nWriter;
            DateTime dateTime;

            foreach (int time in times)
            {
                tbEnvelopDoc = new XmlDocument();
                dec = tbEnvelopDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                tbEnvelopDoc.AppendChild(dec);

                rootTB = tbEnvelopDoc.CreateElement("", "TBFile", "");
                tbEnvelopDoc.AppendChild(rootTB);

                childTB = tbEnvelopDoc.CreateElement("", "UseZBFileGuid", "");
                childTB.InnerText = CommonBLL.GetValue(arrName, arrValue, "招标Guid");
                rootTB.AppendChild(childTB);

                // FileGLGuid is the MD5 of the price text, the machine key and the project
                // creation time in yyyy-MM-ddTHH:mm:ss form, joined with no separator.
                String rawSigh = CommonBLL.GetValue(arrName, arrValue, "小写人民币") + pMachineKey + model.CreateTime.ToString("yyyy-MM-ddTHH:mm:ss");

                tbSignData = CommonBLL.StringMD5Value(rawSigh);

                
                childTB = tbEnvelopDoc.CreateElement("", "FileGLGuid", "");
                childTB.InnerText = tbSignData;
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "UserIdentifier", "");
                childTB.InnerText = UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁);
                rootTB.AppendChild(childTB);

                //招标人的加密公钥
                string ZBREncryptPublicKey = CommonBLL.GetValue(arrName, arrValue, "招标人公钥");

                // Encrypts the zip for the tender's public key. The certificate file is written
                // into the temp directory. When time is 2 the returned envelope text is empty even
                // though encryption still runs.
                backEncrypt = RSAEncrypt(m_strZipPath, m_strTempDir, time, ZBREncryptPublicKey);

                pFilePathEnc = m_strZipPath + ".enc";

                childTB = tbEnvelopDoc.CreateElement("", "Cryptograph", "");
                cryptograph = "";
                // The hash is taken over the zip path plus .enc, which the encryption step must
                // have produced. The ciphertext comes back through the out parameter and goes into
                // Cryptograph.
                string strEncHash = CommonBLL.GetEncSHA1Hash(pFilePathEnc, out cryptograph);
                childTB.InnerText = cryptograph;
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "TBFileDigitalSignal", "");
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "ZBREncryptPublicKey", "");
                childTB.InnerText = ZBREncryptPublicKey;
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "TBRPublicKey", "");
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "TBREncryptPublicKey", "");
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "DigitalEnvelope", "");
                childTB.InnerText = backEncrypt;
                rootTB.AppendChild(childTB);

                string BiaoDuanNo = CommonBLL.GetValue(arrName, arrValue, "标段编号");

                childTB = tbEnvelopDoc.CreateElement("", "BiaoDuanNo", "");
                childTB.InnerText = CommonBLL.GetValue(arrName, arrValue, "标段编号");
                rootTB.AppendChild(childTB);


                String BiaoDuanName = CommonBLL.GetValue(arrName, arrValue, "标段名称");

                childTB = tbEnvelopDoc.CreateElement("", "BiaoDuanName", "");
                childTB.InnerText = CommonBLL.GetValue(arrName, arrValue, "标段名称");
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "UnitName", "");
                rootTB.AppendChild(childTB);

                dateTime = DateTime.Now;
                childTB = tbEnvelopDoc.CreateElement("", "CreateData", "");
                // CreateData uses the default date-to-string format of the current culture, unlike
                // the fixed ISO-like pattern used elsewhere.
                childTB.InnerText = DateTime.Now.ToString();
                rootTB.AppendChild(childTB);
                childTB = tbEnvelopDoc.CreateElement("", "MachineKey", "");
                childTB.InnerText = pMachineKey;
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "Version", "");
                childTB.InnerText = "4.0";
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "Ehash", "");
                childTB.InnerText = strEncHash;
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "SoftName", "");
                childTB.InnerText = "示例";
                rootTB.AppendChild(childTB);

                childTB = tbEnvelopDoc.CreateElement("", "CheckNo", "");
                childTB.InnerText = "";
                rootTB.AppendChild(childTB);

                string fileExt = ".JDTF";
                // The envelope goes next to the project file. GetFileNameWithoutExtension is
                // applied to ProjectName, which UpdateProjectModel already stripped of its
                // extension, so a project file A.B.prj yields A.JDTF.
                string jdtfFilePath = model.ProjectDir + "\\" + Path.GetFileNameWithoutExtension(model.ProjectName) + fileExt;

                if (File.Exists(jdtfFilePath))
                    File.Delete(jdtfFilePath);

                // Passing null as the encoding makes XmlTextWriter write UTF-8. Formatting None
                // writes the envelope without indentation.
                using (nWriter = new XmlTextWriter(jdtfFilePath, null))
                {
                    nWriter.Formatting = System.Xml.Formatting.None;
                    tbEnvelopDoc.Save(nWriter);
                }

                // On the pass where time is 2, the unencrypted zip is also copied to a .nJDTF file
                // next to the envelope, replacing any earlier copy.
                if (time == 2)
                {
                    //拷贝一份
                    string strFile = jdtfFilePath.Substring(0, jdtfFilePath.LastIndexOf(".JDTF")) + ".nJDTF";
                    if (File.Exists(strFile))
                        File.Delete(strFile);
                    File.Copy(m_strZipPath, strFile);
                }

            }

            return true;
        }

        /// <summary>
        /// 对电子标书进行RSA加密
        /// </summary>
        /// <param name="filePath">需要加密的文件路径</param>
        /// <param name="projectDir">保存至的文件夹</param>
        /// <param name="times">加密次数</param>
        /// <param name="strZBREncryptPublicKey">招标人的加密公钥</param>
        /// <returns></returns>
        public string RSAEncrypt(string filePath, string projectDir, int times, string strZBREncryptPublicKey)
        {
            CryptoKitDigitalSignLib.CryptoAgentDigitalSignClass axCryptoAgent = new CryptoKitDigitalSignLib.CryptoAgentDigitalSignClass();
            //招标人的加密公钥
            string ZBREncryptPublicKey = strZBREncryptPublicKey;

            int r = axCryptoAgent.SelectCert(2);
            string pCT = axCryptoAgent.GetCertConext();

            // Wraps the tender's key text in PEM certificate markers with CRLF line breaks. The
            // key text must therefore be the base64 body of a certificate.
            string 证书 = "-----BEGIN CERTIFICATE-----";
            证书 += "\r\n";
            证书 += ZBREncryptPublicKey;
            证书 += "\r\n";
            证书 += "-----END CERTIFICATE-----";

            //招标公钥完整证书路径,保存在项目文件夹下
            string publicFileName = projectDir + "\\ZBPublicKey.cer";
            if (File.Exists(publicFileName))
                File.Delete(publicFileName);

            File.WriteAllText(publicFileName, 证书);

            string result = "";

            CryptoKitLib.CryptoAgentClass m_CryptoAgent_SC = new CryptoKitLib.CryptoAgentClass();
            try
            {
                // A Win32Exception from the crypto component is caught, which leaves the result
                // empty. The caller then stores an empty DigitalEnvelope.
                result = m_CryptoAgent_SC.EnvelopeEncryptFile(filePath, publicFileName);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                string strLog = "该招标2.2接口产生的错误";
            }
            // With times equal to 2 the envelope text is discarded after encryption, so the .enc
            // file still exists for hashing.
            if (times == 2)
            {
                return "";
            }
            else
            {
                return result;
            }


        }

        /// <summary>
        /// 压缩电子标书
        /// </summary>
        /// <param name="m_strTempDir"></param>
        /// <param name="strRootDir"></param>
        /// <param name="strZipPath"></param>
        /// <returns></returns>
        public bool zipTBFile(string m_strTempDir, string strRootDir, string strZipPath)
        {
            // Any previous zip is removed first so the archive holds only the current files.
            if (File.Exists(strZipPath))
            {
                File.Delete(strZipPath);
            }

            ArrayList fi = new ArrayList();

            // TB.xml comes first, followed by every file from BiaoShu and then JingJiBiao. The
            // temp directory is passed as the base for the archive.
            fi.Add(m_strTempDir + "\\TB.xml");
            string[] files = CommonBLL.GetFiles(m_strTempDir + "\\BiaoShu");
            fi.AddRange(files);
            string[] files2 = CommonBLL.GetFiles(m_strTempDir + "\\JingJiBiao");
            fi.AddRange(files2);

            CommonBLL.zipFile(fi, m_strTempDir, strZipPath);

            return true;
        }

        /// <summary>
        /// 初始化项目Model，不需要将值赋值到所有的Model属性
        /// </summary>
        /// <returns></returns>
        public ProjectModel InitProjectModel()
        {
            ProjectModel model = new ProjectModel();
            // A new project gets an upper-case GUID and the current time. CreateTime later feeds
            // the FileGLGuid hash in generateTBFile.
            model.strGuid = System.Guid.NewGuid().ToString().ToUpper();
            model.CreateTime = DateTime.Now;

            return model;
        }

        /// <summary>
        /// 更新项目Model，将角色Model赋值到所有的Model属性
        /// </summary>
        /// <param name="model"></param>
        public void UpdateProjectModel(ProjectModel model, string projectPath)
        {
            // All paths derive from the project file path. D:\bids\P1.xx gives ProjectName P1,
            // ProjectDir D:\bids and TempDir D:\bids\P1ydtbtmp~. The temp folders are then created
            // if absent.
            model.ProjectPath = projectPath;
            model.ProjectName = Path.GetFileNameWithoutExtension(projectPath);
            model.ProjectDir = Path.GetDirectoryName(projectPath);
            model.TempDir = Path.Combine(model.ProjectDir, model.ProjectName + "ydtbtmp~");

            CreateTBtempDir(model);
        }

        /// <summary>
        /// 读取已选中的清单数据
        /// </summary>
        /// <returns></returns>
        public XmlDocument DeserializeTBSelectedRow(string json)
        {
            // Null or empty text becomes an empty array. The value is wrapped as root/Rows, so
            // each array entry becomes one Rows element; a single object rather than an array
            // gives exactly one.
            if (string.IsNullOrEmpty(json)) json = "[]";

            json = "{\"root\":{\"Rows\":" + json + "}}";
            return JsonConvert.DeserializeXmlNode(json);
        }

        #endregion        

        #region 加载招标文件

        /// <summary>
        /// 加载招标文件
        /// </summary>
        /// <param name="tempDir"></param>
        /// <param name="strZbFilePath"></param>
        /// <param name="nameArr"></param>
        /// <param name="valueArr"></param>
        /// <returns></returns>
        public bool loadZBFile(string tempDir, string strZbFilePath, ref ArrayList nameArr, ref ArrayList valueArr)
        {
            // The tender file is copied into ZBFile, replacing any earlier copy, and parsed from
            // there.
            string tmpPath = tempDir + "\\ZBFile";
            string filePath = tmpPath + "\\" + Path.GetFileName(strZbFilePath);
            if (File.Exists(filePath))
                File.Delete(filePath);

            File.Copy(strZbFilePath, filePath);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            XmlNode rootNode = xmlDoc.DocumentElement;

            // Each required header element must have non-empty text, or the method returns false.
            // These checks run before anything is appended, so an early false leaves the name and
            // value lists unchanged.
            string ZBGuid = GetSingleNodeText(rootNode, "ZBGuid");
            if (ZBGuid == "") return false;

            string UserIdentifier = GetSingleNodeText(rootNode, "UserIdentifier");
            if (UserIdentifier == "") return false;

            string ZBRPublicKey = GetSingleNodeText(rootNode, "ZBRPublicKey");
            if (ZBRPublicKey == "") return false;

            string ZBREncryptPublicKey = GetSingleNodeText(rootNode, "ZBREncryptPublicKey");
            if (ZBREncryptPublicKey == "") return false;

            string ZBFileDigitalSignal = GetSingleNodeText(rootNode, "ZBFileDigitalSignal");
            if (ZBFileDigitalSignal == "") return false;

            string BiaoDuanNo = GetSingleNodeText(rootNode, "BiaoDuanNo");
            if (BiaoDuanNo == "") return false;

            string BiaoDuanName = GetSingleNodeText(rootNode, "BiaoDuanName");
            if (BiaoDuanName == "") return false;

            string CreateData = GetSingleNodeText(rootNode, "CreateData");
            if (string.IsNullOrEmpty(CreateData)) return false;

            string UnitName = GetSingleNodeText(rootNode, "UnitName");
            string Version = GetSingleNodeText(rootNode, "Version");
            string SoftName = GetSingleNodeText(rootNode, "SoftName");
            string CheckNo = GetSingleNodeText(rootNode, "CheckNo");           

            // Values are appended, not replaced, so loading again adds a second entry under each
            // name. Later failures, such as an unzip error, leave these four entries in place.
            nameArr.Add("招标Guid");
            valueArr.Add(ZBGuid);            
            nameArr.Add("招标人公钥");
            valueArr.Add(ZBREncryptPublicKey);
            nameArr.Add("标段编号");
            valueArr.Add(BiaoDuanNo);
            nameArr.Add("标段名称");
            valueArr.Add(BiaoDuanName);

            string strZbfileContent = GetSingleNodeText(rootNode, "ZBFileContent");
            // The embedded archive is base64 in ZBFileContent. The earlier delete is needed
            // because FileMode.CreateNew throws when the file already exists.
            byte[] arrZbFile = Convert.FromBase64String(strZbfileContent);

            string fileName = tmpPath + "\\zbfile.zip";
            if (File.Exists(fileName))
                File.Delete(fileName);

            FileStream fs = new FileStream(fileName, FileMode.CreateNew);
            fs.Write(arrZbFile, 0, arrZbFile.Length);
            fs.Flush();
            fs.Close();

            // Extraction must succeed and yield PBZB.xml in ZBFile. That file supplies the further
            // values that AddZBExValue appends.
            if (!CommonBLL.unZipFileBy7Z(fileName, tmpPath)) return false;
            File.Delete(fileName);
            
            XmlDocument zbDoc = new XmlDocument();
            zbDoc.Load(tmpPath + "\\PBZB.xml");
            XmlNode zbRoot = zbDoc.DocumentElement;
            AddZBExValue(tempDir, zbRoot, ref nameArr, ref valueArr);           
            return true;
        }

        /// <summary>
        /// 加载Pzzb格式的招标文件
        /// </summary>
        /// <param name="tempDir"></param>
        /// <param name="strZbFilePath"></param>
        /// <param name="nameArr"></param>
        /// <param name="valueArr"></param>
        /// <returns></returns>
        public bool loadZBZBFile(string tempDir, string strZbFilePath, ref ArrayList nameArr, ref ArrayList valueArr)
        {
            // Same steps as loadZBFile, except that everything lands directly in tempDir. That
            // puts PBZB.xml where GetZBBaseInfoJson reads it.
            string tmpPath = tempDir;
            string filePath = tmpPath + "\\" + Path.GetFileName(strZbFilePath);
            if (File.Exists(filePath))
                File.Delete(filePath);

            File.Copy(strZbFilePath, filePath);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            XmlNode rootNode = xmlDoc.DocumentElement;

            string ZBGuid = GetSingleNodeText(rootNode, "ZBGuid");
            if (ZBGuid == "") return false;

            string UserIdentifier = GetSingleNodeText(rootNode, "UserIdentifier");
            if (UserIdentifier == "") return false;

            string ZBRPublicKey = GetSingleNodeText(rootNode, "ZBRPublicKey");
            if (ZBRPublicKey == "") return false;

            string ZBREncryptPublicKey = GetSingleNodeText(rootNode, "ZBREncryptPublicKey");
            if (ZBREncryptPublicKey == "") return false;

            string ZBFileDigitalSignal = GetSingleNodeText(rootNode, "ZBFileDigitalSignal");
            if (ZBFileDigitalSignal == "") return false;

            string BiaoDuanNo = GetSingleNodeText(rootNode, "BiaoDuanNo");
            if (BiaoDuanNo == "") return false;

            string BiaoDuanName = GetSingleNodeText(rootNode, "BiaoDuanName");
            if (BiaoDuanName == "") return false;

            string CreateData = GetSingleNodeText(rootNode, "CreateData");
            if (string.IsNullOrEmpty(CreateData)) return false;

            string UnitName = GetSingleNodeText(rootNode, "UnitName");
            string Version = GetSingleNodeText(rootNode, "Version");
            string SoftName = GetSingleNodeText(rootNode, "SoftName");
            string CheckNo = GetSingleNodeText(rootNode, "CheckNo");

            nameArr.Add("招标Guid");
            valueArr.Add(ZBGuid);
            nameArr.Add("招标人公钥");
            valueArr.Add(ZBREncryptPublicKey);
            nameArr.Add("标段编号");
            valueArr.Add(BiaoDuanNo);
            nameArr.Add("标段名称");
            valueArr.Add(BiaoDuanName);

            string strZbfileContent = GetSingleNodeText(rootNode, "ZBFileContent");
            byte[] arrZbFile = Convert.FromBase64String(strZbfileContent);

            string fileName = tmpPath + "\\zbfile.zip";
            if (File.Exists(fileName))
                File.Delete(fileName);

            FileStream fs = new FileStream(fileName, FileMode.CreateNew);
            fs.Write(arrZbFile, 0, arrZbFile.Length);
            fs.Flush();
            fs.Close();
            try
            {
                if (!CommonBLL.unZipFileBy7Z(fileName, tmpPath)) return false;
            }
            catch (Exception ex)
            {
                // An extraction exception is rethrown as a plain Exception carrying only the
                // original message.
                throw new Exception(ex.Message);
            }
            File.Delete(fileName);

            XmlDocument zbDoc = new XmlDocument();
            zbDoc.Load(tmpPath + "\\PBZB.xml");
            XmlNode zbRoot = zbDoc.DocumentElement;
            AddZBExValue(tempDir, zbRoot, ref nameArr, ref valueArr);
            return true;
        }

        /// <summary>
        /// 给工程增加额外的与招标文件相关的变量
        /// </summary>
        /// <param name="zbRoot"></param>
        /// <param name="nameArr"></param>
        /// <param name="valueArr"></param>
        public void AddZBExValue(string tempDir, XmlNode zbRoot, ref ArrayList nameArr, ref ArrayList valueArr)
        {
            string pbTpye = "";
            // 投标文件组成 lists codes separated by ASCII or full-width commas. ASCII commas are
            // normalised before splitting. Code 7 selects 固定费率, otherwise code 8 selects 固定总价,
            // otherwise the type stays empty; "1,2,7,8" gives 固定费率. This is the quote type
            // BindTBFileTree filters on.
            string[] bigTypes = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='投标文件组成']").Attributes["MarkValue"].Value.Replace(",", "，").Split('，');
            if (Array.IndexOf(bigTypes, "7") >= 0)
                pbTpye = "固定费率";
            else if (Array.IndexOf(bigTypes, "8") >= 0)
                pbTpye = "固定总价";

            //服务期
            string myServicePeriod = "";
            // The service period and the PBBFSet element are optional. The other bookmarks and
            // root attributes are read directly, and a missing one throws NullReferenceException.
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='监理服务期']") != null)
            {
                myServicePeriod = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='监理服务期']").Attributes["MarkValue"].Value;
            }

            //是否允许暂估
            string allowZG = "1";
            if(zbRoot.SelectSingleNode("BiaoShu/PFMethod/PBBFSet")!=null)
            {
                allowZG = zbRoot.SelectSingleNode("BiaoShu/PFMethod/PBBFSet").Attributes["IsAllowZGYS"].Value;
            }

            // Eleven name and value pairs are appended in a fixed order, after the four header
            // values the caller added.
            nameArr.Add("投标报价表类型");
            valueArr.Add(pbTpye);
            nameArr.Add("招标人名称");
            valueArr.Add(zbRoot.Attributes["JianSheDW"].Value);
            nameArr.Add("招标代理");
            valueArr.Add(zbRoot.Attributes["ZhaoBiaoDL"].Value);
            nameArr.Add("项目名称");
            valueArr.Add(zbRoot.Attributes["XiangMuMC"].Value);
            nameArr.Add("是否联合体投标");
            valueArr.Add(zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='是否联合体投标']").Attributes["MarkValue"].Value);
            nameArr.Add("单位类型");
            valueArr.Add(zbRoot.Attributes["ProjectType"].Value);
            nameArr.Add("开标时间");
            // The T separator of the stored time is replaced with a space, so yyyy-MM-ddTHH:mm
            // becomes yyyy-MM-dd HH:mm.
            valueArr.Add(zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='开标时间']").Attributes["MarkValue"].Value.Replace("T"," "));
            nameArr.Add("招标文件保证金");
            valueArr.Add(zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='需要缴纳的保证金']").Attributes["MarkValue"].Value);
            nameArr.Add("最高投标限价");
            valueArr.Add(zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='最高投标限价']").Attributes["MarkValue"].Value);
            nameArr.Add("招标监理服务期");
            valueArr.Add(myServicePeriod);
            nameArr.Add("招标投标有效期");
            valueArr.Add(zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='投标有效期']").Attributes["MarkValue"].Value);
            nameArr.Add("招标方式");
            valueArr.Add(zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='招标方式']").Attributes["MarkValue"].Value);
        }

        /// <summary>
        /// 增加招标经济标文件
        /// </summary>
        /// <param name="jjbNode"></param>
        /// <param name="tempDir"></param>
        private void AddZBJJBFile(XmlNode jjbNode, string tempDir)
        {
            // Written only when the node has a non-empty BiaoDuanNO attribute. Its inner XML and
            // all attributes are copied into a standalone JingJiBiao document at QDFile\zb.enzf,
            // the file IsZBHasJJBFile tests for.
            if (jjbNode != null && jjbNode.Attributes["BiaoDuanNO"] != null && !string.IsNullOrEmpty(jjbNode.Attributes["BiaoDuanNO"].Value))
            {                
                XmlDocument doc = new XmlDocument();
                System.Xml.XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                doc.AppendChild(dec);
                System.Xml.XmlElement rootDoc = doc.CreateElement("", "JingJiBiao", "");
                rootDoc.InnerXml = jjbNode.InnerXml;

                foreach (XmlAttribute attr in jjbNode.Attributes)
                {
                    rootDoc.SetAttribute(attr.Name, attr.Value);
                }

                doc.AppendChild(rootDoc);

                string saveFilePath = Path.Combine(tempDir, "QDFile\\zb.enzf");
                doc.Save(saveFilePath);
            }
        }

        /// <summary>
        /// 判断招标文件是否有经济标
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool IsZBHasJJBFile(ProjectModel model)
        {
            string saveFilePath = Path.Combine(model.TempDir, "QDFile\\zb.enzf");
            return File.Exists(saveFilePath);
        }

        public string GetTBQdTbzj(ProjectModel model)
        {
            string returnValue = "";
            // Reads the price from the Tbzj attribute of TouBiaoXx in QDFile\tb.entf. A missing
            // file throws, and a missing TouBiaoXx element gives an empty string.
            string path = Path.Combine(model.TempDir, "QDFile\\tb.entf");
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNode root = doc.DocumentElement;
            if (root != null)
            {
                XmlNode nodeTB = root.SelectSingleNode("TouBiaoXx");
                if (nodeTB != null)
                {
                    returnValue = nodeTB.Attributes["Tbzj"].Value;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 获取投标文件类型目录名称
        /// </summary>
        /// <param name="strTypes"></param>
        /// <returns></returns>
        private string getTBFileCtlg(string strTypes)
        {
            List<string> ctlgNames = new List<string>(12);
            // Splitting is on the full-width comma only. Codes not in the switch are dropped, and
            // names are joined back with a full-width comma, so "1，3，11" yields three names. An
            // input with ASCII commas stays one unknown token and gives an empty string.
            string[] types = strTypes.Split('，');
            foreach (string type in types)
            {
                switch (type)
                {
                    case "1":
                        ctlgNames.Add("投标函及其附录");
                        break;
                    case "2":
                        ctlgNames.Add("法定代表人身份证明");
                        break;
                    case "3":
                        ctlgNames.Add("联合体协议书");
                        break;
                    case "4":
                        ctlgNames.Add("投标保证金交纳确认函");
                        break;
                    case "5":
                        ctlgNames.Add("投标人基本情况");
                        break;
                    case "6":
                        ctlgNames.Add("监理机构及人员配备及附件");
                        break;
                    case "7":
                        ctlgNames.Add("类似业绩资料及附件");
                        break;
                    case "8":
                        ctlgNames.Add("信誉资料及附件（如需要）");
                        break;
                    case "9":
                        ctlgNames.Add("拟投入现场的设备、检测仪器");
                        break;
                    case "11":
                        ctlgNames.Add("授权委托书");
                        break;
                }
            }
            return string.Join("，", ctlgNames.ToArray());
        }

        /// <summary>
        /// 获取保证金缴纳方式
        /// </summary>
        /// <param name="strType">按位组合的方式值</param>
        /// <returns></returns>
        private string getBzjType(string strType)
        {
            List<string> bzjTypes = new List<string>(8);
            // The value is a bit set read from the least significant bit upward, with bit 0 cash
            // through bit 6 other. For example 21 is binary 10101, so bits 0, 2 and 4 give
            // 现金,银行汇票,电汇. Higher bits are ignored, 0 gives an empty string and non-numeric text
            // throws.
            string bits = Convert.ToString(Convert.ToInt32(strType), 2);
            int bitIndex = -1;
            while (bits != "")
            {
                bitIndex++;
                string bit = bits.Substring(bits.Length - 1, 1);
                if (bit == "1")
                {
                    switch (bitIndex)
                    {
                        case 0:
                            bzjTypes.Add("现金");
                            break;
                        case 1:
                            bzjTypes.Add("银行本票");
                            break;
                        case 2:
                            bzjTypes.Add("银行汇票");
                            break;
                        case 3:
                            bzjTypes.Add("转帐支票");
                            break;
                        case 4:
                            bzjTypes.Add("电汇");
                            break;
                        case 5:
                            bzjTypes.Add("保函");
                            break;
                        case 6:
                            bzjTypes.Add("其他");
                            break;
                    }
                }
                bits = bits.Substring(0, bits.Length - 1);
            }
            return string.Join(",", bzjTypes.ToArray());
        }

        /// <summary>
        /// 加载答疑文件，并校验标段编号
        /// </summary>
        /// <param name="tempDir"></param>
        /// <param name="strDyFilePath"></param>
        /// <param name="nameArr"></param>
        /// <param name="valueArr"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public bool loadDYFile(string tempDir, string strDyFilePath, ref ArrayList nameArr, ref ArrayList valueArr, ref string errorMsg)
        {
            // Loads a Q&A file into ZBFile and checks its section number against the one already
            // loaded from the tender file. Required elements are read directly, so a missing one
            // throws instead of returning false. Only CheckNo is optional.
            string tmpPath = tempDir + "\\ZBFile";
            string filePath = tmpPath + "\\" + Path.GetFileName(strDyFilePath);
            if (File.Exists(filePath))
                File.Delete(filePath);

            File.Copy(strDyFilePath, filePath);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            XmlNode rootNode = xmlDoc.DocumentElement;

            string zbBiaoDuanNo = CommonBLL.GetValue(nameArr, valueArr, "标段编号");

            string DYGuid = rootNode.SelectSingleNode("DYGuid").InnerText;
            if (DYGuid == "") return false;

            string UserIdentifier = rootNode.SelectSingleNode("UserIdentifier").InnerText;
            if (UserIdentifier == "") return false;

            string ZBRPublicKey = rootNode.SelectSingleNode("ZBRPublicKey").InnerText;
            if (ZBRPublicKey == "") return false;

            string ZBREncryptPublicKey = rootNode.SelectSingleNode("ZBREncryptPublicKey").InnerText;
            if (ZBREncryptPublicKey == "") return false;

            string DYFileDigitalSignal = rootNode.SelectSingleNode("DYFileDigitalSignal").InnerText;
            if (DYFileDigitalSignal == "") return false;

            string BiaoDuanNo = rootNode.SelectSingleNode("BiaoDuanNo").InnerText;
            if (BiaoDuanNo == "") return false;

            // Trailing spaces are ignored in the comparison. A mismatch adds a message but does
            // not stop the checks that follow.
            if (zbBiaoDuanNo.TrimEnd(' ') != BiaoDuanNo.TrimEnd(' '))
            {
                if (!string.IsNullOrEmpty(errorMsg))
                    errorMsg += Environment.NewLine;
                errorMsg += "该答疑文件的标段编号与招标文件中的标段编号不同！";
            }

            string BiaoDuanName = rootNode.SelectSingleNode("BiaoDuanName").InnerText;
            if (BiaoDuanName == "") return false;

            string CreateData = rootNode.SelectSingleNode("CreateData").InnerText;
            if (string.IsNullOrEmpty(CreateData)) return false;

            string UnitName = rootNode.SelectSingleNode("UnitName").InnerText;
            string Version = rootNode.SelectSingleNode("Version").InnerText;
            string SoftName = rootNode.SelectSingleNode("SoftName").InnerText;
            XmlNode checkNoNode = rootNode.SelectSingleNode("CheckNo");
            string CheckNo = checkNoNode != null ? checkNoNode.InnerText : "";

            // Returns false before appending when errorMsg is non-empty. That includes text the
            // caller passed in, not just the mismatch message added here.
            if (!string.IsNullOrEmpty(errorMsg)) return false;

            // The Q&A GUID is stored under the 招标Guid name, next to any value the tender file
            // already appended.
            nameArr.Add("招标Guid");
            valueArr.Add(DYGuid);
            nameArr.Add("招标人公钥");
            valueArr.Add(ZBREncryptPublicKey);
            nameArr.Add("标段编号");
            valueArr.Add(BiaoDuanNo);
            nameArr.Add("标段名称");
            valueArr.Add(BiaoDuanName);

            byte[] arrDyFile = Convert.FromBase64String(rootNode.SelectSingleNode("DYFileContent").InnerText);

            string fileName = tmpPath + "\\dyfile.zip";
            if (File.Exists(fileName))
                File.Delete(fileName);

            FileStream fs = new FileStream(fileName, FileMode.CreateNew);
            fs.Write(arrDyFile, 0, arrDyFile.Length);
            fs.Flush();
            fs.Close();

            if (!CommonBLL.unZipFileBy7Z(fileName, tmpPath)) return false;
            File.Delete(fileName);

            XmlDocument zbDoc = new XmlDocument();
            zbDoc.Load(tmpPath + "\\PBZB.xml");
            XmlNode zbRoot = zbDoc.DocumentElement;
            AddZBExValue(tempDir, zbRoot, ref nameArr, ref valueArr);
            return true;
        }

        /// <summary>
        /// 加载答疑文件到工程目录
        /// </summary>
        /// <param name="tempDir"></param>
        /// <param name="strDyFilePath"></param>
        /// <param name="nameArr"></param>
        /// <param name="valueArr"></param>
        /// <returns></returns>
        public bool loadZBDYFile(string tempDir, string strDyFilePath, ref ArrayList nameArr, ref ArrayList valueArr)
        {
            // Same steps as the ZBFile Q&A loader but into tempDir directly, so PBZB.xml ends up
            // where GetZBBaseInfoJson reads it. Unlike the overload that takes errorMsg, no
            // section-number comparison is made.
            string tmpPath = tempDir;
            string filePath = tmpPath + "\\" + Path.GetFileName(strDyFilePath);
            if (File.Exists(filePath))
                File.Delete(filePath);

            File.Copy(strDyFilePath, filePath);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            XmlNode rootNode = xmlDoc.DocumentElement;

            string zbBiaoDuanName = CommonBLL.GetValue(nameArr, valueArr, "标段名称");
            string zbBiaoDuanNo = CommonBLL.GetValue(nameArr, valueArr, "标段编号");

            string DYGuid = rootNode.SelectSingleNode("DYGuid").InnerText;
            if (DYGuid == "") return false;

            string UserIdentifier = rootNode.SelectSingleNode("UserIdentifier").InnerText;
            if (UserIdentifier == "") return false;

            string ZBRPublicKey = rootNode.SelectSingleNode("ZBRPublicKey").InnerText;
            if (ZBRPublicKey == "") return false;

            string ZBREncryptPublicKey = rootNode.SelectSingleNode("ZBREncryptPublicKey").InnerText;
            if (ZBREncryptPublicKey == "") return false;

            string DYFileDigitalSignal = rootNode.SelectSingleNode("DYFileDigitalSignal").InnerText;
            if (DYFileDigitalSignal == "") return false;

            string BiaoDuanNo = rootNode.SelectSingleNode("BiaoDuanNo").InnerText;
            if (BiaoDuanNo == "") return false;

            string BiaoDuanName = rootNode.SelectSingleNode("BiaoDuanName").InnerText;
            if (BiaoDuanName == "") return false;

            string CreateData = rootNode.SelectSingleNode("CreateData").InnerText;
            if (string.IsNullOrEmpty(CreateData)) return false;

            string UnitName = rootNode.SelectSingleNode("UnitName").InnerText;
            string Version = rootNode.SelectSingleNode("Version").InnerText;
            string SoftName = rootNode.SelectSingleNode("SoftName").InnerText;
            XmlNode checkNoNode = rootNode.SelectSingleNode("CheckNo");
            string CheckNo = checkNoNode != null ? checkNoNode.InnerText : "";

            nameArr.Add("招标Guid");
            valueArr.Add(DYGuid);
            nameArr.Add("招标人公钥");
            valueArr.Add(ZBREncryptPublicKey);
            nameArr.Add("标段编号");
            valueArr.Add(BiaoDuanNo);
            nameArr.Add("标段名称");
            valueArr.Add(BiaoDuanName);

            byte[] arrDyFile = Convert.FromBase64String(rootNode.SelectSingleNode("DYFileContent").InnerText);

            string fileName = tmpPath + "\\dyfile.zip";
            if (File.Exists(fileName))
                File.Delete(fileName);

            FileStream fs = new FileStream(fileName, FileMode.CreateNew);
            fs.Write(arrDyFile, 0, arrDyFile.Length);
            fs.Flush();
            fs.Close();

            if (!CommonBLL.unZipFileBy7Z(fileName, tmpPath)) return false;
            File.Delete(fileName);

            XmlDocument zbDoc = new XmlDocument();
            zbDoc.Load(tmpPath + "\\PBZB.xml");
            XmlNode zbRoot = zbDoc.DocumentElement;
            AddZBExValue(tempDir, zbRoot, ref nameArr, ref valueArr);
            return true;
        }

        /// <summary>
        /// 加载答疑文件
        /// </summary>
        /// <param name="tempDir"></param>
        /// <param name="strDyFilePath"></param>
        /// <param name="nameArr"></param>
        /// <param name="valueArr"></param>
        /// <returns></returns>
        public bool loadDYFile(string tempDir, string strDyFilePath, ref ArrayList nameArr, ref ArrayList valueArr)
        {
            // Same as the overload that takes errorMsg but without the section-number comparison.
            // It extracts into ZBFile.
            string tmpPath = tempDir + "\\ZBFile";
            string filePath = tmpPath + "\\" + Path.GetFileName(strDyFilePath);
            if (File.Exists(filePath))
                File.Delete(filePath);

            File.Copy(strDyFilePath, filePath);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            XmlNode rootNode = xmlDoc.DocumentElement;

            string zbBiaoDuanName = CommonBLL.GetValue(nameArr, valueArr, "标段名称");
            string zbBiaoDuanNo = CommonBLL.GetValue(nameArr, valueArr, "标段编号");

            string DYGuid = rootNode.SelectSingleNode("DYGuid").InnerText;
            if (DYGuid == "") return false;

            string UserIdentifier = rootNode.SelectSingleNode("UserIdentifier").InnerText;
            if (UserIdentifier == "") return false;

            string ZBRPublicKey = rootNode.SelectSingleNode("ZBRPublicKey").InnerText;
            if (ZBRPublicKey == "") return false;

            string ZBREncryptPublicKey = rootNode.SelectSingleNode("ZBREncryptPublicKey").InnerText;
            if (ZBREncryptPublicKey == "") return false;

            string DYFileDigitalSignal = rootNode.SelectSingleNode("DYFileDigitalSignal").InnerText;
            if (DYFileDigitalSignal == "") return false;

            string BiaoDuanNo = rootNode.SelectSingleNode("BiaoDuanNo").InnerText;
            if (BiaoDuanNo == "") return false;

            string BiaoDuanName = rootNode.SelectSingleNode("BiaoDuanName").InnerText;
            if (BiaoDuanName == "") return false;

            string CreateData = rootNode.SelectSingleNode("CreateData").InnerText;
            if (string.IsNullOrEmpty(CreateData)) return false;

            string UnitName = rootNode.SelectSingleNode("UnitName").InnerText;
            string Version = rootNode.SelectSingleNode("Version").InnerText;
            string SoftName = rootNode.SelectSingleNode("SoftName").InnerText;
            XmlNode checkNoNode = rootNode.SelectSingleNode("CheckNo");
            string CheckNo = checkNoNode != null ? checkNoNode.InnerText : "";

            nameArr.Add("招标Guid");
            valueArr.Add(DYGuid);
            nameArr.Add("招标人公钥");
            valueArr.Add(ZBREncryptPublicKey);
            nameArr.Add("标段编号");
            valueArr.Add(BiaoDuanNo);
            nameArr.Add("标段名称");
            valueArr.Add(BiaoDuanName);

            byte[] arrDyFile = Convert.FromBase64String(rootNode.SelectSingleNode("DYFileContent").InnerText);

            string fileName = tmpPath + "\\dyfile.zip";
            if (File.Exists(fileName))
                File.Delete(fileName);

            FileStream fs = new FileStream(fileName, FileMode.CreateNew);
            fs.Write(arrDyFile, 0, arrDyFile.Length);
            fs.Flush();
            fs.Close();

            if (!CommonBLL.unZipFileBy7Z(fileName, tmpPath)) return false;
            File.Delete(fileName);

            XmlDocument zbDoc = new XmlDocument();
            zbDoc.Load(tmpPath + "\\PBZB.xml");
            XmlNode zbRoot = zbDoc.DocumentElement;
            AddZBExValue(tempDir, zbRoot, ref nameArr, ref valueArr);
            return true;
        }

        #endregion

        #region 文件操作

        public string GetZBBaseInfoJson(string tempDir)
        {
            // Reads PBZB.xml from the top of tempDir, where the direct-to-temp loaders extract it.
            string zbFile = tempDir + "\\PBZB.xml";
            XmlDocument doc = new XmlDocument();
            doc.Load(zbFile);
            XmlNode root = doc.DocumentElement;
            if (root == null) return "";

            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Value", typeof(string));

            // The two arrays are paired by index: display name and root attribute name. Missing
            // attributes are skipped, so the table holds only the values present.
            string[] infoNames = new string[] { "项目名称", "标段编号", "标段名称", "招标人名称", "招标代理" };
            string[] infoValues = new string[] { "XiangMuMC", "BiaoDuanBM", "BiaoDuanMC", "JianSheDW", "ZhaoBiaoDL" };
            for (int i = 0; i < infoValues.Length; i++)
            {
                if (root.Attributes[infoValues[i]] != null)
                {
                    DataRow row = table.NewRow();
                    row["Name"] = infoNames[i];
                    row["Value"] = root.Attributes[infoValues[i]].Value;
                    table.Rows.Add(row);
                }
            }

            XmlNodeList otherNodes = root.SelectNodes("BiaoShu/ZBInfo/ZBInfoMx");
            if (otherNodes != null && otherNodes.Count > 0)
            {
                string[] otherNames = new string[] { "监理服务期", "需要缴纳的保证金", "最高投标限价" };

                // The three chosen bookmarks follow in document order. Every ZBInfoMx must carry
                // BookMarkName, and a matching one must also carry MarkValue.
                foreach (XmlNode otherNode in otherNodes)
                {
                    string markName = otherNode.Attributes["BookMarkName"].Value;
                    if (Array.IndexOf(otherNames, markName) >= 0)
                    {
                        DataRow row = table.NewRow();
                        row["Name"] = markName;
                        row["Value"] = otherNode.Attributes["MarkValue"].Value;
                        table.Rows.Add(row);
                    }
                }
            }

            // Json.NET turns the DataTable into an array of {"Name":..,"Value":..} objects in row
            // order.
            return JsonConvert.SerializeObject(table);
        }

        /// <summary>
        /// 创建工程时的临时目录
        /// </summary>
        /// <param name="model"></param>
        private void CreateTBtempDir(ProjectModel model)
        {
            // Nothing is done when no temp path is set or when a file occupies that path. An
            // existing directory also returns early, so its missing subfolders are not created.
            if (string.IsNullOrEmpty(model.TempDir)|| File.Exists(model.TempDir)) return;

            string tempDir = model.TempDir;
            if (Directory.Exists(tempDir))
                return;

            DirectoryInfo info = Directory.CreateDirectory(tempDir);
            FileAttributes attr = File.GetAttributes(tempDir);
            // Hidden is added to the attributes the directory already has.
            File.SetAttributes(tempDir, FileAttributes.Hidden | attr);

            // These six subfolders are the fixed locations that the loaders, generators and
            // validators read and write.
            string[] childNames = new string[] { "BiaoShu", "BiaoShu1", "JingJiBiao", "ZBFile", "TBFile", "QDFile" };
            foreach (string childName in childNames)
            {
                string childDir = Path.Combine(tempDir, childName);
                if (!Directory.Exists(childDir))
                {
                    Directory.CreateDirectory(childDir);
                }
            }
        }

        /// <summary>
        /// 删除创建工程时的临时目录
        /// </summary>
        /// <param name="model"></param>
        private void DeleteTBtempDir(ProjectModel model)
        {
            if (string.IsNullOrEmpty(model.TempDir) || File.Exists(model.TempDir)) return;

            string tempDir = model.TempDir;
            if (Directory.Exists(tempDir))
            {
                // The Hidden attribute is cleared on the top directory before the recursive
                // delete.
                File.SetAttributes(tempDir, FileAttributes.Normal);
                Directory.Delete(tempDir, true);
            }
        }

        #endregion

        #region 自定义验证

        /// <summary>
        /// Appends one entry per problem to five parallel lists: display name, page url, the flag
        /// "1", severity 警告 or 错误, and message text. The checks run in order: required uploads,
        /// data selection, certificate selection, value comparisons, then template-driven PDF
        /// checks.
        /// </summary>
        public void ValidateCustomPage(ProjectModel model, ArrayList arrNameTotal, ArrayList arrValueTotal, ref ArrayList ArrName, ref ArrayList ArrUrl, ref ArrayList ArrError, ref ArrayList ArrType, ref ArrayList ArrContent, bool isValidPDF, AxiWebPDF.AxPDFReader axPDF)
        {
            //联合体证明文件
            string isLianheti = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "是否联合体投标");

            string[] reqFiles = new string[] { "监理项目管理部组织结构图.pdf", "信誉资料附件.pdf", "联合体协议书.pdf" };
            foreach (string reqFile in reqFiles)
            {
                // The consortium agreement is required only when 是否联合体投标 is exactly "1". The other
                // two files are always required.
                if (reqFile == "联合体协议书.pdf" && isLianheti != "1")
                {
                    continue;
                }

                string pdfPath = Path.Combine(model.TempDir, @"BiaoShu1\" + reqFile);
                if (!File.Exists(pdfPath))
                {
                    const string errorTypeWarn1 = "警告";
                    string fileName = Path.GetFileNameWithoutExtension(reqFile);
                    ArrName.Add(fileName);
                    ArrUrl.Add("up.html?nodeText=" + fileName);
                    ArrError.Add("1");
                    ArrType.Add(errorTypeWarn1);
                    ArrContent.Add("未上传附件！");
                }
            }

            // Each pair is the stored variable name and the page to open. 监理人员表 is checked under
            // two page names, so staff data with no selection gives two warnings. The
            // chief-supervisor entry here does not look at isZongjian.
            string[] jsonNamesAll = new string[] { "资质等级表,企业资质", "监理人员表,项目总监", "监理人员表,项目监理", 
                                                "业绩资料表,业绩资料", "获奖情况表,获奖情况", "信誉情况表,企业信誉", 
                                                "拟投入的设施与设备表,设施设备"};
            foreach (string jsonName in jsonNamesAll)
            {
                string[] jsonArr = jsonName.Split(',');
                string inputValue = jsonArr[0];
                string pageValue = jsonArr[1];

                string jsonValue = CommonBLL.GetValue(arrNameTotal, arrValueTotal, inputValue); //判断是否选择诚信库数据
                if (!IsJsonSelected(jsonValue))
                {
                    ArrName.Add(pageValue);
                    ArrUrl.Add(pageValue + ".html");
                    ArrError.Add("1");
                    ArrType.Add("警告");
                    ArrContent.Add("未选择诚信库数据！");
                }
            }

            // For the chief entry only selected rows flagged isZongjian are checked. For the staff
            // entry every selected row must have a chosen certificate in each certificate group it
            // holds.
            string[] jsonNameSpecial = new string[] { "监理人员表,项目总监", "监理人员表,项目监理" };
            foreach (string jsonName in jsonNameSpecial)
            {
                string[] jsonArr = jsonName.Split(',');
                string inputValue = jsonArr[0];
                string pageValue = jsonArr[1];

                string jsonValue = CommonBLL.GetValue(arrNameTotal, arrValueTotal, inputValue); //判断是否选择人员的证书
                if (!IsJsonZizhiSelected(jsonValue, pageValue))
                {
                    ArrName.Add(pageValue);
                    ArrUrl.Add(pageValue + ".html");
                    ArrError.Add("1");
                    ArrType.Add("警告");
                    ArrContent.Add(pageValue + "存在未选择的资质！");
                }
            }

            //验证锁与人员的名称
            string[] sameValue = new string[] { "最高投标限价,小写人民币,投标函及投标函附录", "投标人名称,诚信库投标人名称,投标人基本情况表" };
            foreach (string jsonName in sameValue)
            {
                string[] jsonArr = jsonName.Split(',');
                string inputValue1 = jsonArr[0];
                string inputValue2 = jsonArr[1];
                string pageName = jsonArr[2] + ".html";

                string inputContent1 = CommonBLL.GetValue(arrNameTotal, arrValueTotal, inputValue1);
                string inputContent2 = CommonBLL.GetValue(arrNameTotal, arrValueTotal, inputValue2);

                // For the price, the check passes when both values are present and the price is at
                // most the ceiling: ceiling 100 and price 90 pass, price 120 fails. Otherwise
                // differing text is an error, so a missing price against a set ceiling fails.
                // Non-numeric text throws.
                if (inputValue2 == "小写人民币" && inputContent2 != "" && inputContent1 != "" && Convert.ToDouble(inputContent2) <= Convert.ToDouble(inputContent1))
                {
                }
                else if (inputContent1 != inputContent2)
                {
                    string pageName2 = inputValue2;
                    if (pageName2 == "小写人民币")
                        pageName2 = "投标价格";

                    string errorString = pageName2;

                    if (pageName2 == "诚信库投标人名称")
                    {
                        errorString += "与加密锁中的名称不同，请检查！";
                    }
                    else if (pageName2 == "投标价格")
                    {
                        errorString += "不能超过招标要求的最高限价，请检查！";
                    }
                    else
                    {
                        errorString += "与招标文件中要求的不同，请检查！";
                    }

                    ArrName.Add(pageName2);
                    ArrUrl.Add(pageName);
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add(errorString);
                }
            }

            XmlDataDocument itemXml = new XmlDataDocument();
            // The project file itself holds the same lantenia/filetree items that BindTBFileTree
            // reads from the template.
            itemXml.Load(model.ProjectPath);
            XmlNodeList itemList = itemXml.SelectNodes("lantenia/filetree/item");
            if (itemList != null && itemList.Count > 0)
            {
                //pdf
                foreach (XmlNode node in itemList)
                {
                    // Items without a pdf and the consortium agreement, which was checked earlier,
                    // are skipped.
                    if (node.Attributes["pdf"] == null || node.Attributes["pdf"].Value == @"BiaoShu1\联合体协议书.pdf")
                    {
                        continue;
                    }

                    string pdfPath = Path.Combine(model.TempDir, node.Attributes["pdf"].Value);

                    string isUploadFile = "";
                    if (node.Attributes["up"] != null)
                    {
                        isUploadFile = node.Attributes["up"].Value;
                    }

                    // A missing upload is a warning, except for 技术建议书, which is an error. 商务标文件 is
                    // not reported unless PDF validation is requested.
                    if (isUploadFile == "1" && !File.Exists(pdfPath))
                    {
                        string fileName = Path.GetFileNameWithoutExtension(node.Attributes["name"].Value);
                        if (!isValidPDF && fileName == "商务标文件")
                        {
                            continue;
                        }
                        string errorType = "警告";
                        if (fileName == "技术建议书")
                        {
                            errorType = "错误";
                        }
                        ArrName.Add(fileName);
                        ArrUrl.Add("up.html?nodeText=" + fileName);
                        ArrError.Add("1");
                        ArrType.Add(errorType);
                        ArrContent.Add("未上传附件！");
                    }
                    else if (isValidPDF)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(node.Attributes["name"].Value);

                        if (fileName != "投标函及投标函附录" && fileName != "商务标文件" && fileName != "技术建议书")
                        {
                            continue;
                        }

                        if (!File.Exists(pdfPath))
                        {
                            ArrName.Add(fileName);
                            ArrUrl.Add("pdf.html?nodeText=" + fileName);
                            ArrError.Add("1");
                            ArrType.Add("错误");
                            ArrContent.Add("未生成PDF文件！");
                        }
                        else
                        {
                            // The signpdf attribute is read directly, so those three template
                            // items must carry it. signpdfcount is also required once the file is
                            // signed.
                            string isSignPdf = node.Attributes["signpdf"].Value;
                            if (isSignPdf == "1")
                            {
                                int signPdfCount = 0;
                                bool signed = IsSignPDF(pdfPath, axPDF, ref signPdfCount);

                                if (!signed)
                                {
                                    ArrName.Add(fileName);
                                    ArrUrl.Add("pdf.html?nodeText=" + fileName);
                                    ArrError.Add("1");
                                    ArrType.Add("错误");
                                    ArrContent.Add("未进行签章！");
                                }
                                else
                                {
                                    int minSignPdfCount = Convert.ToInt32(node.Attributes["signpdfcount"].Value);
                                    if (signPdfCount < minSignPdfCount)
                                    {
                                        // A minimum of 2 gets a fixed message. Other minimums show
                                        // the required count inside an HTML font tag, so the
                                        // message is expected to be shown as HTML.
                                        if (minSignPdfCount == 2)
                                        {
                                            ArrName.Add(fileName);
                                            ArrUrl.Add("pdf.html?nodeText=" + fileName);
                                            ArrError.Add("1");
                                            ArrType.Add("错误");
                                            ArrContent.Add("必须包含单位公章和法人章！");
                                        }
                                        else
                                        {
                                            ArrName.Add(fileName);
                                            ArrUrl.Add("pdf.html?nodeText=" + fileName);
                                            ArrError.Add("1");
                                            ArrType.Add("错误");
                                            ArrContent.Add("签章个数不能少于<font color='red'>" + minSignPdfCount + "</font>个！");
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        #endregion

        #region Json表格操作

        /// <summary>
        /// True as soon as one row has isSelect set to "true". Null or empty input, or no selected
        /// row, gives false.
        /// </summary>
        private bool IsJsonSelected(string json)
        {
            if (string.IsNullOrEmpty(json)) return false;

            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDoc = JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xmlDoc.DocumentElement;
            if (root == null) return false;

            XmlNodeList nodeList = root.SelectNodes("TotalRows");
            if (nodeList == null) return false;

            foreach (XmlNode node in nodeList)
            {
                string isSelect = GetSingleNodeText(node, "isSelect");
                if (isSelect == "true")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts as true, so null, empty or unparsed input passes. The first selected row (a
        /// chief-flagged one for 项目总监) that lacks a chosen certificate in any group it holds makes
        /// the result false.
        /// </summary>
        private bool IsJsonZizhiSelected(string json, string type)
        {
            bool returnValue = true;

            if (string.IsNullOrEmpty(json)) return returnValue;

            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDoc = JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xmlDoc.DocumentElement;
            if (root == null) return returnValue;

            XmlNodeList nodeList = root.SelectNodes("TotalRows");
            if (nodeList == null) return returnValue;

            foreach (XmlNode node in nodeList)
            {
                string isSelect = GetSingleNodeText(node, "isSelect");
                if (isSelect != "true")
                    continue;

                if (type == "项目总监" && GetSingleNodeText(node, "isZongjian") != "true")
                {
                    continue;
                }

                bool validateZS = validateZizhiSelect(node, "JLZigeZS");
                bool validateOther = validateZizhiSelect(node, "QTZhiYeInFo");
                bool validateGangwei = validateZizhiSelect(node, "GangweiZS");

                if (!validateZS || !validateOther || !validateGangwei)
                {
                    returnValue = false;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// A group the row does not have counts as satisfied. A row with two JLZigeZS certificates,
        /// neither selected, fails.
        /// </summary>
        private bool validateZizhiSelect(XmlNode parentNode, string type)
        {
            XmlNodeList zsList=parentNode.SelectNodes(type);
            if (zsList == null || zsList.Count == 0) return true;

            bool returnValue = false;
            foreach (XmlNode zsNode in zsList)
            {
                string isSelect = GetSingleNodeText(zsNode, "isSelect");
                if (isSelect == "true")
                {
                    returnValue = true;
                    break;
                }
            }
            
            return returnValue;
        }

        /// <summary>
        /// True when the array has at least one element. "[]" produces no TotalRows elements and
        /// gives false.
        /// </summary>
        private bool IsJsonHasRows(string json)
        {
            if (string.IsNullOrEmpty(json)) return false;

            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDoc = JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xmlDoc.DocumentElement;
            if (root == null) return false;

            XmlNodeList nodeList = root.SelectNodes("TotalRows");
            if (nodeList == null || nodeList.Count == 0) return false;

            return true;
        }

        #endregion

        #region Json数据操作

        /// <summary>
        /// 计算年龄
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetAge(string value)
        {
            // The age is the difference in years, less one if this year's birthday has not yet
            // come. Someone born late in year Y is 29, not 30, early in year Y+30. Text that
            // cannot be parsed as a date throws.
            if (string.IsNullOrEmpty(value)) return "";
            DateTime dtBirth = DateTime.Parse(value);
            int age = DateTime.Now.Year - dtBirth.Year;
            if (DateTime.Now < dtBirth.AddYears(age)) age--;
            return age.ToString();
        }

        /// <summary>
        /// 获取职称
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetZhicheng(string value)
        {
            string returnValue = "";
            // Empty input stays empty. Any code not listed becomes 其他.
            switch (value)
            {
                case "101":
                    returnValue = "高级工程师";
                    break;
                case "102":
                    returnValue = "工程师";
                    break;
                case "103":
                    returnValue = "助理工程师";
                    break;
                case "104":
                    returnValue = "技术员";
                    break;
                //经济
                case "201":
                    returnValue = "高级经济师";
                    break;
                case "202":
                    returnValue = "经济师";
                    break;
                case "203":
                    returnValue = "助理经济师";
                    break;
                case "204":
                    returnValue = "经济员";
                    break;
                //工程师级
                case "301":
                    returnValue = "总工程师";
                    break;
                case "302":
                    returnValue = "副总工程师";
                    break;
                //高校教授
                case "401":
                    returnValue = "教授";
                    break;
                case "402":
                    returnValue = "副教授";
                    break;
                //建筑师级
                case "501":
                    returnValue = "高级建筑师";
                    break;
                case "502":
                    returnValue = "建筑师";
                    break;
                //高校
                case "601":
                    returnValue = "高级讲师";
                    break;
                case "602":
                    returnValue = "讲师";
                    break;
                //会计师
                case "701":
                    returnValue = "高级会计师";
                    break;
                case "702":
                    returnValue = "会计师";
                    break;
                case "703":
                    returnValue = "助理会计师";
                    break;
                //工艺美术师
                case "801":
                    returnValue = "高级工艺美术师";
                    break;
                case "805":
                    returnValue = "工艺美术师";
                    break;
                //政工师
                case "806":
                    returnValue = "政工师";
                    break;
                //审计师
                case "901":
                    returnValue = "高级审计师";
                    break;
                case "":
                    returnValue = "";
                    break;
                default:
                    returnValue = "其他";
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Missing nodes and empty text both give an empty string. Every caller therefore treats an
        /// absent field the same as an empty one.
        /// </summary>
        private string GetSingleNodeText(XmlNode parentNode, string xpath)
        {
            XmlNode node = parentNode.SelectSingleNode(xpath);
            if (node == null) return "";
            return node.InnerText;
        }

        #endregion

        #region Pdf操作
        /// <summary>
        /// 是否进行了签章
        /// </summary>
        /// <param name="strPdfPath"></param>
        /// <param name="axPDF"></param>
        /// <param name="signPdfCount"></param>
        /// <returns></returns>
        public bool IsSignPDF(string strPdfPath, AxiWebPDF.AxPDFReader axPDF, ref int signPdfCount)
        {
            // A missing file returns false and leaves the caller's count untouched. Otherwise the
            // file is opened in the reader control, its signature count is stored in the ref
            // argument, and the file is closed again.
            if (!File.Exists(strPdfPath)) return false;

            axPDF.WebOpenLocalFile(strPdfPath);
            signPdfCount = axPDF.SignatureCount();

            bool returnValue = signPdfCount > 0;

            axPDF.WebClose();

            return returnValue;
        }
        #endregion
    }
}
