using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.SelfMade
{
    /// <summary>
    /// 生产领料明细实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeTaskMaterialDetailModel : GridRowDataEntity, IImportBaseModel, IExcelUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 操作状态
        /// </summary>
        public string Result { get; set; }

        #region -----表身字段-----

        /// <summary>
        /// 进度条排序用
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// 存货类别
        /// </summary>
        public string PTypeInfo { get; set; }

        /// <summary>
        /// 存货用户编码
        /// </summary>
        public string pusercode { get; set; }

        /// <summary>
        /// 存货名称
        /// </summary>
        public string pfullname { get; set; }

        /// <summary>
        /// 工艺路线用户编码
        /// </summary>
        public string WProcedureInfo { get; set; }

        /// <summary>
        /// 工艺工序信息
        /// </summary>
        public string ProcedureInfo { get; set; }

        /// <summary>
        /// 工艺工序
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 工艺工序名称
        /// </summary>
        public string ProcedureFullName { get; set; }

        /// <summary>
        /// 产品件套类别
        /// </summary>
        public string WPTypeInfo { get; set; }

        /// <summary>
        /// 包装件套类别
        /// </summary>
        public string KTypeInfo { get; set; }

        /// <summary>
        /// 来源档案一类别
        /// </summary>
        public string WWTypeInfo { get; set; }

        /// <summary>
        /// 来源档案类别
        /// </summary>
        public string WTypeInfo { get; set; }

        /// <summary>
        /// 引用现货ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 引用去向单编码
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 引用调出方信息
        /// </summary>
        public string WItemInfo { get; set; }

        /// <summary>
        /// 引用调入方信息
        /// </summary>
        public string ItemInfo { get; set; }

        /// <summary>
        /// 引用生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 引用有效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 引用商品编号
        /// </summary>
        public string WGoodsNumber { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 录入主计量
        /// </summary>
        public string MUnitInfo { get; set; }

        /// <summary>
        /// 引用录入单位
        /// </summary>
        public string WMUnitInfo { get; set; }

        /// <summary>
        /// 引用的主计量数量
        /// </summary>
        public decimal WMQty { get; set; }

        /// <summary>
        /// BOM父项用量
        /// </summary>
        public decimal BomrefQty { get; set; }

        /// <summary>
        /// 存货定价方式
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 是否存货主计量换算
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 主计量单位
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 辅计量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 主计量最后级别信息
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 辅计量最后级别信息
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 辅计量单位系数
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 现品ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 现品名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 存货件套类别
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 存货档案ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 存货名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 包装类ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 包装类名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 引用商品备注
        /// </summary>
        public string WRemarks { get; set; }

        /// <summary>
        /// 存货来源
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// 存货ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 存货计价方式  8.8增加
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 隐藏字段
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 隐藏字段
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 是否启用件套号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 单据类别
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// 配套ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string CustomerCode { get; set; }

        /// <summary>
        /// 自定义辅助单位明细项
        /// </summary>
        public System.Collections.Generic.IList<TelriDor.Web.Models.Bill.Assistant> CustomAssistantUnits { get; set; }

        /// <summary>
        /// 计量单位编码
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        /// 批次用户编码
        /// </summary>
        public string PBuserCode { get; set; }

        /// <summary>
        /// 批次编码
        /// </summary>
        public int PBuserCodeId { get; set; }

        /// <summary>
        /// 到货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 现品编号
        /// </summary>
        public string CargoInfo { get; set; }

        /// <summary>
        /// 存货单价
        /// </summary>
        public Nullable<decimal> PriceInfo { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd26 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd27 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd28 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd29 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd30 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd31 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd32 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd1 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd2 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd3 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd4 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd5 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd6 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd7 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd8 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd9 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd10 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd11 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd12 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd13 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd14 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd15 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd16 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd17 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd18 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd19 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd20 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd21 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd22 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd23 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd24 { get; set; }

        /// <summary>
        /// 表身自定义
        /// </summary>
        public string WUd25 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud26 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud27 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud28 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud29 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud30 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud31 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数量项[类型：int]
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud2 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud3 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud4 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud5 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud6 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud7 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud8 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud9 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud10 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud11 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud12 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud13 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud14 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud16 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud17 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud18 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud19 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud20 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud21 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud22 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud23 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud24 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud25 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-30]基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数量项[类型：int]
        /// </summary>
        public string Ud26 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数量项[类型：int]
        /// </summary>
        public string Ud27 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数量项[类型：int]
        /// </summary>
        public string Ud28 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数量项[类型：int]
        /// </summary>
        public string Ud29 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数量项[类型：int]
        /// </summary>
        public string Ud30 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数量项[类型：int]
        /// </summary>
        public string Ud31 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-32]引用：基础单据自定义数量项[类型：int]
        /// </summary>
        public string Ud32 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud1 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud2 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud3 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud4 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud5 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud6 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud7 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud8 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud9 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud10 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud11 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud12 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud13 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud14 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义字符串项[类型：string]
        /// </summary>
        public string Ud15 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud16 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud17 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud18 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud19 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud20 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud21 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud22 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud23 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud24 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）![26-31]引用：基础单据自定义数值项[类型：decimal]
        /// </summary>
        public string Ud25 { get; set; }

        #endregion

        /// <summary>
        /// 表格类型--基于完成通用基类导入改造，新增对明细表类型的判断
        /// </summary>
        public string GridType { get; set; } = "Material";

        /// <summary>
        /// 单据类别 方便引用方如：流程生成单据能够通过此字段进行判断
        /// </summary>
        public static int DetailInOrOut { get; set; } = 1;
    }
}

namespace TelriDor.Web.Core.Import.Model.SelfMade
{
    /// <summary>
    /// 生产任务单工序明细类
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeTaskProcedureDetailModel : GridRowDataEntity, IImportBaseModel, IExcelUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 操作状态
        /// </summary>
        public string Result { get; set; }

        #region -----表身字段-----

        /// <summary>
        /// 进度条排序用
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// 存货档案
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 工艺BomID
        /// </summary>
        public int BomID { get; set; }

        /// <summary>
        /// 隐藏字段：存货编码,在导入工序带入
        /// </summary>
        public string pusercode { get; set; }

        /// <summary>
        /// 隐藏字段：存货名称,在导入工序带入
        /// </summary>
        public string pfullname { get; set; }

        /// <summary>
        /// 表格字段：工艺编码信息
        /// </summary>
        public string ProcedureInfo { get; set; }

        /// <summary>
        /// 表格字段：工艺ID信息
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 表格字段：工艺工艺编码,在导入时根据工艺BOM带入
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 表格字段：工艺工艺名称,在导入时根据工艺BOM带入
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 表格字段：下工序编码信息
        /// </summary>
        public string NextProcedureInfo { get; set; }

        /// <summary>
        /// 表格字段：下工序ID信息
        /// </summary>
        public int NextProcedureID { get; set; }

        /// <summary>
        /// 表格字段：下工序使用编码
        /// </summary>
        public string NextUserCode { get; set; }

        /// <summary>
        /// 表格字段：下工序名称
        /// </summary>
        public string NextFullName { get; set; }

        /// <summary>
        /// 表格字段：工作组(班组)编码信息
        /// </summary>
        public string WorkGroupInfo { get; set; }

        /// <summary>
        /// 表格字段：工作组(班组)ID信息
        /// </summary>
        public int WorkGroupID { get; set; }

        /// <summary>
        /// 表格字段：工作组(班组)名称
        /// </summary>
        public string WorkGroupFullName { get; set; }

        /// <summary>
        /// 表格字段：工序档案类别编码信息
        /// </summary>
        public string GWTypeInfo { get; set; }

        /// <summary>
        /// 表格字段：存货类别编码信息
        /// </summary>
        public string WTypeInfo { get; set; }

        /// <summary>
        /// 表格字段：引用工艺编码
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 表格字段：引用工艺名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 表格字段：引用工艺流程卡片[关联字段：引用工艺]用户编码
        /// </summary>
        public string ProcedureFlowUsercode { get; set; }

        /// <summary>
        /// 表格字段：引用工艺流程卡片[关联字段：引用工艺]ID
        /// </summary>
        public int ProcedureFlowID { get; set; }

        /// <summary>
        /// 表格字段：工序来源
        /// </summary>
        public string ProcedureSource { get; set; }

        /// <summary>
        /// 表格字段：产品数量
        /// </summary>
        public Nullable<decimal> ProductQty { get; set; }

        /// <summary>
        /// 表格字段：工作组(班组)日期信息_开始
        /// </summary>
        public string GStartDate { get; set; }

        /// <summary>
        /// 表格字段：工作组(班组)日期信息_结束
        /// </summary>
        public string GEndDate { get; set; }

        /// <summary>
        /// 表格字段：工序时间信息_开始
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 表格字段：工序时间信息_结束
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 表格字段：计件方式
        /// </summary>
        public int PricingType { get; set; }

        /// <summary>
        /// 表格字段：计件方式
        /// </summary>
        public string PricingTypeInfo { get; set; }

        /// <summary>
        /// 表格字段：工资单价
        /// </summary>
        public Nullable<decimal> Salary { get; set; }

        /// <summary>
        /// 表格字段：超时单价
        /// </summary>
        public Nullable<decimal> Salaryhor { get; set; }

        /// <summary>
        /// 表格字段：允许加班
        /// </summary>
        public string Allowovermovestr { get; set; }

        /// <summary>
        /// 表格字段：设备类别编码信息
        /// </summary>
        public string EtypeInfo { get; set; }

        /// <summary>
        /// 表格字段：班组设备类别信息
        /// </summary>
        public string GEtypeInfo { get; set; }

        /// <summary>
        /// 表格字段：设备编码
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 表格字段：设备名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 表格字段：设备数量类别
        /// </summary>
        public string EQtypeInfo { get; set; }

        /// <summary>
        /// 表格字段：设备数量编码
        /// </summary>
        public int EquipmentID { get; set; }

        /// <summary>
        /// 表格字段：设备数量名称
        /// </summary>
        public string EqFullName { get; set; }

        #region 导工序携带配方等信息，表格上方仅展示备注信息

        /// <summary>
        /// 表格字段：备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 表格字段：工序更多信息--备注
        /// </summary>
        public string GRemarks { get; set; }

        #endregion

        /// <summary>
        /// 表格字段：配套ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 表格字段：工序类型 0 工序 1 工费 2 标准
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd1 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd2 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd3 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd4 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd5 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd6 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd7 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd8 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd9 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd10 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd11 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd12 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd13 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd14 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd15 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd16 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd17 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd18 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd19 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd20 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd21 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd22 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd23 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd24 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd25 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd26 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd27 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd28 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd29 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd30 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd31 { get; set; }

        /// <summary>
        /// 表格字段：工单类型自定义
        /// </summary>
        public string GUd32 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud26 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud27 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud28 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud29 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud30 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud31 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud32 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud1 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud2 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud3 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud4 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud5 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud6 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud7 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud8 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud9 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud10 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud11 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud12 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud13 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud14 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud15 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud16 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud17 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud18 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud19 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud20 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud21 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud22 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud23 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud24 { get; set; }

        /// <summary>
        /// 表格字段：工序单自定义[工艺类型自定义]
        /// </summary>
        public string Ud25 { get; set; }

        #endregion

        #region -----单据自定义字段-----

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud26 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud27 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud28 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud29 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud30 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数量项[类型：int]
        /// </summary>
        public Nullable<int> BillDIY_Ud31 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数量项[类型：int]
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud2 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud3 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud4 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud5 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud6 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud7 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud8 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud9 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud10 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud11 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud12 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud13 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud14 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义字符串项[类型：string]
        /// </summary>
        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud16 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud17 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud18 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud19 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud20 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud21 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud22 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud23 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud24 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义数值项[类型：decimal]
        /// </summary>
        public Nullable<decimal> BillDIY_Ud25 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }

        /// <summary>
        /// 表身自定义项（包括用户自定义项）【基础单据自定义项26-30】基础单据自定义单据选择器项[名称：string]
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }

        #endregion

        /// <summary>
        /// 单据类别
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// 表格类型--基于完成通用基类导入改造，新增对明细表类型的判断
        /// </summary>
        public string GridType { get; set; } = "Procedure";
    }
}

namespace TelriDor.Web.Core.Import.Model.SelfMade
{
    /// <summary>
    /// 生产任务实体类,生产单
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeTaskDetailModel
    {
        /// <summary>
        /// 存货明细分录
        /// </summary>
        public List<SelfMadeTaskProductDetailModel> SelfMadeTaskProductDetailList;

        /// <summary>
        /// 物料明细分录
        /// </summary>
        public List<SelfMadeTaskMaterialDetailModel> SelfMadeTaskMaterialDetailList;

        /// <summary>
        /// 工序明细分录
        /// </summary>
        public List<SelfMadeTaskProcedureDetailModel> SelfMadeTaskProcedureDetailList;

        /// <summary>
        /// 生产任务明细
        /// </summary>
        public SelfMadeTaskDetailModel()
        {
            // The constructor starts all three line lists empty, so callers can add rows at once
            // without checking for null. An empty list means the task has no lines of that kind.
            // The lists are public fields, not properties, so any caller can still set one to null
            // afterwards. Code that reads them should not assume they stay non-null after
            // construction.
            this.SelfMadeTaskProductDetailList = new List<SelfMadeTaskProductDetailModel>();
            // Material rows default GridType to "Material" and procedure rows default it to
            // "Procedure". This lets rows from both lists be told apart once they sit in one
            // shared import collection. Leave GridType at its default when filling this list;
            // changing it would make material rows look like another grid. The static
            // DetailInOrOut on the material model is one value shared by every material row in the
            // process, not a per-row value. InOrOut is the per-row field.
            this.SelfMadeTaskMaterialDetailList = new List<SelfMadeTaskMaterialDetailModel>();
            // The two row types share many property names but not always the same type. WID is an
            // int on material rows and a string on procedure rows, so code that copies values by
            // property name between these lists must convert it rather than assign it directly.
            // The BillDIY_Ud26 to Ud31 fields are nullable ints on both types, while BillDIY_Ud32
            // is a string. Mapping these by position alone would fail on that last field.
            this.SelfMadeTaskProcedureDetailList = new List<SelfMadeTaskProcedureDetailModel>();
        }
    }
}
