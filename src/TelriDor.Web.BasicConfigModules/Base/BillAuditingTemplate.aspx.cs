/*
 * Page marked NeedLogin that, after the base setup, seeds its context with empty sid and sfullname
 * values and turns on every flag it sets.
 */
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class BillAuditingTemplate : Page
    {
        #region PageEvents

        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }

        #endregion

        #region Private Helper method

        /// <summary>
        /// Every value here is a constant: the six flags are always true and the two strings always
        /// empty, whatever pageParams holds.
        /// </summary>
        private void InitializeContext()
        {
            this.Context["sid"] = "";
            this.Context["sfullname"] = "";
            this.Context["Invoice"] = true;
            this.Context["CombinationProduct"] = true;
            this.Context["usetransportVisible"] = true;
            this.Context["WxVisable"] = true;
            this.Context["ShowNoAssets"] = true;
            this.Context["sharefee"] = true;
        }

        #endregion        
    }
}
