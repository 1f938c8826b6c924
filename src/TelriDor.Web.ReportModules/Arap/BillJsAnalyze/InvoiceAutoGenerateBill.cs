/*
 * Prepares the page that generates purchase or sales invoices automatically. Initialize picks the
 * invoice kind from GenBillType. It loads the saved generation settings for that kind, page and
 * operator. It then limits the "generate as audited" choice by the user's re-audit permission and
 * decides whether the make-out mode is fixed by the caller or taken from those saved settings.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Galbenia.Web.Utils;
using System;
using System.Web;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.BillJsAnalyze
{
    /// <summary>
    /// 发票类表单自动生成页面
    /// </summary>
    public class InvoiceAutoGenerateBill : ParamsPagerController<InvoiceAutoGenerateBillParam>
    {
        IPublicAppService publicAppService = null;
        
        public InvoiceAutoGenerateBill()
        {
            publicAppService = this.Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            IHashObject entity = null;
            var title = string.Empty;
            var flag = true;
            // Only an exact match on the purchase invoice type takes this branch; any other
            // GenBillType value, including zero, is treated as a sales invoice.
            if (pageParams.GenBillType == BillType.INVOICE_BUY_VCHTYPE.ToInt())
            {
                title = "生成采购发票";
                entity =
                    publicAppService.GetGeBillRecord(BillType.INVOICE_BUY_VCHTYPE, this.pageParams.PageID, SessionManager.EID);
                flag = LimitSetting.LIMIT_AUDIT_REAUDIT_BUYINVOICE;
            }
            else
            {
                title = "生成销售发票";
                entity =
                    publicAppService.GetGeBillRecord(BillType.INVOICE_SALE_VCHTYPE, this.pageParams.PageID, SessionManager.EID);
                flag = LimitSetting.LIMIT_AUDIT_REAUDIT_SALEINVOICE;
            }
            Context["Title"] = title;
            // With no saved record, defaults are used: a grid count of 500 and generation as
            // unaudited bills.
            if (entity == null)
            {
                entity = new HashObject();
                entity["gridcount"] = 500;
                entity["genbillispass"] = 0;
            }
            else if (!flag)
            {
                entity["genbillispass"] = 0;
            }
            Context["Entity"] = entity;
            // The option list is a value=text string; without permission it offers only the
            // unaudited option.
            if (flag)
            {
                Context["genbillispassstr"] = "0=生成为未审核单据,1=生成为已审核单据";
            }
            else
            {
                Context["genbillispassstr"] = "0=生成为未审核单据";
            }

            Context["enableMakeOutMode"] = true;
            // A positive MakeOutMode from the caller fixes the mode and disables the selector;
            // otherwise the saved mode is used, falling back to 1.
            if (pageParams.MakeOutMode > 0)
            {
                Context["makeoutmode"] = pageParams.MakeOutMode;
                Context["enableMakeOutMode"] = false;
            }
            else
            {
                Context["makeoutmode"] = entity.GetValue<int>("makeoutmode",1);
            }

            // "****" replaces employee and department names when their column-view permissions are
            // off; an empty string means show them.
            Context["EtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****"; 
            Context["DtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_DTYPE_NAME_VIEV ? "" : "****";
        }
    }

    
    /// <summary>
    /// Parameters for InvoiceAutoGenerateBill; PageID and GenBillType select which saved generation
    /// record is loaded.
    /// </summary>
    [Serializable]
    public class InvoiceAutoGenerateBillParam : PageBaseParams
    {
        public int BillType { get; set; }
        public string PageID { get; set; }
        /// <summary>
        /// Only values greater than zero lock the make-out mode.
        /// </summary>
        public int MakeOutMode { get; set; }
        /// <summary>
        ///生成的单据类型：163，162
        /// </summary>
        public int GenBillType { get; set; }
    }
}
