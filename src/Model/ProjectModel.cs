using System;

namespace ZBTools.Model
{
    /// <summary>
    /// 投标工程信息
    /// </summary>
    public class ProjectModel
    {
        /// <summary>
        /// 工程文件(.YMTF)的完整路径
        /// </summary>
        public string ProjectPath { get; set; }

        /// <summary>
        /// 工程名称(文件名，不含扩展名)
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 工程文件所在的文件夹
        /// </summary>
        public string ProjectDir { get; set; }

        /// <summary>
        /// 工程的临时文件夹
        /// </summary>
        public string TempDir { get; set; }

        /// <summary>
        /// 工程Guid
        /// </summary>
        public string strGuid { get; set; }

        /// <summary>
        /// 工程创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
