/*
 * Holds the header of a self-made stock-in bill as loaded for the client: supplier, inbound and
 * outbound warehouses, handler, department, totals, audit, red-reversal and posting data, plus its
 * detail rows and user-defined header and detail fields. It derives from BillBase_IndexModel. It
 * exposes the inherited bill code, date, type, number ID, maker, reviser and creation date through
 * explicit implementations of INewBillResponse and IBillIndexAgreeOn. Each of those accessors
 * reads and writes the base member, so every interface view and the base model share one stored
 * value.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.LoadBill
{
    /// <summary>
    /// 自制半制成品入库单 主表
    /// allocation模块也会使用此dto
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class SelfMadeStockBillIndex_LoadBillDto : BillBase_IndexModel,
        INewBillResponse,
        IBillIndexAgreeOn,
        IBillUserDefineIndexAgreeOn
    {
        /// <summary>
        /// Row DTOs that make up the bill body. The property has no initializer, so it stays null
        /// until assigned, and code that enumerates it must allow for that.
        /// </summary>
        public List<SelfMadeStockBillDetail_LoadBillDto> details { get; set; }

        /// <summary>
        /// 自定义主表
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义详细信息
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 表格类型  1数量明细 2金额明细
        /// </summary>
        public int GridType { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否红冲单
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否带微业务上传
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 供应单位ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 供应单位名
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int WInId { get; set; }

        /// <summary>
        /// 入库仓库名
        /// </summary>
        public string WInFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经手人名
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 其它入库类型ID
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// 其它入库类型名
        /// </summary>
        public string OtherTypeFullName { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public int WOutID { get; set; }

        /// <summary>
        /// 调出仓库名
        /// </summary>
        public string WOutFullName { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        public int Period { get; set; }
        /// <summary>
        /// 记账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 记账人姓名
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime? PostTime { get; set; }
        /// <summary>
        /// 入库类型
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// 录入预收价单据号
        /// </summary>
        public int PrePriceNum { get; set; }


        /// <summary>
        /// Explicit implementation: code holding this object as INewBillResponse reaches BillCode
        /// only through this accessor. It forwards to the inherited BillCode, so nothing is stored
        /// here and the base model sees any value written through the interface.
        /// </summary>
        string INewBillResponse.BillCode {
            get { return base.BillCode; }
            set { base.BillCode = value; }
        }

        /// <summary>
        /// Same forwarding for the date, which the base model keeps as a string rather than a
        /// DateTime.
        /// </summary>
        string INewBillResponse.BillDate
        {
            get { return base.BillDate; }
            set { base.BillDate = value; }
        }

        BillType INewBillResponse.BillType
        {
            get { return base.BillType; }
            set { base.BillType = value; }
        }

        /// <summary>
        /// Forwards the numeric bill identity. Both interfaces map this to the same base field, so
        /// the two views can never disagree.
        /// </summary>
        long INewBillResponse.BillNumberID
        {
            get { return base.BillNumberID; }
            set { base.BillNumberID = value; }
        }
        /// <summary>
        /// IBillIndexAgreeOn declares the same four members as INewBillResponse, and both sets
        /// point at one base member. For example, setting ((INewBillResponse)dto).BillCode = "A1"
        /// makes ((IBillIndexAgreeOn)dto).BillCode return "A1".
        /// </summary>
        string IBillIndexAgreeOn.BillCode
        {
            get { return base.BillCode; }
            set { base.BillCode = value; }
        }

        string IBillIndexAgreeOn.BillDate
        {
            get { return base.BillDate; }
            set { base.BillDate = value; }
        }

        BillType IBillIndexAgreeOn.BillType
        {
            get { return base.BillType; }
            set { base.BillType = value; }
        }

        long IBillIndexAgreeOn.BillNumberID
        {
            get { return base.BillNumberID; }
            set { base.BillNumberID = value; }
        }

        /// <summary>
        /// The maker and reviser pairs forward the id and the display name separately. Updating one
        /// through this interface leaves the other unchanged, so callers set both to keep them
        /// matched.
        /// </summary>
        int IBillIndexAgreeOn.Maker
        {
            get { return base.Maker; }
            set { base.Maker = value; }
        }

        string IBillIndexAgreeOn.MakerName
        {
            get { return base.MakerName; }
            set { base.MakerName = value; }
        }

        int IBillIndexAgreeOn.Reviser
        {
            get { return base.Reviser; }
            set { base.Reviser = value; }
        }

        string IBillIndexAgreeOn.ReviserName
        {
            get { return base.ReviserName; }
            set { base.ReviserName = value; }
        }

        /// <summary>
        /// Non-nullable, unlike PostTime. It returns the base value even if it was never set, which
        /// is DateTime's default unless the base model assigns it.
        /// </summary>
        DateTime IBillIndexAgreeOn.CreateDate
        {
            get { return base.CreateDate; }
            set { base.CreateDate = value; }
        }
    }
}
