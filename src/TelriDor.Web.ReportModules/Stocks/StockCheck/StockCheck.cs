/*
 * Serves the stock-count list page and its ajax actions. Initialize fills the page Context with
 * today's dates, a data provider built from the page parameters, a column list for ordering, and
 * the permission flags the page reads. Each [WebMethod] builds SqlDbParameters (usually including
 * the session EID), opens a database context inside a using block, and runs a stored procedure or
 * one SQL statement. After that call returns, it reads the output parameters into a BillOutput
 * holding a result flag and a message. Database exceptions are replaced by a new exception with a
 * fixed message, and most handlers log the original first.
 */
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
	using Galbenia.Dependency;
	using TelriDor.Web.CommonModules.Selectors;
	using TelriDor.Web.Core;
	using TelriDor.Web.Core.BusinessLog;
	using TelriDor.DbConnection;
	using TelriDor.Web.Core.Pages;
	using TelriDor.Web.FrameWorks;
	using Galbenia.Web.Ajax;
	using TelriDor.Web.Config;
	using TelriDor.Web.ReportModules.Common.Dtos;
	using TelriDor.Web.ReportModules.StockCheck.StockCheck;

	public class StockCheck : ReportBaseController<StockCheckPageParam>
	{
		public override void Initialize()
		{
			base.Initialize();

			// These dates are written into pageParams before pageParams is handed to
			// StockCheckDataProvider below, so this order must be kept if the lines move.
			pageParams.StartDate = DateTime.Now.ToString("yyyy-MM-dd");
			pageParams.EndDate = DateTime.Now.ToString("yyyy-MM-dd");

			// GetCruDate formats DateTime.Today with invariant culture info, so the Context dates
			// keep the yyyy-MM-dd text whatever the thread culture; the pageParams dates above use
			// the current culture for the same pattern.
			Context["startDate"] = GetCruDate();
			Context["endDate"] = GetCruDate();

			// 获取数据.
			Context["DraftBillDataSource"] = new StockCheckDataProvider(pageParams);
			// A comma-separated list of key=label pairs, built by GetDropOrderList from the user
			// configuration.
			Context["orderListItems"] = GetDropOrderList();
			Context["ridoValue"] = 0;
			Context["ishz"] = true;

			// 限制.
			Context["batch"] = LimitSetting.LIMIT_STOCKCHECKBILL_BATCH;
			// Bill handling is allowed when the user holds either of the two permissions.
			Context["handle"] = LimitSetting.LIMIT_FIXED_INVENTORYBILL_PROCESSING || LimitSetting.LIMIT_STOCKCHECK_HANDLE;
			Context["summary"] = LimitSetting.LIMIT_STOCKCHECK_SUMMARY;
			Context["uncheck"] = LimitSetting.LIMIT_STOCK_PTYPE_UNCHECK;
			Context["delete"] = LimitSetting.LIMIT_STOCKCHECKBILL_DELETE;
			Context["isPrint"] = LimitSetting.LIMIT_STOCKCHECK_PRINT;
			Context["isImport"] = LimitSetting.LIMIT_STOCKCHECK_EXPORT;
			Context["modify"] = LimitSetting.LIMIT_STOCKCHECK_BILL_MODIFY;
			Context["modifystate"] = LimitSetting.LIMIT_STOCKCHECK_MODIFYSTATE;
			Context["deleteall"] = LimitSetting.LIMIT_STOCKCHECK_DELETEALL;
			Context["ckbill"] = LimitSetting.LIMIT_STOCKCHECK_BILL;
			Context["Delectestockcheck"] = LimitSetting.LIMIT_STOCKCHECK_BILL_DELETE;

			// 是否启用二级串号跟踪
			Context["goodstypevisvisible"] = (UserConfigSetting.mngSerial && UserConfigSetting.serialRelation);

		}

		public override ReportPageInfo GetPageInfo()
		{
			var info = new ReportPageInfo();
			// PageID carries the permission key of this page, and PageTitle is its display title.
			info.PageID = "LIMIT_STOCKCHECK";
			info.PageTitle = "库存盘点";
			return info;
		}

		#region 页面参数信息.
		/// <summary>
		/// 当前日期。
		/// </summary>
		private string GetCruDate()
		{
			return DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Returns the base column list, then appends stype when IfSType is on and totalmoney when
		/// IsForeignCurrency is on, always in that order; with both on, the string ends
		/// ",stype=分支机构,totalmoney=合计金额".
		/// </summary>
		private string GetDropOrderList()
		{
			string ordervisiblelist = "billdate=单据日期,billcode=单据编号,printcount=打印次数,billtype=单据类型,etype=职员,dtypeid1=部门,dealbtypeid=往来单位,btype=结算单位,totalqty=合计数量,atype=银行账户,totalinmoney=收付款金额,cwcheck=财务审核,checkename=制单人,checktime=制单时间,updateefullname=修改人,lastupdatetime=修改时间,PostTime=过账时间,tallyname=记账人,comment=摘要,explain=说明,ntotalmoney=原币合计金额,ntotalinmoney=原币收付款金额,currencyFullname=币种,redreason=红冲原因";
			if (UserConfigSetting.IfSType)
			{
				ordervisiblelist += ",stype=分支机构";
			}

			if (UserConfigSetting.IsForeignCurrency)
			{
				ordervisiblelist += ",totalmoney=合计金额";
			}

			return ordervisiblelist;
		}
		#endregion

		#region ajax请求

		[WebMethod]
		public BillLoadUrl GetLoadUrl(int billtype)
		{
			// Passes the bill type straight to SelectorUtilsService and returns its load URL
			// unchanged.
			return SelectorUtilsService.GetLoadUrl(billtype);
		}

		/// <summary>
		/// 盘点.
		/// </summary>
		/// <param name="pid">商品ID集合</param>
		/// <param name="kid">仓库ID集合</param>
		/// <param name="isincludep">是否包含不启用商品 1:包含 0：不包含</param>
		[WebMethod]
		public BillOutput doBachCheck(string pid, string kid, string isincludep)
		{
			BillOutput result = new BillOutput();
			string billCode = "";
			SqlDbParameters paramList = new SqlDbParameters();
			paramList.Add("@Pid", pid);
			paramList.Add("@Kid", kid);
			// IfUseGoods is always sent as "1" and ifwx as 0; only the goods, warehouse and
			// include flag come from the caller.
			paramList.Add("@IfUseGoods", "1");
			paramList.Add("@Eid", SessionManager.EID);
			paramList.Add("@ifwx", 0);
			paramList.Add("@includep", isincludep);
			// 生成的盘点单编号
			paramList.Add("@ReturnBillCode", "", DbType.String, ParameterDirection.Output);

			// Resolves the factory through IocManager.Instance; the other handlers use IocInstance
			// with an empty key.
			using (var dbContext = IocManager.Instance.Resolve<IDbContextFactory>().Create())
			{

				try
				{
					// The returned table is not used; the call is made only for its effect and for
					// the output parameter read next.
					dbContext.QueryDataTable("GP_AutoDoStockCheck", paramList, null, null, CommandType.StoredProcedure);

					billCode = paramList.Get<string>("ReturnBillCode");

					// An empty or null code means the procedure created no bill, which the message
					// attributes to stopped warehouses, stopped goods or an invalid permission
					// scope.
					if (string.IsNullOrEmpty(billCode))
					{
						result.Result = false;
						result.Message = "生成盘点单失败，可能是由于您的仓库、商品被停用或者权限范围无效!";
					}
					else
					{
						result.Result = true;
						// The first character of the returned code string is dropped for display,
						// so a value such as ",PD1,PD2" is shown as "PD1,PD2".
						result.Message = string.Format("系统自动生成的盘点单的编号分别为:{0}", billCode.Length > 0 ? billCode.Substring(1) : billCode);
					}
				}
				catch (Exception ex)
				{
					// Only the message of the new exception reaches the caller; the original
					// exception is kept in the log and is not attached as an inner exception.
					Log.Log(LogLevel.Error, ex.Message, ex);
					throw new Exception("执行盘点算法出错！");
				}
			}

			return result;
		}

		/// <summary>
		/// 生成盘点单草稿
		/// </summary>
		/// <param name="billnumberid">盘点单编号</param>
		/// <param name="startdate">开始日期</param>
		/// <param name="enddate">结束日期</param>
		/// <param name="isSerialCheck">是否序列号盘点 默认为0</param>
		/// <param name="billdatetype">单据日期类型 0:盘点时间 1：录单时间</param>
		[WebMethod]
		public BillOutput doDisposeBill(string billnumberid, string startdate, string enddate, int isSerialCheck, int billdatetype)
		{
			// The three outputs are declared as strings and converted with Convert.ToInt32 after
			// the call. A null output converts to 0, and non-numeric text throws inside the try,
			// which ends in the generic error.
			BillOutput result = new BillOutput();
			
			SqlDbParameters paramList = new SqlDbParameters();
			paramList.Add("@billNumberid", billnumberid);
			paramList.Add("@startdate", startdate);
			paramList.Add("@enddate", enddate);
			paramList.Add("@eid", SessionManager.EID);
			paramList.Add("@bcode", "", DbType.String, ParameterDirection.Output);
			paramList.Add("@autocount", "", DbType.String, ParameterDirection.Output);
			paramList.Add("@returnValue", "", DbType.String, ParameterDirection.Output);
			paramList.Add("@isserialcheck", isSerialCheck);
			paramList.Add("@billdatetype", billdatetype);

			string bcode = "";
			string returnvalue = "0";
			string autocount = "0";
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
			{

				try
				{
					dbContext.QueryDataTable("Gp_AutoPanDianDraft", paramList, null, null, CommandType.StoredProcedure);

					bcode = paramList.Get<string>("@bcode");
					autocount = paramList.Get<string>("@autocount");
					returnvalue = paramList.Get<string>("@returnValue");
					// A null autocount becomes 0, so a successful return code with no count yields
					// the "all differences are zero" message.
					result = ValidateBillOutput(Convert.ToInt32(returnvalue), Convert.ToInt32(autocount), bcode);
				}
				catch (Exception ex)
				{
					Log.Log(LogLevel.Error, ex.Message, ex);
					throw new Exception("执行盘点处理出错！");
				}
			}

			return result;
		}

		/// <summary>
		/// 删除盘点单
		/// </summary>
		[WebMethod]
		public BillOutput doDelBill(string billnumberids)
		{
			BillOutput result = new BillOutput();
			SqlDbParameters paramList = new SqlDbParameters();
			paramList.Add("@billNumberids", billnumberids);
			paramList.Add("@OperatoreId", SessionManager.EID);
			paramList.Add("@Ip", BillOperationLogHandler.GetIP());
			// The procedure reports through an Int32 output, where 0 means success and any other
			// value means failure.
			paramList.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);

			using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
			{

				try
				{
					dbContext.QueryDataTable("Gp_DelStockCheckDraft", paramList, null, null, CommandType.StoredProcedure);

					if (paramList.Get<int>("returnValue") == 0)
					{
						result.Result = true;
						result.Message = "删除盘点单成功！";
					}
					else
					{
						result.Result = false;
						result.Message = "删除盘点单失败！";
					}
				}
				catch (Exception ex)
				{
					Log.Log(LogLevel.Error, ex.Message, ex);
					throw new Exception("执行删除操作出错！");
				}
			}

			return result;
		}

		
		/// <summary>
		/// 修改盘点单状态为未处理
		/// </summary>
		/// <param name="billnumberid">盘点单编号</param>
		[WebMethod]
		public BillOutput ModiPass(string billnumberid)
		{
			BillOutput result = new BillOutput();
			SqlDbParameters paramList = new SqlDbParameters();
			paramList.Add("@billNumberid", billnumberid);
			
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
			{

				try
				{
					// Execute returns the number of rows updated, so an id that matches no bill
					// gives 0 and the failure message; more than one matching row still counts as
					// success.
					if (dbContext.Execute("update Bill_StockCheckIndex set ifpass=0 where billNumberid = @billNumberid", paramList) > 0)
					{
						result.Result = true;
						result.Message = "修改盘点单状态成功！";
					}
					else
					{
						result.Result = false;
						result.Message = "修改盘点单状态失败！";
					}
				}
				catch (Exception)
				{
					// The exception is discarded without logging, unlike most other handlers.
					throw new Exception("执行修改盘点单状态出错！");
				}
			}

			return result;
		}

		/// <summary>
		/// 删除已审核的盘点单（包括已生成的报溢报损单）
		/// </summary>
		/// <param name="kid">仓库ID</param>
		/// <param name="IfRepair">业务影响反操作标记</param>
		[WebMethod]
		public BillOutput DelPassBill(string kid, bool IfRepair)
		{
			BillOutput result = new BillOutput();
			SqlDbParameters paramList = new SqlDbParameters();
			paramList.Add("@kid", kid);
			paramList.Add("@IfRepair", IfRepair);
			paramList.Add("@OperatoreId", SessionManager.EID);
			paramList.Add("@Ip", BillOperationLogHandler.GetIP());
			paramList.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);
			int returnvalue = 0;

			using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
			{

				try
				{
					dbContext.QueryDataTable("Gp_DelPassBill", paramList, null, null, CommandType.StoredProcedure);
					returnvalue = paramList.Get<int>("returnValue");

					// The return code has three outcomes: 0 is success, -1 means there are no
					// counted bills to delete, and any other value is a general failure.
					if (returnvalue == 0)
					{
						result.Result = true;
						result.Message = "删除已盘点的盘点单成功！";
					}
					else if (returnvalue == -1)
					{
						result.Result = false;
						result.Message = "没有已盘点的盘点单！";
					}
					else
					{
						result.Result = false;
						result.Message = "删除已盘点的盘点单失败！";
					}
				}
				catch
				{
					throw new Exception("执行删除操作出错！");
				}
			}

			return result;
		}

		/// <summary>
		/// 校验审核录单人员
		/// </summary>
		/// <param name="billnumberid">盘点单编号</param>
		[WebMethod]
		public bool CheckEtypeid(string billnumberid)
		{
			SqlDbParameters paramList = new SqlDbParameters();
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
			{
				paramList.Add("@billnumberid", billnumberid);

				// Returns false only when Execute reports 0; any other value, including a negative
				// one, gives true.
				int totalRecord = dbContext.Execute("SELECT EID FROM Bill_StockCheckIndex where billNumberid = @billnumberid", paramList);

				if (totalRecord == 0)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Result starts false and becomes true only when returnvalue is 0 and autocount is
		/// non-zero. Any code not listed in the switch is shown as a detail row number missing a
		/// batch, so returnvalue 3 reads "第 3 行". This version has a -100 case, which
		/// StockCheckHz's copy lacks.
		/// </summary>
		private BillOutput ValidateBillOutput(int returnvalue, int autocount, string bcode)
		{
			BillOutput result = new BillOutput();
			result.Result = false;
			if (returnvalue == 0)
			{
				if (autocount == 0)
				{
					// The format call has no placeholder, so autocount does not appear in the
					// text.
					result.Message = string.Format("此张盘点单明细所产生的盈亏数量都为0，无法生成报损、报溢单，请确认后重试！", autocount);
				}
				else
				{
					result.Result = true;
					result.Message = string.Format("盘点单生成草稿成功！\n\n生成下列编号的草稿\n\n{0}", bcode);
				}
			}
			else
			{
				switch (returnvalue)
				{
					case -1:
						result.Message = "盘点单不存！";
						break;
					case -2:
						result.Message = "获取单据编号错误！";
						break;
					case -3:
						result.Message = "写入单据主索引表出错！";
						break;
					case -4:
						result.Message = "获取版本信息出错！";
						break;
					case -5:
						result.Message = "已达到试用版限制的单据张数！";
						break;
					case -100:
						result.Message = "所选盘点单中部分商品未录入盘点数量，请先修改并录入盘点数量！";
						break;
					default:
						result.Message = string.Format("盘点单明细中的第 {0} 行商品，还没有选择批次，请确认后重试！\n", returnvalue);
						break;
				}
			}

			return result;
		}
		#endregion
	}
}
