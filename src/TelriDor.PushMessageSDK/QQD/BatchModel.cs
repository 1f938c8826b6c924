using System.Collections.Generic;

namespace TelriDor.PushMessageSDK.QQD
{
    /// <summary>
    /// Serialized as-is for batch pushes, so the lowercase property names are the wire field names.
    /// </summary>
    public class DataResultModel
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        public string biztype { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 发送数据列表
        /// </summary>
        public List<DataModel> data { get; set; }
    }

    /// <summary>
    /// newID and the flags default to 0 when unset and are still serialized.
    /// </summary>
    public class DataModel
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int billtype { get; set; }
        /// <summary>
        /// 调拨单变成调入时需要入驻
        /// </summary>
        public int newID { get; set; }

        /// <summary>
        /// 是OMS单据还是ERP单据,0是OMS单据,1是ERP单据
        /// </summary>
        public int omstype { get; set; }

        /// <summary>
        /// 前端业务调用0，hs调用接口调用2
        /// </summary>
        public int iserp { get; set; }

    }
}
