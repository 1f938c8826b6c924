/*
 * Page parameters for the workshop material detail report. The constructor stamps the current
 * session's employee ID into OperatorId, so each new instance carries the signed-in operator
 * unless that property is later overwritten.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Detail
{
    [Serializable]
    public class WorkShopMaterialDetailPageParams : PageBaseParams
    {
        public WorkShopMaterialDetailPageParams()
        {
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        /// <summary>
        /// Like the other ID filters, this is held as a string, not a number.
        /// </summary>
        public string PID { get; set; }

        public string WID { get; set; }

        public string ItemID { get; set; }

        public string GoodsNumber { get; set; }

        public string EID { get; set; }
        
        public string BrandID { get; set; }
        
        public string PCID { get; set; }
        
        public string SID { get; set; }
        
        /// <summary>
        /// These show and hide options are plain integers and are not range-checked here.
        /// </summary>
        public int IsShowStop { get; set; }
        
        public int ShowTrueNumber { get; set; }
        
        public int HideStop { get; set; }
        
        public string OrderField { get; set; }
        
        public string OrderType { get; set; }

        public int ShowRedWord { get; set; }
        /// <summary>
        /// 不是从左边菜单进入的其它页面 跳转 都为true
        /// </summary>
        public bool IsNotFromMenu { get; set; }  

        /// <summary>
        /// 快捷键指定菜单 跳转页面
        /// </summary>
        public string pageUrl { get; set; }
    }
}
