// Stand-in for Aspose.Words.Tables (not the real library; own code written from the callers in src/GalmeTec.cs):
// tables, rows and cells are the DocumentFormat.OpenXml w:tbl, w:tr and w:tc elements.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words.Tables
{
    /// <summary>
    /// 单元格合并方式
    /// </summary>
    public enum CellMerge
    {
        First,
        /// <summary>
        /// There is no None member; Aspose.Words' CellMerge also has None, for a cell that is not
        /// merged.
        /// </summary>
        Previous
    }

    /// <summary>
    /// 单元格垂直对齐方式
    /// </summary>
    public enum CellVerticalAlignment
    {
        Top,
        /// <summary>
        /// Only Top and Center exist here; Aspose.Words also has Bottom.
        /// </summary>
        Center
    }

    /// <summary>
    /// 表格
    /// </summary>
    public class Table : CompositeNode
    {
        internal Table(OpenXmlElement el, Aspose.Words.Document doc) : base(el, doc)
        {
        }

        /// <summary>
        /// 表格的行
        /// </summary>
        public RowCollection Rows
        {
            get { return new RowCollection(this); }
        }
    }

    /// <summary>
    /// 表格行集合
    /// </summary>
    public class RowCollection
    {
        private readonly Table m_Table;

        internal RowCollection(Table table)
        {
            m_Table = table;
        }

        private List<W.TableRow> Items
        {
            get { return m_Table.El.Elements<W.TableRow>().ToList(); }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public Row this[int index]
        {
            // A negative index throws here; Aspose.Words row and cell collections take negative
            // indexes as counting from the end.
            get { return new Row(Items[index], m_Table.Doc); }
        }

        /// <summary>
        /// 把行插到第 index 行的位置（index 等于行数时追加到末尾；表格至少有一行）
        /// </summary>
        public void Insert(int index, Node node)
        {
            List<W.TableRow> rows = Items;
            if (index < rows.Count) rows[index].InsertBeforeSelf(node.El);
            else rows[rows.Count - 1].InsertAfterSelf(node.El);
        }

        /// <summary>
        /// 移除表格中的该行
        /// </summary>
        public void Remove(Node node)
        {
            if (node.El.Parent == m_Table.El) node.El.Remove();
        }
    }

    /// <summary>
    /// 表格行
    /// </summary>
    public class Row : CompositeNode
    {
        internal Row(OpenXmlElement el, Aspose.Words.Document doc) : base(el, doc)
        {
        }

        /// <summary>
        /// 行的单元格
        /// </summary>
        public CellCollection Cells
        {
            get { return new CellCollection(this); }
        }
    }

    /// <summary>
    /// 单元格集合
    /// </summary>
    public class CellCollection : IEnumerable<Cell>
    {
        private readonly Row m_Row;

        internal CellCollection(Row row)
        {
            m_Row = row;
        }

        public Cell this[int index]
        {
            get { return new Cell(m_Row.El.Elements<W.TableCell>().ElementAt(index), m_Row.Doc); }
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            return m_Row.El.Elements<W.TableCell>().ToList().Select(c => new Cell(c, m_Row.Doc)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 单元格
    /// </summary>
    public class Cell : CompositeNode
    {
        internal Cell(OpenXmlElement el, Aspose.Words.Document doc) : base(el, doc)
        {
        }
    }

    /// <summary>
    /// 生成器光标所在单元格的格式，设置后立即作用于该单元格
    /// </summary>
    public class CellFormat
    {
        private readonly DocumentBuilder m_Builder;

        internal CellFormat(DocumentBuilder builder)
        {
            m_Builder = builder;
        }

        /// <summary>
        /// These CellFormat properties only have setters here; in Aspose.Words they can also be
        /// read.
        /// </summary>
        public CellMerge VerticalMerge
        {
            set { Properties().VerticalMerge = new W.VerticalMerge { Val = MergeValue(value) }; }
        }

        public CellMerge HorizontalMerge
        {
            set { Properties().HorizontalMerge = new W.HorizontalMerge { Val = MergeValue(value) }; }
        }

        public CellVerticalAlignment VerticalAlignment
        {
            set
            {
                Properties().TableCellVerticalAlignment = new W.TableCellVerticalAlignment
                {
                    Val = value == CellVerticalAlignment.Top ? W.TableVerticalAlignmentValues.Top : W.TableVerticalAlignmentValues.Center
                };
            }
        }

        private static W.MergedCellValues MergeValue(CellMerge merge)
        {
            return merge == CellMerge.First ? W.MergedCellValues.Restart : W.MergedCellValues.Continue;
        }

        /// <summary>
        /// 光标所在单元格的属性
        /// </summary>
        private W.TableCellProperties Properties()
        {
            W.TableCell cell = m_Builder.CurrentParagraph.Ancestors<W.TableCell>().First();
            return cell.TableCellProperties ?? cell.PrependChild(new W.TableCellProperties());
        }
    }
}
