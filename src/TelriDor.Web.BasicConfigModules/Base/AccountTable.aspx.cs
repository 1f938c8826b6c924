/*
 * Page marked NeedLogin that, after the base setup, always sets TableIsUsed to true and
 * AcTableName to one fixed name.
 */
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class AccountTable : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }

        private void InitializeContext()
        {
            Context["TableIsUsed"] = true;
            Context["AcTableName"] = "企业会计制度科目";
        }
    }
}
