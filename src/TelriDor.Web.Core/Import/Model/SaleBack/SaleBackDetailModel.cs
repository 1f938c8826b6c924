using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Core.NumericCalculator;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.Model.SaleBack
{
    /// <summary>
    /// 销售退货实体类,退货单
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SaleBackDetailModel : GridRowDataEntity, IImportBaseModel, IExcelUserDefineDetailsAgreeOn
    {
        #region 第二轮多单据导入改造修改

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

        #endregion

        #region -----表身字段-----

        /// <summary>
        /// 进度条排序用
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// 主计量单位
        /// </summary>
        public string MUnitInfo { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string CustomerCode { get; set; }

        /// <summary>
        /// 自定义辅助单位明细项
        /// </summary>
        public IList<TelriDor.Web.Models.Bill.Assistant> CustomAssistantUnits { get; set; }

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
        /// 批次名称
        /// </summary>
        public string PBfullname { get; set; }

        /// <summary>
        /// 批次规格
        /// </summary>
        public string PBstandard { get; set; }

        /// <summary>
        /// 批次类别
        /// </summary>
        public string PBtype { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 到货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 备用1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备用2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 存货类别
        /// </summary>
        public string PTypeInfo { get; set; }

        /// <summary>
        /// 包装件套类别
        /// </summary>
        public string KTypeInfo { get; set; }

        /// <summary>
        /// 现品编号
        /// </summary>
        public string CargoInfo { get; set; }

        /// <summary>
        /// 存货档案
        /// </summary>
        public string ItemInfo { get; set; }

        /// <summary>
        /// 服务费用
        /// </summary>
        public Nullable<decimal> NFeeTotal { get; set; }

        /// <summary>
        /// 存货单价
        /// </summary>
        public Nullable<decimal> PriceInfo { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }

        #region 自定义项

        /// <summary>
        /// Ud26 基础单据自定义数量项
        /// </summary>
        public string Ud26 { get; set; }

        /// <summary>
        /// Ud27 基础单据自定义数量项
        /// </summary>
        public string Ud27 { get; set; }

        /// <summary>
        /// Ud28 基础单据自定义数量项
        /// </summary>
        public string Ud28 { get; set; }

        /// <summary>
        /// Ud29 基础单据自定义数量项
        /// </summary>
        public string Ud29 { get; set; }

        /// <summary>
        /// Ud30 基础单据自定义数量项
        /// </summary>
        public string Ud30 { get; set; }

        /// <summary>
        /// Ud31 基础单据自定义数量项
        /// </summary>
        public string Ud31 { get; set; }

        /// <summary>
        /// Ud32 基础单据自定义数量项
        /// </summary>
        public string Ud32 { get; set; }

        /// <summary>
        /// Ud1 基础单据自定义字符串项
        /// </summary>
        public string Ud1 { get; set; }

        /// <summary>
        /// Ud2 基础单据自定义字符串项
        /// </summary>
        public string Ud2 { get; set; }

        /// <summary>
        /// Ud3 基础单据自定义字符串项
        /// </summary>
        public string Ud3 { get; set; }

        /// <summary>
        /// Ud4 基础单据自定义字符串项
        /// </summary>
        public string Ud4 { get; set; }

        /// <summary>
        /// Ud5 基础单据自定义字符串项
        /// </summary>
        public string Ud5 { get; set; }

        /// <summary>
        /// Ud6 基础单据自定义字符串项
        /// </summary>
        public string Ud6 { get; set; }

        /// <summary>
        /// Ud7 基础单据自定义字符串项
        /// </summary>
        public string Ud7 { get; set; }

        /// <summary>
        /// Ud8 基础单据自定义字符串项
        /// </summary>
        public string Ud8 { get; set; }

        /// <summary>
        /// Ud9 基础单据自定义字符串项
        /// </summary>
        public string Ud9 { get; set; }

        /// <summary>
        /// Ud10 基础单据自定义字符串项
        /// </summary>
        public string Ud10 { get; set; }

        /// <summary>
        /// Ud11 基础单据自定义字符串项
        /// </summary>
        public string Ud11 { get; set; }

        /// <summary>
        /// Ud12 基础单据自定义字符串项
        /// </summary>
        public string Ud12 { get; set; }

        /// <summary>
        /// Ud13 基础单据自定义字符串项
        /// </summary>
        public string Ud13 { get; set; }

        /// <summary>
        /// Ud14 基础单据自定义字符串项
        /// </summary>
        public string Ud14 { get; set; }

        /// <summary>
        /// Ud15 基础单据自定义字符串项
        /// </summary>
        public string Ud15 { get; set; }

        /// <summary>
        /// Ud16 基础单据自定义数值项
        /// </summary>
        public string Ud16 { get; set; }

        /// <summary>
        /// Ud17 基础单据自定义数值项
        /// </summary>
        public string Ud17 { get; set; }

        /// <summary>
        /// Ud18 基础单据自定义数值项
        /// </summary>
        public string Ud18 { get; set; }

        /// <summary>
        /// Ud19 基础单据自定义数值项
        /// </summary>
        public string Ud19 { get; set; }

        /// <summary>
        /// Ud20 基础单据自定义数值项
        /// </summary>
        public string Ud20 { get; set; }

        /// <summary>
        /// Ud21 基础单据自定义数值项
        /// </summary>
        public string Ud21 { get; set; }

        /// <summary>
        /// Ud22 基础单据自定义数值项
        /// </summary>
        public string Ud22 { get; set; }

        /// <summary>
        /// Ud23 基础单据自定义数值项
        /// </summary>
        public string Ud23 { get; set; }

        /// <summary>
        /// Ud24 基础单据自定义数值项
        /// </summary>
        public string Ud24 { get; set; }

        /// <summary>
        /// Ud25 基础单据自定义数值项
        /// </summary>
        public string Ud25 { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 是否启用序列号
        /// </summary>
        public int IfSerial { get; set; }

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
        /// 存货档案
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
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 参考成本价
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 是否启用件套号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 单据类别
        /// </summary>
        public int InOrOut { get; set; }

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
    }
}
