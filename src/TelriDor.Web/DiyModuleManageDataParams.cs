/*
 * Empty serializable parameter type for the module data source; it carries no filter fields.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class DiyModuleManageDataParams : IPageParams
    {

    }
}
