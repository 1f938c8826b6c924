/*
 * Carries the partner list page's query filters: parent class id, partner type and deleted flag.
 * The constructor fills Eid from the session EID, so each new instance starts bound to the current
 * session. Deleted defaults to 0.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences
{
    [Serializable]
    public class BtypeListPageParams:PageBaseParams
    {
        public BtypeListPageParams()
        {
            Eid = SessionManager.EID;
        }

        /// <summary>
        /// 上级编码
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 用户编码
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 往来单位类型类型
        /// </summary>
        public BtypeType BtypeType { get; set; }
        /// <summary>
        /// 删除标记
        /// </summary>
        public int Deleted { get; set; }
    }
}
