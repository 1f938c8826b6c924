/*
 * Serves the stock-count summary page. Initialize copies the warehouse, date range and serial flag
 * from the page parameters into Context, along with column-visibility flags, print and export
 * permissions, and the summary data provider. Two ajax methods create loss and overflow drafts
 * from the summary: one for normal goods and one for serial-number counts. Each runs a stored
 * procedure, reads the bcode, autocount and returnValue outputs, and passes them to this class's
 * own ValidateBillOutput to build the BillOutput.
 */
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
	using TelriDor.Web.ReportModules.Common.Dtos;
	using Galbenia.Web.Ajax;
	using TelriDor.Web.Core.Pages;
	using TelriDor.Web.ReportModules.StockCheck.StockCheck;
	using TelriDor.Web.Config;
	using TelriDor.Web.FrameWorks;
	using TelriDor.DbConnection;

	public class StockCheckHz : ReportBaseController<StockCheckHzPageParam>
	{
		public override void Initialize()
		{
			base.Initialize();

			// 往页面传送值.
			// 配置
			Context["kfullname"] = pageParams.KFullName;
			// These Context values are fixed for this page and do not depend on configuration or
			// parameters.
			Context["ifwx"] = "正常商品盘点";
			Context["countmqtyVisible"] = true;
			Context["GridReadOnly"] = "";
			Context["IfChangeEmployee"] = false;
			Context["IfNotQP"] = false;
			Context["issid"] = false;
			Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
			Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
			Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
			Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
			Context["mqtyVisible"] = true;
			Context["SerialDropDown"] = "";
			Context["SerialselsStockCheck"] = true;
			Context["ShowBillIsCustom"] = true;
			Context["stockmqtyVisible"] = true;

			// All six quantity-column flags follow DoubleUnit, so they are shown or hidden
			// together.
			Context["nqtyVisible"] = UserConfigSetting.DoubleUnit;
			Context["qtyVisible"] = UserConfigSetting.DoubleUnit;
			Context["countqtyVisible"] = UserConfigSetting.DoubleUnit;
			Context["stocknqtyVisible"] = UserConfigSetting.DoubleUnit;
			Context["stockqtyVisible"] = UserConfigSetting.DoubleUnit;
			Context["countnqtyVisible"] = UserConfigSetting.DoubleUnit;

			Context["DoubleUnit"] = UserConfigSetting.DoubleUnit;

			// 权限标记
			Context["isPrint"] = LimitSetting.LIMIT_STOCKCHECK_PRINT;
			Context["isImport"] = LimitSetting.LIMIT_STOCKCHECK_EXPORT;

			// 参数
			Context["kid"] = pageParams.Kid;
			Context["ifserialcheck"] = pageParams.ifserialcheck;
			Context["startdate"] = pageParams.StartDate;
			Context["enddate"] = pageParams.EndDate;

			// Uses the same two settings that the list page combines for goodstypevisvisible.
			Context["IfSerialCheck"] = UserConfigSetting.serialRelation && UserConfigSetting.mngSerial;

			// 盘点汇总
			Context["StockCheckHzDataSource"] = new StockCheckHzDataProvider(pageParams);
		}

		/// <summary>
		/// 获取页面信息，记录日志用。
		/// </summary>
		public override ReportPageInfo GetPageInfo()
		{
			// Only the title is set here, unlike StockCheck, which also sets PageID.
			return new ReportPageInfo { PageTitle = "盘点汇总" };
		}

		#region 生成盘点单草稿

		/// <summary>
		/// 盘点汇总 生成草稿
		/// </summary>
		[WebMethod]
		public BillOutput StockCheckHzAutoCaoGao(string ktypeid, string startdate, string enddate, string usercode, string fullname, string flag, int ifwx, int ifserialcheck, int billdatetype)
		{
			BillOutput result = new BillOutput();
			SqlDbParameters paramList = new SqlDbParameters();
			paramList.Add("@OperatorID", SessionManager.EID);
			// Text inputs pass through AsEmptyIfNull before binding, and the dates pass through
			// AsEmptyTrimIfNull; flag is bound unchanged.
			paramList.Add("@KID", ktypeid.AsEmptyIfNull());
			paramList.Add("@startdate", startdate.AsEmptyTrimIfNull());
			paramList.Add("@enddate", enddate.AsEmptyTrimIfNull());
			paramList.Add("@UserCode", usercode.AsEmptyIfNull());
			paramList.Add("@FullName", fullname.AsEmptyIfNull());
			paramList.Add("@Flag", flag);
			// The caller's ifwx value is sent to the procedure as @IfRepair.
			paramList.Add("@IfRepair", ifwx);
			paramList.Add("@ifserialcheck", ifserialcheck);
			paramList.Add("@billdatetype", billdatetype);
			paramList.Add("@ip", TelriDor.Web.Core.BusinessLog.BillOperationLogHandler.GetIP());
			paramList.Add("@bcode", "", DbType.String, ParameterDirection.Output);
			paramList.Add("@autocount", "", DbType.Int32, ParameterDirection.Output);
			paramList.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);

			string bcode = "";
			int returnvalue = 0;
			int autocount = 0;

			using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
			{
				try
				{
					dbContext.QueryDataTable("Gp_StockCheckHzBillAutoCaoGao", paramList, null, null, CommandType.StoredProcedure);

					returnvalue = paramList.Get<int>("returnValue");
					// bcode and autocount are read only when returnValue is 0; otherwise they keep
					// "" and 0, which ValidateBillOutput does not use for non-zero codes.
					if (returnvalue == 0)
					{
						bcode = paramList.Get<string>("bcode");
						autocount = paramList.Get<int>("autocount");
					}
					result = ValidateBillOutput(returnvalue, autocount, bcode);
				}
				catch (Exception e)
				{
					Log.Log(LogLevel.Error, e.Message, e);
					throw new Exception("执行生成算法出错！");
				}
			}

			return result;
		}

		/// <summary>
		/// 序列号盘点汇总 生成草稿
		/// </summary>
		[WebMethod]
		public BillOutput StockSerialCheckHzAutoCaoGao(string ktypeid, string enddate, string usercode, string fullname, string flag, int ifwx, SerialStockCheckBillModel hz)
		{
			BillOutput result = new BillOutput();
			SqlDbParameters paramList = new SqlDbParameters();
			paramList.Add("@OperatorID", SessionManager.EID);
			paramList.Add("@chrKId", ktypeid.AsEmptyIfNull());
			// The end date point sent is always today in invariant yyyy-MM-dd form.
			paramList.Add("@EndDatePoint", System.DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo));
			paramList.Add("@UserCode", usercode.AsEmptyIfNull());
			paramList.Add("@FullName", fullname.AsEmptyIfNull());
			paramList.Add("@Flag", flag);
			paramList.Add("@IfRepair", ifwx);
			// The serial count model is passed as a parameter value named @stockDetail.
			paramList.Add("@stockDetail", hz);
			paramList.Add("@@isserialcheck", 1);
			paramList.Add("@bcode", "", DbType.String, ParameterDirection.Output);
			paramList.Add("@autocount", "", DbType.Int32, ParameterDirection.Output);
			paramList.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);

			string bcode = "";
			int returnvalue = 0;
			int autocount = 0;
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
			{
				try
				{
					dbContext.QueryDataTable("Gp_StockSerialCheckHzBillAutoCaoGao", paramList, null, null, CommandType.StoredProcedure);

					// All three outputs are read here regardless of the return code, unlike the
					// normal-goods method.
					bcode = paramList.Get<string>("bcode");
					autocount = paramList.Get<int>("autocount");
					returnvalue = paramList.Get<int>("returnValue");
					result = ValidateBillOutput(returnvalue, autocount, bcode);
				}
				catch
				{
					throw new Exception("执行生成算法出错！");
				}
			}

			return result;
		}

		/// <summary>
		/// Same mapping as StockCheck's copy, except that this one has a -33 case (entry date
		/// before the current period start), no -100 case, and a success text naming the summary.
		/// An unlisted code such as 5 is shown as "第 5 行" missing a batch.
		/// </summary>
		private BillOutput ValidateBillOutput(int returnvalue, int autocount, string bcode)
		{
			BillOutput result = new BillOutput();
			result.Result = false;
			if (returnvalue == 0)
			{
				if (autocount == 0)
				{
					result.Message = string.Format("此张盘点单明细所产生的盈亏数量都为0，无法生成报损、报溢单，请确认后重试！", autocount);
				}
				else
				{
					result.Result = true;
					result.Message = string.Format("盘点单汇总成功！\n\n生成下列编号的草稿\n\n{0}", bcode);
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
						result.Message = "获取单据编号失败！";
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
					case -33:
						result.Message = "录单日期小于本期开始日期！";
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
