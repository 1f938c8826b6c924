/*
 * Carries a packet bill header for output, extending the shared stocks index base model with
 * warehouse, posting, total, status and write-off data. Its DetailsOut and DetailsIn lists hold
 * PacketBillOutputDetailEntity rows and start empty. The bill-index contract is implemented
 * explicitly, with each accessor forwarding to the inherited member of the same name. Shared code
 * that works through IBillIndexAgreeOn therefore reads and writes the same values as the class
 * itself.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    /// <summary>
    /// [Serializable] applies to the whole object graph; the rows in DetailsOut and DetailsIn are
    /// of PacketBillOutputDetailEntity, which is also marked [Serializable].
    /// </summary>
    [Serializable]
    public class PacketBillOutputEntity : TelriDor.Web.Models.Bill.StocksModules.StocksModules_IndexBaseModel, IBillIndexAgreeOn, IBillInKtypeAgreeOn, IBillOutKtypeAgreeOn
    {
        /// <summary>
        /// 入库库房ID
        /// </summary>
        public long KInID { set; get; }

        /// <summary>
        /// 入库仓库名称
        /// </summary>
        public string KInFullname { set; get; }

        /// <summary>
        /// 出库库房ID
        /// </summary>
        public long KOutID { set; get; }

        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KOutFullname { set; get; }

        /// <summary>
        /// 过账人ID
        /// </summary>
        public int Poster { set; get; }

        /// <summary>
        /// 过账人姓名
        /// </summary>
        public string PosterName { set; get; }

        /// <summary>
        /// 盘点日期
        /// </summary>
        public DateTime CheckTime { set; get; }

        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime PostTime { set; get; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { set; get; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { set; get; }

        /// <summary>
        /// 分录
        /// </summary>
        public int Period { set; get; }


        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { set; get; }

        /// <summary>
        /// 是否暂存
        /// </summary>
        public bool Draft { set; get; }

        /// <summary>
        /// 是否审核
        /// </summary>
        public IfAuditStatus IfAudit { set; get; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { set; get; }

        /// <summary>
        /// 审核记录ID
        /// </summary>
        public int ATID { set; get; }

        /// <summary>
        /// 销账
        /// </summary>
        public int WriteOff { set; get; }
        /// <summary>
        /// 销账人姓名
        /// </summary>
        public string WriteOffName { set; get; }
        /// <summary>
        /// 销账日期
        /// </summary>
        public DateTime WriteOffDate { set; get; }

        /// <summary>
        /// 修改审核后单据
        /// </summary>
        public int ModifyAuditBill { set; get; }

        /// <summary>
        /// 输出明细
        /// </summary>
        public List<PacketBillOutputDetailEntity> DetailsOut = new List<PacketBillOutputDetailEntity>();

        /// <summary>
        /// 输入明细
        /// </summary>
        public List<PacketBillOutputDetailEntity> DetailsIn = new List<PacketBillOutputDetailEntity>();


        /// <summary>
        /// Starts at -999 rather than 0, matching the default on PacketBillEntity.
        /// </summary>
        public int ImportType { set; get; } = -999;

        /// <summary>
        /// 形态可调整差量
        /// </summary>
        public int PacketDiff { set; get; }

        #region IBillIndexAgreeOn

        /// <summary>
        /// this.BillCode refers to the inherited property, because an explicit member cannot be
        /// reached by name through this; the accessor forwards rather than calling itself.
        /// </summary>
        string IBillIndexAgreeOn.BillCode
        {
            get { return this.BillCode; }
            set { this.BillCode = value; }
        }

        string IBillIndexAgreeOn.BillDate
        {
            get { return this.BillDate; }
            set { this.BillDate = value; }
        }

        /// <summary>
        /// BillType and BillNumberID forward to the inherited members in the same way.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType
        {
            get { return this.BillType; }
            set { this.BillType = value; }
        }

        long IBillIndexAgreeOn.BillNumberID
        {
            get { return this.BillNumberID; }
            set { this.BillNumberID = value; }
        }

        /// <summary>
        /// The maker, reviser and creation-date members forward to inherited members, so audit data
        /// set through the interface lands on this object.
        /// </summary>
        int IBillIndexAgreeOn.Maker
        {
            get { return this.Maker; }
            set { this.Maker = value; }
        }

        string IBillIndexAgreeOn.MakerName
        {
            get { return this.MakerName; }
            set { this.MakerName = value; }
        }

        int IBillIndexAgreeOn.Reviser
        {
            get { return this.Reviser; }
            set { this.Reviser = value; }
        }

        string IBillIndexAgreeOn.ReviserName
        {
            get { return this.ReviserName; }
            set { this.ReviserName = value; }
        }

        DateTime IBillIndexAgreeOn.CreateDate
        {
            get { return this.CreateDate; }
            set { this.CreateDate = value; }
        }

        #endregion
    }
}
