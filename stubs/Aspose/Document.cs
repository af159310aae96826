// Stand-in for Aspose.Words (not the real library; own code written from the callers in src/GalmeTec.cs):
// documents are .docx content (whatever the file extension), read and written with DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    /// <summary>
    /// 导入节点时的格式方式
    /// </summary>
    public enum ImportFormatMode
    {
        KeepSourceFormatting
    }

    /// <summary>
    /// Word 文档（.docx 内容，扩展名不限）
    /// </summary>
    public class Document : DocumentBase
    {
        private readonly MemoryStream m_Stream = new MemoryStream();
        private readonly WordprocessingDocument m_Package;

        /// <summary>
        /// 打开文件；文件本身不被占用
        /// </summary>
        public Document(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            m_Stream.Write(data, 0, data.Length);
            m_Stream.Position = 0;
            m_Package = WordprocessingDocument.Open(m_Stream, true);
            El = m_Package.MainDocumentPart.Document;
            Doc = this;
        }

        /// <summary>
        /// 主文档部件
        /// </summary>
        internal MainDocumentPart Main
        {
            get { return m_Package.MainDocumentPart; }
        }

        /// <summary>
        /// 正文、各页眉、各页脚的根元素
        /// </summary>
        internal IEnumerable<OpenXmlElement> Roots
        {
            get
            {
                return new OpenXmlElement[] { Main.Document }
                    .Concat(Main.HeaderParts.Select(h => (OpenXmlElement)h.Header))
                    .Concat(Main.FooterParts.Select(f => (OpenXmlElement)f.Footer));
            }
        }

        /// <summary>
        /// 文档全部内容的范围（正文、页眉、页脚）
        /// </summary>
        public Range Range
        {
            get { return new Range(this); }
        }

        /// <summary>
        /// 文档的节
        /// </summary>
        public SectionCollection Sections
        {
            // Aspose lists every section of the document; here there is always one section
            // wrapping the whole body, even after AppendDocument has added sections.
            get { return new SectionCollection(new Section(new Body(Main.Document.Body, this))); }
        }

        /// <summary>
        /// 把另一文档的内容作为新的一节追加到本文档末尾
        /// </summary>
        public void AppendDocument(Aspose.Words.Document srcDoc, ImportFormatMode importFormatMode)
        {
            W.Body body = Main.Document.Body;
            W.SectionProperties last = body.Elements<W.SectionProperties>().LastOrDefault();
            if (last != null)
            {
                //本文档原有的最后一节在最后一个段落处结束
                W.Paragraph p = body.ChildElements.LastOrDefault(e => e is W.Paragraph || e is W.Table || e is W.SdtBlock) as W.Paragraph;
                if (p == null || (p.ParagraphProperties != null && p.ParagraphProperties.SectionProperties != null))
                {
                    p = new W.Paragraph();
                    last.InsertBeforeSelf(p);
                }
                W.ParagraphProperties pp = p.ParagraphProperties ?? p.PrependChild(new W.ParagraphProperties());
                pp.SectionProperties = (W.SectionProperties)last.CloneNode(true);
            }
            NodeImporter importer = new NodeImporter(srcDoc, this, importFormatMode);
            foreach (OpenXmlElement e in srcDoc.Main.Document.Body.ChildElements)
            {
                OpenXmlElement n = importer.Import(e, true);
                if (e is W.SectionProperties)
                {
                    //追加的一节使用来源文档的页面设置
                    if (last != null) last.Remove();
                    body.AppendChild(n);
                    last = (W.SectionProperties)n;
                }
                else if (last != null)
                {
                    last.InsertBeforeSelf(n);
                }
                else
                {
                    body.AppendChild(n);
                }
            }
        }

        /// <summary>
        /// 保存为 .docx 内容；没有段落的单元格补上空段落
        /// </summary>
        public void Save(string fileName)
        {
            foreach (W.TableCell cell in Roots.SelectMany(r => r.Descendants<W.TableCell>()).ToList())
            {
                if (!(cell.ChildElements.LastOrDefault(e => !IsProperty(e)) is W.Paragraph))
                {
                    cell.AppendChild(new W.Paragraph());
                }
            }
            m_Package.Save();
            using (FileStream fs = File.Create(fileName))
            using (m_Package.Clone(fs))
            {
            }
        }
    }

    /// <summary>
    /// 把另一文档的节点导入目标文档，连同其引用的图片等部件和样式
    /// </summary>
    public class NodeImporter
    {
        private const string RelNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private const string WNs = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private readonly Aspose.Words.Document m_Src;
        private readonly Aspose.Words.Document m_Dst;
        private readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();
        private uint m_DrawingId;

        public NodeImporter(DocumentBase srcDoc, DocumentBase dstDoc, ImportFormatMode importFormatMode)
        {
            // importFormatMode is not read here, while Aspose uses it to decide how the source
            // formatting is carried over.
            m_Src = (Aspose.Words.Document)srcDoc;
            m_Dst = (Aspose.Words.Document)dstDoc;
        }

        /// <summary>
        /// 导入节点，返回属于目标文档的新节点（尚未插入）
        /// </summary>
        public Node ImportNode(Node srcNode, bool isImportChildren)
        {
            return Node.Wrap(Import(srcNode.El, isImportChildren), m_Dst);
        }

        /// <summary>
        /// 复制元素：引用的部件（图片等）和目标文档没有的样式一并复制过去，关系编号换成目标文档中的
        /// </summary>
        internal OpenXmlElement Import(OpenXmlElement src, bool deep)
        {
            OpenXmlElement el = src.CloneNode(deep);
            foreach (OpenXmlElement e in new[] { el }.Concat(el.Descendants()).ToList())
            {
                foreach (OpenXmlAttribute a in e.GetAttributes().ToList())
                {
                    if (a.NamespaceUri == RelNs && !string.IsNullOrEmpty(a.Value))
                    {
                        e.SetAttribute(new OpenXmlAttribute(a.Prefix, a.LocalName, a.NamespaceUri, MapId(a.Value)));
                    }
                }
                DocProperties docPr = e as DocProperties;
                if (docPr != null)
                {
                    //图形编号在目标文档中须唯一
                    if (m_DrawingId == 0) m_DrawingId = m_Dst.Main.Document.Descendants<DocProperties>().Select(d => d.Id == null ? 0U : d.Id.Value).DefaultIfEmpty(0U).Max();
                    docPr.Id = ++m_DrawingId;
                }
                if (e is W.ParagraphStyleId || e is W.RunStyle || e is W.TableStyle)
                {
                    CopyStyle(e.GetAttribute("val", WNs).Value);
                }
            }
            return el;
        }

        /// <summary>
        /// 来源文档主部件中的关系编号对应到目标文档主部件中的关系编号（部件被复制过去）
        /// </summary>
        private string MapId(string id)
        {
            string newId;
            if (m_Ids.TryGetValue(id, out newId)) return newId;
            newId = id;
            MainDocumentPart src = m_Src.Main;
            MainDocumentPart dst = m_Dst.Main;
            IdPartPair pair = src.Parts.FirstOrDefault(p => p.RelationshipId == id);
            if (pair.OpenXmlPart != null)
            {
                newId = dst.GetIdOfPart(dst.AddPart(pair.OpenXmlPart));
            }
            else
            {
                HyperlinkRelationship link = src.HyperlinkRelationships.FirstOrDefault(r => r.Id == id);
                ExternalRelationship ext = src.ExternalRelationships.FirstOrDefault(r => r.Id == id);
                if (link != null) newId = dst.AddHyperlinkRelationship(link.Uri, link.IsExternal).Id;
                else if (ext != null) newId = dst.AddExternalRelationship(ext.RelationshipType, ext.Uri).Id;
            }
            m_Ids[id] = newId;
            return newId;
        }

        /// <summary>
        /// 目标文档没有该样式时从来源文档复制（连同其基准、链接、后继样式）
        /// </summary>
        private void CopyStyle(string styleId)
        {
            if (string.IsNullOrEmpty(styleId)) return;
            StyleDefinitionsPart srcPart = m_Src.Main.StyleDefinitionsPart;
            if (srcPart == null || srcPart.Styles == null) return;
            W.Style style = srcPart.Styles.Elements<W.Style>().FirstOrDefault(s => s.StyleId == styleId);
            if (style == null) return;
            StyleDefinitionsPart dstPart = m_Dst.Main.StyleDefinitionsPart ?? m_Dst.Main.AddNewPart<StyleDefinitionsPart>();
            if (dstPart.Styles == null) dstPart.Styles = new W.Styles();
            // With Aspose's KeepSourceFormatting, a clashing source style is copied under a new
            // name so that the source formatting is kept. Here a style ID already present in the
            // target is left as it is, and imported nodes take the target's formatting.
            if (dstPart.Styles.Elements<W.Style>().Any(s => s.StyleId == styleId)) return;
            dstPart.Styles.AppendChild(style.CloneNode(true));
            if (style.BasedOn != null) CopyStyle(style.BasedOn.Val);
            if (style.LinkedStyle != null) CopyStyle(style.LinkedStyle.Val);
            if (style.NextParagraphStyle != null) CopyStyle(style.NextParagraphStyle.Val);
        }
    }
}
