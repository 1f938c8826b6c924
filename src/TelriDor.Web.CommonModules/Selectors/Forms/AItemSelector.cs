/*
 * A page class that adds no behaviour of its own; its single override only defers to the Galbenia
 * script page's initialisation.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Core.Billings;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using System.Net.Sockets;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// A商品选择器页面
    /// </summary>
    public class AItemSelector : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// Adds nothing to the base initialisation.
        /// </summary>
        public override void Initialize()
        {
            // The override keeps the base setup as its only step.
            base.Initialize();
        }
    }
}
