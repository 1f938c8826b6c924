namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase.Detail
{
    using TelriDor.Web.Core.Pages;
    using System;
    [Serializable]
    public class CashBankDetailBasePageParam : PageBaseParams
    {
        /// <summary>
        /// The operator is taken from the session at construction, not from the client.
        /// </summary>
        public CashBankDetailBasePageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 科目ID
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 科目名称
        /// </summary>
        public string afullname { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string StypeId { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 客户名称 
        /// </summary>
        
        public string cidname { get; set; }

        /// <summary>
        /// 期初现金
        /// </summary>
        public decimal PreQty { get; set; }

        /// <summary>
        /// 期初余额
        /// </summary>
        public decimal PreTotal { get; set; }

        /// <summary>
        /// 期初外币余额
        /// </summary>
        public decimal PreTotalFor { get; set; }

        /// <summary>
        /// 查询类型 1公司2经手人3部门
        /// </summary>
        public string Flag { get; set; }

        /// <summary>
        /// 负转红 0全部 1负单转红单 2正单负单
        /// </summary>
        public int chkRed { get; set; }

        public decimal total { get; set; }
    }
}
