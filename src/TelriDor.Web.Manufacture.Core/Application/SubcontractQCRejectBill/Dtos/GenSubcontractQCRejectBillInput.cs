using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos.Validation;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos
{
    /// <summary>
    /// Request for generating reject bills from selected inspection rows; Details lists the rows to
    /// turn into bills, and the other fields carry the chosen deal unit, employee, handler and
    /// department down to the generated bills.
    /// </summary>
    [Serializable]
    public class GenSubcontractQCRejectBillInput
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public Int32 BillType { get; set; }

        /// <summary>
        /// 生成方式(1：合并  2：分批  3：复制)
        /// </summary>
        public Int32 GenType { get; set; }

        /// <summary>
        /// 生成质检单（1：未完成  2：已完成）
        /// </summary>
        public Int32 GenBillIsPass { get; set; }

        /// <summary>
        /// 生成范围（1：商品金额全部托库 2：部分托库单据内部名称）
        /// </summary>
        public String GenScope { get; set; }

        public Int32 GridCount { get; set; }

        public Boolean Record { get; set; }

        public String PageID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public Int32 DealBID { get; set; }

        /// <summary>
        /// 往来单位姓名
        /// </summary>
        public String DealBName { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public Int32 KID { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        public String KFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public Int32 EID { get; set; }

        /// <summary>
        /// 经手人姓
        /// </summary>
        public String EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public Int32 DID { get; set; }

        /// <summary>
        /// 部NAME
        /// </summary>
        public String DFullName { get; set; }
        /// <summary>
        /// 本次生成单据Detail
        /// </summary>
        public List<GenSelfMadeQCRejectBillDetail> Details { get; set; }

    }


    /// <summary>
    /// One selected source row: BillNumberID and ID locate the detail in its bill, FailBillID the
    /// failed-inspection record it came from.
    /// </summary>
    [Serializable]
    public class GenSelfMadeQCRejectBillDetail
    {
        public Int64 BillNumberID { get; set; }
        public Int32 ID { get; set; }
        public Int32 FailType { get; set; }
        /// <summary>
        /// FailBillID is the value later saved as FromFailBillID, and the validator rejects a new
        /// bill whose FromFailBillID already has a reject bill.
        /// </summary>
        public Int32 FailBillID { get; set; }
        public string BillCode { get; set; }
    }

    /// <summary>
    /// One flat row per goods line, repeating the header fields (deal unit, handler, department) on
    /// every row.
    /// </summary>
    public class GenSubcontractQCRejectBillOutput
    {
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public Int32 DealBID { get; set; }

        /// <summary>
        /// 往来单位姓名
        /// </summary>
        public String DealBName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public Int32 EID { get; set; }

        /// <summary>
        /// 经手人姓
        /// </summary>
        public String EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public Int32 DID { get; set; }

        /// <summary>
        /// 部NAME
        /// </summary>
        public String DFullName { get; set; }

        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public Int32 BillType { get; set; }
        /// <summary>
        /// 详细ID
        /// </summary>
        public Int32 ID { get; set; }

        /// <summary>
        /// 失败单据Id
        /// </summary>
        public Int32 FailBillID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public Int32 PID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public String GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public String ProduceDate { get; set; }

        /// <summary>
        /// 过期日期
        /// </summary>
        public String ValidDate { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public Decimal Qty { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public Decimal FloatQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Remarks { get; set; }
    }

}
