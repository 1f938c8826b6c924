/*
 * Serializable parameters for the unit list page; the class adds no members, so it carries only
 * what PageBaseParams provides.
 */
using System;

using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Domain;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageReferences
{
    [Serializable]
    public class PTypeUnitListPageParams : PageBaseParams
    {
        public PTypeUnitListPageParams()
        { 
        }
    }
}
