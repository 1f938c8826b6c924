/*
 * Carries a bill type and a list of bill ids from the page to ComparePrice, where doAutoCompare
 * and doCreateBill turn BillIDList into a DataTable passed as @SelectedBill to their stored
 * procedures.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.ReportModules.RequestComparePrice;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.RequestComparePrice
{
    [Serializable]
    public class BillListWithIDDto : IDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据编号列表
        /// </summary>
        public IList<BillIDEntity> BillIDList { get; set; }
    }
}
