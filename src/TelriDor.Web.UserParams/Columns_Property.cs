using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.UserParams
{
    /// <summary>
    /// Property names must match the result column names exactly, because CommonHelp.CreateItem
    /// maps them by reflection.
    /// </summary>
    public class Columns_Property
    {
        /// <summary>
        /// 字段ID
        /// </summary>
        public int columnid { get; set; }
        /// <summary>
        /// 企业ID
        /// </summary>
        public int eid { get; set; }
        /// <summary>
        /// 模块ID
        /// </summary>
        public string ConfigModuleID { get; set; }
        /// <summary>
        /// 默认是否选中
        /// </summary>
        public string DefaultMustDisplay { get; set; }
        /// <summary>
        /// 展示名称
        /// </summary>
        public string displayName { get; set; }
        /// <summary>
        /// 是否可以修改默认是否选中
        /// </summary>
        public int isModified { get; set; }
        /// <summary>
        /// 展示顺序
        /// </summary>
        public int showorder { get; set; }
        /// <summary>
        /// 是否必填
        /// </summary>
        public int IsMustFill { get; set; }
    }
}
