/*
 * Condition pane for a single goods line. Initialize splits the caption from the page parameters
 * at the full-width closing parenthesis and shortens each half when it is long. It then puts the
 * rebuilt caption into Context.
 */
using System;
using System.Linq;
using System.Text;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using Data = System.Data;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryList
{
    public class ShowLineCondition : ParamsPagerController<ShowStockDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            string caption = pageParams.SinglePtypeCaption;
            // The caption must be non-null and contain '）'; otherwise LastIndexOf gives -1 and
            // Substring throws. For "A（x）B" the first part is "A（x" and the second is "B", rebuilt
            // as "A（x）B".
            string ptypecaption = caption.Substring(0, caption.LastIndexOf('）'));
            string pcaption = caption.Substring(caption.IndexOf('）') + 1);
            System.Text.StringBuilder sb = new StringBuilder();
            // A part over 50 characters is cut to its first 25 plus "...", so a 60-character name
            // becomes 28 characters. The closing parenthesis is re-added either way.
            if (ptypecaption.Length > 50)
            {
                sb.Append(ptypecaption.Substring(0,25) +"...）");
            }
            else
            {
                sb.Append(ptypecaption + "）");
            }
            if (pcaption.Length > 50)
            {
                sb.Append(pcaption.Substring(0, 25) + "...");
            }
            else
            {
                sb.Append(pcaption);
            }
            Context["SinglePtypeCaption"] = sb.ToString();
        }

    }
}
