/*
 * SqlSugar entity for table Ac_Bill_Asset_Entry_Account, built on BaseDb; Mid, Iid,
 * SettlementTotal and Comment are columns, while FullName and UserCode are marked IsIgnore and are
 * never mapped to a column.
 */
using System;
using Ac.Model.Asset;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1449-固定资产期初数据-科目余额表Ac_Bill_Asset_Entry_Account_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Entry_Account")]
    public class Ac_Bill_Asset_Entry_Account_Db : BaseDb
    {
        /// <summary>
        /// 1449-固定资产期初数据-科目余额表Ac_Bill_Asset_Entry_Account_Db
        /// </summary>
        public Ac_Bill_Asset_Entry_Account_Db()
        {
            // Comment starts as an empty string, so a new row that never sets it holds empty text
            // rather than null.
            this.Comment = string.Empty;
        }


        public long Mid { get; set; }
        public int Iid { get; set; }
        public decimal SettlementTotal { get; set; }
        public string Comment { get; set; }

        [SugarColumn(IsIgnore = true)]
        public string FullName { get; set; }

        [SugarColumn(IsIgnore = true)]
        public string UserCode { get; set; }
    }
}
