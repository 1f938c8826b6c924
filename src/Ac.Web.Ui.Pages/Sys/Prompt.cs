/*
 * Sets a message for the page from the type query value: 1 gives the no-permission text and 2
 * gives the not-logged-in text.
 */
using System.Linq.Expressions;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Business.Core.Extension;
using Ac.Model;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Model.System;
using Ac.Web.Core;
using Ac.Web.Core.Selecter;
using Galbenia.Web.Extensions;
using Ac.Model.Report;
using Ac.Web.Core.Service;
using Galbenia;
using Ac.Core;
using SqlSugar;

namespace Ac.Web.Ui.Pages.Sys
{
    public class Prompt : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var type = HttpContext.Request.QueryString["type"];

            // Any other or missing type leaves text unset.
            if (type == "1")
            {
                Context["text"] = "无权限访问";
            }
            if (type == "2")
            {
                Context["text"] = "未登录";
            }
        }
    }
}
