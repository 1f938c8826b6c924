using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;
using System;

namespace TelriDor.Web.Models.Bill.StocksModules
{
    /// <summary>
    /// Stock bill header. It adds the handler (EID) and the two party IDs, DID and SID, along with
    /// their display names.
    /// </summary>
    public class StocksModules_IndexBaseModel : BillBase_IndexModel
    {
        #region Field
        /// <summary>
        /// 经办人
        /// </summary>
        public Int32 EID { get; set; }
        /// <summary>
        /// 供应商码
        /// </summary>
        public Int32 DID { get; set; }

        /// <summary>
        /// 供应商码
        /// </summary>
        public Int32 SID { get; set; }

        /// <summary>
        /// 供应商码
        /// </summary>
        public String SFullName { get; set; }
        /// <summary>
        /// 供应商码
        /// </summary>
        public String DFullName { get; set; }
        /// <summary>
        /// 经办人姓名
        /// </summary>
        public String EFullName { get; set; }
        #endregion
    }
}
