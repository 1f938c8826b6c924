/*
 * Backs the web page for one subcontract bill type, identified by BillTypes. The constructor
 * resolves its services and binds the bill app service to that type. Initialize then fills Context
 * with the bill to show and with display flags taken from user config and limit settings. Most web
 * methods pass client calls straight to the public or bill app service. Save and Audit wrap the
 * input in a mapper for billManager.Save and turn validation failures into an error result instead
 * of an exception.
 */
using Galbenia.Dependency;
using System;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using System.Reflection.Emit;

using TelriDor;
using System.Collections.Generic;
using System.Data;
using System.Linq;


using TelriDor.Web.Logger.BillOperationLog;

using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;

using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractPQSend;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPQSendBill
{
	[AuthorityProvider(typeof(SubcontractPQSendBillLimitValidator), SubcontractPQSendBillPagePowerItem.SeePage)]
	public class SubcontractPQSendBill : BillBaseController<SubcontractPQSendPageParams>, IBillPages
	{
		/// <summary>
		/// Used only by Save and Audit, which both hand it a DefaultBillObjectMapper built over the
		/// client's save DTO.
		/// </summary>
		protected ISubcontractBillManager billManager;

		public BillType BillTypes
		{
			get
			{
				//显示单据类型
				return BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE;
            }
		}

		public ISubcontractPQSendBillAppService SubcontractPQSendBillAppService { get; }

		public IPublicAppService PublicAppService { get; }

		private BillType billType { get; }

        #region 构造

        public SubcontractPQSendBill()
		{
			this.billManager = Resolve<ISubcontractBillManager>();
			this.SubcontractPQSendBillAppService = Resolve<ISubcontractPQSendBillAppService>();
			// Bound right after resolving, so Initialize and every web method reach a service
			// already tied to this page's bill type.
			this.SubcontractPQSendBillAppService.Bind(this.BillTypes);
			this.PublicAppService = Resolve<IPublicAppService>();
		}

		#endregion

		public override void Initialize()
		{
            base.Initialize();
            this.Context["FirstRefreshFormula"] = false;

			// With no page parameters the page opens a blank bill, using -1 as the "no bill yet"
			// id.
			if (this.pageParams == null)
			{
				this.Context["Bill"] = this.SubcontractPQSendBillAppService.NewBill(new LoadBillBaseDto() { BillNumberID = -1, BillType = this.BillTypes.ToInt() });
			}
			else
			{
				// An existing bill is loaded only when the id is positive and ModifyAuditBill is
				// 0. If ModifyAuditBill is nonzero and the bill is not generated from a task,
				// control falls through to a blank new bill.
				if (this.pageParams.BillNumberId > 0 && this.pageParams.ModifyAuditBill == 0)
				{
					long billNumberID = this.pageParams.BillNumberId;
					// Reuses the LoadBill web method, so a failed load here throws the same fixed
					// "bill does not exist or was deleted" message.
					SubcontractPQSendBillOutput output = this.LoadBill(billNumberID);
					this.Context["Bill"] = output;
				}
				else if (this.pageParams.IsSubcontractTaskGenBill)
				{
					// Only bills generated from a subcontract task can recalculate formulas on
					// first display, and only when the user config enables it. The other paths
					// keep the false set above.
					this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
					this.Context["Bill"] = this.SubcontractPQSendBillAppService.GenSubcontractPQSendBill(this.pageParams.FromBillNumberId);
				}
				else
				{
					this.Context["Bill"] = this.SubcontractPQSendBillAppService.NewBill(new LoadBillBaseDto()
					{
						BillNumberID = -1,
						BillType = this.BillTypes.ToInt()
					});
				}
			}
			// IsShow of 1 selects the "MyFlexBlock" style with isshow false. Any other value
			// selects "MyFlexBlock2" with isshow true.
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

			//是否允许表格修改
			this.Context["GridReadOnly"] = true;

			//是否允许双计量
			this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

			// The widest possible DateTime range is published, so no date limit applies by
			// default.
			this.Context["StartDate"] = DateTime.MinValue;
            this.Context["EndDate"] = DateTime.MaxValue;
			//是否允许修改操作员

			this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
			this.Context["ShowBillIsCustom"] = true;
			// Goods number, produce date and valid date each need both the user setting and the
			// public service's permission. The service is asked once per flag.
			this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && this.PublicAppService.AllowDateGoodsnumberCosting();
			this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && this.PublicAppService.AllowDateGoodsnumberCosting();
			this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && this.PublicAppService.AllowDateGoodsnumberCosting();
			this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
			this.Context["ShowPrintOrder"] = true;
            this.Context["SerialPrintVisible"] = true;
            this.Context["CloseVisible"] = true;

            this.Context["BasicUnitVisible"] = false;
            this.Context["BasicUnitNumVisible"] = false;


            string ini = this.Request.QueryString["ini"];
            // Only an exact "1" in the ini query string picks the 345/245 heights with the line
            // hidden. A missing or any other value picks 310/290 with the line shown.
            if (!string.IsNullOrEmpty(ini) && ini.Equals("1"))
            {
                this.Context["mminPagehight"] = 345;
                this.Context["mPagehight"] = 245;
                this.Context["isShowLine"] = false;
            }
            else
            {
                this.Context["mminPagehight"] = 310;
                this.Context["mPagehight"] = 290;
                this.Context["isShowLine"] = true;
            }

            this.Context["LIMIT_SUBCONTRACTTASK_BILL_VIEW"] = LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_VIEW;

            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            // Buy order or sale order view rights alone enable the load bar. Buy request and ask
            // price view rights count only outside the S1 version.
            this.Context["v_loadbar"] = LimitSetting.LIMIT_BUY_ORDER_VIEW || LimitSetting.LIMIT_SALE_ORDER_VIEW ||
		                    (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_BUY_REQUEST_VIEW) ||
		                    (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_ASK_PRICE_VIEW);
        }


        #region 暴露方法
        [WebMethod]
		public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
		{
			// Returns fresh header data after a save by asking the public service for a new bill
			// of this type, seeded with the client's header values.
			return this.PublicAppService.NewBill(BillTypes, refreshparams);
		}

		[WebMethod]
		public string GetBillCode(BillCodeDto bill)
		{
			return this.PublicAppService.GetBillCode(bill);
		}

		[WebMethod]
		public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
		{
			return this.PublicAppService.GetBillHearderDiyData(billtype);
		}

		[WebMethod]
		public object GetBaseData(int typeid, string type)
		{
			return this.PublicAppService.GetBaseData(typeid, type);
		}

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // The flag is inverted before the call: draft 1 sends 0, any other draft value sends
            // 1.
            int ispre = 0;
            if (draft == 1)
                ispre = 0;
            else
                ispre = 1;
            return this.PublicAppService.IsPrintTipRequired(billtype, ispre);
        }

        [WebMethod]
		public BillAssist GetBillAssist(BillAssist billAssist)
		{
			return this.PublicAppService.GetBillAssist(billAssist);
		}
        #endregion

        #region 暴露方法

        [WebMethod]
		[MethodAuthority(SubcontractPQSendBillPagePowerItem.SaveDraft)]
		[BillOperationLog(BillOperationType.Add)]
		public BillResultOutput Save(SubcontractPQSendBill_SaveDto input)
		{
            try
            {       
                // Only an already stored bill (positive id) gets the current session's employee as
                // reviser. New bills leave Reviser as sent.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }

				var mapper = new DefaultBillObjectMapper<SubcontractPQSendBill_SaveDto>(input, this.BillTypes);
				return billManager.Save(mapper);
			}
			catch (ValidationException ex)
			{
				// Errors from every failed object are flattened into one list and returned as a
				// normal result, so the client sees validation failures as data.
				return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
			}
		}

		[WebMethod]
		[MethodAuthority(SubcontractPQSendBillPagePowerItem.SaveDraft)]
		[BillOperationLog(BillOperationType.AuditedPass)]
		public BillResultOutput Audit(SubcontractPQSendBill_SaveDto input)
		{
            try
            {
                // Audit reuses the save path. It only marks the input audited, with the current
                // employee and time, before mapping. It is guarded by the same SaveDraft power as
                // Save.
                input.IfAudit = 1;
                input.Auditor = SessionManager.EID;
                input.CheckTime = DateTime.Now;
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }

                var mapper = new DefaultBillObjectMapper<SubcontractPQSendBill_SaveDto>(input, this.BillTypes);
				return billManager.Save(mapper);
			}
			catch (ValidationException ex)
			{
				return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
			}
		}

		[WebMethod]
		[MethodAuthority(SubcontractPQSendBillPagePowerItem.Modify)]
		public ResultOutput ReverseAudit(long billnumberid, BillType billType)
		{
			// Reversal goes through the bill app service, not billManager, and uses the
			// caller-supplied bill type.
			return this.SubcontractPQSendBillAppService.ReverseAudit(billnumberid, billType);
		}



        [WebMethod]
		public BillHeaderDto GetNewBillData(HashObject param)
		{
			// Sets the shared public service's _IsIni (default false) before NewBill, so the flag
			// affects this and later calls on the same service instance.
			this.PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
			return this.PublicAppService.NewBill(BillTypes);
		}




        [WebMethod]
        public SubcontractPQSendBillOutput LoadBill(long billnumberId)
        {
            try
            {
                return this.SubcontractPQSendBillAppService.LoadBill(billnumberId, BillTypes);
            }
            catch (Exception ex)
            {
                // The real exception is logged. The caller only gets the generic message, without
                // the original as inner exception.
                this.Log.Log(LogLevel.Error, "LoadBill错误", ex);
                throw new Exception("单据不存在或者被删除！");
            }
        }

        [WebMethod]
		public SubcontractPQSendBillOutput LoadTaskBill(string billnumberIDs, string ProductDetailID)
		{
			return this.SubcontractPQSendBillAppService.LoadTaskBill(billnumberIDs, ProductDetailID);
		}

		[WebMethod]
		public DataTable GetLastOrNextBillInfo(HashObject param)
		{
			// Missing keys default to id -1, falg 1 and IsIni false before the public service
			// picks the previous or next bill of this type.
			long numId = param.GetValue<long>("billNumberID", -1);
			int falg = param.GetValue<int>("falg", 1);
			bool IsIni = param.GetValue<bool>("IsIni", false);
			return this.PublicAppService.GetLastOrNextBillInfo(this.BillTypes, numId, falg, IsIni);
		}



		[WebMethod]
		public BillLoadUrl GetLoadUrl(int billtype)
		{
			return SelectorUtilsService.GetLoadUrl(billtype);
		}
		#endregion

		[WebMethod]
		public List<long> CheckGenQCBill(string checkIds)
		{ 
			// Takes the ids as one string and returns the ids the bill app service reports back
			// for QC bill generation.
			return this.SubcontractPQSendBillAppService.CheckGenQCBill(checkIds);
		}

        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return this.PublicAppService.GetPtypeUsefullifeday(pid);
        }

    }
}
