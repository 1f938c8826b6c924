/*
 * Opens a unit picker that shows the unit list passed in the page parameters. Type 1 turns on
 * multi-unit selection and gives the conversion title, while any other Type gets the single
 * auxiliary-unit title.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using Galbenia.Language;
using Galbenia.Web.Script;
using Galbenia.Exceptions;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    [NeedLogin]
    public class PtypeMunitSelector : ParamsPagerController<PTypeInputedUnitSelectorPageParams>
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["Units"] = pageParams.Units;
            // Title and selection mode both hinge on Type == 1 alone, so any value other than 1
            // behaves like 2.
            Context["Title"] = pageParams.Type == 1 ? "换算关系" : "请选择辅助单位";
            Context["IsMultUnitSelection"] = pageParams.Type == 1;
        }
    }
    [Serializable]
    public class PTypeInputedUnitSelectorPageParams : PageBaseParams
    {
        public List<HashObject> Units { get; set; }
        /// <summary>
        /// 1==換算 2=：组合
        /// </summary>
        public int Type { get; set; }
    }
}
