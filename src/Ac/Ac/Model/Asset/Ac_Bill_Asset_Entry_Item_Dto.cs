using System;
using Ac.Model.Enum;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1450-固定资产期初数据-固定资产列表Ac_Bill_Asset_Entry_Item_Dto
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Entry_Item_Dto
    {
        /// <summary>
        /// This Dto joins one saved line (Id, Mid, AsId and the amounts) with asset card and
        /// account details that have no column in the Item table.
        /// </summary>
        public long Id { get; set; }
        public long Mid { get; set; }
        public long AsId { get; set; }

        /// <summary>
        /// PostingDate has no column in the Item Db type, so a value set here is not written back
        /// with the line.
        /// </summary>
        public DateTime PostingDate { get; set; }
        public decimal OriginalTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal PriceTaxTotal { get; set; }

        /// <summary>
        /// 累计摊销
        /// </summary>
        public decimal IniDepreciationTotal { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 固定资产类别
        /// </summary>
        public string ClassFullName { get; set; }

        /// <summary>
        /// 固定资产科目
        /// </summary>
        public int AssetAid { get; set; }

        /// <summary>
        /// 固定资产类型
        /// </summary>
        public bool AssetCheckBtype { get; set; }

        /// <summary>
        /// 核算部门
        /// </summary>
        public bool AssetCheckDepartment { get; set; }

        /// <summary>
        /// 核算职员
        /// </summary>
        public bool AssetCheckEmployee { get; set; }

        /// <summary>
        /// 固定资产累计摊销科目
        /// </summary>
        public int DepreciationAid { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public bool DepreciationCheckBtype { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public bool DepreciationCheckDepartment { get; set; }

        /// <summary>
        /// 职员
        /// </summary>
        public bool DepreciationCheckEmployee { get; set; }
    }
}
