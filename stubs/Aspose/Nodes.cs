// Stand-in for Aspose.Words (not the real library; own code written from the callers in src/GalmeTec.cs):
// the document tree is the DocumentFormat.OpenXml element tree of a .docx file.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aspose.Words.Tables;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    /// <summary>
    /// 节点类型
    /// </summary>
    public enum NodeType
    {
        Any,
        Document,
        Body,
        Paragraph,
        Run,
        Table,
        Row,
        Cell
    }

    /// <summary>
    /// 文档节点，包装文档中的一个 OpenXml 元素
    /// </summary>
    public class Node
    {
        internal OpenXmlElement El;
        internal Aspose.Words.Document Doc;

        internal Node(OpenXmlElement el, Aspose.Words.Document doc)
        {
            El = el;
            Doc = doc;
        }

        /// <summary>
        /// 节点类型
        /// </summary>
        public NodeType NodeType
        {
            get { return Kind(El); }
        }

        /// <summary>
        /// 父节点，未插入文档时为 null
        /// </summary>
        public CompositeNode ParentNode
        {
            get { return El.Parent == null ? null : (CompositeNode)Wrap(El.Parent, Doc); }
        }

        /// <summary>
        /// 节点所属的文档
        /// </summary>
        public DocumentBase Document
        {
            get { return Doc; }
        }

        /// <summary>
        /// 复制节点（尚未插入文档）
        /// </summary>
        public Node Clone(bool isCloneChildren)
        {
            return Wrap(El.CloneNode(isCloneChildren), Doc);
        }

        /// <summary>
        /// 从文档中移除本节点
        /// </summary>
        public void Remove()
        {
            El.Remove();
        }

        /// <summary>
        /// 元素对应的节点类型
        /// </summary>
        internal static NodeType Kind(OpenXmlElement el)
        {
            if (el is W.Paragraph) return NodeType.Paragraph;
            if (el is W.Table) return NodeType.Table;
            if (el is W.TableRow) return NodeType.Row;
            if (el is W.TableCell) return NodeType.Cell;
            if (el is W.Run) return NodeType.Run;
            if (el is W.Body) return NodeType.Body;
            if (el is W.Document) return NodeType.Document;
            return NodeType.Any;
        }

        /// <summary>
        /// 为元素生成对应类型的节点
        /// </summary>
        internal static Node Wrap(OpenXmlElement el, Aspose.Words.Document doc)
        {
            switch (Kind(el))
            {
                case NodeType.Document:
                    return doc;
                case NodeType.Body:
                    return new Body(el, doc);
                case NodeType.Paragraph:
                    return new Paragraph(el, doc);
                case NodeType.Table:
                    return new Table(el, doc);
                case NodeType.Row:
                    return new Row(el, doc);
                case NodeType.Cell:
                    return new Cell(el, doc);
                case NodeType.Run:
                    return new Node(el, doc);
                default:
                    return el.HasChildren ? new CompositeNode(el, doc) : new Node(el, doc);
            }
        }

        /// <summary>
        /// 是否为属性元素（pPr、rPr、tcPr、sectPr 等），属性不算子节点
        /// </summary>
        internal static bool IsProperty(OpenXmlElement el)
        {
            return el.LocalName.EndsWith("Pr") || el.LocalName == "tblPrEx" || el is W.TableGrid;
        }
    }

    /// <summary>
    /// 可包含子节点的节点
    /// </summary>
    public class CompositeNode : Node, IEnumerable<Node>
    {
        internal CompositeNode(OpenXmlElement el, Aspose.Words.Document doc) : base(el, doc)
        {
        }

        /// <summary>
        /// 子元素（不含属性元素）
        /// </summary>
        internal IEnumerable<OpenXmlElement> Children
        {
            get { return El.ChildElements.Where(e => !IsProperty(e)); }
        }

        /// <summary>
        /// 按文档顺序取第 index 个指定类型的节点，isDeep 为 true 时查找全部后代，没有时返回 null
        /// </summary>
        public Node GetChild(NodeType nodeType, int index, bool isDeep)
        {
            // Aspose accepts a negative index counting from the end, with -1 as the last match;
            // here ElementAtOrDefault returns null for it. NodeType.Any matches every node in
            // Aspose, but here it matches only elements whose kind is none of the other listed
            // types.
            IEnumerable<OpenXmlElement> els = isDeep ? El.Descendants() : El.ChildElements;
            OpenXmlElement el = els.Where(e => Kind(e) == nodeType).ElementAtOrDefault(index);
            return el == null ? null : Wrap(el, Doc);
        }

        /// <summary>
        /// 是否有子节点
        /// </summary>
        public bool HasChildNodes
        {
            get { return Children.Any(); }
        }

        /// <summary>
        /// 在子节点 refChild 之后插入 newChild
        /// </summary>
        public Node InsertAfter(Node newChild, Node refChild)
        {
            // Aspose inserts newChild at the start when refChild is null and requires refChild to
            // be a child of this node. Here refChild must be non-null, and newChild goes after it
            // wherever it sits.
            refChild.El.InsertAfterSelf(newChild.El);
            return newChild;
        }

        /// <summary>
        /// 移除全部子节点（属性保留）
        /// </summary>
        public void RemoveAllChildren()
        {
            foreach (OpenXmlElement e in Children.ToList())
            {
                e.Remove();
            }
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return Children.ToList().Select(e => Wrap(e, Doc)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 文档基类
    /// </summary>
    public abstract class DocumentBase : CompositeNode
    {
        internal DocumentBase() : base(null, null)
        {
        }
    }

    /// <summary>
    /// 段落
    /// </summary>
    public class Paragraph : CompositeNode
    {
        internal Paragraph(OpenXmlElement el, Aspose.Words.Document doc) : base(el, doc)
        {
        }

        /// <summary>
        /// 新建空段落（尚未插入文档）
        /// </summary>
        public Paragraph(DocumentBase doc) : base(new W.Paragraph(), (Aspose.Words.Document)doc)
        {
        }

        /// <summary>
        /// 是否为节的最后一个段落
        /// </summary>
        public bool IsEndOfSection
        {
            get
            {
                W.ParagraphProperties pp = ((W.Paragraph)El).ParagraphProperties;
                if (pp != null && pp.SectionProperties != null) return true;
                return El.Parent is W.Body
                       && !El.ElementsAfter().Any(e => e is W.Paragraph || e is W.Table || e is W.SdtBlock);
            }
        }
    }

    /// <summary>
    /// 正文
    /// </summary>
    public class Body : CompositeNode
    {
        internal Body(OpenXmlElement el, Aspose.Words.Document doc) : base(el, doc)
        {
        }
    }

    /// <summary>
    /// 节（整篇正文作为一节）
    /// </summary>
    public class Section
    {
        internal Section(Body body)
        {
            Body = body;
        }

        /// <summary>
        /// 节的正文
        /// </summary>
        public Body Body { get; private set; }
    }

    /// <summary>
    /// 文档的节集合
    /// </summary>
    public class SectionCollection : IEnumerable<Section>
    {
        private readonly List<Section> m_Sections;

        internal SectionCollection(params Section[] sections)
        {
            m_Sections = new List<Section>(sections);
        }

        public IEnumerator<Section> GetEnumerator()
        {
            return m_Sections.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
