/*
 * Cash flow project picker that loads every project with Sid 2 into the grid at start-up, ordered
 * by code.
 */
using System.Linq.Expressions;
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

namespace Ac.Web.Ui.Pages.Sys.Selecter.Simple
{
    public class CashProjectSelect : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // No paging or text filter is applied; each row brings Id, code, name and Direction.
            Context["GridDataSource"] = DbManger.Ado.GetDataTable(" SELECT Id, UserCode,FullName,Direction FROM Ac_Report_Cash_Project_Index  WHERE Sid = 2 ORDER BY UserCode");
        }
    }
}
