using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    #region 明细实体

    /// <summary>
    /// SubcontractTaskBill_LoadBillDto委外加工实体（用来返回数据的实体）
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractTaskBill_LoadBillDto
         : IBillDetailsMQtyPropertyAgreeOn
         , IBillDetailsIDAgreeOn
         , IBillUserDefineDetailsAgreeOn
         , IBillUserDefineAgreeOn
    {
        /// <summary>
        /// 单据状态编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据编号ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary> 
        public int SID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 库位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 物料的类型
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 计量单位名称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 需求计划
        /// </summary>
        public decimal MaterialQty { get; set; }

        /// <summary>
        /// 委外退料（数量）
        /// </summary>
        public decimal MaterialBackQty { get; set; }

        /// <summary>
        /// 消耗计划
        /// </summary>
        public decimal UseQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 基本单位名称
        /// </summary>
        public string MUidName { get; set; }

        /// <summary>
        /// true不要浮动单位(FloatUID == UID)
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动单位名称（生产、完工汇报会使用那个）
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 浮动单位转换率(和MRP库存用基本单位)
        /// </summary>
        public double FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动数量（生产、完工汇报会使用那个）
        /// </summary>
        public double FloatQty { get; set; }

        /// <summary>
        /// 相关产品行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <see cref="IBillDetailsMQtyPropertyAgreeOn.MQty"/>
        public decimal MQty { get; set; }

        /// <see cref="IBillDetailsMQtyPropertyAgreeOn.MUnit"/>
        public string MUnit { get; set; }

        /// <see cref="IBillDetailsMQtyPropertyAgreeOn.MUnitCode"/>
        public string MUnitCode { get; set; }

        /// <see cref="IBillDetailsMQtyPropertyAgreeOn.MUnitRate"/>
        public decimal MUnitRate { get; set; }

        /// <see cref="IBillDetailsMQtyPropertyAgreeOn.Qty"/>
        public decimal Qty { get; set; }

        /// <summary>
        /// 自制类型
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// 物料领用方式
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// 暂未使用
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 是否入库参照
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// 领料参照（使用中）
        /// </summary>
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// 已参照需求计划
        /// </summary>
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// 已参照委外退料
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }

        /// <summary>
        /// 委外类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        /// 引用来源单据号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 引用来源类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 引用来源ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 成品编号
        /// </summary>
        public string Pusercode { get; set; }

        /// <summary>
        /// 成品名称
        /// </summary>
        public string Pfullname { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 货品批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// BOM换算率
        /// </summary>
        public decimal BomRefRate { get; set; }

        /// <summary>
        /// BOM需求数量
        /// </summary>
        public decimal BomRefQty { get; set; }

        /// <summary>
        /// 出入库类型（入库/出库）0
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// 自定义2
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        /// <summary>
        /// 自定义3
        /// </summary>
        public string BillDIY_Ud2 { get; set; }

        /// <summary>
        /// 自定义4
        /// </summary>
        public string BillDIY_Ud3 { get; set; }

        /// <summary>
        /// 自定义5
        /// </summary>
        public string BillDIY_Ud4 { get; set; }

        /// <summary>
        /// 自定义6
        /// </summary>
        public string BillDIY_Ud5 { get; set; }

        /// <summary>
        /// 自定义7
        /// </summary>
        public string BillDIY_Ud6 { get; set; }

        /// <summary>
        /// 自定义8
        /// </summary>
        public string BillDIY_Ud7 { get; set; }

        /// <summary>
        /// 自定义9
        /// </summary>
        public string BillDIY_Ud8 { get; set; }

        /// <summary>
        /// 自定义10
        /// </summary>
        public string BillDIY_Ud9 { get; set; }

        /// <summary>
        /// 自定义11
        /// </summary>
        public string BillDIY_Ud10 { get; set; }

        /// <summary>
        /// 自定义12
        /// </summary>
        public string BillDIY_Ud11 { get; set; }

        /// <summary>
        /// 自定义13
        /// </summary>
        public string BillDIY_Ud12 { get; set; }

        /// <summary>
        /// 自定义14
        /// </summary>
        public string BillDIY_Ud13 { get; set; }

        /// <summary>
        /// 自定义15
        /// </summary>
        public string BillDIY_Ud14 { get; set; }

        /// <summary>
        /// 自定义16
        /// </summary>
        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// 自定义17
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }

        /// <summary>
        /// 自定义18
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }

        /// <summary>
        /// 自定义19
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }

        /// <summary>
        /// 自定义20
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }

        /// <summary>
        /// 自定义21
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }

        /// <summary>
        /// 自定义22
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }

        /// <summary>
        /// 自定义23
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }

        /// <summary>
        /// 自定义24
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }

        /// <summary>
        /// 自定义25
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }

        /// <summary>
        /// 自定义26
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// 自定义27
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        /// <summary>
        /// 自定义28
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }

        /// <summary>
        /// 自定义29
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }

        /// <summary>
        /// 自定义30
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }

        /// <summary>
        /// 自定义31
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }

        /// <summary>
        /// 自定义32
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// 自定义33
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// 自定义十六全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        /// <summary>
        /// 自定义十七全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }

        /// <summary>
        /// 自定义十八全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }

        /// <summary>
        /// 自定义十九全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }

        /// <summary>
        /// 自定义二十全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }

        /// <summary>
        /// 自定义二十一全称(自定义选择器，数据来自IBaseSelectorRepository)
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// 商品成本方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 是否启用序列号管理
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
        /// 启用货号批号管理
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 物料中自制商品的类型
        /// </summary>
        public int ItemTypeid { get; set; }
    }
    #endregion
}
