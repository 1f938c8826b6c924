/*
 * Serializable parameter object for the page. Creating it records the current SessionManager.EID
 * as OperatorId, and szPeriod starts as "00" unless it is set.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniArAp
{
    /// <summary>
    /// 往来单位单期初 参数
    /// </summary>
    [Serializable]
    public class ArApStartBasePageParam : PageBaseParams
    {
        public ArApStartBasePageParam()
        {
            // OperatorId is read once, at construction, so an instance keeps the operator of the
            // session that created it unless the value is set again.
            this.OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// szPeriod  默认为00月 如果是调整期初 传 xx月 master 控制
        /// </summary>
        public string szPeriod { get; set; } = "00";
        public int OperatorId { get; set; }
        public string type { get; set; }
        /// <summary>
        /// 往来单位sid
        /// </summary>
        public string SID { get; set; }
        public string Parid { get; set; }
        public string UserCode {get;set;}
        public string FullName { get; set; }
        public int ifLine { get; set; }
    }
}
