/*
 * Builds the file and folder paths the program uses. Template and web paths sit under the
 * wwwroot\jl\tb folder beside the executable. The project summary XML files sit in a ZBTools
 * folder under the current user's application data folder, which GetUserDataDir creates on each
 * call. CreateSummaryXml writes an XML file that holds only an empty PROJECTS root for the summary
 * files. IsFileInUse checks whether a file can be opened exclusively.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace ZBTools.BLL
{
    /// <summary>
    /// 程序文件及路径
    /// </summary>
    public static class FileBLL
    {
        /// <summary>
        /// 获取投标的Web根目录(程序目录下的wwwroot\jl\tb)
        /// </summary>
        /// <returns></returns>
        public static string GetTBDstDir()
        {
            // The folder is resolved from the executable's location, not from the current
            // directory, so the result does not depend on how the program was started.
            return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "wwwroot\\jl\\tb");
        }

        /// <summary>
        /// 获取Web根目录下页面的路径，保留查询串
        /// </summary>
        /// <param name="relativeUrlWithQuery">相对路径，可带查询串</param>
        /// <returns></returns>
        public static string GetTBDstUrlPath(string relativeUrlWithQuery)
        {
            // The parts are joined with a plain backslash rather than Path.Combine, so a query
            // string passes through unchanged. For example, "index.html?id=3" becomes
            // "...\wwwroot\jl\tb\index.html?id=3".
            return GetTBDstDir() + "\\" + relativeUrlWithQuery;
        }

        /// <summary>
        /// 获取投标工程XML模板的路径
        /// </summary>
        /// <returns></returns>
        public static string GetTBXmlTemplatePath()
        {
            return Path.Combine(GetTBDstDir(), "TBTemplate.xml");
        }

        /// <summary>
        /// 获取投标箱项目汇总XML的路径(当前用户的应用程序数据目录)
        /// </summary>
        /// <returns></returns>
        public static string GetTBProjectSummaryXmlPath()
        {
            return Path.Combine(GetUserDataDir(), "TBProjectSummary.xml");
        }

        /// <summary>
        /// 创建空的投标箱项目汇总XML
        /// </summary>
        public static void AddTBProjectSummaryXmlPath()
        {
            // Unlike GetZBProjectSummaryXmlPath, this writes the file every time, so an existing
            // summary is replaced by an empty PROJECTS root.
            CreateSummaryXml(GetTBProjectSummaryXmlPath());
        }

        /// <summary>
        /// 获取招标工程XML模板的路径
        /// </summary>
        /// <returns></returns>
        public static string GetZBXmlTemplatePath()
        {
            return Path.Combine(GetTBDstDir(), "ZBTemplate.xml");
        }

        /// <summary>
        /// 获取招标项目汇总XML的路径，不存在时创建
        /// </summary>
        /// <returns></returns>
        public static string GetZBProjectSummaryXmlPath()
        {
            string strPath = Path.Combine(GetUserDataDir(), "ZBProjectSummary.xml");
            // The file is created only when it is missing, so existing ZB project entries are
            // kept.
            if (!File.Exists(strPath))
                CreateSummaryXml(strPath);
            return strPath;
        }

        /// <summary>
        /// 文件是否被占用(无法独占打开)；文件不存在时返回false
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        public static bool IsFileInUse(string path)
        {
            if (!File.Exists(path))
                return false;
            try
            {
                // FileShare.None fails with an exception while any other handle to the file is
                // open, and that gives true. Any other failure, such as denied access, also gives
                // true.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// 当前用户的程序数据目录，不存在时创建
        /// </summary>
        /// <returns></returns>
        internal static string GetUserDataDir()
        {
            string strDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZBTools");
            // CreateDirectory does nothing when the folder already exists, so every caller can
            // rely on the folder being present.
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        /// <summary>
        /// 创建只有根节点的项目汇总XML
        /// </summary>
        /// <param name="path"></param>
        private static void CreateSummaryXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            // The file holds only a declaration and an empty PROJECTS element, ready for entries
            // to be added.
            doc.AppendChild(doc.CreateElement("PROJECTS"));
            doc.Save(path);
        }
    }
}
