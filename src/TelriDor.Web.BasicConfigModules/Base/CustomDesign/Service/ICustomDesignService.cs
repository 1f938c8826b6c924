/*
 * Internal contract: DoSave takes a list of design DTOs with a config module ID string and returns
 * a bool.
 */
using TelriDor.Web.BasicConfigModules.Base.CustomDesign.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.CustomDesign.Service
{
    internal interface ICustomDesignService
    {
        bool DoSave(List<CustomDesignDto> dtos, string configmoduleid);
    }
}
