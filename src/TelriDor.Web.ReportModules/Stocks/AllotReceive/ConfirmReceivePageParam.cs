using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.AllotReceive
{
    /// <summary>
    /// 确认收货 界面参数
    /// </summary>
    [Serializable]
    public class ConfirmReceivePageParam : PageBaseParams
    {
        /// <summary>
        /// 移库单单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 移库单单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 移库单单据编号
        /// </summary>
        public string BillCode { get; set; }


        ///<summary>
        ///门店ID
        ///</summary>
        public int SID { get; set; }

        /// <summary>
        /// 收货状态：1：未收齐 2：全部收齐 0：查全部
        /// </summary>
        public int ReceiveStatus { get; set; }

        /// <summary>
        /// 收货方（移入方）
        /// </summary>
        public int AllotAccepter { get; set; }
        /// <summary>
        /// 收货方（移入方）
        /// </summary>
        public string AllotAccepterName { get; set; }
    }
}
