/*
 * Declares an internal branch (Stype) helper class with no members; it holds no state and the
 * branch application service does not call it.
 */
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Services.Stype;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Stype
{
    /// <summary>
    /// Internal, so visible only within this assembly.
    /// </summary>
    internal class StypeAppHelper
    {
    }
}
