/*
 * Output models for an other-in bill. OtherInBillOutputEntity adds the locations, totals, period,
 * status and write-off fields on top of OtherBill_IndexBaseModel, and holds its rows as
 * OtherInBillDetailOutputEntity. That row type adds cost, batch, serial and remark fields on top
 * of OtherBill_DetailsBaseModel. The declared fields follow OtherInBillEntity and its detail row,
 * with a few type differences.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.OtherBills;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain
{
    /// <summary>
    /// 输出模型用于前端获取给出值
    /// </summary>
    [Galbenia.AutoMappers.CreateMapFromAttribute(typeof(OtherInBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class OtherInBillOutputEntity : OtherBill_IndexBaseModel
    {
        public int KInID { get; set; }

        public string KInFullName { get; set; }

        public int KOutID { get; set; }

        public string KOutFullName { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; }

        /// <summary>
        /// WithFile is an int that OtherInBillEntity does not declare; that entity holds FileIDList
        /// as a string instead.
        /// </summary>
        public int WithFile { get; set; }

        public string RedReason { get; set; }

        /// <summary>
        /// Plain int here, whereas OtherInBillEntity uses the IfAuditStatus enum.
        /// </summary>
        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        public int ATID { get; set; }

        public int ARAPACID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 0 未变；小于0 部分变；大于0 完全改变
        /// </summary>
        public int IsRevisedAfterChecked { get; set; }

        /// <summary>
        /// Same -999 default as OtherInBillEntity.ImportType.
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 0 是追加，1是非追加
        /// </summary>
        public int IsAppended { get; set; }

        /// <summary>
        /// 预估价选项
        /// </summary>
        public int PrePriceNum { get; set; }

        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Rows use the output detail type, not OtherInBillDetailEntity. Like the other lists here,
        /// Details is null until assigned.
        /// </summary>
        public List<OtherInBillDetailOutputEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// 输出模型用于前端获取给出值
    /// </summary>
    public class OtherInBillDetailOutputEntity : TelriDor.Web.Models.Bill.OtherBills.OtherBill_DetailsBaseModel
    {
        /// <summary>
        /// Only the cost, batch, serial and remark fields are declared here, in addition to what
        /// OtherBill_DetailsBaseModel provides.
        /// </summary>
        public decimal InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// A byte, matching the RedWord on OtherInBillDetailEntity and unlike the int RedWord on
        /// the bill header.
        /// </summary>
        public byte RedWord { get; set; }

        public string Serial { get; set; }

        public int IfSerial { get; set; }

        public int SerialLength { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
    }
}
