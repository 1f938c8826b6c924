/*
 * Option selection page that passes the Fullname page parameter to the view as name. The
 * parameters come from SelectOptionPageParam, which also carries an EID.
 */
using System;
using Galbenia.Web.Script;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using System.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.VelraLia.UIPage.System
{
    public class SelectOption : ParamsPagerController<SelectOptionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["name"] = pageParams.Fullname; 
        }
    }
    [Serializable]
    public class SelectOptionPageParam : PageBaseParams
    {
        public string Fullname { set; get; }
        public int EID { set; get; }
    }
}
