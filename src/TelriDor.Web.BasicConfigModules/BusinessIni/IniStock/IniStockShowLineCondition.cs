/*
 * Page controller whose only work after base initialization is copying SinglePtypeCaption from its
 * ShowStockDetailConditionPageParam into the page context.
 */
using AutoMapper;
using Galbenia.Web.Ajax;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Versions;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock
{
    /// <summary>
    /// 显示批次条件
    /// </summary>
    public class IniStockShowLineCondition : ParamsPagerController<ShowStockDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The caption is passed through as given, so a null caption reaches the page as null.
            Context["SinglePtypeCaption"] = pageParams.SinglePtypeCaption;
        }
    }
}
