using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Services;
using Galbenia.Web.Service;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Customer;
using TelriDor.Web.BasicConfigModules.Applications.BasicConfiguration;
using System.Linq.Expressions;
using TelriDor.Utilities;
using TelriDor.Web.Core.Services.Application;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Services.DataInterface;

using TelriDor.Web.Core.ServiceProxy.Rpc;
using TelriDor.Web.Core.UIUtility.Contracts;
using TelriDor.Web.Core.ViewModel.Bill;
using TelriDor.Web.ServiceInterface.Basic;
using TelriDor.Web.Core.ViewModel.SystemConfig;
using TelriDor.Web.ManufactureCore.Settings;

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
