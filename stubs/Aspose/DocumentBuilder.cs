// Stand-in for Aspose.Words (not the real library; own code written from the callers in src/GalmeTec.cs):
// a cursor in a DocumentFormat.OpenXml paragraph that writes runs, breaks, hyperlinks and simple HTML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Aspose.Words.Tables;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    /// <summary>
    /// 段落对齐方式
    /// </summary>
    public enum ParagraphAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// 下划线样式
    /// </summary>
    public enum Underline
    {
        None,
        Single
    }

    /// <summary>
    /// 分隔符类型
    /// </summary>
    public enum BreakType
    {
        PageBreak
    }

    /// <summary>
    /// 文档生成器：在光标处写入内容。字体设置对之后写入的文字一直有效；
    /// 段落格式、单元格格式作用于光标所在的段落、单元格（换段时新段落沿用段落格式）
    /// </summary>
    public class DocumentBuilder
    {
        private W.Paragraph m_Para;          //光标所在段落
        private OpenXmlElement m_Before;     //在此元素之前写入，为 null 时写在段落末尾

        public DocumentBuilder(Document doc)
        {
            Document = doc;
            Font = new Font();
            ParagraphFormat = new ParagraphFormat(this);
            CellFormat = new CellFormat(this);
            m_Para = doc.Main.Document.Body.Descendants<W.Paragraph>().FirstOrDefault();
            m_Before = m_Para == null ? null : FirstContent(m_Para);
        }

        /// <summary>
        /// 所操作的文档
        /// </summary>
        public Document Document { get; private set; }

        /// <summary>
        /// 之后写入文字的字体
        /// </summary>
        public Font Font { get; private set; }

        /// <summary>
        /// 当前段落的格式
        /// </summary>
        public ParagraphFormat ParagraphFormat { get; private set; }

        /// <summary>
        /// 当前单元格的格式
        /// </summary>
        public CellFormat CellFormat { get; private set; }

        /// <summary>
        /// 光标所在段落
        /// </summary>
        internal W.Paragraph CurrentParagraph
        {
            get { return m_Para; }
        }

        /// <summary>
        /// 移到文档末尾
        /// </summary>
        public void MoveToDocumentEnd()
        {
            W.Body body = Document.Main.Document.Body;
            m_Para = body.Elements<W.Paragraph>().LastOrDefault() ?? body.Descendants<W.Paragraph>().Last();
            m_Before = null;
        }

        /// <summary>
        /// 移到第 tableIndex 个表格的单元格的第一个段落（characterIndex 为 0 时在段首，否则在段尾）；
        /// 单元格没有段落时先补一个
        /// </summary>
        public void MoveToCell(int tableIndex, int rowIndex, int columnIndex, int characterIndex)
        {
            // Aspose reads a positive characterIndex as a character position in the cell and -1 as
            // the cell's end. Here every nonzero value, e.g. 3, puts the cursor at the end of the
            // cell's first paragraph.
            Table table = (Table)Document.GetChild(NodeType.Table, tableIndex, true);
            OpenXmlElement cell = table.Rows[rowIndex].Cells[columnIndex].El;
            W.Paragraph p = cell.Elements<W.Paragraph>().FirstOrDefault();
            if (p == null) p = cell.AppendChild(new W.Paragraph());
            m_Para = p;
            m_Before = characterIndex == 0 ? FirstContent(p) : null;
        }

        /// <summary>
        /// 移到节点处：段落则到段尾，文字块则到其之前
        /// </summary>
        public void MoveTo(Node node)
        {
            if (node.El is W.Paragraph)
            {
                m_Para = (W.Paragraph)node.El;
                m_Before = null;
            }
            else
            {
                m_Para = node.El.Ancestors<W.Paragraph>().First();
                m_Before = node.El;
            }
        }

        /// <summary>
        /// 写入文字，"\n" 写为换行符
        /// </summary>
        public void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            W.Run run = NewRun();
            string[] lines = text.Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) run.AppendChild(new W.Break());
                if (lines[i].Length > 0) run.AppendChild(new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            Insert(run);
        }

        /// <summary>
        /// 写入文字后另起一段，光标移到新段落
        /// </summary>
        public void Writeln(string text)
        {
            Write(text);
            W.Paragraph p = new W.Paragraph();
            if (m_Para.ParagraphProperties != null)
            {
                W.ParagraphProperties pp = (W.ParagraphProperties)m_Para.ParagraphProperties.CloneNode(true);
                pp.SectionProperties = null;
                p.AppendChild(pp);
            }
            if (m_Before != null)
            {
                OpenXmlElement top = m_Before;
                while (top.Parent != m_Para) top = top.Parent;
                foreach (OpenXmlElement e in new[] { top }.Concat(top.ElementsAfter()).ToList())
                {
                    e.Remove();
                    p.AppendChild(e);
                }
            }
            m_Para.InsertAfterSelf(p);
            m_Para = p;
        }

        /// <summary>
        /// 插入分隔符（分页符）
        /// </summary>
        public void InsertBreak(BreakType breakType)
        {
            // breakType is not read, and every call inserts a page break. Aspose also handles
            // line, column and section breaks.
            Insert(new W.Run(new W.Break { Type = W.BreakValues.Page }));
        }

        /// <summary>
        /// 在正文中插入指向网址的超链接（调用方只传网址，isBookmark 为 false），文字用当前字体
        /// </summary>
        public void InsertHyperlink(string displayText, string urlOrBookmark, bool isBookmark)
        {
            W.Hyperlink link = new W.Hyperlink();
            // isBookmark is not read, so the target always becomes an external hyperlink
            // relationship; Aspose links to the bookmark of that name when isBookmark is true.
            // Aspose also inserts a HYPERLINK field and returns it, while this writes a plain
            // hyperlink element and returns nothing.
            link.Id = Document.Main.AddHyperlinkRelationship(new Uri(urlOrBookmark, UriKind.RelativeOrAbsolute), true).Id;
            W.Run run = NewRun();
            run.AppendChild(new W.Text(displayText ?? "") { Space = SpaceProcessingModeValues.Preserve });
            link.AppendChild(run);
            Insert(link);
        }

        /// <summary>
        /// 插入简单 HTML：文字、&lt;font color&gt; 着色、&lt;br /&gt; 换行，其他标记忽略
        /// </summary>
        public void InsertHtml(string html)
        {
            // Aspose imports full HTML, including bold, paragraphs and tables. Here every tag
            // other than font color and br is dropped and only its text is kept.
            Stack<string> colors = new Stack<string>();
            foreach (Match m in Regex.Matches(html, "<[^>]*>|[^<]+"))
            {
                string token = m.Value;
                if (!token.StartsWith("<"))
                {
                    W.Run run = new W.Run();
                    if (colors.Count > 0) run.AppendChild(new W.RunProperties(new W.Color { Val = colors.Peek() }));
                    run.AppendChild(new W.Text(WebUtility.HtmlDecode(token)) { Space = SpaceProcessingModeValues.Preserve });
                    Insert(run);
                    continue;
                }
                Match color = Regex.Match(token, @"^<font\b[^>]*\bcolor\s*=\s*['""]?([#\w]+)", RegexOptions.IgnoreCase);
                if (color.Success)
                {
                    colors.Push(Font.Hex(ColorTranslator.FromHtml(color.Groups[1].Value)));
                }
                else if (Regex.IsMatch(token, @"^</font", RegexOptions.IgnoreCase) && colors.Count > 0)
                {
                    colors.Pop();
                }
                else if (Regex.IsMatch(token, @"^<br\b", RegexOptions.IgnoreCase))
                {
                    Insert(new W.Run(new W.Break()));
                }
            }
        }

        /// <summary>
        /// 用当前字体新建文字块
        /// </summary>
        private W.Run NewRun()
        {
            W.Run run = new W.Run();
            W.RunProperties rp = Font.ToRunProperties();
            if (rp != null) run.AppendChild(rp);
            return run;
        }

        /// <summary>
        /// 在光标处插入元素，光标留在其后
        /// </summary>
        private void Insert(OpenXmlElement el)
        {
            if (m_Before != null) m_Before.InsertBeforeSelf(el);
            else m_Para.AppendChild(el);
        }

        private static OpenXmlElement FirstContent(W.Paragraph p)
        {
            return p.ChildElements.FirstOrDefault(e => !(e is W.ParagraphProperties));
        }
    }

    /// <summary>
    /// 生成器的字体，对之后写入的文字有效
    /// </summary>
    public class Font
    {
        private Color? m_Color;
        private bool? m_Bold;
        private string m_Name;
        private bool m_Underline;

        internal Font()
        {
        }

        public Color Color
        {
            set { m_Color = value; }
        }

        public bool Bold
        {
            set { m_Bold = value; }
        }

        public string Name
        {
            set { m_Name = value; }
        }

        public Underline Underline
        {
            set { m_Underline = value == Underline.Single; }
        }

        /// <summary>
        /// 已设置的字体属性，没有设置时为 null
        /// </summary>
        internal W.RunProperties ToRunProperties()
        {
            W.RunProperties rp = new W.RunProperties();
            if (m_Name != null) rp.RunFonts = new W.RunFonts { Ascii = m_Name, HighAnsi = m_Name, EastAsia = m_Name, ComplexScript = m_Name };
            if (m_Bold.HasValue) rp.Bold = m_Bold.Value ? new W.Bold() : new W.Bold { Val = false };
            if (m_Color.HasValue) rp.Color = new W.Color { Val = Hex(m_Color.Value) };
            if (m_Underline) rp.Underline = new W.Underline { Val = W.UnderlineValues.Single };
            return rp.HasChildren ? rp : null;
        }

        internal static string Hex(Color c)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }
    }

    /// <summary>
    /// 生成器光标所在段落的格式
    /// </summary>
    public class ParagraphFormat
    {
        private readonly DocumentBuilder m_Builder;

        internal ParagraphFormat(DocumentBuilder builder)
        {
            m_Builder = builder;
        }

        public ParagraphAlignment Alignment
        {
            set
            {
                W.Paragraph p = m_Builder.CurrentParagraph;
                W.ParagraphProperties pp = p.ParagraphProperties ?? p.PrependChild(new W.ParagraphProperties());
                pp.Justification = new W.Justification
                {
                    Val = value == ParagraphAlignment.Left ? W.JustificationValues.Left
                        : value == ParagraphAlignment.Center ? W.JustificationValues.Center
                        : W.JustificationValues.Right
                };
            }
        }
    }
}
