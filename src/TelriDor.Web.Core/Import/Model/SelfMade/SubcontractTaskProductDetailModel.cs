/*
 * Carries one product-grid row of the subcontract variant as plain auto-properties, with an empty
 * constructor and no logic. Its members largely mirror the self-made product row but differ in
 * details a mapper must respect. TaskTime sits with the base fields, ProcedureType is a string
 * rather than an int, the deal fields are the lowercase dealbid and dealbname, and a
 * SubcontractType int takes the place of SelfMadeType. New instances start with GridType "Product"
 * and IsAppendMaterial true, and every other member holds its CLR default until set.
 */
using System;
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Core.Import.Model.SelfMade
{
    /// <summary>
    /// 委外任务书生产单行数据实体类
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class SubcontractTaskProductDetailModel : GridRowDataEntity, TelriDor.Web.CommonModules.Import.Model.IImportBaseModel, IBillDetailsIDAgreeOn, TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale.IExcelUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// Nothing is initialised in the constructor, so CustomAssistantUnits stays null and the
        /// int ids stay 0 until a caller assigns them.
        /// </summary>
        public SubcontractTaskProductDetailModel()
        {
        }
        #region 主键信息

        /// <summary>
        /// 获取或设置当前表单ID信息
        /// </summary>
        public long BillNumberID { get; set; }
        #endregion

        #region 导入校验字段信息

        /// <summary>
        /// 验证错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 单元格 ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 结果
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 行ID
        /// </summary>
        public int RowId { get; set; }
        #endregion

        #region 1：基础信息
        //单位
        public string MUnitInfo {get;set;}
        //客户代码
        public string CustomerCode {get;set;}
        //辅助单位列表
        public IList<Assistant> CustomAssistantUnits { get; set; }
        /// <summary>
        /// MunitCode has a lowercase u and is a different property from MUnitInfo and MUnit.
        /// </summary>
        public string MunitCode { get; set; }

        //生产部门
        public string PBuserCode {get;set;}
        /// <summary>
        /// PBuserCodeId defaults to 0, and the code, id, name, standard and type strings are stored
        /// independently.
        /// </summary>
        public int PBuserCodeId {get;set;}
        public string PBfullname {get;set;}
        public string PBstandard {get;set;}
        public string PBtype { get; set; }

        //开工日期
        public string StartDate {get;set;}
        //完工日期
        public string EndDate {get;set;}
        //加工时间
        public decimal TaskTime {get;set;}
        //货品编号
        public string GoodsNumber {get;set;}
        #endregion

        #region 委外信息
        /// <summary>
        /// DealBInfo, BTypeInfo, DealTypeInfo and WTypeInfo are texts held apart from their int ids
        /// and names, which default to 0 and null.
        /// </summary>
        public string PTypeInfo {get;set;}
        public string DealBInfo { get; set; }
        public string BTypeInfo { get; set; }
        public int clientbid {get;set;}
        public string clientbfullname {get;set;}
        /// <summary>
        /// DealTypeInfo has no counterpart in the self-made product row, which has EtypeInfo, EID
        /// and EFullName instead, none of which appear here.
        /// </summary>
        public string DealTypeInfo {get;set;}
        public int dealbid { get; set; }
        public string dealbname { get; set; }
        public string WTypeInfo {get;set;}
        public int WID {get;set;}
        public string WFullName { get; set; }
        /// <summary>
        /// ProcedureType is a string here, so any text is accepted. Assigning it from the self-made
        /// row's int ProcedureType needs a conversion.
        /// </summary>
        public string ProcedureType {get;set;}
        #endregion
        /// <summary>
        /// RelativeProductRowID sits outside any region and reads 0 until it is assigned.
        /// </summary>
        public int RelativeProductRowID { get; set; }

        #region 工序框

        ///工序编号
        public string ItemInfo { get; set; }

        ///价格来源
        public decimal? PriceInfo { get; set; }

        ///工序状态
        public string State { get; set; }
        #endregion

        #region 工厂框
        ///委外类型
        public int SubcontractType {get;set;}
        /// <summary>
        /// The type text keeps the name SelfMadeTypeInfo even though it sits beside
        /// SubcontractType. The two are independent, and neither updates the other.
        /// </summary>
        public string SelfMadeTypeInfo {get;set;}
        public bool IsPQType {get;set;}
        public string PQTypeInfo {get;set;}
        public int PQType {get;set;}
        /// <summary>
        /// PQRatio is text, so no numeric parsing or range check happens on assignment.
        /// </summary>
        public string PQRatio { get; set; }
        #endregion

        #region  自定义框
        #region 第七行自定义结束
        ///自定义26
        public string Ud26 { get; set; }

        ///自定义27
        public string Ud27 { get; set; }

        ///自定义28
        public string Ud28 { get; set; }

        ///自定义29
        public string Ud29 { get; set; }

        ///自定义30
        public string Ud30 { get; set; }

        ///自定义31
        public string Ud31 { get; set; }

        ///自定义32
        public string Ud32 { get; set; }

        #endregion

        #region 第六行自定义结束
        ///自定义01
        public string Ud1 { get; set; }


        ///自定义02
        public string Ud2 { get; set; }

        ///自定义03
        public string Ud3 { get; set; }

        ///自定义04
        public string Ud4 { get; set; }

        ///自定义05
        public string Ud5 { get; set; }

        ///自定义06
        public string Ud6 { get; set; }

        ///自定义07
        public string Ud7 { get; set; }

        ///自定义08
        public string Ud8 { get; set; }

        ///自定义09
        public string Ud9 { get; set; }

        ///自定义10
        public string Ud10 { get; set; }

        ///自定义11
        public string Ud11 { get; set; }

        ///自定义12
        public string Ud12 { get; set; }

        ///自定义13
        public string Ud13 { get; set; }

        ///自定义14
        public string Ud14 { get; set; }

        ///自定义15
        public string Ud15 { get; set; }

        ///自定义16
        public string Ud16 { get; set; }

        ///自定义17
        public string Ud17 { get; set; }

        ///自定义18
        public string Ud18 { get; set; }

        ///自定义19
        public string Ud19 { get; set; }

        ///自定义20
        public string Ud20 { get; set; }

        ///自定义21
        public string Ud21 { get; set; }

        ///自定义22
        public string Ud22 { get; set; }

        ///自定义23
        public string Ud23 { get; set; }

        ///自定义24
        public string Ud24 { get; set; }

        ///自定义25
        public string Ud25 { get; set; }
        #endregion

        #endregion

        #region 生产单业务需要的字段
        /// <summary>
        /// IsBaseUnitID defaults to false. The unit strings are not converted or cross-checked in
        /// this class.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        public string MUnit { get; set; }
        public string Unit { get; set; }
        public string MUnitMsg { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }

        /// <summary>
        /// ItemTypeID and ItemID start at 0 and are separate from the ItemInfo text.
        /// </summary>
        public int ItemTypeID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }

        public string Remarks { get; set; }

        public int PID { get; set; }
        public int CostingMethod { get; set; }

        public string UserCode { get; set; }
        public string FullName { get; set; }

        public bool IsService { get; set; }

        /// <summary>
        /// ReferCostPrice reads 0 when unset, while the nullable GoodsCostPrice and CostPrice stay
        /// null, so a missing price stays distinct from a zero price.
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        public decimal? GoodsCostPrice { get; set; }
        public decimal? CostPrice { get; set; }

        /// <summary>
        /// This initializer repeats the bool default and has no run-time effect.
        /// </summary>
        public bool IfUseGoodsNum { get; set; } = false;

        //方向：入出库方向(-1为出库，1为入库)
        public int InOrOut { get; set; }
        #endregion

        #region 委外单自定义字段

        /// <summary>
        /// The slot types match the other row classes: 26 to 31 are nullable ints, 32 and 1 to 15
        /// are strings, and 16 to 25 are nullable decimals.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }
        public string BillDIY_Ud1 { get; set; }
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }
        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }
        public string BillDIY_Ud6 { get; set; }
        public string BillDIY_Ud7 { get; set; }
        public string BillDIY_Ud8 { get; set; }
        public string BillDIY_Ud9 { get; set; }
        public string BillDIY_Ud10 { get; set; }
        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }
        public decimal? BillDIY_Ud16 { get; set; }
        public decimal? BillDIY_Ud17 { get; set; }
        public decimal? BillDIY_Ud18 { get; set; }
        public decimal? BillDIY_Ud19 { get; set; }
        public decimal? BillDIY_Ud20 { get; set; }
        public decimal? BillDIY_Ud21 { get; set; }
        public decimal? BillDIY_Ud22 { get; set; }
        public decimal? BillDIY_Ud23 { get; set; }
        public decimal? BillDIY_Ud24 { get; set; }
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// Fullname strings exist only for suffixes 26 to 31.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        #endregion

        /// <summary>
        /// GridType starts as "Product", the same value the self-made product row uses, so this
        /// value alone does not tell the two product row classes apart.
        /// </summary>
        public string GridType { get; set; } = "Product";
        /// <summary>
        /// New rows start with IsAppendMaterial set to true until a caller clears it.
        /// </summary>
        public bool IsAppendMaterial { get; set; } = true;
    }
}
