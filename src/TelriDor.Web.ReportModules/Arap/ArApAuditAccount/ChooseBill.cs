/*
 * Fills the page context with five bill lists and their selected bill types, both taken from the
 * page parameters, then sets flags that show or hide the settlement and subcontract sections.
 * Initialize reads pageParams only after base.Initialize has run. IsSubcontract is a web method
 * the client can call, and Initialize also calls it directly, but only when IsBillSettlement is
 * not 1. Each call opens and disposes its own database context.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount
{
    public class ChooseBill : ParamsPagerController<ChooseBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Each list goes under a ...data key and its selected type under the matching ...value
            // key, for the plain, other, subcontract, expense and vip pairs.
            this.Context["data"] = this.pageParams.Bills;
            this.Context["value"] = this.pageParams.BillType;
            this.Context["otherdata"] = this.pageParams.OtherBills;
            this.Context["othervalue"] = this.pageParams.OtherBillType;
            this.Context["subcontractdata"] = this.pageParams.SubcontractBills;
            this.Context["subcontractvalue"] = this.pageParams.SubcontractBillType;
            this.Context["expensedata"] = this.pageParams.ExpenseBills;
            this.Context["expensevalue"] = this.pageParams.ExpenseBillType;
            this.Context["vipdata"] = this.pageParams.VipBills;
            this.Context["vipvalue"] = this.pageParams.VipBillType;

            // For bill settlement, with IsBillSettlement equal to 1, both the settlement and
            // subcontract sections are turned off. Otherwise the subcontract section depends on
            // the system setting.
            if (this.pageParams.IsBillSettlement==1)
            {
                this.Context["IsBillSettlement"] = false;
                this.Context["IsSubcontract"] = false;
            }
            else
            {
                this.Context["IsBillSettlement"] = true;
                this.Context["IsSubcontract"] = IsSubcontract();
            }
           
        }

        [WebMethod]
        public bool IsSubcontract()
        {
            var factory = IocInstance.Resolve<IDbContextFactory>("");
            // The context lives only for this one scalar query and is disposed as the method
            // returns.
            using (var db = factory.Create())
            {
                // This is true only when the ProdcutClassify setting is '1' or '999'.
                bool isSubcontract = db.ExecuteScalar<bool>(
                           @"SELECT CASE WHEN (SubValue='1' OR SubValue='999') THEN 1 ELSE 0 END FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify'
                ", null, null, null, System.Data.CommandType.Text);
                return isSubcontract;
            }
        }
    }
}
