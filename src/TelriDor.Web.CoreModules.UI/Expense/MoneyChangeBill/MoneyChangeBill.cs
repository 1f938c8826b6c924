/*
 * Serves the money transfer bill page. The constructor resolves a transfer bill service bound to
 * BillType.Transfer, plus PublicAppService. Initialize always puts a new blank bill and fixed
 * display flags into Context. The WebMethod members answer page calls by passing them to one of
 * those two services. Save and Pass return validation failures as a result object instead of an
 * exception, and GridColumnsConfig turns per-user rights rows into grid column states.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill;
using TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.UI.Expense.MoneyChangeBill
{
    /// <summary>
    /// 此此页面由代码工具生成，请勿忘记和删除对应html文件。
    /// </summary>
    [NeedLogin()]
    [AuthorityProvider(typeof(MoneyChangeBillLimitValidator), MoneyChangeBillPagePowerItem.SeePage)]
    public class MoneyChangeBill : BillBaseController<MoneyChangeBillPageParams>,IBillPages, IGridConfigColumns
    {

        //构造函数等需要的属性，包含如下：
        public BillType BillTypes
        {
            // Fixed bill type; the constructor binds moneyChangeBillAppService to it, and every
            // NewBill call passes it.
            get
            {
                return BillType.Transfer;
            }
        }

        /// <summary>
        /// Resolved and bound in the constructor; only Save and Pass use it.
        /// </summary>
        public IMoneyChangeBillAppService moneyChangeBillAppService { get;}

        public IPublicAppService PublicAppService { get; }


        #region 构造函数
        public MoneyChangeBill()
        {
            moneyChangeBillAppService = Resolve<IMoneyChangeBillAppService>();
            moneyChangeBillAppService.Bind(BillTypes);
            // This page never sets _IsIni on PublicAppService.
            PublicAppService = Resolve<IPublicAppService>();
        }
        #endregion
        #region 初始化方法
        /// <summary>
        /// pageParams is never read here, so the page always starts with a new blank bill and IsIni
        /// fixed at 0.
        /// </summary>
        public override void Initialize()
        {
            //调用基类初始化方法（请勿删除）
            base.Initialize();
            Context["Bill"] = PublicAppService.NewBill(BillTypes);
            Context["GridReadOnly"] = false;
            Context["IsIni"] = 0;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            Context["ShowBillUpFile"] = true;
            Context["ShowBillCustom"] = true;
            Context["NoBillCode"] = UserConfigSetting.NoBillCode;
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            // Currencies are read from PublicAppService directly, not through a page method.
            Context["Currencies"] = PublicAppService.GetAccountCurrency();
            Context["ntotalVisible"] = true;
            Context["totalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = false;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"]=false;

        }
        #endregion


        #region Ajax方法


        /// <summary>
        /// Returns a new bill of the transfer type, built by PublicAppService from the header the
        /// page sends after saving.
        /// </summary>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }



        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        /// <summary>
        /// 检测科目是否被使用
        /// </summary>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// Requires the SaveDraft authority. A ValidationException becomes a result by flattening
        /// the errors of every object in it into one list; other exceptions are not caught.
        /// </summary>
        [WebMethod]
        [MethodAuthority(MoneyChangeBillPagePowerItem.SaveDraft, null)]
        public BillResultOutput Save(MoneyChangeBillInput moneyChangeBill)
        {
            try
            {
                return moneyChangeBillAppService.Save(moneyChangeBill);
            }
            catch (ValidationException ex)
            {
                var list = ex.Objects.SelectMany(i => i.Errors).ToList();
                return list.AsResult();
            }
        }


        /// <summary>
        /// Same flow as Save, but it requires the Pass authority and calls the service's Pass.
        /// </summary>
        [WebMethod]
        [MethodAuthority(MoneyChangeBillPagePowerItem.Pass, null)]
        public BillResultOutput Pass(MoneyChangeBillInput moneyChangeBill)
        {
            try
            {
                return moneyChangeBillAppService.Pass(moneyChangeBill);
            }
            catch (ValidationException ex)
            {
                var list = ex.Objects.SelectMany(i => i.Errors).ToList();
                return list.AsResult();
            }
        }
        #endregion Ajax方法
        /// <summary>
        /// Reads the rights table for the requested config and the session operator; in each row,
        /// column 0 holds a grid column name and column 1 its setting. Every column name is
        /// accepted: 0 marks it not visible, 1 adds Visible, Visible and 2 adds Visible, Editable.
        /// Empty settings and other values add nothing.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(TelriDor.Web.FrameWorks.ControlsEx.FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection visiblecolumns = new FxGridColumnsConfigCollection();
            DataTable dt2 = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // This path needs a non-null table from GetBillGridVisibleControlRight; an empty table
            // yields an empty collection.
            if (dt2.Rows.Count > 0)
            {
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    string strvcname = dt2.Rows[i][0].ToString();
                    string strnvisable = dt2.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(strnvisable))
                    {
                        // A non-empty setting that is not a whole number makes Convert.ToInt32
                        // throw.
                        int nvisable = Convert.ToInt32(strnvisable);
                        if (nvisable == 0)
                        {
                            visiblecolumns.AddVisible(strvcname, false);
                        }
                        else if (nvisable == 1)
                        {
                            visiblecolumns.Add(strvcname, DatafieldStatus.Visible, DatafieldStatus.Visible);
                        }
                        else if (nvisable == 2)
                        {
                            visiblecolumns.Add(strvcname, DatafieldStatus.Visible, DatafieldStatus.Editable);
                        }
                    }
                }
            }
            return visiblecolumns;
        }
    }

    /// <summary>
    /// 页面参数类。
    /// </summary>
    [Serializable]
    public class MoneyChangeBillPageParams : BillPageBaseParams
    {
        
    }
}
