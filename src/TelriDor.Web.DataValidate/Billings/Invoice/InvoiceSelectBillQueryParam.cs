using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.DataValidate.Billings.Invoice
{
    /// <summary>
    /// Dates come in as strings, and nothing in this class parses or checks them.
    /// </summary>
    [Serializable]
    public class InvoiceSelectBillQueryParam
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string startDate { get; set; }


        /// <summary>
        /// 结束日期
        /// </summary>
        public string endDate { get; set; }
        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int szBID { get; set; }

        /// <summary>
        /// 经手人Id
        /// </summary>
        public int szEID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int szKID { get; set; }

        /// <summary>
        /// 制单
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 发票主键
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string szBillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string szBillType { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string nType { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// 合作往来，非关联往来 关联的就是这个ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// comment, explain and cid match the same fields on InvoiceSelectBillPageParam.
        /// </summary>
        public string comment { get; set; }

        public string explain { get; set; }

        public string cid { get; set; }
    }
}
