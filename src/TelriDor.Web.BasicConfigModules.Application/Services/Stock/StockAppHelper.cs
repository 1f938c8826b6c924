/*
 * Declares an internal stock helper class with no members, so it holds no state and adds no
 * behaviour; the stock application service does not call it.
 */
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Services.Stock;
using TelriDor.Web.Logger.BasOperateLog;
using Galbenia.Web.Common;
using TelriDor.Repository.Entitys.Bas;
using Galbenia.AutoMappers;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Stock
{
    /// <summary>
    /// Being internal, this class is visible only inside this assembly, so members added here
    /// cannot reach outside callers.
    /// </summary>
    internal class StockAppHelper
    {
    }
}
