using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产设备
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Asset_Device")]
    public class Ac_Bas_Asset_Device_Db : BaseDb
    {
        /// <summary>
        /// Strings start as empty rather than null so that a device saved without them writes empty
        /// text. UsedDate stays null until a real date is set.
        /// </summary>
        public Ac_Bas_Asset_Device_Db()
        {
            this.UserCode = string.Empty;
            this.FullName = string.Empty;
            this.Standards = string.Empty;
            this.Unit = string.Empty;
            this.UsedDate = null;
            this.Comment = string.Empty;
        }

        #region 状态跟踪字段

        #endregion

        #region 映射字段

        /// <summary>
        /// 资产ID
        /// </summary>
        public Int64 Mid { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public String Standards { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public String Unit { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public Decimal Qty { get; set; }

        /// <summary>
        /// 台账原值合计
        /// </summary>
        public Decimal Total { get; set; }

        /// <summary>
        /// 投入使用日期
        /// </summary>
        public DateTime? UsedDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
        #endregion



    }

    /// <summary>
    /// 资产设备DTO
    /// </summary>
    [Serializable]
    public class Ac_Bas_Asset_Device_Dto : BaseDb
    {
        #region 映射字段
        /// <summary>
        /// 资产ID
        /// </summary>
        public Int64 Mid { get; set; }
        /// <summary>
        /// 用户编码
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public String Standards { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public String Unit { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public Decimal Qty { get; set; }

        /// <summary>
        /// 台账原值合计
        /// </summary>
        public Decimal Total { get; set; }

        /// <summary>
        /// 投入使用日期
        /// </summary>
        public DateTime? UsedDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
        #endregion
    }
}
