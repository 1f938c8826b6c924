/*
 * Parameters for the per-warehouse alarm limit grid of one product. StockAlertSetDgDataProvider
 * reads pid, unit1, ktypeid and stypeid from it; the code, name and caption fields are not read by
 * that provider.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;




namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{
    /// <summary>
    /// StockAlertSetDgPageParam
    /// </summary>
    [Serializable]
    public class StockAlertSetDgPageParam : PageBaseParams
    {
        public StockAlertSetDgPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        ///<summary>
        /// 授权人员id
        ///</summary>		
        public int OperatorId
        {
            get;
            set;
        }

        /// <summary>
        /// Product id used in both joins of DoMutipleChoiceQuery; SetQueryParams does not update
        /// it.
        /// </summary>
        public int pid { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public string fusercode { get; set; }
        public string ffullname { get; set; }
        public string caption { get; set; }
        public string unit1 { get; set; }
        public string ktypeid { get; set; }
        public string stypeid { get; set; }

    }
}
