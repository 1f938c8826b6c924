/*
 * Serves the pay-reduce bill page and the AJAX web methods its client calls. The constructor reads
 * the "ini" query flag and resolves two application services, and binds the bill service to this
 * page's fixed bill type. Initialize fills the page Context with either a loaded bill or a blank
 * one, plus display flags. Most web methods hand off directly to PublicAppService or
 * PayReduceBillAppService, while Save and Pass turn validation exceptions into returned results.
 * PublicAppService._IsIni is shared state written by the constructor, Initialize and
 * GetNewBillData, so whichever ran last decides how later NewBill calls behave.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using System.Web;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.UI.Arap.PayReduceBill
{
    /// <summary>
    /// 应付款减少单
    /// </summary>
    [NeedLogin]
	[AuthorityProvider(typeof(PayReduceBillLimitValidator), PayReduceBillPagePowerItem.SeePage)]
	public class PayReduceBill : BillBaseController<PayReduceBillPageParams>, IBillPages, IGridConfigColumns
	{
        /// <summary>
        /// The one bill type this page handles: the constructor binds the bill service to it and
        /// every bill-type-aware public-service call here passes it.
        /// </summary>
        public BillType BillTypes { get { return BillType.PUTMONEY_REDUCE_VCHTYPE; } }

        public IPayReduceBillAppService PayReduceBillAppService { get; }
		/// <summary>
		/// 公共Web服务
		/// </summary>
        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService { get; }

        /// <summary>
        /// The ini flag is true only when the query value is exactly "1"; an absent value or
        /// anything else leaves it false.
        /// </summary>
        public PayReduceBill() : base()
        {
            var sini = Request.QueryString["ini"];
            var ini = false;
            if (sini == "1") ini = true;
            PayReduceBillAppService = Resolve<IPayReduceBillAppService>();
            // Binding happens once here, before any web method reaches LoadBill, Save, Pass or
            // Auditing through this same service instance.
            PayReduceBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            // A starting value only: Initialize replaces it with a loaded bill's IsIni, and
            // GetNewBillData replaces it with the client's flag.
            PublicAppService._IsIni = ini;
        }

		/// <summary>
		/// Reads the query string on its own rather than _IsIni, so a loaded opening bill reached
		/// without "ini=1" still gets the plain title; null is treated as empty, and only "1" adds
		/// the prefix.
		/// </summary>
		private string getTitle()
		{
			var strini = Request.QueryString["ini"];
			if (strini == null)
				strini = "";
			string title = "应付款减少单";
			if (strini == "1")
				title = "期初" + title;
			return title;
        }

		/// <summary>
		/// 初始化控件值
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			//单据查看
			if (this.pageParams.BillNumberId > 0)
			{
                // A positive BillNumberId opens an existing bill; zero or a negative value falls
                // through to a blank bill.
                var id = this.pageParams.BillNumberId;
                var bill = LoadBill(id);
                for (int i = 0; i < bill.Details.Count; i++)
                {
                    // Details with AlertDay 9999 are sent to the page as null, and all other
                    // values pass unchanged.
                    if (bill.Details[i].AlertDay == 9999)
                        bill.Details[i].AlertDay = null;
                }
                this.Context["Bill"] = bill;
                // From here on the ini flag follows the stored bill instead of the query string,
                // so later NewBill calls such as RefreshUIAfterSave match it.
                PublicAppService._IsIni = bill.IsIni;
            }
            else
            {
                this.Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
			// IsShow 1 gives MyFlexBlock with isshow false; any other value, 0 included, gives
			// MyFlexBlock2 with isshow true.
			if (this.pageParams.IsShow == 1)
			{
				this.Context["style"] = "MyFlexBlock";
				this.Context["isshow"] = false;
			}
			else
			{
				this.Context["style"] = "MyFlexBlock2";
				this.Context["isshow"] = true;
            }
            this.Context["title"] = getTitle();
            this.Context["GridReadOnly"] = false;
            this.Context["RedWordColor"] = string.Empty;
            this.Context["RedWord"] = string.Empty;
            this.Context["IsPass"] = false;
            // True only when the configuration allows editing the employee and the user is not an
            // admin.
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            // Calls the same web method the client can call, so the currency list is already there
            // at page load.
            this.Context["Currencies"] = this.GetAccountCurrency();
            this.Context["IsT9Version"] = VersionInfo.IsS9Version();
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            this.Context["configId"] = 171;
            this.Context["ntotalVisible"] = true;
            this.Context["ShowGridComment"] = true;//显示表格行备注
            this.Context["ShowAuditBillProcess"] = false;
            this.Context["ShowPrintOrder"] = true;
            this.Context["QueryAtypeVisible"] = true;
            this.Context["CloseVisible"] = false;
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // Reads _IsIni after the update above, so for a loaded bill it reflects the stored
            // bill; import is offered only when that flag and the import limit are both set.
            this.Context["Import"] = PublicAppService._IsIni && LimitSetting.LIMIT_INI_BILL_IMPORT;
        }

        /// <summary>
        /// 初始化sflag数据
        /// </summary>
        /// <param name="SID"></param>
        public IHashObject GetIniSflag(int SID)
        {
            IHashObject result = null;
            // The context is disposed when the using block ends, after the single query has run.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {

            SqlDbParameters paramsd = new SqlDbParameters();
            paramsd.Add("@SID", SID);
            // The format string has no placeholders, so the SQL is unchanged, and SID reaches the
            // query only through the @SID parameter.
            result= dbContext.SelectFirstRow(string.Format(@"SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID "), paramsd);
            }
            return result;
        }

        /// <summary>
        /// 加载单个单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public PayReduceBillOutput LoadBill(long billnumberId)
		{
            // Shared by Initialize for server-side loading and by the client as a web method.
            return PayReduceBillAppService.LoadBill(billnumberId);
		}

		[WebMethod]
		public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
		{
			// Builds a new header from the previous one's values, using whatever _IsIni was last
			// set to.
			return PublicAppService.NewBill(this.BillTypes, refreshparams);
		}

		[WebMethod]
		public List<AcCurrencyDto> GetAccountCurrency()
		{
            return PublicAppService.GetAccountCurrency();
		}

		[WebMethod]
		public BtypeMonthDayDto GetBtypeMonthDay(int bid)
		{
			return PublicAppService.GetBtypeMonthDay(bid);

		}

		[WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
		{
			return PublicAppService.GetAtypeInfo(sid, billType);
		}

		[WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
		{
			return PublicAppService.GetBtypeArapInfo(bid,sid,cid, billType);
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
		public bool IsPrintTipRequired(int billtype, int draft)
		{
			// draft 1 maps to printType 0 and any other value to 1; for example, draft=0 asks
			// about printType 1.
			int printType = 0;
			if (draft == 1)
				printType = 0;
			else
				printType = 1;
			return PublicAppService.IsPrintTipRequired(billtype, printType);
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

		[WebMethod]
		public BillAssist GetBillAssist(BillAssist billAssist)
		{
			return PublicAppService.GetBillAssist(billAssist);
		}

		[WebMethod]
        public BillResultOutput Auditing(PayReduceBillInput PayReduceBill)
		{
			// No catch here, so a ValidationException from auditing propagates instead of being
			// turned into a result the way Save and Pass do it.
			return PayReduceBillAppService.Auditing(PayReduceBill);
		}

		/// <summary>
		/// 保存单据
		/// </summary>
		/// <param name="PayReduceBill">单据信息</param>
		/// <returns></returns>
		[WebMethod]
		[BillOperationLog(BillOperationType.Modify)]
		[MethodAuthority(PayReduceBillPagePowerItem.SaveDraft)]
        public BillResultOutput Save(PayReduceBillInput PayReduceBill)
		{
			try
			{
				// Permission comes from the SaveDraft item, which the limit validator maps to the
				// modify or the new-bill right depending on the bill id.
				return PayReduceBillAppService.Save(PayReduceBill);
			}
			catch (ValidationException ex)
			{
				// Errors from every validated object are flattened into one list and returned as a
				// result; exceptions of other types still propagate.
				return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
			}
		}

		/// <summary>
		/// 审核单据
		/// </summary>
		/// <param name="PayReduceBill">单据信息</param>
		/// <returns></returns>
		[WebMethod]
		[BillOperationLog(BillOperationType.Pass)]
		[MethodAuthority(PayReduceBillPagePowerItem.Pass)]
        public BillResultOutput Pass(PayReduceBillInput PayReduceBill)
		{
			try
			{
				return PayReduceBillAppService.Pass(PayReduceBill);
			}
			catch (ValidationException ex)
			{
				// Same conversion as Save, so the client gets one result format for validation
				// failures.
				return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
			}
		}

		/// <summary>
		/// 反审核单据
		/// </summary>
		/// <param name="PayReduceBill"></param>
		/// <returns></returns>
		[WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(PayReduceBillInput PayReduceBill)
		{
			// EID comes from the session, not from the input, so the revoke is attributed to the
			// current user.
			var revokeauditparam = new RevokeAuditParams() {
                BillnumberID= PayReduceBill.BillNumberId,
                BillType= PayReduceBill.BillType,
                EID = SessionManager.EID
            };
			return Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>().RevokeAuditBill(revokeauditparam);
		}

		[WebMethod]
		public bool IsContainAudit(PayReduceBillInput PayReduceBill)
		{
			// The same parameters as the revoke call, but without EID, since the check only asks
			// whether the bill has audit records.
			var revokeauditparam = new RevokeAuditParams() {
                BillnumberID= PayReduceBill.BillNumberId,
                BillType= PayReduceBill.BillType
            };
			return Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>().IsContainAudit(revokeauditparam);
        }

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // If the rights table is null, an empty collection is returned and no column is
            // changed.
            FxGridColumnsConfigCollection configs = new FxGridColumnsConfigCollection();
            DataTable dtColumn = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Only ntotal, total and remarks are ever configured; rows for other columns are
            // ignored.
            List<string> notControl = "ntotal,total,remarks".Split(',').ToList();
            if (dtColumn != null)
            {
                for (int i = 0; i < dtColumn.Rows.Count; i++)
                {
                    // Column 0 holds the column name and column 1 its visibility right.
                    string columnName = dtColumn.Rows[i][0].ToString();
                    string strGridVisibleControlRight = dtColumn.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(strGridVisibleControlRight))
                    {
                        // Throws on non-numeric text, and an empty value is skipped before it gets
                        // here; for example, the row ("total", "2") becomes Hidden/ReadOnly, while
                        // a right of 0 adds no entry.
                        int intGridVisibleControlRight = Convert.ToInt32(strGridVisibleControlRight);
                        if (notControl.Contains(columnName))
                        {
                            if (intGridVisibleControlRight == 1)//明细表可见不可编辑
                            {
                                configs.Add(columnName, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                            }
                            else if (intGridVisibleControlRight == 2)//明细表不可见
                            {
                                configs.Add(columnName, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }
            }
            return configs;
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets the shared ini flag from the client's IsIni, or false when the key is missing,
            // before NewBill reads it.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to billNumberID -1, falg 1 and IsIni false; the key "falg" must
            // be sent spelled exactly that way.
            var billNumberID = param.GetValue<long>("billNumberID", -1L);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }
    }
}
