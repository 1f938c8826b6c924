/*
 * Serializable data object that pairs a numeric BillType with a list of BillIndexEntity items. It
 * implements IDto and TelriDor.IModel and carries no behavior.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Arap.BillJsAnalyze
{
    [Serializable]
    public class BatchGenInvoiceDto: IDto, TelriDor.IModel
    {
        public int BillType { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public IList<BillIndexEntity> BillList { get; set; } 
    }
}
