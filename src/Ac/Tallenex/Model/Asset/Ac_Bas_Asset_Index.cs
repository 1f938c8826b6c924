using Ac.Model.Enum.Asset;
using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产卡片
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Asset_Index")]
    public class Ac_Bas_Asset_Index_Db : BasicsDb
    {
        /// <summary>
        /// Every string starts as empty rather than null so that an inserted card writes empty
        /// text. The two nullable dates start as null, meaning not set.
        /// </summary>
        public Ac_Bas_Asset_Index_Db()
        {
            this.UserCode = String.Empty;
            this.FullName = String.Empty;
            this.Location = String.Empty;
            this.Standards = String.Empty;
            this.UserName = String.Empty;
            this.Unit = String.Empty;
            this.WorkUnit = String.Empty;
            this.BarCode = String.Empty;
            this.Comment = String.Empty;
            this.MaintenanceShop = String.Empty;
            this.Contacts = String.Empty;
            this.ContactInformation = String.Empty;
            this.WarrantyExpiration = null;
            this.MaintenanceComment = String.Empty;
            this.ModifyDate = null;
        }
        #region  新
        /// <summary>
        /// Sid is copied one to one between this class and Ac_Bas_Asset_Index_Dto, which declares
        /// the same fields.
        /// </summary>
        public Int32 Sid { get; set; }
        /// <summary>
        /// 资产状态
        /// </summary>
        public AssetStateType AssetState { get; set; }
        /// <summary>
        /// 资产编号
        /// </summary>
        public String UserCode { get; set; }
        /// <summary>
        /// 资产名称
        /// </summary>
        public String FullName { get; set; }
        /// <summary>
        /// 资产存放地点
        /// </summary>
        public String Location { get; set; }

        /// <summary>
        /// 入账日期
        /// </summary>
        public DateTime PostingDate { get; set; }
        /// <summary>
        /// 资产分类
        /// </summary>
        public Int64 ClassId { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        public String Standards { get; set; }

        /// <summary>
        /// 使用人
        /// </summary>
        public String UserName { get; set; }

        /// <summary>
        /// 是否为多项资产
        /// </summary>
        public Boolean IsMultipleDtype { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 折旧方法
        /// </summary>
        public DepreciationType DepreciationType { get; set; }

        /// <summary>
        /// 残值率
        /// </summary>
        public Decimal ResidualsRate { get; set; }

        /// <summary>
        /// 残值
        /// </summary>
        public Decimal ResidualsRateValue { get; set; }
        /// <summary>
        /// 使用年限
        /// </summary>
        public Int32 UsageMonth { get; set; }

        /// <summary>
        /// 期初已计提折旧月数
        /// </summary>
        public Int32 IniComputeMonth { get; set; }

        /// <summary>
        /// 期间已计提折旧月数
        /// </summary>
        public Int32 OpenComputeMonth { get; set; }

        /// <summary>
        /// 应计提折旧月数
        /// 数据库不保存
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public Int32 CountComputeMonth { get { return IniComputeMonth + OpenComputeMonth; } }

        /// <summary>
        /// 资产变动类型
        /// </summary>
        public Int64 ChangeTypeId { get; set; }

        /// <summary>
        /// 资产状态ID
        /// </summary>
        public Int64 StateId { get; set; }

        /// <summary>
        /// 入账原值合计
        /// </summary>
        public Decimal OriginalTotal { get; set; }

        /// <summary>
        /// 资产净值
        /// 数据库不保存
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public Decimal NetValue { get { return OriginalTotal - CountDepreciationTotal - this.IniImpairmentProvision - this.OpenImpairmentProvision; } }

        /// <summary>
        /// 期初已提折旧合计
        /// </summary>		
        public Decimal IniDepreciationTotal { get; set; }

        /// <summary>
        /// 期间已提折旧合计
        /// </summary>
        public Decimal OpenDepreciationTotal { get; set; }

        /// <summary>
        /// 应提折旧合计
        /// 数据库不保存
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public Decimal CountDepreciationTotal { get { return IniDepreciationTotal + OpenDepreciationTotal; } }

        /// <summary>
        /// 期初已提减值准备
        /// </summary>
        public Decimal IniImpairmentProvision { get; set; }

        /// <summary>
        /// 进项税额
        /// </summary>
        public Decimal InputTax { get; set; }

        /// <summary>
        /// 月折旧率
        /// </summary>
        public Decimal MonthlyDepRate { get; set; }

        /// <summary>
        /// 月折旧额
        /// </summary>
        public Decimal MonthlyDepTotal { get; set; }

        /// <summary>
        /// 数量单位
        /// </summary>
        public String Unit { get; set; }

        /// <summary>
        /// 资产数量
        /// </summary>
        public Decimal AssetsQty { get; set; }

        /// <summary>
        /// 预计工作量
        /// </summary>
        public Decimal ExpectWorkload { get; set; }
        /// <summary>
        /// 期初已计提工作量
        /// </summary>
        public Decimal IniExpectWorkload { get; set; }

        /// <summary>
        /// 工作量单位
        /// </summary>
        public String WorkUnit { get; set; }


        /// <summary>
        /// 资产条码
        /// </summary>
        public String BarCode { get; set; }
        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 AssetAid { get; set; }

        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 DepreciationAid { get; set; }

        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 AllocationAid { get; set; }

        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 ImpairmentAid { get; set; }

        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 TaxAid { get; set; }

        /// <summary>
        /// 期间已提减值准备
        /// </summary>
        public Decimal OpenImpairmentProvision { get; set; }

        /// <summary>
        /// 期间已计提折旧工作量
        /// </summary>
        public Decimal OpenExpectWorkload { get; set; }

        /// <summary>
        /// 已计提折旧工作量
        /// 数据库不保存
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public Decimal CountExpectWorkload { get { return IniExpectWorkload + OpenExpectWorkload; } }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 维护商名称
        /// </summary>
        public String MaintenanceShop { get; set; }

        /// <summary>
        /// 维护商联系人
        /// </summary>
        public String Contacts { get; set; }
        /// <summary>
        /// 联系方式
        /// </summary>
        public String ContactInformation { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public DateTime? WarrantyExpiration { get; set; }

        /// <summary>
        /// 详细记录
        /// </summary>
        public String MaintenanceComment { get; set; }

        #endregion


    }

    /// <summary>
    /// 资产卡片传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_Asset_Index_Dto : BasicsDb
    {
        #region  新
        /// <summary>
        /// This DTO mirrors the Db class, but the figures the Db class computes (CountComputeMonth,
        /// NetValue, CountDepreciationTotal, CountExpectWorkload) are plain settable values here.
        /// They hold whatever the sender filled in and are not worked out again. Inheriting
        /// BasicsDb gives a mapper the same base fields.
        /// </summary>
        public Int32 Sid { get; set; }
        /// <summary>
        /// 资产状态
        /// </summary>
        public AssetStateType AssetState { get; set; }
        /// <summary>
        /// 资产编号
        /// </summary>
        public String UserCode { get; set; }
        /// <summary>
        /// 资产名称
        /// </summary>
        public String FullName { get; set; }
        /// <summary>
        /// 资产存放地点
        /// </summary>
        public String Location { get; set; }

        /// <summary>
        /// 入账日期
        /// </summary>
        public DateTime PostingDate { get; set; }
        /// <summary>
        /// 资产分类ID
        /// </summary>
        public Int64 ClassId { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        public String Standards { get; set; }

        /// <summary>
        /// 使用人
        /// </summary>
        public String UserName { get; set; }

        /// <summary>
        /// 是否为多项资产
        /// </summary>
        public Boolean IsMultipleDtype { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 折旧方法
        /// </summary>
        public DepreciationType DepreciationType { get; set; }

        /// <summary>
        /// 残值率
        /// </summary>
        public Decimal ResidualsRate { get; set; }

        /// <summary>
        /// 残值
        /// </summary>
        public Decimal ResidualsRateValue { get; set; }
        /// <summary>
        /// 使用年限
        /// </summary>
        public Int32 UsageMonth { get; set; }

        /// <summary>
        /// 期初已计提折旧月数
        /// </summary>
        public Int32 IniComputeMonth { get; set; }

        /// <summary>
        /// 期间已计提折旧月数
        /// </summary>
        public Int32 OpenComputeMonth { get; set; }

        /// <summary>
        /// 应计提折旧月数
        /// </summary>
        public Int32 CountComputeMonth { get; set; }

        /// <summary>
        /// 资产变动类型
        /// </summary>
        public Int64 ChangeTypeId { get; set; }

        /// <summary>
        /// 资产状态ID
        /// </summary>
        public Int64 StateId { get; set; }

        /// <summary>
        /// 入账原值合计
        /// </summary>
        public Decimal OriginalTotal { get; set; }

        /// <summary>
        /// 资产净值
        /// </summary>
        public Decimal NetValue { get; set; }

        /// <summary>
        /// 期初已提折旧合计
        /// </summary>		
        public Decimal IniDepreciationTotal { get; set; }

        /// <summary>
        /// 期间已提折旧合计
        /// </summary>
        public Decimal OpenDepreciationTotal { get; set; }

        /// <summary>
        /// 应提折旧合计
        /// </summary>
        public Decimal CountDepreciationTotal { get; set; }

        /// <summary>
        /// 期初已提减值准备
        /// </summary>
        public Decimal IniImpairmentProvision { get; set; }

        /// <summary>
        /// 进项税额
        /// </summary>
        public Decimal InputTax { get; set; }

        /// <summary>
        /// 月折旧率
        /// </summary>
        public Decimal MonthlyDepRate { get; set; }

        /// <summary>
        /// 月折旧额
        /// </summary>
        public Decimal MonthlyDepTotal { get; set; }

        /// <summary>
        /// 数量单位
        /// </summary>
        public String Unit { get; set; }

        /// <summary>
        /// 资产数量
        /// </summary>
        public Decimal AssetsQty { get; set; }

        /// <summary>
        /// 预计工作量
        /// </summary>
        public Decimal ExpectWorkload { get; set; }
        /// <summary>
        /// 期初预计已计提工作量
        /// </summary>
        public Decimal IniExpectWorkload { get; set; }

        /// <summary>
        /// 工作量单位
        /// </summary>
        public String WorkUnit { get; set; }


        /// <summary>
        /// 资产条码
        /// </summary>
        public String BarCode { get; set; }
        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 AssetAid { get; set; }

        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 DepreciationAid { get; set; }

        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 AllocationAid { get; set; }

        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 ImpairmentAid { get; set; }

        /// <summary>
        /// 存储对方科目ID
        /// </summary>
        public Int32 TaxAid { get; set; }

        /// <summary>
        /// 期间已提减值准备
        /// </summary>
        public Decimal OpenImpairmentProvision { get; set; }

        /// <summary>
        /// 期间已计提折旧工作量
        /// </summary>
        public Decimal OpenExpectWorkload { get; set; }

        /// <summary>
        /// 已计提折旧工作量
        /// </summary>
        public Decimal CountExpectWorkload { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 维护商名称
        /// </summary>
        public String MaintenanceShop { get; set; }

        /// <summary>
        /// 维护商联系人
        /// </summary>
        public String Contacts { get; set; }
        /// <summary>
        /// 联系方式
        /// </summary>
        public String ContactInformation { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public DateTime? WarrantyExpiration { get; set; }

        /// <summary>
        /// 详细记录
        /// </summary>
        public String MaintenanceComment { get; set; }

        //---------------------外键名称-------------------------
        /// <summary>
        /// 资产状态
        /// </summary>
        public string AssetStateFullName { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 资产变动类型
        /// </summary>
        public string ChangeTypeFullName { get; set; }
        /// <summary>
        /// 资产分类
        /// </summary>
        public string ClassFullName { get; set; }
        /// <summary>
        /// 资产状态
        /// </summary>
        public string StateFullName { get; set; }
        /// <summary>
        /// 资产科目
        /// </summary>
        public string AssetAFullName { get; set; }
        /// <summary>
        /// 折旧科目
        /// </summary>
        public string DepreciationAFullName { get; set; }
        /// <summary>
        /// 费用科目
        /// </summary>
        public string AllocationAFullName { get; set; }
        /// <summary>
        /// 减值科目
        /// </summary>
        public string ImpairmentAFullName { get; set; }
        /// <summary>
        /// 进项税额科目
        /// </summary>
        public string TaxAFullName { get; set; }


        //------------操作类型------------------
        /// <summary>
        /// 操作类型
        /// </summary>
        public Ac.Model.Enum.OperationType OperationType { get; set; }

        /// <summary>
        /// 是否为excel导入时做的数据
        /// </summary>
        /// <value><c>true</c> if this instance is excel import; otherwise, <c>false</c>.</value>
        public bool IsExcelImport { get; set; }

        /// <summary>
        /// 是否可以操作，独立作用于excel导入，导入时使用
        /// </summary>
        /// <value><c>true</c> if this instance is excel import; otherwise, <c>false</c>.</value>
        public bool IsOperateAttachment { get; set; }
        /// <summary>
        /// 资产来源
        /// </summary>
        public int DataSources { get; set; }

        /// <summary>
        /// 折旧政策
        /// </summary>
        public Boolean DepreciationPolicy { get; set; }

        /// <summary>
        /// 是否近两年购置
        /// </summary>
        public bool IsLastTwoYear { get; set; }
        #endregion


    }
}
