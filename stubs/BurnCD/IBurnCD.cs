// Stand-in for the BurnCD CD-recorder library (not the real library): lists this machine's optical recorders
// that can write CD-R, read from /proc/sys/dev/cdrom/info; none are found where that file is missing.
using System;
using System.Collections.Generic;
using System.IO;

namespace BurnCD
{
    /// <summary>
    /// 刻录机（调用方只判断是否取到）
    /// </summary>
    public class IRecorder
    {
        internal IRecorder()
        {
        }
    }

    /// <summary>
    /// 光盘刻录
    /// </summary>
    public class IBurnCD
    {
        private const string CdromInfo = "/proc/sys/dev/cdrom/info";

        /// <summary>
        /// 创建刻录对象
        /// </summary>
        public static IBurnCD CreateInstance()
        {
            return new IBurnCD();
        }

        /// <summary>
        /// 本机可刻录CD-R的光驱列表
        /// </summary>
        public List<string> GetRecorderList()
        {
            List<string> list = new List<string>();
            if (!File.Exists(CdromInfo)) return list;
            string[] drives = null;
            string[] canWrite = null;
            foreach (string line in File.ReadAllLines(CdromInfo))
            {
                int idx = line.IndexOf(':');
                if (idx < 0) continue;
                string key = line.Substring(0, idx).Trim();
                string[] values = line.Substring(idx + 1).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (key == "drive name") drives = values;
                else if (key == "Can write CD-R") canWrite = values;
            }
            if (drives == null || canWrite == null) return list;
            for (int i = 0; i < drives.Length && i < canWrite.Length; i++)
            {
                if (canWrite[i] == "1") list.Add("/dev/" + drives[i]);
            }
            return list;
        }

        /// <summary>
        /// 按名称取刻录机
        /// </summary>
        public IRecorder GetRecorder(string name)
        {
            return new IRecorder();
        }
    }
}
