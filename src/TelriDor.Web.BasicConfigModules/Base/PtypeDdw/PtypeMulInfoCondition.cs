/*
 * A page marked [NeedLogin] whose initialization only runs the base Page logic; it adds no Context
 * entries, data sources or web methods of its own.
 */
using System.Web;
using JalviTec.Standard;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.PtypeDdw.DataSources;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.BasicConfigModules.Base.PtypeDdw.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDdw
{
    [NeedLogin]
    public class PtypeMulInfoCondition : Page
    {
        #region 覆盖方法
        public override void Initialize()
        {
            base.Initialize();
             
        }

       
        #endregion
    }
}
