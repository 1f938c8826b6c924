using System;

namespace TelriDor.Web.OpManage.SystemRelated.BackUpData
{
    /// <summary>
    /// 备份前台传过来的数据
    /// </summary>
    [Serializable]
    public class BackUpDataDto
    {
        /// <summary>
        /// 数据库名
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 文件夹
        /// </summary>
        public string Folder { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDel { get; set; }
    }
}
