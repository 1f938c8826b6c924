/*
 * Maps one line of an asset-decrease bill to the Ac_Bill_Asset_Decrease_Item table, and carries
 * the same values in a transfer object that adds display and account fields. Mid points to the
 * decrease bill and AsId to the asset. The amounts, NetValue among them, are stored as plain
 * values here, whereas the asset card computes its NetValue from original value, depreciation and
 * impairment.
 */
using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产减少明细
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Decrease_Item")]
    public class Ac_Bill_Asset_Decrease_Item_Db : BaseDb
    {
        /// <summary>
        /// Only Comment is preset, to an empty string, so a new row does not carry a null comment;
        /// the numeric fields start at zero.
        /// </summary>
        public Ac_Bill_Asset_Decrease_Item_Db() {
            this.Comment = string.Empty;
        }
        #region 映射字段

        /// <summary>
        /// 资产减少ID
        /// </summary>
        public Int64 Mid { get; set; }
        /// <summary>
        /// 资产ID
        /// </summary>
        public Int64 AsId { get; set; }

        /// <summary>
        /// 原值合计
        /// </summary>
        public Decimal OriginalTotal { get; set; }

        /// <summary>
        /// 累计折旧合计
        /// </summary>
        public Decimal CountDepreciationTotal { get; set; }

        /// <summary>
        /// 减值准备合计
        /// </summary>
        public Decimal ImpairmentProvisionTotal { get; set; }

        /// <summary>
        /// 账面净额
        /// </summary>
        public Decimal NetValue { get; set; }

        /// <summary>
        /// 进项税合计
        /// </summary>
        public Decimal TaxTotal { get; set; }

        /// <summary>
        /// 清理费用合计
        /// </summary>
        public Decimal ClearTotal { get; set; }

        /// <summary>
        /// 残值收入合计
        /// </summary>
        public Decimal ResidualTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
        #endregion

    }

    /// <summary>
    /// 资产减少明细传输对对象
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Decrease_Item_Dto
    {
        #region 映射字段
        /// <summary>
        /// The Dto has no base class, so it declares Id itself.
        /// </summary>
        public Int64 Id { get; set; }
        /// <summary>
        /// 资产减少ID
        /// </summary>
        public Int64 Mid { get; set; }
        /// <summary>
        /// 资产ID
        /// </summary>
        public Int64 AsId { get; set; }

        /// <summary>
        /// 原值合计
        /// </summary>
        public Decimal OriginalTotal { get; set; }

        /// <summary>
        /// 累计折旧合计
        /// </summary>
        public Decimal CountDepreciationTotal { get; set; }

        /// <summary>
        /// 减值准备合计
        /// </summary>
        public Decimal ImpairmentProvisionTotal { get; set; }

        /// <summary>
        /// 账面净额
        /// </summary>
        public Decimal NetValue { get; set; }

        /// <summary>
        /// 进项税合计
        /// </summary>
        public Decimal TaxTotal { get; set; }

        /// <summary>
        /// 清理费用合计
        /// </summary>
        public Decimal ClearTotal { get; set; }

        /// <summary>
        /// 残值收入合计
        /// </summary>
        public Decimal ResidualTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
        #endregion

        #region 用于显示名称
        /// <summary>
        /// Asset code, asset name and class name shown beside the line; they are not columns of the
        /// Db row.
        /// </summary>
        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string ClassFullName { get; set; }

        /// <summary>
        /// Depreciation account ID with three flags; as in Ac_Bill_Asset_Decrease_Account_Dto, the
        /// flags say whether a business unit, department or employee is chosen for that account.
        /// </summary>
        public int DepreciationAid { get; set; }
        public Boolean CheckBtypeDepreciation { get; set; }

        public Boolean CheckDepartmentDepreciation { get; set; }


        public Boolean CheckEmployeeDepreciation { get; set; }

        /// <summary>
        /// Same account-plus-three-flags pattern, for the asset account.
        /// </summary>
        public int AssetAid { get; set; }
        public Boolean CheckBtypeAsset { get; set; }


        public Boolean CheckDepartmentAsset { get; set; }


        public Boolean CheckEmployeeAsset { get; set; }

        /// <summary>
        /// The same pattern again, for the impairment account.
        /// </summary>
        public int ImpairmentAid { get; set; }
        public Boolean CheckBtypeImpairment { get; set; }


        public Boolean CheckDepartmentImpairment { get; set; }


        public Boolean CheckEmployeeImpairment { get; set; }

        #endregion
    }
}
