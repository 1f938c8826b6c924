using System;

namespace TelriDor.Web.CommonModules.AcService.Model
{
    /// <inheritdoc/>
    [Serializable]
    public class CreateAccountEntity
    {
        /// <summary>
        /// 来源key
        /// </summary>
        public int SourceAid { get; set; }

        /// <summary>
        /// 全名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 简称
        /// </summary>
        public string SimpleName { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string PinYinCode { get; set; }

        /// <summary>
        /// 创建模式
        /// </summary>
        public int CreateMode { get; set; }
    }

}
