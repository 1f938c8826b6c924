/*
 * Declares a page marked NeedLogin whose Initialize only calls the base Page setup, so it adds no
 * context values, web methods or state of its own.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.OpManage;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.XSSF.UserModel;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.EcoProduct
{
    [NeedLogin]
    public class EcoProductDetail : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            
        }
    }
}
