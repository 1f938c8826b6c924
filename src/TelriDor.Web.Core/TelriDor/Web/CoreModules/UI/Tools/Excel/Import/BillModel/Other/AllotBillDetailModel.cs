using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Other
{
    /// <summary>
    /// Import row for a stock transfer bill (调拨单). Unlike the sale and price response models, it
    /// carries both an outgoing side (KOutCode, OutCargoID, OutCargoFullName, KOutID) and an
    /// incoming side (KInCode, InCargoInfo, InCargoID, InCargoFullName, KInID). It also has
    /// CostTotal and no NFeeTotal. The single-warehouse fields CargoID and CargoFullName are still
    /// kept beside the paired ones, so both sets must be filled consistently.
    /// </summary>
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class AllotBillDetailModel : GridRowDataEntity, IModel
    , IBillDetailsIDAgreeOn, IAgreeOn, IExcelUserDefineDetailsAgreeOn
    {
        #region 连接标记
        /// <summary>
        /// 错误信息(用于返回期望给用户的错误信息)
        /// </summary>
        public string ErrMsg { get; set; }
        /// <summary>
        /// 结果(用于记录结果标识)
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 行号(用于标记异常来源行标识)
        /// </summary>
        public int RowId { get; set; }
        #endregion
        #region 赋值标记
        /// <summary>
        /// 单位信息(主+副+换)
        /// </summary>
        public string MUnitInfo { get; set; }
        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }

        /// <summary>
        /// 调价成本价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// Non-nullable decimal, unlike the nullable GoodsCostPrice. An unset total reads as 0, so
        /// a missing value cannot be told apart from a real zero total.
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 辅助单位数组
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }


        /// <summary>
        /// 换算关系表达式
        /// </summary>
        public string ConverSionreLationShip { get; set; }

        #endregion

        /// <summary>
        /// 客户编号(仅转换商品时使用)
        /// </summary>
        public string CustomerCode { get; set; }

        #region 通用设定
        /// <summary>
        /// 商品编号(主键)
        /// </summary>
        public string PBuserCode { get; set; }
        /// <summary>
        /// 商品内码(用于数据转换中,通过编号编号获取的商品内码)
        /// </summary>
        public int PBuserCodeId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PBfullname { get; set; }

        /// <summary>
        /// Product specification (商品规格), kept as the raw cell string with no parsing or validation
        /// here.
        /// </summary>
        public string PBstandard { get; set; }
        /// <summary>
        /// 商品型号
        /// </summary>
        public string PBtype { get; set; }
        /// <summary>
        /// 主单位编号
        /// </summary>
        public string MunitCode { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 要求到货日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 序列(序列号/批次编号)
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        #endregion
        #region 采购专用


        #endregion
        #region 库存专用
        /// <summary>
        /// 数量(用于区分于主数量转换)
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// PType(商品属性信息:赠品/原价品/特价品/促销品)
        /// </summary>
        public string PTypeInfo { get; set; }
        /// <summary>
        /// 调出仓库编号
        /// </summary>
        public string KOutCode { get; set; }
        /// <summary>
        /// 供应商/客户(仓库编号&人员编号,即:CustomerCode+User+Password)
        /// </summary>
        public string CargoInfo { get; set; }

        /// <summary>
        /// Incoming-side counterpart of KOutCode. It is the imported code as text; the numeric
        /// InCargoID is a separate property and is not derived from it here.
        /// </summary>
        public string KInCode { get; set; }
        /// <summary>
        /// Incoming-side counterpart of CargoInfo. It is held as an unparsed string, so any
        /// splitting of its parts happens outside this model.
        /// </summary>
        public string InCargoInfo { get; set; }
        /// <summary>
        /// 供应商/客户(仓库编号&辅助核类型+核算项编号)
        /// </summary>
        public string ItemInfo { get; set; }
        /// <summary>
        /// 采价方式(成本单价/入价)
        /// </summary>
        public decimal? PriceInfo { get; set; }
        /// <summary>
        /// (正常/所有单价/所有数量)
        /// </summary>
        public string State { get; set; }
        #endregion
        #region 费用统计
        #endregion
        #region 用户自定义
        /// <summary>
        /// 用户自定义(代替从导入Excel中的 Bill_Code+)
        /// </summary>
        public string Ud26 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud27 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud28 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud29 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud30 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud31 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud32 { get; set; }
        /// <summary>
        /// 用户自定义(代替从导入Excel中的 Bill_Code+)
        /// </summary>
        public string Ud1 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud2 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud3 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud4 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud5 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud6 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud7 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud8 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud9 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud10 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud11 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud12 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud13 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud14 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud15 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud16 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud17 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud18 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud19 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud20 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud21 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud22 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud23 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud24 { get; set; }
        /// <summary>
        /// 用户自定义
        /// </summary>
        public string Ud25 { get; set; }
        #endregion

        #region 序列号管理

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 正在录入单列商品
        /// </summary>
        public int IfSerial { get; set; }
        #endregion
        #region 本地计算

        /// <summary>
        /// 价格取得方式
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 是否是基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 主单位
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 副单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 主单位信息
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 副单位信息
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动单位
        /// </summary>
        public string FloatUnit { get; set; }


        /// <summary>
        /// 仓库内码
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 调出仓库内码
        /// </summary>
        public int OutCargoID { get; set; }
        /// <summary>
        /// 调出仓库名称
        /// </summary>
        public string OutCargoFullName { get; set; }

        /// <summary>
        /// An int, so an unresolved incoming warehouse reads as 0 rather than null. Checks for "not
        /// found" must test for 0, the same way as OutCargoID and CargoID.
        /// </summary>
        public int InCargoID { get; set; }
        /// <summary>
        /// Display name paired with InCargoID. Setting one never updates the other.
        /// </summary>
        public string InCargoFullName { get; set; }
        /// <summary>
        /// 核算类型
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 核算内码
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 核算名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 客户内码
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 客户内码
        /// </summary>
        public string KOutID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 客户内码
        /// </summary>
        public string KInID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 商品内码
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 计价方法
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 参考成本价
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 按件计算开关
        /// </summary>
        public bool IfUseGoodsNum { get; set; }


        #endregion
        #region 业务逻辑
        /// <summary>
        /// A plain bool, so an unset flag reads as false.
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// This is separate from PBfullname. Neither property fills the other.
        /// </summary>
        public string FullName { get; set; }



        #endregion



        #region AgreeOn
        /// <summary>
        /// 明细行ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 单件ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 进出方向
        /// </summary>
        public int InOrOut { get; set; }
        /// <summary>
        /// 用户自定义1
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 用户自定义1
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 用户自定义1
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 用户自定义1
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 用户自定义1
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 用户自定义1
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// 用户自定义1
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// 用户自定义2
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// 用户自定义名称1
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 用户自定义名称1
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 用户自定义名称1
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 用户自定义名称1
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 用户自定义名称1
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// 用户自定义名称1
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }
        #endregion
    }
}
