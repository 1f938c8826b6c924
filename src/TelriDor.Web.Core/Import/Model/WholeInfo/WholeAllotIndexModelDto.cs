using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// Header data for a transfer bill import, with its rows in Details.
    /// </summary>
    public class WholeAllotIndexModelDto
    {
        /// <summary>
        /// 数量合计
        /// </summary>
        public int DetailNum { get; set; }

        /// <summary>
        /// 表头8个首字段
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// Department id; unlike CID it is not nullable, so an unset value reads as zero.
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 大类ID
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 暂存仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public int InKID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBtypeInfo { get; set; }


        /// <summary>
        ///  调出单位名称
        /// </summary>
        public string BtypeInfo { get; set; }


        /// <summary>
        /// Name texts as typed in the sheet; EID, DID and the other ids hold the matched values.
        /// </summary>
        public string EtypeInfo { get; set; }


        public string DtypeInfo { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// Nullable count of errors that sits beside ErrMsg.
        /// </summary>
        public int? ErrNum { get; set; }


        #region 变动项

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 预计到货日
        /// </summary>
        public string ReachDate { get; set; }


        /// <summary>
        /// Both discount amounts are non-nullable and default to zero when not given.
        /// </summary>
        public decimal NPreferenceMoney { get; set; }


        public decimal PreferenceMoney { get; set; }


        /// <summary>
        /// Nullable, so a missing alert period stays apart from zero.
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 原始单据备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Bill type code for this header.
        /// </summary>
        public int BillType { get; set; }




        /// <summary>
        /// May be null until it is filled; callers should check before iterating.
        /// </summary>
        public List<WholeAllotBillModelDto> Details { get; set; }

        public WholeAllotUserDefineIndexDto UserDefineIndex { get; set; }

        public List<WholeAllotUserDefineIndexDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 合计实际金额
        /// </summary>
        public decimal NTotalMoney { get; set; }



        /// <summary>
        /// Quantity total as a decimal, separate from the integer DetailNum.
        /// </summary>
        public decimal TotalQty { get; set; }


        #endregion


    }
}
