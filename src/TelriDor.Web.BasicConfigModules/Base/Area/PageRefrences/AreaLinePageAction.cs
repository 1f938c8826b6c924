/*
 * Page limit description for the area line page, giving the same answers as the list and edit page
 * actions: no limit items, no owners for any enum passed in, and the menu always shown.
 */
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences
{
    public class AreaLinePageAction : IPageLimit
    {
        public bool IsMenu => true;

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>() { };
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }

        public bool ShowMenu()
        {
            return true;
        }

    }
}
