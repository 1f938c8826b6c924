/*
 * Serializable query parameters for the VIP card list. VipCardSignDataSource.Query reads them one
 * by one to fill its stored procedure arguments.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.VipModules.UI.VipCardSign.DataSource
{
    [Serializable]
    public class VipCardSignPageParams : PageBaseParams
    {
        /// <summary>
        /// String filters default to an empty string rather than null, so unset filters reach the
        /// procedure as "".
        /// </summary>
        public string ChvOperatorId { get; set; } = string.Empty;
        public string VipCardId { get; set; } = string.Empty;
        public string VipCardCode { get; set; } = string.Empty;//VIP卡号
        public string Bname { get; set; } = string.Empty;
        public string CreateDate { get; set; } = string.Empty;
        public string EndDate { get; set; } = string.Empty;
        public string EId { get; set; } = string.Empty;
        public string DId { get; set; } = string.Empty;
        public string Cardset { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
        public string Btel { get; set; } = string.Empty;//联系电话
        public string Typename { get; set; } = string.Empty;
        /// <summary>
        /// CzyeV and JfyeV default to 0 when not set.
        /// </summary>
        public int CzyeV { get; set; }
        public int JfyeV { get; set; }
        public int IntPageNo { get; set; }//当前页数
        public int IntPageSize { get; set; }//页容量，每页才有的数量
        public int IntRowCount { get; set; }//查询结果记录总数
        /// <summary>
        /// Defaults to "00001" unless the caller sets it.
        /// </summary>
        public string JkStypeId { get; set; } = "00001";//收款部门Id
    }
}
