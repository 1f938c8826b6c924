using TelriDor.Web.Core.Pages;
using System;


namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Serial
{
    /// <summary>
    /// Parameters for the serial list; PID and WID are required ints and default to 0, which
    /// matches no item or warehouse.
    /// </summary>
    [Serializable]
    public class SerialPageParam : PageBaseParams
    {
        /// <summary>
        /// 单位ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 网点ID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 查询条码
        /// </summary>
        public string QuerySerial { get; set; }
        /// <summary>
        /// 调入货主
        /// </summary>
        public string toBtypeid { get; set; }
        /// <summary>
        /// 条码状态
        /// </summary>
        public string State { get; set; }

    }
}
