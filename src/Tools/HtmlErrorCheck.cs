/*
 * Reports which marked form fields of an HTML page were left empty. Both public methods call
 * GetEmptyFields with a different data-check value. It reads the file as UTF-8, scans input,
 * select and textarea tags with a regular expression, pulls attributes out through GetAttribute,
 * and looks up each field's submitted value in the parallel names and values lists via
 * CommonBLL.GetValue.
 */
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using ZBTools.BLL;

namespace HtmlEngine
{
    /// <summary>
    /// 页面填写检查：页面中带data-check="required"(必填)或data-check="optional"(非必填)的input/select/textarea字段
    /// </summary>
    public static class HtmlErrorCheck
    {
        /// <summary>
        /// 获取页面中未填写的必填项
        /// </summary>
        /// <param name="htmlPath">页面文件</param>
        /// <param name="names">名称列表</param>
        /// <param name="values">值列表</param>
        /// <param name="skipNames">跳过检查的名称</param>
        /// <returns>未填写的字段名</returns>
        public static string[] GetHtmlError(string htmlPath, ArrayList names, ArrayList values, ArrayList skipNames)
        {
            return GetEmptyFields(htmlPath, "required", names, values, skipNames);
        }

        /// <summary>
        /// 获取页面中未填写的非必填项
        /// </summary>
        /// <param name="htmlPath">页面文件</param>
        /// <param name="names">名称列表</param>
        /// <param name="values">值列表</param>
        /// <param name="skipNames">跳过检查的名称</param>
        /// <returns>未填写的字段名</returns>
        public static string[] GetHtmlWeakError(string htmlPath, ArrayList names, ArrayList values, ArrayList skipNames)
        {
            return GetEmptyFields(htmlPath, "optional", names, values, skipNames);
        }

        /// <summary>
        /// 页面中data-check为指定值、值为空且不在跳过列表中的字段名，每个名称一次
        /// </summary>
        private static string[] GetEmptyFields(string htmlPath, string check, ArrayList names, ArrayList values, ArrayList skipNames)
        {
            ArrayList result = new ArrayList();
            // A missing page yields an empty array, so no field is reported.
            if (!File.Exists(htmlPath))
                return new string[0];

            string html = File.ReadAllText(htmlPath, Encoding.UTF8);
            // The tag pattern ends at the first '>', so a '>' inside a quoted attribute value cuts
            // the tag short and the attributes after it are not seen.
            foreach (Match tag in Regex.Matches(html, @"<(input|select|textarea)\b[^>]*>", RegexOptions.IgnoreCase))
            {
                if (GetAttribute(tag.Value, "data-check") != check)
                    continue;

                string name = GetAttribute(tag.Value, "name");
                // Fields sharing one name, such as a radio group, are reported once. skipNames
                // must not be null, since Contains is called on it.
                if (string.IsNullOrEmpty(name) || result.Contains(name) || skipNames.Contains(name))
                    continue;

                // A value holding only whitespace counts as empty.
                if (string.IsNullOrWhiteSpace(CommonBLL.GetValue(names, values, name)))
                    result.Add(name);
            }

            return (string[])result.ToArray(typeof(string));
        }

        /// <summary>
        /// 取标签中属性的值，没有时返回null
        /// </summary>
        private static string GetAttribute(string tag, string attr)
        {
            // The leading \s stops 'data-name' or 'xname' from matching 'name'. Only quoted values
            // match, so an unquoted attribute reads as null.
            Match m = Regex.Match(tag, @"\s" + Regex.Escape(attr) + @"\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
            if (!m.Success)
                return null;
            // Group 2 holds a double-quoted value and group 3 a single-quoted one; entities are
            // decoded, so name="a&amp;b" gives a&b.
            return WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
        }
    }
}
