/*
 * Page marked NeedLogin that, after the base setup, sets the title context value from the Type
 * page parameter.
 */
using System;
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class Ac_AccountEdit : Page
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
            // "alist" and "atable" each give a fixed title; any other value, including one in
            // different letter case, leaves the title empty.
            switch (type)
            { 
                case "alist":
                    title = "会计科目";
                    break;
                case "atable":
                    title = "科目表";
                    break;
                
            }
            this.Context["title"] = title;
        }
    }
}
