using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产减少科目
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Decrease_Account")]
    public class Ac_Bill_Asset_Decrease_Account_Db : BaseDb
    {
        /// <summary>
        /// Comment starts as empty so that a row inserted without one writes empty text. Mid is the
        /// Id of the disposal bill this account line belongs to.
        /// </summary>
        public Ac_Bill_Asset_Decrease_Account_Db()
        {
            this.Comment = string.Empty;
        }
        #region 状态跟踪字段

        #endregion

        #region 映射字段
        /// <summary>
        /// 减少ID
        /// </summary>
        public Int64 Mid { get; set; }

        /// <summary>
        /// 科目ID
        /// </summary>
        public Int32 Iid { get; set; }

        /// <summary>
        /// 结算金额
        /// </summary>
        public decimal SettlementTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }

        #endregion

    }

    /// <summary>
    /// 资产减少科目传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Decrease_Account_Dto
    {
        #region 映射字段
        /// <summary>
        /// Mid here links to the disposal bill, the same as in the Db class. UserCode, FullName,
        /// AId and the Check flags describe the account and are not stored on this row.
        /// </summary>
        public Int64 Id { get; set; }
        /// <summary>
        /// 资产ID
        /// </summary>
        public Int64 Mid { get; set; }

        /// <summary>
        /// 科目ID
        /// </summary>
        public Int32 Iid { get; set; }
        /// <summary>
        /// 结算金额
        /// </summary>
        public decimal SettlementTotal { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
        /// <summary>
        /// 科目编号
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 科目名称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 科目ID
        /// </summary>
        public int AId { get; set; }

        /// <summary>
        /// 是否选择往来单位
        /// </summary>
        public Boolean CheckBtype { get; set; }

        /// <summary>
        /// 是否选择部门	
        /// </summary>
        public Boolean CheckDepartment { get; set; }

        /// <summary>
        /// 是否选择职员
        /// </summary>
        public Boolean CheckEmployee { get; set; }

        #endregion

    }
}
