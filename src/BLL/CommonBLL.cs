/*
 * Helper functions shared by the BLL layer. They read a value from parallel name/value lists,
 * extract archives with an external 7-Zip process, and build zip archives with SharpZipLib. They
 * also list directory files, hash strings and files into uppercase hex, and write a
 * machine-information XML file. The hashing methods all end in ToHex. getMachineKey feeds
 * StringMD5Value, and WriteApp uses getMachineKey and FileBLL.GetUserDataDir. Nothing is kept
 * between calls.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace ZBTools.BLL
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class CommonBLL
    {
        /// <summary>
        /// 锁类型
        /// </summary>
        public enum KeyType
        {
            CA锁
        }

        /// <summary>
        /// 按名称取值，取第一个匹配项，没有时返回空串
        /// </summary>
        /// <param name="names">名称列表</param>
        /// <param name="values">值列表</param>
        /// <param name="name">名称</param>
        /// <returns></returns>
        public static string GetValue(ArrayList names, ArrayList values, string name)
        {
            // The two lists are parallel: the first index where names holds an equal item selects
            // the item at the same index in values.
            int index = names.IndexOf(name);
            // A name missing from names, or a values list shorter than names, gives an empty
            // string. For example, names ["a","b"], values ["1"] and name "b" give index 1, which
            // is not below values.Count 1, so "" is returned.
            if (index < 0 || index >= values.Count)
                return "";
            // A null entry in values also gives an empty string, because Convert.ToString of a
            // null object returns string.Empty.
            return Convert.ToString(values[index]);
        }

        /// <summary>
        /// 用7-Zip解压文件到指定目录(覆盖已有文件，不论扩展名)
        /// </summary>
        /// <param name="archive">压缩文件</param>
        /// <param name="destDir">解压目录</param>
        /// <returns>是否成功</returns>
        public static bool unZipFileBy7Z(string archive, string destDir)
        {
            // 7-Zip是外部程序，路径按本系统的分隔符传给它
            archive = archive.Replace('\\', Path.DirectorySeparatorChar);
            destDir = destDir.Replace('\\', Path.DirectorySeparatorChar);

            // The x command extracts with the stored folder paths, -y answers every prompt with
            // yes so existing files are overwritten without the process waiting for input, and -o
            // must be joined to the directory with no space. Because UseShellExecute is false,
            // "7z" has to be found as an executable on the PATH or in the working directory.
            ProcessStartInfo info = new ProcessStartInfo("7z", "x -y \"-o" + destDir + "\" \"" + archive + "\"");
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            try
            {
                using (Process process = Process.Start(info))
                {
                    // Both output pipes are redirected, so stderr is drained in the background
                    // while stdout is read to the end; if either pipe filled up unread, 7-Zip
                    // would block and WaitForExit would never return.
                    process.StandardError.ReadToEndAsync();
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    // Only exit code 0 counts as success; 7-Zip's nonzero codes for warnings or
                    // errors all give false.
                    return process.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                // A failure to start the process, such as 7z not being found, is reported as false
                // rather than thrown.
                return false;
            }
        }

        /// <summary>
        /// 用SharpZipLib压缩文件，条目名为相对于baseDir的路径
        /// </summary>
        /// <param name="files">要压缩的文件</param>
        /// <param name="baseDir">根目录</param>
        /// <param name="zipPath">压缩文件路径</param>
        public static void zipFile(ArrayList files, string baseDir, string zipPath)
        {
            // The base is normalised to forward slashes with exactly one trailing slash, so
            // "C:\Data\" and "C:\Data" both become "C:/Data/".
            string strBase = baseDir.Replace('\\', '/').TrimEnd('/') + "/";
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipPath)))
            {
                foreach (object file in files)
                {
                    string strFile = file.ToString();
                    string strName = strFile.Replace('\\', '/');
                    // The prefix test ignores case. With base "C:/Data/", the file
                    // "c:\data\sub\a.txt" is stored as "sub/a.txt", while a file outside the base
                    // is stored at the archive root under its bare file name.
                    if (strName.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
                        strName = strName.Substring(strBase.Length);
                    else
                        strName = Path.GetFileName(strName);

                    ZipEntry entry = new ZipEntry(strName);
                    // Marks the entry name as UTF-8 so that non-ASCII (for example Chinese) file
                    // names survive in the archive.
                    entry.IsUnicodeText = true;
                    entry.DateTime = File.GetLastWriteTime(strFile);
                    zipStream.PutNextEntry(entry);
                    using (FileStream fs = File.OpenRead(strFile))
                    {
                        // The file's bytes are written as the current entry's data, and CloseEntry
                        // finishes that entry before PutNextEntry starts the next one.
                        fs.CopyTo(zipStream);
                    }
                    zipStream.CloseEntry();
                }
            }
        }

        /// <summary>
        /// 获取目录下文件的完整路径，目录不存在时返回空数组
        /// </summary>
        /// <param name="dir">目录</param>
        /// <returns></returns>
        public static string[] GetFiles(string dir)
        {
            // A missing directory gives an empty array instead of the DirectoryNotFoundException
            // that Directory.GetFiles would throw; only the top level is listed, not
            // subdirectories.
            if (!Directory.Exists(dir))
                return new string[0];
            return Directory.GetFiles(dir);
        }

        /// <summary>
        /// 获取本机的机器码(计算机名与用户名的MD5)
        /// </summary>
        /// <returns></returns>
        public static string getMachineKey()
        {
            // The two names are joined with no separator, so machine "PC1" and user "bob" hash the
            // string "PC1bob". The key changes whenever either name changes.
            return StringMD5Value(Environment.MachineName + Environment.UserName);
        }

        /// <summary>
        /// 字符串(UTF-8)的MD5值，十六进制大写
        /// </summary>
        /// <param name="s">字符串</param>
        /// <returns></returns>
        public static string StringMD5Value(string s)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null is hashed as an empty string, so null and "" give the same 32-character
                // result.
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(s ?? "")));
            }
        }

        /// <summary>
        /// 文件的SHA1值，十六进制大写
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        public static string GetFileSHA1Hash(string path)
        {
            using (SHA1 sha1 = SHA1.Create())
            using (FileStream fs = File.OpenRead(path))
            {
                // The file is hashed as it is streamed rather than loaded whole; the result is 40
                // uppercase hex characters.
                return ToHex(sha1.ComputeHash(fs));
            }
        }

        /// <summary>
        /// 加密标书文件的SHA1值(Ehash)，并输出其密文(文件内容的Base64)；文件不存在时均为空串
        /// </summary>
        /// <param name="encPath">加密文件路径</param>
        /// <param name="cryptograph">密文</param>
        /// <returns></returns>
        public static string GetEncSHA1Hash(string encPath, out string cryptograph)
        {
            cryptograph = "";
            if (!File.Exists(encPath))
                return "";

            // The file is read once, so the Base64 text and the hash come from the same bytes. The
            // Base64 text is about four thirds the size of the file and is held in memory.
            byte[] data = File.ReadAllBytes(encPath);
            cryptograph = Convert.ToBase64String(data);
            using (SHA1 sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(data));
            }
        }

        /// <summary>
        /// 录入计算机信息(当前用户的程序数据目录下的App.xml)
        /// </summary>
        public static void WriteApp()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = doc.CreateElement("App");
            root.SetAttribute("MachineName", Environment.MachineName);
            root.SetAttribute("UserName", Environment.UserName);
            root.SetAttribute("OSVersion", Environment.OSVersion.ToString());
            root.SetAttribute("MachineKey", getMachineKey());
            doc.AppendChild(root);
            // GetUserDataDir creates the folder if needed, so Save does not fail on a missing
            // directory; any existing App.xml is overwritten.
            doc.Save(Path.Combine(FileBLL.GetUserDataDir(), "App.xml"));
        }

        /// <summary>
        /// 字节数组转十六进制大写字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static string ToHex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}
