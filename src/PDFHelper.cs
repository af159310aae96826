/*
 * Static PDF helpers: exporting a Word document through Office automation, and adding bookmarks or
 * appending pages with PdfSharp. Documents are read fully into memory before editing and written
 * back with one byte write, so the same path can be both source and destination.
 */
using System;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Word = Microsoft.Office.Interop.Word;

namespace ZBTools
{
    /// <summary>
    /// PDF操作类
    /// </summary>
    public static class PDFHelper
    {
        /// <summary>
        /// Word文档转换为PDF
        /// </summary>
        /// <param name="wordPath">Word文件路径</param>
        /// <param name="pdfPath">PDF文件路径</param>
        /// <returns>PDF文件是否生成</returns>
        public static bool MSWord2PDF(string wordPath, string pdfPath)
        {
            Word.Application app = null;
            Word.Document doc = null;
            try
            {
                // Deleting any old PDF first makes the final existence check reflect this export
                // alone.
                if (File.Exists(pdfPath))
                    File.Delete(pdfPath);
                app = new Word.Application();
                doc = app.Documents.Open(wordPath);
                doc.ExportAsFixedFormat(pdfPath, Word.WdExportFormat.wdExportFormatPDF);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs on success and on failure, so Word is closed even when opening or exporting
                // throws.
                if (doc != null) doc.Close();
                if (app != null) app.Quit();
            }
            return File.Exists(pdfPath);
        }

        /// <summary>
        /// 添加指向第一页的书签
        /// </summary>
        /// <param name="pdfPath">PDF文件路径</param>
        /// <param name="title">书签标题</param>
        /// <param name="level">书签级别（1为顶级）</param>
        public static void AddPdfOutline(string pdfPath, string title, int level)
        {
            using (PdfDocument doc = Open(pdfPath))
            {
                // An empty document has no page for the bookmark to point at, so it is left
                // unchanged.
                if (doc.PageCount == 0) return;
                AddOutline(doc, title, level, doc.Pages[0]);
                Save(doc, pdfPath);
            }
        }

        /// <summary>
        /// 将源PDF追加到已有的目标PDF之后，并在追加的第一页加书签（标题为空时不加）
        /// </summary>
        /// <param name="dstPdf">目标PDF</param>
        /// <param name="srcPdf">源PDF</param>
        /// <param name="outlineTitle">书签标题</param>
        public static void CombinePDF(string dstPdf, string srcPdf, string outlineTitle)
        {
            // PdfSharp requires Import mode for a document whose pages are added to another
            // document.
            using (PdfDocument dst = Open(dstPdf))
            using (PdfDocument src = PdfReader.Open(new MemoryStream(File.ReadAllBytes(srcPdf)), PdfDocumentOpenMode.Import))
            {
                // An empty source returns before saving, leaving the target file untouched.
                if (src.PageCount == 0) return;
                PdfPage first = null;
                foreach (PdfPage page in src.Pages)
                {
                    PdfPage added = dst.AddPage(page);
                    // Keeps the first appended page as the bookmark target.
                    if (first == null) first = added;
                }
                if (!string.IsNullOrEmpty(outlineTitle))
                    AddOutline(dst, outlineTitle, 1, first);
                Save(dst, dstPdf);
            }
        }

        /// <summary>
        /// 在指定级别加书签：级别大于1时挂在上一级最后一个书签下
        /// </summary>
        private static void AddOutline(PdfDocument doc, string title, int level, PdfPage page)
        {
            PdfOutlineCollection outlines = doc.Outlines;
            // Walks down through the last bookmark of each level, so level 3 adds under the last
            // child of the last top-level bookmark. If the tree is shallower, the walk stops early
            // and the bookmark lands at that shallower level.
            for (int i = 1; i < level && outlines.Count > 0; i++)
                outlines = outlines[outlines.Count - 1].Outlines;
            outlines.Add(title, page, true);
        }

        /// <summary>
        /// 读入内存打开，不占用文件
        /// </summary>
        private static PdfDocument Open(string pdfPath)
        {
            return PdfReader.Open(new MemoryStream(File.ReadAllBytes(pdfPath)), PdfDocumentOpenMode.Modify);
        }

        private static void Save(PdfDocument doc, string pdfPath)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                doc.Save(ms, false);
                File.WriteAllBytes(pdfPath, ms.ToArray());
            }
        }
    }
}
