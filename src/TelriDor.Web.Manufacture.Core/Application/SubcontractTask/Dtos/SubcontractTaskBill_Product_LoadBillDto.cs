using AutoMapper;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos
{
    /// <summary>
    /// Product row of an outsourcing task as loaded into a bill. The agreement interfaces let
    /// shared bill code handle IDs, quantities, product fields and custom fields without knowing
    /// this type. The EntityClass attribute asks the Galbenia Ajax layer for lower-case keys, so
    /// client scripts must read these members by their lower-cased names. Renaming a property
    /// changes the key the client sees.
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractTaskBill_Product_LoadBillDto :
   IDto,
   IBillDetailsIDAgreeOn<int>,
   IBillDetailsFloatQtyPropertyAgreeOn,
   IBillDetailsQtyPropertyAgreeOn,
   IPtypeEntityAgreeOn_Int,
   IPtypeEntityBaseAgreeOn<int>,
   IPtypePropertyAgreeOn,
   IBillUserDefineDetailsAgreeOn,
   IBillUserDefineAgreeOn,
   IBillUserDefineStringAgreeOn,
   IBillUserDefineNumberAgreeOn,
   IBillUserDefineBaseSelectorAgreeOn
    {
        /// <summary>
        /// Together with BillType and ID this places the row in its bill. BillNumberID is a long,
        /// while the row ID and the source detail ID are int, so values must not be swapped between
        /// them.
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// Stored as a plain int rather than the BillType enum used on bill headers. Any conversion
        /// between the two happens outside this class.
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// Row ID. It is the int key exposed through IBillDetailsIDAgreeOn&lt;int&gt;.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 委外仓库
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// Display name kept beside SID so the row can render without a lookup. It is set
        /// independently and is not kept in step with SID here.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// PID, FullName and UserCode carry the product identity handed to the product agreement
        /// interfaces. BID, UPPID and ItemID are separate product-like IDs, so it matters which one
        /// a caller reads.
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// Display copy only. Nothing here ties it to PID after either one is changed.
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Product code shown to users. It is not the key; PID is.
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 如果有关联工序，那么此为产品内码；反之，则为产品内码
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 受托单位
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// Numeric key of the contracted party. DealBName and DealBFullname are both plain strings
        /// beside it and nothing here makes them agree.
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// Code of the contracted party, shown next to DealBName.
        /// </summary>
        public string DealBUserCode { get; set; }
        /// <summary>
        /// 上级外协任务单号
        /// </summary>
        public string SubcontractNo { get; set; }
        /// <summary>
        /// 外协产品内码
        /// </summary>
        public int UPPID { get; set; }
        /// <summary>
        /// Display name of the UPPID product.
        /// </summary>
        public string UPPFullName { get; set; }
        /// <summary>
        /// Code of the UPPID product.
        /// </summary>
        public string UPPUserCode { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 原明细产品单位CODE
        /// </summary>
        public string MUnitCode { get; set; }

        /// <summary>
        /// 原明细产品工单数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 原明细产品单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 是否序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 是否经常用于为物流
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 成本方法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 生产产品ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 生产产品存货类别ID
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 生产产品名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 外协数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 数量单位ID
        /// </summary>
        public int UID { get; set; }


        /// <summary>
        /// 数量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 外协部门
        /// </summary>
        public int ClientBID { get; set; }

        /// <summary>
        /// 外协部门名
        /// </summary>
        public string ClientBFullname { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 备注 
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 关联主单工单ID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 关联主单工单类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 关联主单工单明细ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 关联外协工单
        /// </summary>
        public string TaskBillCode { get; set; }


        /// <summary>
        /// 关联订单
        /// </summary>
        public string OrderBillCode { get; set; }
        /// <summary>
        /// The bill number ID is held as a string here, unlike the long BillNumberID. A parse is
        /// needed before comparing it with numeric IDs. Its lower-case first letter also changes
        /// its JSON key only if the Galbenia layer keeps case, which lower-case keys do not, so it
        /// reads as "orderbillnumberid" either way.
        /// </summary>
        public string orderBillNumberId { get; set; }

        /// <summary>
        /// 关联生产计划单
        /// </summary>
        public string PlanBillCode { get; set; }
        /// <summary>
        /// Also a string ID, for the same reason as orderBillNumberId. A missing plan arrives as
        /// null or empty, not as zero.
        /// </summary>
        public string PlanBillNumberId { get; set; }

        /// <summary>
        /// 外协物料仓库
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 外协物料仓库
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 产品仓库
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 产品仓库
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 加工时间
        /// </summary>
        public decimal TaskTime { get; set; }


        /// <summary>
        /// 完成数量 ReachQty
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 完成数量 ReachQty
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 返制件数量（包括合格品+缺陷品）
        /// QPQty
        /// </summary>
        public decimal QPQty { get; set; }


        /// <summary>
        /// 返制件数量（包括合格品+缺陷品）
        /// QPQty
        /// </summary>
        public decimal QPFloatQty { get; set; }
        /// <summary>
        /// 返合格品数量
        /// DPQty
        /// </summary>
        public decimal DPQty { get; set; }

        /// <summary>
        /// 返合格品数量
        /// DPQty
        /// </summary>
        public decimal DPFloatQty { get; set; }
        /// <summary>
        /// 返废品数量
        /// DefectQty
        /// </summary>
        public decimal TrashQty { get; set; }

        /// <summary>
        /// TrashFloatQty
        /// </summary>
        public decimal TrashFloatQty { get; set; }
        /// <summary>
        /// 产品入库数量
        /// </summary>
        public decimal InStockQty { get; set; }

        /// <summary>
        /// 废品入库数量
        /// WasteStockInQty
        /// </summary>
        public decimal TrashInStockQty { get; set; }

        //退货。
        /// <summary>
        /// 返制件数量（包括合格品+缺陷品）
        /// QPQty
        /// </summary>
        public decimal BackQPQty { get; set; }

        /// <summary>
        /// 返制件数量（包括合格品+缺陷品）
        /// BackQPFloatQty
        /// </summary>
        public decimal BackQPFloatQty { get; set; }
        /// <summary>
        /// 返合格品数量
        /// BackDPQty
        /// </summary>
        public decimal BackDPQty { get; set; }

        /// <summary>
        /// 返合格品数量
        /// BackDPFloatQty
        /// </summary>
        public decimal BackDPFloatQty { get; set; }
        /// <summary>
        /// 返废品数量
        /// DefectQty
        /// </summary>
        public decimal BackTrashQty { get; set; }

        /// <summary>
        /// 返废品数量
        /// BackTrashFloatQty
        /// </summary>
        public decimal BackTrashFloatQty { get; set; }

        /// <summary>
        /// 返合格品数量
        /// RedoDPQty
        /// </summary>
        public decimal RedoDPQty { get; set; }

        /// <summary>
        /// 返合格品数量
        /// RedoDPFloatQty
        /// </summary>
        public decimal RedoDPFloatQty { get; set; }
        /// <summary>
        /// 返废品数量
        /// RedoTrashQty
        /// </summary>
        public decimal RedoTrashQty { get; set; }

        /// <summary>
        /// 返废品数量
        /// RedoTrashFloatQty
        /// </summary>
        public decimal RedoTrashFloatQty { get; set; }
        /// <summary>
        /// 是否委外接收
        /// IsSendingIn
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// 计价单位 是否参照计价基础单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 参照单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 计价单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 参照计价 单位换算比例
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 参照单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 关联BOM产品分录
        /// </summary>
        public int RelativeProductRowID { get; set; }



        /// <summary>
        /// 是否生成收货单
        /// </summary>
        public bool IsReceiveRefer { get; set; }


        /// <summary>
        /// 外协发料
        /// </summary>
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// 外协退料
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 原币单价
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 未税金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 原币未税金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 折后未税金额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 含税原币单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 原币税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 原币含税金额
        /// </summary>
        public decimal NTaxTotal { get; set; }
        /// <summary>
        /// 物料数量
        /// </summary>
        public decimal MaterialQty { get; set; }
        /// <summary>
        /// 物料参考单位数量
        /// </summary>
        public decimal MaterialFloatQty { get; set; }
        /// <summary>
        /// 物料退回数量
        /// </summary>
        public decimal MaterialBackQty { get; set; }
        /// <summary>
        /// 本次外协对象（受托单位）
        /// </summary>

        public string DealBFullname { get; set; }

        /// <summary>
        /// 外协单类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        /// 货品编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 原外协任务数量
        /// </summary>
        public decimal? AccountQty { get; set; }

        /// <summary>
        /// BOM类型
        /// </summary>
        public int BomType { get; set; }

        /// <summary>
        /// 最后一道工序的完工类型
        /// </summary>
        public int FinishType { get; set; }

        /// <summary>
        /// 价格分配来源 0 手工,1采购/外协订单 ，2 工序单价，3 工时工价
        /// </summary>
        public string PriceSource { get; set; }


        /// <summary>
        /// 停用
        /// </summary>
        public bool IsStop { get; set; }

        //客检
        /// <summary>
        /// 是否客户检验
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 客户检验比例
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 送检数量
        /// </summary>
        public decimal PQReachQty { get; set; }
        /// <summary>
        /// 送检数量
        /// </summary>
        public decimal PQReachFloatQty { get; set; }
        /// <summary>
        /// 已检验数量
        /// </summary>
        public decimal QCReachQty { get; set; }
        /// <summary>
        /// 已检验数量
        /// </summary>
        public decimal QCReachFloatQty { get; set; }
        /// <summary>
        /// 合格品数量
        /// </summary>
        public decimal PQQualifiedQty { get; set; }
        /// <summary>
        /// 合格品数量
        /// </summary>
        public decimal PQQualifiedFloatQty { get; set; }
        /// <summary>
        /// 让步品数量
        /// </summary>
        public decimal PQConcessionQty { get; set; }
        /// <summary>
        /// 让步品数量
        /// </summary>
        public decimal PQConcessionFloatQty { get; set; }
        /// <summary>
        /// 不合格品数量
        /// </summary>
        public decimal PQRejectQty { get; set; }
        /// <summary>
        /// 不合格品数量
        /// </summary>
        public decimal PQRejectFloatQty { get; set; }
        /// <summary>
        /// 关联生成送检单
        /// </summary>
        public bool IsPQBillRefer { get; set; }
        /// <summary>
        /// 送检完成
        /// </summary>
        public bool IsPQDone { get; set; }
        /// <summary>
        /// 检验完成
        /// </summary>
        public bool IsQCDone { get; set; }
        /// <summary>
        /// 是否有计划
        /// </summary>
        public bool IsMrp { get; set; }

        /// <summary>
        /// 进出类型
        /// 0进 1出
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// 自定义字段1
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        /// <summary>
        /// 自定义字段2
        /// </summary>
        public string BillDIY_Ud2 { get; set; }

        /// <summary>
        /// 自定义字段3
        /// </summary>
        public string BillDIY_Ud3 { get; set; }

        /// <summary>
        /// 自定义字段4
        /// </summary>
        public string BillDIY_Ud4 { get; set; }

        /// <summary>
        /// 自定义字段5
        /// </summary>
        public string BillDIY_Ud5 { get; set; }

        /// <summary>
        /// 自定义字段6
        /// </summary>
        public string BillDIY_Ud6 { get; set; }

        /// <summary>
        /// 自定义字段7
        /// </summary>
        public string BillDIY_Ud7 { get; set; }

        /// <summary>
        /// 自定义字段8
        /// </summary>
        public string BillDIY_Ud8 { get; set; }

        /// <summary>
        /// 自定义字段9
        /// </summary>
        public string BillDIY_Ud9 { get; set; }

        /// <summary>
        /// 自定义字段10
        /// </summary>
        public string BillDIY_Ud10 { get; set; }

        /// <summary>
        /// 自定义字段11
        /// </summary>
        public string BillDIY_Ud11 { get; set; }

        /// <summary>
        /// 自定义字段12
        /// </summary>
        public string BillDIY_Ud12 { get; set; }

        /// <summary>
        /// 自定义字段13
        /// </summary>
        public string BillDIY_Ud13 { get; set; }

        /// <summary>
        /// 自定义字段14
        /// </summary>
        public string BillDIY_Ud14 { get; set; }

        /// <summary>
        /// 自定义字段15
        /// </summary>
        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// 自定义字段16
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }

        /// <summary>
        /// 自定义字段17
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }

        /// <summary>
        /// 自定义字段18
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }

        /// <summary>
        /// 自定义字段19
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }

        /// <summary>
        /// 自定义字段20
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }

        /// <summary>
        /// 自定义字段21
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }

        /// <summary>
        /// 自定义字段22
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }

        /// <summary>
        /// 自定义字段23
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }

        /// <summary>
        /// 自定义字段24
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }

        /// <summary>
        /// 自定义字段25
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// 自定义字段26
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 自定义字段27
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 自定义字段28
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 自定义字段29
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 自定义字段30
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 自定义字段31
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// 自定义字段32
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// 自定义字段26
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 自定义字段27
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 自定义字段28
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 自定义字段29
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 自定义字段30
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// 自定义字段31
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// 是否产品行
        /// </summary>
        public bool IsProduct { get; set; } = true;
    }
}
