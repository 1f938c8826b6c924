/*
 * Copies the request's title parameter into the script context, or a fixed default title when
 * absent, then runs base initialization.
 */
using Galbenia.Web.Script;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    public class DeleteResult : Page
    {
        public override void Initialize()
        {
            this.Context["title"] = pageParams.Keys.Contains("title") ? pageParams["title"] : "商品";
            base.Initialize();
        }
    }

}
