/*
 * Carries one material-grid row as plain auto-properties, with no behaviour beyond an empty
 * constructor and default values. Two parallel sets of fields sit side by side: the unprefixed
 * ones (MUnitInfo, GoodsNumber, Remarks, Ud1 to Ud32) and the W-prefixed ones (WMUnitInfo,
 * WGoodsNumber, WRemarks, WUd1 to WUd32). Nothing here copies or checks values between the two
 * sets. Every new instance has GridType "Material", which sets it apart from the two product row
 * classes that start with "Product". The static DetailInOrOut is shared by the whole type rather
 * than stored per row.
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
    /// 委外任务书材料行数据实体类
    /// </summary>
    [Serializable]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class SubcontractTaskMaterialDetailModel : GridRowDataEntity, TelriDor.Web.CommonModules.Import.Model.IImportBaseModel, IBillDetailsIDAgreeOn, TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale.IExcelUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// The empty constructor leaves CustomAssistantUnits null and every int id at 0. Only
        /// GridType and the static DetailInOrOut get non-default values, both from initializers.
        /// </summary>
        public SubcontractTaskMaterialDetailModel()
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
        public string MUnitInfo { get; set; }
        //材料单位
        public string WMUnitInfo {get;set;}
        //客户代码
        public string CustomerCode { get; set; }
        //辅助单位列表
        public IList<Assistant> CustomAssistantUnits { get; set; }
        //工序代码
        public string ProcedureInfo { get; set; }
        /// <summary>
        /// ProcedureID defaults to 0. It is not derived from the ProcedureInfo text above and is
        /// not kept in step with ProcedureName.
        /// </summary>
        public int ProcedureID { get; set; }
        public string ProcedureName { get; set; }
        /// <summary>
        /// MunitCode uses a lowercase u, unlike MUnitInfo, MUnit and WMUnitInfo. Member names are
        /// case-sensitive, so it is a separate property.
        /// </summary>
        public string MunitCode { get; set; }

        //生产部门
        public string PBuserCode { get; set; }
        /// <summary>
        /// Unlike the product rows, this class has no PBfullname, PBstandard or PBtype, only the
        /// code text and its int id.
        /// </summary>
        public int PBuserCodeId { get; set; }
        //生产日期
        public string ProduceDate {get;set;}
        //保质期至
        public string ValidDate { get; set; }
        //要求到货日期
        public string ReachDate { get; set; }
        //货品编号
        public string GoodsNumber { get; set; }
        /// <summary>
        /// WGoodsNumber is a separate string from GoodsNumber. A row may carry both, and neither is
        /// filled from the other.
        /// </summary>
        public string WGoodsNumber {get;set;}
        #endregion

        #region 供应商
        /// <summary>
        /// pusercode and pfullname have lowercase names and are held apart from the PTypeInfo and
        /// WPTypeInfo texts. All of them are strings and stay null until assigned.
        /// </summary>
        public string PTypeInfo { get; set; }
        public string pusercode { get; set; }
        public string pfullname { get; set; }
        public string WPTypeInfo { get; set; }
        /// <summary>
        /// KTypeInfo and CargoInfo are text. Their numeric and name counterparts, KID, KFullName,
        /// CargoID and CargoFullName, are declared further down and are not filled from these.
        /// </summary>
        public string KTypeInfo { get; set; }
        public string CargoInfo { get; set; }
        /// <summary>
        /// WItemInfo is the only item text in this class. ItemTypeID, ItemID and ItemName below are
        /// separate and start at 0 or null.
        /// </summary>
        public string WItemInfo { get; set; }

        ///价格来源
        public decimal? PriceInfo { get; set; }

        ///领料数量
        public decimal WMQty { get; set; }

        ///投料倍数
        public decimal BomrefQty { get; set; }

        ///任务单行号
        public int RelativeProductRowID { get; set; }

        ///状态
        public string State { get; set; }
        #endregion

        #region  第五行自定义
        /// <summary>
        /// WUd26 to WUd32 are all strings, unlike the typed BillDIY slots, so any text is accepted
        /// and nothing is parsed.
        /// </summary>
        public string WUd26 { get; set; }
        public string WUd27 { get; set; }
        public string WUd28 { get; set; }
        public string WUd29 { get; set; }
        public string WUd30 { get; set; }
        public string WUd31 { get; set; }
        public string WUd32 { get; set; }
        #endregion

        #region  第四行自定义
        /// <summary>
        /// WUd1 to WUd25 are plain text as well. They are independent of the Ud1 to Ud25 declared
        /// near the end of the class.
        /// </summary>
        public string WUd1 { get; set; }
        public string WUd2 { get; set; }
        public string WUd3 { get; set; }
        public string WUd4 { get; set; }
        public string WUd5 { get; set; }
        public string WUd6 { get; set; }
        public string WUd7 { get; set; }
        public string WUd8 { get; set; }
        public string WUd9 { get; set; }
        public string WUd10 { get; set; }
        public string WUd11 { get; set; }
        public string WUd12 { get; set; }
        public string WUd13 { get; set; }
        public string WUd14 { get; set; }
        public string WUd15 { get; set; }
        public string WUd16 { get; set; }
        public string WUd17 { get; set; }
        public string WUd18 { get; set; }
        public string WUd19 { get; set; }
        public string WUd20 { get; set; }
        public string WUd21 { get; set; }
        public string WUd22 { get; set; }
        public string WUd23 { get; set; }
        public string WUd24 { get; set; }
        public string WUd25 { get; set; }
        #endregion

        /// <summary>
        /// PriceSource is a string, while PriceInfo is a nullable decimal. They are separate
        /// members, and neither is derived from the other.
        /// </summary>
        public string PriceSource { get; set; }
        #region 生产单业务需要的字段

        /// <summary>
        /// The unit fields are text except the IsBaseUnitID flag, which defaults to false. No unit
        /// conversion happens in this class.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        public string MUnit { get; set; }
        public string Unit { get; set; }
        public string MUnitMsg { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        /// <summary>
        /// CargoID reads 0 until it is set, which in this class looks the same as an explicit 0.
        /// </summary>
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }

        public int ItemTypeID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }

        /// <summary>
        /// KID and KFullName are kept apart from KTypeInfo. In the same way, WRemarks and Remarks
        /// are two independent strings.
        /// </summary>
        public int KID { get; set; }
        public string KFullName { get; set; }
        public string WRemarks { get; set; }
        public string Remarks { get; set; }

        /// <summary>
        /// PID and CostingMethod are plain ints that default to 0, and the class gives them no
        /// allowed range.
        /// </summary>
        public int PID { get; set; }
        public int CostingMethod { get; set; }

        public string UserCode { get; set; }
        public string FullName { get; set; }

        public bool IsService { get; set; }

        /// <summary>
        /// ReferCostPrice is non-nullable and reads 0 when unset. Unlike the product rows, this
        /// class has no GoodsCostPrice or CostPrice.
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        /// <summary>
        /// The explicit false initializer equals the bool default and has no run-time effect.
        /// </summary>
        public bool IfUseGoodsNum { get; set; } = false;


        /// <summary>
        /// 方向:入出库方向(-1为出库，1为入库)
        /// </summary>
        public int InOrOut { get; set; }
        #endregion

        #region 委外单自定义字段(单据特有,五行)

        /// <summary>
        /// The slot typing is the same as in the product rows: 26 to 31 are nullable ints, 32 and 1
        /// to 15 are strings, and 16 to 25 are nullable decimals. Null means a slot is not filled.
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
        /// <summary>
        /// The decimal slots accept only numbers that have already been converted, so text has to
        /// be parsed before it can be stored here.
        /// </summary>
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
        /// Fullname companions exist only for suffixes 26 to 31, which mirrors the int-typed slots.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        #endregion

        #region  基础资料自定义(1~25;6行)

        /// <summary>
        /// 自定义26
        /// </summary>
        public string Ud26 { get; set; }

        /// <summary>
        /// 自定义27
        /// </summary>
        public string Ud27 { get; set; }

        /// <summary>
        /// 自定义28
        /// </summary>
        public string Ud28 { get; set; }

        /// <summary>
        /// 自定义29
        /// </summary>
        public string Ud29 { get; set; }

        /// <summary>
        /// 自定义30
        /// </summary>
        public string Ud30 { get; set; }

        /// <summary>
        /// 自定义31
        /// </summary>
        public string Ud31 { get; set; }

        /// <summary>
        /// 自定义32
        /// </summary>
        public string Ud32 { get; set; }

        /// <summary>
        /// 自定义01
        /// </summary>
        public string Ud1 { get; set; }


        /// <summary>
        /// 自定义02
        /// </summary>
        public string Ud2 { get; set; }

        /// <summary>
        /// 自定义03
        /// </summary>
        public string Ud3 { get; set; }

        /// <summary>
        /// 自定义04
        /// </summary>
        public string Ud4 { get; set; }

        /// <summary>
        /// 自定义05
        /// </summary>
        public string Ud5 { get; set; }

        /// <summary>
        /// 自定义06
        /// </summary>
        public string Ud6 { get; set; }

        /// <summary>
        /// 自定义07
        /// </summary>
        public string Ud7 { get; set; }

        /// <summary>
        /// 自定义08
        /// </summary>
        public string Ud8 { get; set; }

        /// <summary>
        /// 自定义09
        /// </summary>
        public string Ud9 { get; set; }

        /// <summary>
        /// 自定义10
        /// </summary>
        public string Ud10 { get; set; }

        /// <summary>
        /// 自定义11
        /// </summary>
        public string Ud11 { get; set; }

        /// <summary>
        /// 自定义12
        /// </summary>
        public string Ud12 { get; set; }

        /// <summary>
        /// 自定义13
        /// </summary>
        public string Ud13 { get; set; }

        /// <summary>
        /// 自定义14
        /// </summary>
        public string Ud14 { get; set; }

        /// <summary>
        /// 自定义15
        /// </summary>
        public string Ud15 { get; set; }

        /// <summary>
        /// 自定义16
        /// </summary>
        public string Ud16 { get; set; }

        /// <summary>
        /// 自定义17
        /// </summary>
        public string Ud17 { get; set; }

        /// <summary>
        /// 自定义18
        /// </summary>
        public string Ud18 { get; set; }

        /// <summary>
        /// 自定义19
        /// </summary>
        public string Ud19 { get; set; }

        /// <summary>
        /// 自定义20
        /// </summary>
        public string Ud20 { get; set; }

        /// <summary>
        /// 自定义21
        /// </summary>
        public string Ud21 { get; set; }

        /// <summary>
        /// 自定义22
        /// </summary>
        public string Ud22 { get; set; }

        /// <summary>
        /// 自定义23
        /// </summary>
        public string Ud23 { get; set; }

        /// <summary>
        /// 自定义24
        /// </summary>
        public string Ud24 { get; set; }

        /// <summary>
        /// 自定义25
        /// </summary>
        public string Ud25 { get; set; }
        #endregion

        /// <summary>
        /// GridType starts as "Material" on every new instance. It has a public setter, so the
        /// value can be overwritten after construction.
        /// </summary>
        public string GridType { get; set; } = "Material";

        /// <summary>
        /// DetailInOrOut is static, so one value, initially 1, is shared by every instance and
        /// every caller in the process, and assigning it changes it for all rows. It neither sets
        /// nor follows the per-row InOrOut, which stays 0 until assigned.
        /// </summary>
        public static int DetailInOrOut { get; set; } = 1;
    }
}
