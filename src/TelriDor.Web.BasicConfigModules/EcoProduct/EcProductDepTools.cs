/*
 * Login-only page that reads ztkey from its page parameters, defaulting to empty. It exposes the
 * key along with a flag that is true only when the key is non-empty.
 */
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.BasicConfigModules.EcoProduct
{
    [NeedLogin]
    public class EcProductDepTools : Page
    {
        private IHashObject PageParams;
        public override void Initialize()
        {
            base.Initialize();
            PageParams = pageParams;

            string key2 = PageParams.GetValue("ztkey", "");

            this.Context["ztkey"] = key2;

            this.Context["ztkeyvisible"] = !String.IsNullOrEmpty(key2);

        }
    }
}
