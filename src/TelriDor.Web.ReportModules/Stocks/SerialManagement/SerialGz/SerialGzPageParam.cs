using System;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement.SerialGz
{
    /// <summary>
    /// LowerCaseKey means the page parameters are matched by lower-case key names.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SerialGzPageParam : PageBaseParams
    {
        /// <summary>
        ///     序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        ///     查询类型 0：交易前序列号，1：完整序列号
        /// </summary>
        public int QueryType { get; set; }

        /// <summary>
        ///     往来单位
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        ///     部门
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        ///     业务员
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        ///     收货单位
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        ///     仓库
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        ///     预处理仓库
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        ///     对方分支机构
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        ///     商品
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        ///     商品类型
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        ///     品牌
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        ///     操作员
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        ///     首次进入页面加载全部数据
        /// </summary>
        public bool FirstShow { get; set; }

        /// <summary>
        /// OperatorID is filled from the current session when the object is built. The query uses
        /// SessionManager.EID directly, not this property.
        /// </summary>
        public SerialGzPageParam()
        {
            OperatorID = SessionManager.EID;
        }
        }
}
