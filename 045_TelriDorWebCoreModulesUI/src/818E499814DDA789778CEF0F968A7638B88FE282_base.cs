using TelriDor;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CoreModules.UI.Tools;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.FrameWorks;
using Microsoft.AspNetCore.Http;
