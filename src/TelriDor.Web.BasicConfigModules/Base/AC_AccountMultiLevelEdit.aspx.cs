/*
 * Page marked NeedLogin that chooses its title from the Type page parameter after the base setup,
 * then sets SaveVisible and isadmin to true whatever the type.
 */
using System;
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class AC_AccountMultiLevelEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }

        private void InitializeContext()
        {
            string type = pageParams["Type"].ToString();
            string title = "";
            // Only "add" and "check" have titles, and the switch compares exactly, so any other
            // Type leaves the title empty while the two flags below are still set.
            switch (type)
            {
                case "add":
                    title = "会计科目多级权限";
                    break;
                case "check":
                    title = "操作员【】科目权限";
                    break;

            }
            this.Context["SaveVisible"] = true;
            this.Context["isadmin"] = true;
            this.Context["title"] = title;
        }
    }
}
