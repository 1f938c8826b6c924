/*
 * Serializable carrier for a bill number ID, a separate ID and a bill code, with no behaviour of
 * its own.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using System;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Config;
using JalviTec.ORM;


namespace TelriDor.Web.ReportModules.Common.SearchAskResPrice
{
    [Serializable]
    public class BillDetailListParam
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public long BillNumberID { get; set; }

        public long ID { get; set; }

        public string BillCode { get; set; }

    }
}
