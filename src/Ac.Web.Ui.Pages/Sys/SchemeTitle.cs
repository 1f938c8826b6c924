/*
 * Has no logic of its own: initialization is only the base page's, so whatever it shows comes from
 * its template and the base class.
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
    public class SchemeTitle : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
