/*
 * Transfer shape for one account row, with the Db entity's columns plus Id, UserCode, FullName,
 * AId and three Check flags.
 */
using System;
using Ac.Model.Enum;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1449-固定资产期初数据-科目余额表Ac_Bill_Asset_Entry_Account_Dto
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Entry_Account_Dto
    {
        public long Id { get; set; }
        public long Mid { get; set; }
        public int Iid { get; set; }
        public decimal SettlementTotal { get; set; }
        public string Comment { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        
        /// <summary>
        /// AId and the three Check flags have no matching property on
        /// Ac_Bill_Asset_Entry_Account_Db, so this class is the only one of the two that carries
        /// them.
        /// </summary>
        public int AId { get; set; }
        public bool CheckBtype { get; set; }
        public bool CheckDepartment { get; set; }
        public bool CheckEmployee { get; set; }
    }
}
