/*
 * Holds the page parameters of PageBaseParams plus one integer, Bid, and is marked [Serializable]
 * for standard .NET serialization.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.VipModules.UI.VipCardSign.DataSource
{
    [Serializable]
    public class PageVipCardChooseCustomSetDataSource : PageBaseParams
    {
        public int Bid { get; set; }
    }
}
