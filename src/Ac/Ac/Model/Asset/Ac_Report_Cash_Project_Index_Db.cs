using System;
using Ac.Model.Asset;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1466-项目计划收支Ac_Report_Cash_Project_Index_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Cash_Project_Index")]
    public class Ac_Report_Cash_Project_Index_Db : BasicsDb
    {
        /// <summary>
        /// 1466-项目计划收支Ac_Report_Cash_Project_Index_Db
        /// </summary>
        public Ac_Report_Cash_Project_Index_Db()
        {           
        
			// UserCode, FullName and Comment start empty so a plan saved with those fields left
			// blank holds empty strings, not null.
			this.UserCode = string.Empty;
			this.FullName = string.Empty;
			this.Comment = string.Empty;				
			// CreateDate is stamped with the local clock when the object is built, not when it is
			// saved, so a record built early and saved later keeps the earlier time.
			this.CreateDate = DateTime.Now;		
			// ModifyDate stays null until the plan is edited.
			this.ModifyDate = null;					
        }


        /// <summary>
        /// Sid has no doc comment here; in the Index types further up it is the account-set id.
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// true 借方 false 贷方
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// 累计
        /// </summary>
        public decimal AccumulateTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
