/*
 * Shapes a saved member credits exchange bill for the client. CreateMapFrom(true, ...) fills each
 * class from its output entity, and both classes carry EntityClass(LowerCaseKey = true). Unlike
 * the input DTO, most ids, amounts and flags here are not nullable, so fields that are never
 * assigned hold 0, false or DateTime.MinValue instead of null. The header class carries the detail
 * rows, the multi-account rows, the modify-audit state and the user-defined fields.
 * VipCreditsExchangeBillOutputDetail holds per-row names, units, cost and serial fields and
 * implements IBillSerialEntityAgreeOn.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using AutoMapper;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Domain;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos
{
    /// <summary>
    /// Builds the header from VipCreditsExchangeBillOutputEntity on top of the members inherited
    /// from BillBase_IndexModel.
    /// </summary>
    [CreateMapFrom(true, typeof(VipCreditsExchangeBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class VipCreditsExchangeBillOutput : BillBase_IndexModel
    {
        public int SID { get; set; }
        public int KID { get; set; }
        public int WithFile { get; set; }
        /// <summary>
        /// Holds 9999 rather than null unless a value is assigned.
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
        public int EID { get; set; }
        public int DID { get; set; }

        public int BID { get; set; }
        public int DealBID { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }

        public int ARAPACID { get; set; }
        public int Atid { get; set; }


        /// <summary> 多帐户--账户集合(商贸）
        /// <para> 由于需要根据ReType（明细、合计行标识）判断，所以返回实体参数不指定参数名称CountType。</para>
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }


        /// <summary>
        /// VipId is a plain int here, so a bill with no member reads as 0, where the input type
        /// would give null.
        /// </summary>
        public int VipId { get; set; }
        public string VipCardNo { get; set; }
        public bool Draft { get; set; }
        public int ModifyAuditBill { get; set; }

        public int CheckIndex { get; set; }  //单据状态索引：0 未审 1 已审
        /// <summary>
        /// Holds -999 unless assigned, the same starting value as the input DTO.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public string RedReason { get; set; }
        public int WriteOff { get; set; }   //核销标识  0 未核销  1 已核销  最近一次已核销，取消核销后 也为0

        public int Poster { get; set; }  //过账人
        public int RedWord { get; set; }  //红冲红字标识   1 表示原始单  2 表示红字 4 蓝字
        public DateTime WriteOffDate { get; set; }
        public DateTime CheckTime { get; set; }   //审核时间
        public DateTime PostTime { get; set; }    //过账时间
        public int IfAudit { get; set; }
        public int Period { get; set; }
        public string SFullName { get; set; }
        public string DealbName { get; set; }
        public string DFullName { get; set; }
        public string BFullName { get; set; }
        public string EFullName { get; set; }
        public string KFullName { get; set; }
        public string FullName { get; set; }
        public string PosterName { get; set; }
        public string AuditorName { get; set; }
        /// <summary>
        /// Header total of the bill as a plain decimal, 0 when not assigned.
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// Modify-audit state of the header, carried as its own object.
        /// </summary>
        public ModifyAuditBillIndexState BillIndexState { get; set; }

        /// <summary>
        /// Detail rows, each built from VipCreditsExchangeBillOutputDetailEntity.
        /// </summary>
        public List<VipCreditsExchangeBillOutputDetail> Details { get; set; }

        /// <summary>
        /// 单据自定义项
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// Builds each detail row from VipCreditsExchangeBillOutputDetailEntity on top of the members
    /// inherited from BillBase_DetailsModel.
    /// </summary>
    [CreateMapFrom(true, typeof(VipCreditsExchangeBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class VipCreditsExchangeBillOutputDetail : BillBase_DetailsModel, IBillSerialEntityAgreeOn
    {
        public string CustomerCode { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, unlike the other strings in this class.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public bool IsService { get; set; }
        
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }

        /// <summary>
        /// ItemId, ItemTypeID and ItemName are returned together, while the input row sends only
        /// ItemId.
        /// </summary>
        public int ItemId { get; set; }
        public int ItemTypeID { get; set; }
        public string ItemName { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// A plain int, so a row without a unit reads as 0 rather than null.
        /// </summary>
        public int UID { get; set; } //UnitID
        public string Unit { get; set; }
        //浮动换算单位
        public int FloatUID { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        /// <summary>浮动换算率后的数量</summary>
        public decimal FloatQty { get; set; }
        /// <summary>浮动换算单位换算基本单位的比率</summary>
        public decimal FloatUnitRate { get; set; }


        /// <summary>是否自定义成本价</summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>自定义成本单价</summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// Non-nullable counterparts of the input's GoodsCostPrice and GoodsCostOrder, so both read
        /// 0 when not assigned.
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// 序列号类型,即不含序列号、只含序列号、必须全扫描类型
        /// <see cref="BillSerialEnum"/>
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// Each row has its own RedWord and, below, its own Draft flag, alongside the header's.
        /// </summary>
        public int RedWord { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public bool Draft { get; set; }
        public bool IfUseGoodsNum { get; set; }
        /// <summary>期初单时，虚拟库存数量</summary>
        public decimal? VirtualstockQty { get; internal set; }

        /// <summary>拼音编号,自动保存使用+</summary>
        public int PBUsercodeID { get; set; } = 0;
        /// <summary>
        /// Unlike PBUsercodeID, which starts at 0, these PB strings have no initializer and stay
        /// null unless assigned.
        /// </summary>
        public string PBUsercode { get; set; }
        public string PBFullname { get; set; }
        public string PBType { get; set; }
        public string PBStandard { get; set; }
    }
}
