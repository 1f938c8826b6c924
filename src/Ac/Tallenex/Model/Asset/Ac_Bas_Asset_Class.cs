using Ac.Model.Enum.Asset;
using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产分类
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Asset_Class")]
    public class Ac_Bas_Asset_Class_Db : BasicsDb
    {
        /// <summary>
        /// Sid is stored on the table as well as on the DTO; it is kept the same on both classes so
        /// values copy across unchanged.
        /// </summary>
        public Int32 Sid { get; set; }
        /// <summary>
        /// 用户编码
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public String Unit { get; set; }

        /// <summary>
        /// 折旧方法
        /// </summary>
        public DepreciationType DepreciationType { get; set; }

        /// <summary>
        /// 使用年限
        /// </summary>
        public Int32 UsageMonth { get; set; }

        /// <summary>
        /// 残值率
        /// </summary>
        public Decimal ResidualsRate { get; set; }

        /// <summary>
        /// 资产科目
        /// 可以为0
        /// </summary>
        public Int32 AssetAid { get; set; }

        /// <summary>
        /// 折旧科目
        /// 可以为0
        /// </summary>
        public Int32 DepreciationAid { get; set; }

        /// <summary>
        /// 费用科目
        /// 可以为0
        /// </summary>
        public Int32 AllocationAid { get; set; }

        /// <summary>
        /// 进项税额科目
        /// 可以为0
        /// </summary>
        public Int32 TaxAid { get; set; }

        /// <summary>
        /// 折旧政策
        /// </summary>
        public Boolean DepreciationPolicy { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
    }

    /// <summary>
    /// 资产分类信息
    /// </summary>
    [Serializable]
    public class Ac_Bas_Asset_Class_Dto
    {
        /// <summary>
        /// This DTO does not inherit BasicsDb, so Id, CreateDate and ModifyDate are declared here.
        /// The four account-name fields below have no column in the Db class.
        /// </summary>
        public Int64 Id { get; set; }
        public Int32 Sid { get; set; }
        /// <summary>
        /// 用户编码
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public String Unit { get; set; }

        /// <summary>
        /// 折旧方法
        /// </summary>
        public DepreciationType DepreciationType { get; set; }

        /// <summary>
        /// 使用年限
        /// </summary>
        public Int32 UsageMonth { get; set; }

        /// <summary>
        /// 残值率
        /// </summary>
        public Decimal ResidualsRate { get; set; }

        /// <summary>
        /// 资产科目
        /// </summary>
        public Int32 AssetAid { get; set; }

        /// <summary>
        /// 折旧科目
        /// </summary>
        public Int32 DepreciationAid { get; set; }

        /// <summary>
        /// 费用科目
        /// </summary>
        public Int32 AllocationAid { get; set; }

        /// <summary>
        /// 进项税额科目
        /// </summary>
        public Int32 TaxAid { get; set; }

        /// <summary>
        /// 折旧政策
        /// </summary>
        public Boolean DepreciationPolicy { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }
        //--------------外键名称---------------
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
        /// 进项税额科目
        /// </summary>
        public string TaxAFullName { get; set; }

        //------------操作类型------------------
        /// <summary>
        /// 操作类型
        /// </summary>
        public Ac.Model.Enum.OperationType OperationType { get; set; }
    }
}
