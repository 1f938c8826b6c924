using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System.Linq.Expressions;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core.DataProviderQuery;


namespace TelriDor.Web.ReportModules.Buy
{
    /// <summary>
    /// 单据设置提供类
    /// </summary>
    public class BillConfigurationDataProvider
    {

    }
    /// <summary>
    /// 单据设置页面参数
    /// </summary>
    public class BillConfigurationPageParam
    {

    }

}
