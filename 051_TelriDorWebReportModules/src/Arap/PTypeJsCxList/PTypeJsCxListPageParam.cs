using Galbenia.Entities;
using TelriDor.Thirds.ClosedXML;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.PTypeJsCxList
{
}
