/*
 * Declares an internal helper class in the Btype services namespace; the class has no members.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Btype
{
    internal class BtypeAppHelper
    {
}
}
