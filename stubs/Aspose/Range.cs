// Stand-in for Aspose.Words (not the real library; own code written from the callers in src/GalmeTec.cs):
// find and replace over the text of DocumentFormat.OpenXml paragraphs, across run boundaries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    /// <summary>
    /// 替换回调的处理结果
    /// </summary>
    public enum ReplaceAction
    {
        Replace,
        /// <summary>
        /// Only Replace and Skip exist here; Aspose.Words also has Stop, which ends the whole
        /// replace operation.
        /// </summary>
        Skip
    }

    /// <summary>
    /// 替换回调
    /// </summary>
    public interface IReplacingCallback
    {
        ReplaceAction Replacing(ReplacingArgs args);
    }

    /// <summary>
    /// 替换回调的参数
    /// </summary>
    public class ReplacingArgs
    {
        internal ReplacingArgs(Node matchNode, string replacement)
        {
            MatchNode = matchNode;
            // The callback can set Replacement but cannot read it, and Process passes the empty
            // string; in Aspose.Words the property can also be read.
            Replacement = replacement;
        }

        /// <summary>
        /// 以匹配文本开头的文字块（Run）
        /// </summary>
        public Node MatchNode { get; private set; }

        /// <summary>
        /// 替换成的文本
        /// </summary>
        public string Replacement { internal get; set; }
    }

    /// <summary>
    /// 文档范围：正文、页眉、页脚中的全部段落。匹配只在一个段落之内，可跨越多个文字块
    /// </summary>
    public class Range
    {
        private readonly Document m_Doc;

        internal Range(Document doc)
        {
            m_Doc = doc;
        }

        /// <summary>
        /// 正则替换，每个匹配交给回调处理；isForward 为 false 时从文档末尾向前
        /// </summary>
        public int Replace(Regex pattern, IReplacingCallback handler, bool isForward)
        {
            return Process(pattern, handler, "", isForward);
        }

        /// <summary>
        /// 文本替换
        /// </summary>
        public int Replace(string oldValue, string newValue, bool isMatchCase, bool isMatchWholeWord)
        {
            string p = Regex.Escape(oldValue);
            if (isMatchWholeWord) p = @"\b" + p + @"\b";
            return Process(new Regex(p, isMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase), null, newValue, true);
        }

        /// <summary>
        /// 正则替换为文本（文本原样写入，不做 $ 替换）
        /// </summary>
        public int Replace(Regex pattern, string replacement)
        {
            return Process(pattern, null, replacement, true);
        }

        /// <summary>
        /// 逐段查找替换；同一段落内的匹配从后向前处理，前面匹配的位置因此不变
        /// </summary>
        private int Process(Regex pattern, IReplacingCallback handler, string replacement, bool isForward)
        {
            int count = 0;
            List<W.Paragraph> paras = m_Doc.Roots.SelectMany(r => r.Descendants<W.Paragraph>()).ToList();
            if (!isForward) paras.Reverse();
            foreach (W.Paragraph para in paras)
            {
                if (!IsAttached(para)) continue;
                List<Match> matches = pattern.Matches(Text(Segments(para))).Cast<Match>().Where(m => m.Length > 0).ToList();
                // Within one paragraph the callback sees matches from last to first even when
                // isForward is true, whereas Aspose.Words calls back in document order for a
                // forward replace.
                for (int i = matches.Count - 1; i >= 0; i--)
                {
                    int start = matches[i].Index;
                    int length = matches[i].Length;
                    string value = replacement;
                    if (handler != null)
                    {
                        // The run is split so that the match starts at offset 0 of MatchNode;
                        // Aspose.Words leaves the run as it is and gives the match's offset in
                        // MatchOffset, which this stub does not have.
                        W.Text first = SplitAt(para, start);
                        ReplacingArgs args = new ReplacingArgs(Node.Wrap(first.Parent, m_Doc), "");
                        ReplaceAction action = handler.Replacing(args);
                        if (!IsAttached(para)) break;
                        if (action == ReplaceAction.Skip) continue;
                        //回调可能在匹配之前插入了内容，按文字元素重新定位
                        Seg seg = Segments(para).FirstOrDefault(s => s.T == first);
                        if (seg == null) continue;
                        start = seg.Start;
                        value = args.Replacement ?? "";
                    }
                    ReplaceText(Segments(para), start, start + length, value);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 段落中的一个文字元素及其在段落文本中的起始位置
        /// </summary>
        private class Seg
        {
            public W.Text T;
            public int Start;
        }

        /// <summary>
        /// 段落自身的文字元素（不含嵌套段落，如文本框中的）
        /// </summary>
        private static List<Seg> Segments(W.Paragraph para)
        {
            List<Seg> segs = new List<Seg>();
            int pos = 0;
            foreach (W.Text t in para.Descendants<W.Text>())
            {
                if (t.Ancestors<W.Paragraph>().First() != para) continue;
                segs.Add(new Seg { T = t, Start = pos });
                pos += t.Text.Length;
            }
            return segs;
        }

        private static string Text(List<Seg> segs)
        {
            return string.Concat(segs.Select(s => s.T.Text));
        }

        private static bool IsAttached(OpenXmlElement el)
        {
            while (el.Parent != null) el = el.Parent;
            return el is OpenXmlPartRootElement;
        }

        /// <summary>
        /// 在位置 pos 处拆分文字块，使匹配从一个文字块的开头开始；返回该处的文字元素
        /// </summary>
        private static W.Text SplitAt(W.Paragraph para, int pos)
        {
            Seg seg = Segments(para).First(s => s.Start <= pos && pos < s.Start + s.T.Text.Length);
            W.Text t = seg.T;
            int off = pos - seg.Start;
            if (off > 0)
            {
                W.Text tail = new W.Text(t.Text.Substring(off)) { Space = SpaceProcessingModeValues.Preserve };
                t.Text = t.Text.Substring(0, off);
                t.Space = SpaceProcessingModeValues.Preserve;
                t.InsertAfterSelf(tail);
                t = tail;
            }
            W.Run run = (W.Run)t.Parent;
            if (t.ElementsBefore().Any(e => !(e is W.RunProperties)))
            {
                W.Run newRun = new W.Run();
                if (run.RunProperties != null) newRun.AppendChild(run.RunProperties.CloneNode(true));
                foreach (OpenXmlElement e in new OpenXmlElement[] { t }.Concat(t.ElementsAfter()).ToList())
                {
                    e.Remove();
                    newRun.AppendChild(e);
                }
                run.InsertAfterSelf(newRun);
            }
            return t;
        }

        /// <summary>
        /// 把段落文本 [start, end) 换成 value：写入第一个文字元素，其余被覆盖的文字删去
        /// </summary>
        private static void ReplaceText(List<Seg> segs, int start, int end, string value)
        {
            bool first = true;
            foreach (Seg s in segs)
            {
                string text = s.T.Text;
                if (text.Length == 0 || s.Start >= end || s.Start + text.Length <= start) continue;
                int from = Math.Max(start - s.Start, 0);
                int to = Math.Min(end - s.Start, text.Length);
                s.T.Text = text.Substring(0, from) + (first ? value : "") + text.Substring(to);
                s.T.Space = SpaceProcessingModeValues.Preserve;
                if (!first && s.T.Text.Length == 0)
                {
                    OpenXmlElement run = s.T.Parent;
                    s.T.Remove();
                    if (run != null && !run.ChildElements.Any(e => !(e is W.RunProperties))) run.Remove();
                }
                first = false;
            }
        }
    }
}
