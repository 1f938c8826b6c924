/*
 * Serves the receivables-reduction bill page: the controller fills the page Context when the page
 * initializes and exposes web methods the client calls to load, save, pass and revoke bills and to
 * look up related data. Almost every call is forwarded to one of two application services. Both
 * services are resolved in the constructor, which also writes the query-string opening-balance
 * flag onto PublicAppService. Initialize and GetNewBillData later overwrite that flag, so anything
 * reading it afterwards sees the newer value. Save and Pass turn validation exceptions into result
 * objects instead of letting them escape. GatherReduceBillLimitValidator, named in the
 * AuthorityProvider attribute, maps each power item to a limit setting, and opening-balance pages
 * are answered by a single search limit.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Operator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos;

namespace TelriDor.Web.CoreModules.UI.Arap.GatherReduceBill
{
    /// <summary>
    /// 应收款减少单
    /// </summary>
	[NeedLogin]
    [AuthorityProvider(typeof(GatherReduceBillLimitValidator), GatherReduceBillPagePowerItem.SeePage)]
	public class GatherReduceBill : BillBaseController<GatherReduceBillPageParams>, IBillPages, IGridConfigColumns
	{
        #region 构造函数
				
		/// <summary>
		/// Fixed bill type used by RefreshUIAfterSave, GetNewBillData and GetLastOrNextBillInfo, so
		/// every bill built or browsed here is of the same type as the one Initialize creates.
		/// </summary>
		public BillType BillTypes
        {
            get { return BillType.GETMONEY_REDUCE_VCHTYPE; }
        }

		public IGatherReduceBillAppService GatherReduceBillAppService { get; }

		public IPublicAppService PublicAppService { get; }

		/// <summary>
		/// Only the exact query value "1" marks an opening-balance bill. A missing parameter, "0"
		/// or "true" all leave the flag false. The flag is written to PublicAppService as soon as
		/// the service is resolved, before Initialize runs.
		/// </summary>
		public GatherReduceBill() : base()
        {
			string ini = Request.QueryString["ini"];
			bool isini = false;
			if (ini == "1")
			{
				isini = true;
			}

			GatherReduceBillAppService = Resolve<IGatherReduceBillAppService>();
			PublicAppService = Resolve<IPublicAppService>();
			PublicAppService._IsIni = isini;
        }

        #endregion

        #region WebMethod接口

		/// <summary>
		/// Plain pass-through, also called by Initialize to fill Context["Bill"] when an existing
		/// bill id is given.
		/// </summary>
		[WebMethod]
		public GatherReduceBillOutput LoadBill(long billnumberId)
		{
			return GatherReduceBillAppService.LoadBill(billnumberId);
		}

        #endregion

		#region 上下文，包括上下文事件

		/// <summary>
		/// Builds the page title from the query string only. For example, ?ini=1 gives "期初应收款减少单"
		/// and no ini gives "应收款减少单". Null is replaced with an empty string first, so the
		/// comparison never sees null. The title does not follow the IsIni value that Initialize
		/// takes from a loaded bill.
		/// </summary>
		private string getTitle()
		{
			string ini = Request.QueryString["ini"];
			if (ini == null)
			{
				ini = "";
			}

			string title = "应收款减少单";
			if (ini == "1")
			{
				title = "期初" + title;
			}

			return title;
		}

		public override void Initialize()
		{
			base.Initialize();
			// A positive BillNumberId opens an existing bill. Zero or a negative id starts a new
			// one.
			if (pageParams.BillNumberId > 0)
			{
				var billNumberId = pageParams.BillNumberId;

				var outputdto = LoadBill(billNumberId);
				Context["Bill"] = outputdto;
				// For an existing bill, the bill's own IsIni replaces the flag the constructor
				// took from the query string.
				PublicAppService._IsIni = outputdto.IsIni;
            }
			else
			{
				Context["Bill"] = PublicAppService.NewBill(BillType.GETMONEY_REDUCE_VCHTYPE);
			}

			// Only IsShow == 1 hides the block and switches the style. Any other value, including
			// 0, keeps it visible.
			if (pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
			Context["title"] = getTitle();
			Context["GridReadOnly"] = false;
			Context["RedWordColor"] = string.Empty;
			Context["RedWord"] = string.Empty;
			Context["IsPass"] = false;

			//是否允许修改经办人
			Context["IfChangeEmployee"] = (UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin);

			//币别
			Context["Currencies"] = GetAccountCurrency();

			//T9版本标识
			Context["IsT9Version"] = VersionInfo.IsS9Version();

			// 是否多币种
			Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

			// 列配置编号
			Context["configId"] = 169;
			// These display switches are the same for every bill opened on this page; only the
			// values above depend on the bill and the settings.
			Context["ntotalVisible"] = true;
			Context["ShowGridComment"] = true;
			Context["ShowAuditBillProcess"] = false;
			Context["ShowPrintOrder"] = true;
			Context["QueryAtypeVisible"] = true;
			Context["CloseVisible"] = false;
			Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
			// Must stay after the bill branch so it reads the IsIni of a loaded bill. Import is
			// offered only when the bill is opening-balance and the import limit is granted.
			Context["Import"] = PublicAppService._IsIni && LimitSetting.LIMIT_INI_BILL_IMPORT; //期初才有资格导入
		}
		#endregion


		/// <summary>
		/// 获取期初作废标志
		/// </summary>
		/// <returns></returns>
		public IHashObject GetIniSflag(int SID)
		{
			// Reads the Value column of the first matching row for config number '1' and the given
			// SID. The SID goes in as a SQL parameter. The using block disposes the context before
			// the result is returned.
			IHashObject iSflag = null;
			using (var dbContext = IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
			{
				var sqlParameters = new DbConnection.SqlDbParameters();
				sqlParameters.Add("@SID", SID);
				iSflag = DbConnection.CustomDapperExtensions.SelectFirstRow(dbContext, "SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID ", sqlParameters);
			}
			return iSflag;
		}

		#region 开单接口 - 供前来开单的客户端调用


		/// <summary>
		/// 保存之后需要刷新单据的头部信息
		/// </summary>
		/// <param name="refreshparams">刷新参数</param>
		[WebMethod]
		public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
		{
			// Builds a fresh header of this page's bill type from the header the client sends
			// after a save.
			return PublicAppService.NewBill(BillTypes, refreshparams);
		}

		/// <summary>
		/// 获取账本币别信息
		/// </summary>
		[WebMethod]
		public List<AcCurrencyDto> GetAccountCurrency()
		{
			return PublicAppService.GetAccountCurrency();
		}

		/// <summary>
		/// 获取供应商信用账期
		/// </summary>
		[WebMethod]
		public BtypeMonthDayDto GetBtypeMonthDay(int bid)
		{
			return PublicAppService.GetBtypeMonthDay(bid);
		}

		/// <summary>
		/// 获取收支方向等信息
		/// </summary>
		/// <param name="sid">收支项目编号</param>
		/// <param name="billType">单据类型</param>
		[WebMethod]
		public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
		{
			return PublicAppService.GetAtypeInfo(sid, billType);
		}

		/// <summary>
		/// 根据客户编号、币别和供应商编号获取客户累计信息
		/// </summary>
		/// <param name="bid">客户编号</param>
		/// <param name="sid">收支项目编号</param>
		/// <param name="cid">币别编号</param>
		/// <param name="billType">单据类型</param>
		[WebMethod]
		public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
		{
			return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
		}

		/// <summary>
		/// 获取指定单据类型的最新单据编号
		/// </summary>		
		[WebMethod]
		public string GetBillCode(BillCodeDto bill)
		{
			return PublicAppService.GetBillCode(bill);
		}

		/// <summary>
		/// 获取客户信息
		/// </summary>
		/// <param name="bid">客户编号</param>
		/// <param name="eid">人员编号</param>
		[WebMethod]
		public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
		{
			return	 PublicAppService.GetBtypeEmployeeInfo(bid, eid);
		}

		/// <summary>
		/// 获取客户信息
		/// </summary>
		/// <param name="bid">客户编号</param>
		[WebMethod]
		public BtypeDto GetBtypeInfo(int bid)
		{
			return PublicAppService.GetBtypeInfo(bid);
		}

		/// <summary>
		/// 获取人员信息
		/// </summary>
		/// <param name="eid">人员编号</param>
		[WebMethod]
		public EmployeeDto GetEmployeeInfo(int eid)
		{
			return PublicAppService.GetEmployeeInfo(eid);
		}

		/// <summary>
		/// 获取表头自定义栏位数据，用于编辑该开单界面的表头自定义栏位
		/// </summary>
		/// <param name="billtype">单据类型</param>
		[WebMethod]
		public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
		{
			return PublicAppService.GetBillHearderDiyData(billtype);
		}

		/// <summary>
		/// 获取基本资料数据
		/// </summary>
		/// <param name="typeid">类型编号</param>
		/// <param name="type">类型： warehouse 仓库  IsDefaultStore:是否有仓库权限 所有 EmployeeInDecryption:佣金方案</param>
		[WebMethod]
		public object GetBaseData(int typeid, string type)
		{
			return PublicAppService.GetBaseData(typeid, type); 
		}
		
		/// <summary>
		/// 获取搜索条件
		/// </summary>
		/// <param name="billAssist">条件</param>
		[WebMethod]
		public BillAssist GetBillAssist(BillAssist billAssist)
		{
			return PublicAppService.GetBillAssist(billAssist);
		}

		/// <summary>
		/// 审核单据 - 调用本 Command 审核单据，返回单据审核编号
		/// </summary>
		[WebMethod]
		public BillResultOutput Auditing(GatherReduceBillInput gatherReduceBill)
		{
			// Unlike Save and Pass, this has no ValidationException handler, so any exception from
			// the service reaches the caller.
			return GatherReduceBillAppService.Auditing(gatherReduceBill);
		}

		/// <summary>
		/// 保存 - 调用此方法保存单据，返回单据编号，保存单据会审核单据
		/// </summary>
		/// <param name="GatherReduceBill">应收款减少单动作参数</param>
		[WebMethod]
		[MethodAuthority(GatherReduceBillPagePowerItem.SaveDraft)]
		[BillOperationLog(BillOperationType.Modify)]
		public BillResultOutput Save(GatherReduceBillInput GatherReduceBill)
		{
			try
			{
				// Validation failures are returned as a result rather than thrown.
				return GatherReduceBillAppService.Save(GatherReduceBill);
			}
			catch (ValidationException ex)
			{
				// Errors from every failing object are flattened into one list. For example, two
				// objects with 2 and 1 errors give a list of 3.
				return ValidationExtension.AsResult(ex.Objects.SelectMany(o => o.Errors).ToList());
			}
		}

		[WebMethod]
		public bool IsPrintTipRequired(int billtype, int draft)//draft 1表示草稿
		{
			// A draft (draft == 1) is checked with boType 0. Every other draft value, such as 0,
			// is checked with boType 1.
			int boType = 0;
			if (draft == 1)
			{ boType = 0; }
			else { boType = 1; }
			return PublicAppService.IsPrintTipRequired(billtype, boType);
		} 

		/// <summary>
		/// 复核单据 - 调用此方法复核单据，获取当前业务单据结果
		/// </summary>
		/// <param name="GatherReduceBill">应收款减少单动作参数</param>
		[WebMethod]
		[MethodAuthority(GatherReduceBillPagePowerItem.Pass)]
		[BillOperationLog(BillOperationType.Pass)]
		public BillResultOutput Pass(GatherReduceBillInput GatherReduceBill)
		{
			try
			{
				// Same validation-to-result handling as Save.
				return GatherReduceBillAppService.Pass(GatherReduceBill);
			}
			catch (ValidationException ex)
			{
				return ValidationExtension.AsResult(ex.Objects.SelectMany(o => o.Errors).ToList());
			}
		}
		/// <summary>
		/// 单据撤销
		/// </summary>
		[WebMethod]
		[BillOperationLog(BillOperationType.ReverseAudit)]
		public ResultOutput RevokeAuditBill(GatherReduceBillInput GatherReduceBill)
        {
			// The operator EID is always taken from the session, never from the client input; only
			// the bill id and type come from the request.
			RevokeAuditParams revoke = new RevokeAuditParams();
			revoke.BillnumberID = GatherReduceBill.BillNumberId;
			revoke.BillType = GatherReduceBill.BillType;
			revoke.EID = SessionManager.EID;
			return Resolve<IBillAuditingProvider>().RevokeAuditBill(revoke);
        }

		/// <summary>
		/// 撤销前判断是否持久化审核结果
		/// </summary>
		[WebMethod]
		public bool IsContainAudit(GatherReduceBillInput GatherReduceBill)
        {
			// Builds the same parameters as RevokeAuditBill but without the EID.
			RevokeAuditParams revoke = new RevokeAuditParams();
			revoke.BillnumberID = GatherReduceBill.BillNumberId;
			revoke.BillType = GatherReduceBill.BillType;
			return Resolve<IBillAuditingProvider>().IsContainAudit(revoke);
		}

		/// <summary>
		/// Grid列的显隐和ReadOnly配置
		/// </summary>
		public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
		{
			// Returns an empty collection when the right table is null. Otherwise, column 0 of
			// each row is the field name and column 1 is the visibility code.
			FxGridColumnsConfigCollection config = new FxGridColumnsConfigCollection();
			// 通过配置取基本资料列权限
			DataTable dtC = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
			
			// Only these three field names are ever configured. The match is exact and
			// case-sensitive, so "NTotal" from the table is ignored.
			List<String> NumberList = ("ntotal,total,remarks").Split(',').ToList<String>();
			if (dtC != null)
			{
				for (int i = 0; i < dtC.Rows.Count; i++)
				{
					string datafield = dtC.Rows[i][0].ToString();
					string valuevar = dtC.Rows[i][1].ToString(); // valuevar 值 1:显示未锁定,2:显示已锁定,3:隐藏

					// Rows with an empty code are skipped. A non-numeric code makes
					// Convert.ToInt32 throw FormatException.
					if (!string.IsNullOrEmpty(valuevar))
					{
						int visble = Convert.ToInt32(valuevar);
						if (NumberList.Contains(datafield))
						{
							// Code 1 makes the field editable in both states. Code 2 makes it
							// read-only in the first state only. Code 3 or any other number adds
							// nothing, so the column keeps its default configuration.
							if (visble == 1)
							{
								config.Add(datafield, DatafieldStatus.Editable, DatafieldStatus.Editable);
							}
							else if (visble == 2)
							{
								config.Add(datafield, DatafieldStatus.ReadOnly, DatafieldStatus.Editable);
							}
						}
					}
				}
			}
			return config;
		}

		[WebMethod]
		public BillHeaderDto GetNewBillData(HashObject param)
		{
			// A missing IsIni key defaults to false. The flag is set before NewBill so the new
			// header is built after it is updated.
			PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
			return PublicAppService.NewBill(BillTypes);
		}

		[WebMethod]
		public DataTable GetLastOrNextBillInfo(HashObject param)
		{
			// Defaults apply when keys are absent: billNumberID -1, falg 1, IsIni false. They are
			// passed on unchanged together with this page's bill type.
			var billNumberID = param.GetValue<long>("billNumberID", -1);
			var falg = param.GetValue<int>("falg", 1);
			var isIni = param.GetValue<bool>("IsIni", false);
			return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
		}
		#endregion
	}

	/// <summary>
	/// Supplies the limit values the page binds and decides each permission check for the page and
	/// its guarded methods.
	/// </summary>
	public class GatherReduceBillLimitValidator : ValidatorIsVisit, ILimitValidator, Galbenia.Dependency.ITransientDependency, IPageContextWithLimitSettings
	{
		public GatherReduceBillLimitValidator()
		{

		}

		/// <summary>
		/// Exposes the eight gathering-reduce limits to the page under fixed keys, so client code
		/// can read them by these names.
		/// </summary>
		public BinderLimitList DataBind(IPageController controller)
		{
			var items = new BinderLimitList();
			
			items.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_GATHERING_REDUCE_BILL);
			items.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_GATHERING_REDUCE_PASS);
			items.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_GATHERING_REDUCE_LOAD);
			items.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_GATHERING_REDUCE_PRINT);
			items.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_GATHERING_REDUCE_EXPORT);
			items.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_GATHERING_REDUCE_MODIFY);
			items.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_GATHERING_REDUCE_VIEW);
			items.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_GATHERING_REDUCE_DELETE);

			return items;
		}

		public bool Invoke(ILimitData data)
		{
			// PageParams must be a GatherReduceBillPageParams. The as cast yields null for any
			// other type, and the Ini access below then throws NullReferenceException.
			GatherReduceBillPageParams pageParams = data.PageParams as GatherReduceBillPageParams;

			// Opening-balance pages short-circuit here. Every power item, including SaveDraft and
			// Pass, is then decided by the initial-bill search limit alone.
			if (pageParams.Ini == 1)
			{
				return LimitSetting.LIMIT_INI_BILL_SEARCH;
			}

			GatherReduceBillPagePowerItem limitEnum = (GatherReduceBillPagePowerItem)data.LimitEnum;

			if (limitEnum == GatherReduceBillPagePowerItem.SeePage)
			{
				// Page access is checked against the open, load and preview limits together for
				// this bill type and id.
				return IsVisit((int)BillType.GETMONEY_REDUCE_VCHTYPE, pageParams.BillNumberId, "Bill_ARAPIndex",
								LimitSetting.LIMIT_GATHERING_REDUCE_BILL,		//进销存 - 应收款减少单 - 开单
								LimitSetting.LIMIT_GATHERING_REDUCE_LOAD,		//进销存 - 应收款减少单 - 查询
								LimitSetting.LIMIT_GATHERING_REDUCE_VIEW,		//进销存 - 应收款减少单 - 查询界面预览
								true);
			}

			if (limitEnum == GatherReduceBillPagePowerItem.SaveDraft)
			{
				// A positive bill id means an existing bill, so saving needs the modify limit. A
				// new bill needs only the open limit.
				if (getBillNumberID(data) > 0)
				{
					return LimitSetting.LIMIT_GATHERING_REDUCE_MODIFY;    //进销存 - 应收款减少单 - 开单修改
				}
				return LimitSetting.LIMIT_GATHERING_REDUCE_BILL;          //进销存 - 应收款减少单 - 开单

			}

			if (limitEnum == GatherReduceBillPagePowerItem.Modify)
			{
				return LimitSetting.LIMIT_GATHERING_REDUCE_MODIFY;    //进销存 - 应收款减少单 - 开单修改
			}

			if (limitEnum == GatherReduceBillPagePowerItem.Pass)
            {
				return LimitSetting.LIMIT_GATHERING_REDUCE_PASS;      //进销存 - 应收款减少单 - 复核
			}

			if (limitEnum == GatherReduceBillPagePowerItem.Load)
            {
				return LimitSetting.LIMIT_GATHERING_REDUCE_LOAD;      //进销存 - 应收款减少单 - 查询
			}			

			if (limitEnum == GatherReduceBillPagePowerItem.Delete)
			{
				return LimitSetting.LIMIT_GATHERING_REDUCE_DELETE;    //进销存 - 应收款减少单 - 开单删除
			}

			if (limitEnum == GatherReduceBillPagePowerItem.Print)
            {
				return LimitSetting.LIMIT_GATHERING_REDUCE_PRINT;     //进销存 - 应收款减少单 - 打印
			}

			if (limitEnum == GatherReduceBillPagePowerItem.Export)
            {
				return LimitSetting.LIMIT_GATHERING_REDUCE_EXPORT;    //进销存 - 应收款减少单 - 查询界面导出
			}

			// Any power item not matched above is allowed.
			return true;
		}

	}
}
