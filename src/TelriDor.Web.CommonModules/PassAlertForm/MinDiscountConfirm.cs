/*
 * Runs base initialization, then passes the page parameters' MinDiscountConfirm list, unchanged,
 * to the page context under the key mindiscountconfirmdatasource.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections;
using System.Web;

namespace TelriDor.Web.CommonModules.PassAlertForm
{
    public class MinDiscountConfirm : ParamsPagerController<MinDiscountConfirmPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["mindiscountconfirmdatasource"] = this.pageParams.MinDiscountConfirm;
        }
    }

    [Serializable]
    public class MinDiscountConfirmPageParam : PageBaseParams
    {
        public IList MinDiscountConfirm { get; set; }
    }
}
