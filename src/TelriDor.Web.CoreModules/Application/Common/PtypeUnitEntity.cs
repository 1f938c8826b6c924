/*
 * Pairs a product id with a unit id, and GetPtypePreBuyPrice writes each instance as one row of
 * its temp table to select prices for.
 */
using TelriDor.Models;
using TelriDor.Web.Attachment;
using TelriDor.Web.Bill.Helpers;
using TelriDor.Web.Caches.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Helpers;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.Bill;
using Galbenia.Dependency;
using System;
using System.Web;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public class PtypeUnitEntity : IModel
    {
        public Int64 PID { get; set; }

        public Int64 MUID { get; set; }
    }
}
