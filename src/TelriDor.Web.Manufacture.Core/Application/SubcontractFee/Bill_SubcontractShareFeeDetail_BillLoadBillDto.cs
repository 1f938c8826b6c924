using AutoMapper;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using SqlSugar;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractFee
{
    /// <summary>
    /// 委外费用分摊明细表体返回
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class Bill_SubcontractShareFeeDetail_LoadBillDto :
        TelriDor.Web.Models.Bill.BillBase_DetailsModel,
        IDto,
        IBillDetailsIDAgreeOn<int>,
        IBillUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// 单据类型
        /// 内购入库
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 分摊作业（工序）
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 物料名称全名
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 物料编码全名
        /// </summary>
        public string AUserCode { get; set; }
        /// <summary>
        /// 合计
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 原币合计
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 本次分摊加工费
        /// </summary>
        public decimal ShareProcessingCosts { get; set; }
        /// <summary>
        /// 本次分摊其他费
        /// </summary>
        public decimal ShareOtherFee { get; set; }
        /// <summary>
        /// 本次分摊费用
        /// </summary>
        public decimal ShareFee { get; set; }
        /// <summary>
        /// 原币本次分摊加工费
        /// </summary>
        public decimal NShareProcessingCosts { get; set; }
        /// <summary>
        /// 原币本次分摊其他费
        /// </summary>
        public decimal NShareOtherFee { get; set; }
        /// <summary>
        /// 原币本次分摊费用
        /// </summary>
        public decimal NShareFee { get; set; }
        /// <summary>
        /// 费用类型id
        /// </summary>
        public int FeeType { get; set; }
        /// <summary>
        /// 费用类型
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 结算完成
        /// </summary>
        public bool IsSettle { get; set; }
        /// <summary>
        /// 委外费用分摊
        /// </summary>
        public bool IsShareFee { get; set; }
    }
    /// <summary>
    /// 委外费用分摊单表头表体返回
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class Bill_SubcontractShareFeeIndex_LoadBillDto :
        TelriDor.Web.Models.Bill.BillBase_IndexModel,
        INewBillResponse, IBillIndexAgreeOn
    {
        /// <summary>
        /// 内码
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 部门编码
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 部门全名
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 委外单位
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 委外单位全称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 核算部门
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 核算部门全名
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 仓管员
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 仓管员全名
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门全名
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 费用币别
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 附件
        /// </summary>
        public int WithFile { get; set; } = 0;
        /// <summary>
        /// 超期
        /// </summary>
        public int? AlertDay { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 定稿红冲状态
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 计价比例
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 金额合计
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 原币金额合计
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 结算单价
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 原币结算单价
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 结算物料编码
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 结算物料全称
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 完工总量
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 完工总量
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 初始完工总量
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始完工总量
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 全免退货金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 全免退货金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 表格类型
        /// </summary>
        public int GridType { get; set; }
        /// <summary>
        /// 多核算标识
        /// </summary>
        public int IfMulAccount { get; set; }


        /// <summary>
        /// 表体
        /// </summary>
        public List<Bill_SubcontractShareFeeDetail_LoadBillDto> Details { get; set; }
        /// <summary>
        /// 多核算
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 是否从草稿箱读取
        /// </summary>
        public bool Draft { get; set; } = true;


        /// <summary>
        /// The explicit implementations route the INewBillResponse members to the base index
        /// model's fields. Code using the interface and code using the class therefore read and
        /// write the same storage, and the values cannot drift apart.
        /// </summary>
        string INewBillResponse.BillCode { get => base.BillCode; set => base.BillCode = value; }
        /// <summary>
        /// BillDate is a string on the base model and the interface alike. Any date formatting
        /// happens outside this class.
        /// </summary>
        string INewBillResponse.BillDate { get => base.BillDate; set => base.BillDate = value; }
        /// <summary>
        /// The interface's BillType enum maps to the base model's property. This stays separate
        /// from the int BillType on the detail rows.
        /// </summary>
        TelriDor.Web.Models.BillType INewBillResponse.BillType { get => base.BillType; set => base.BillType = value; }
        /// <summary>
        /// Header key shared with the detail rows through their BillNumberID.
        /// </summary>
        long INewBillResponse.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }



        #region IBillIndexAgreeOn 接口实现

        /// <summary>
        /// IBillIndexAgreeOn repeats the same four members as INewBillResponse, and both forward to
        /// the same base members. Setting one through either interface updates both.
        /// </summary>
        string IBillIndexAgreeOn.BillCode { get => base.BillCode; set => base.BillCode = value; }
        string IBillIndexAgreeOn.BillDate { get => base.BillDate; set => base.BillDate = value; }
        TelriDor.Web.Models.BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }
        long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

        /// <summary>
        /// Maker and Reviser are int user IDs. The material-plan params use a long UserId, so a
        /// user ID copied across must fit into int.
        /// </summary>
        int IBillIndexAgreeOn.Maker { get => base.Maker; set => base.Maker = value; }
        string IBillIndexAgreeOn.MakerName { get => base.MakerName; set => base.MakerName = value; }
        int IBillIndexAgreeOn.Reviser { get => base.Reviser; set => base.Reviser = value; }
        string IBillIndexAgreeOn.ReviserName { get => base.ReviserName; set => base.ReviserName = value; }
        /// <summary>
        /// CreateDate is a non-nullable DateTime, so a header that was never set reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        DateTime IBillIndexAgreeOn.CreateDate { get => base.CreateDate; set => base.CreateDate = value; }

        #endregion


    }

    /// <summary>
    /// Detail row as posted back on save. Unlike the load DTO it has no base class and no
    /// lower-case key attribute. It adds __RowIndex, ACID and ShowOrder and lacks IsSettle and
    /// IsShareFee, so mapping between the two shapes must handle those members by hand.
    /// </summary>
    [Serializable]
    public class SubcontractShareFeeDetail_SaveDto :
        IDto,
        IBillDetailsIDAgreeOn<int>
    {
        /// <summary>
        /// 行Id
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 计算ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// 内购入库
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 自动编号
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 分摊作业（工序）
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 物料名称全名
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 物料编码全名
        /// </summary>
        public string AUserCode { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int ACID { get; set; }
        /// <summary>
        /// 合计
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 原币合计
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 本次分摊加工费
        /// </summary>
        public decimal ShareProcessingCosts { get; set; }
        /// <summary>
        /// 本次分摊其他费
        /// </summary>
        public decimal ShareOtherFee { get; set; }
        /// <summary>
        /// 本次分摊费用
        /// </summary>
        public decimal ShareFee { get; set; }
        /// <summary>
        /// 原币本次分摊加工费
        /// </summary>
        public decimal NShareProcessingCosts { get; set; }
        /// <summary>
        /// 原币本次分摊其他费
        /// </summary>
        public decimal NShareOtherFee { get; set; }
        /// <summary>
        /// 原币本次分摊费用
        /// </summary>
        public decimal NShareFee { get; set; }
        /// <summary>
        /// 费用类型
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 费用类型
        /// </summary>
        public int FeeType { get; set; }
    }

}
