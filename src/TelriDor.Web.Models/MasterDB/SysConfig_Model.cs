namespace TelriDor.Web.Models.MasterDB
{
    using System;

    /// <summary>
    /// 系统配置
    /// </summary>
    public class SysConfig_Model
    {
        /// <summary>
        /// 主键
        /// </summary>
        public Int32 ID { get; set; }
        /// <summary>
        /// 关联账套ID
        /// </summary>
        public Int32 KeyID { get; set; }
        /// <summary>
        /// 配置项键
        /// </summary>
        public String ConfigKey { get; set; }
        /// <summary>
        /// 配置项值
        /// </summary>
        public String ConfigValue { get; set; }
        /// <summary>
        /// 注释
        /// </summary>
        public String Comment { get; set; }
    }
}
