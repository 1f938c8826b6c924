using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.Tree
{
    [Serializable]
    public class IniProductPageParam : PageBaseParams
    {
        /// <summary>
        /// OperatorId is captured from the session when the params are created, not when the query
        /// runs.
        /// </summary>
        public IniProductPageParam() 
        {
            this.OperatorId = SessionManager.EID;
        }

      
        public int OperatorId { get;set;}
        /// <summary>
        /// 产品
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 产品类别
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string WID { get; set; }
        /// <summary>
        /// 产品编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string PFullName { get; set; }
    
        /// <summary>
        /// 参数账套
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 来源单据。null/primeCostBill/outBillForCost
        /// </summary>
        public string FromBillType { get; set; }

        /// <summary>
        /// 是否树状
        /// </summary>
        public int IfLine { get; set; }
        /// <summary>
        /// 采购途耗
        /// </summary>
        public string wsonnum { get; set; }

        /// <summary>
        /// 手机端条件，用于消息模块跳转
        /// </summary>
        public string conditions { get; set; }
    }
}
