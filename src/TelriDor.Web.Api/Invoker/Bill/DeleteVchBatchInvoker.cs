/*
 * Deletes a batch of draft bills in one call. The request is first checked against
 * UserConfigSetting.DraftDelBillCount, then turned into a DataTable of id, type and IsIni rows.
 * Inside one shared IDbContext, BillDeleteService writes a history record for every bill and
 * updates buy-request plan state for purchase and sale bills. After that, the stored procedure
 * Web_BatchDelBill runs with the table, the operator EID and the caller's IP. Each row the
 * procedure returns counts as one deleted bill. When the all-channel setting is on, returned bills
 * of certain types also trigger a push message.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.PushMessageSDK;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.Api.Invoker.Bill
{
	public class DeleteVchBatchInvoker : BillInvoker
	{
		#region Override
		protected override BillType BillTypes()
		{
			// A batch can mix bill types, so this invoker reports no single one.
			return BillType.NOT_VCHTYPE;
		}

		protected override ApiResponse Execute(ApiParameter apiParameter)
		{
			ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
			var apiMethod = ApiParameter.ApiMethod.Method.ToLower();
			switch (apiMethod)
			{
				// Matched literally against the lowercased method name, so callers must send this
				// exact spelling, in any case.
				case "batchdelate":
					apiResponse = BatchDelete();
					break;
			}

			return apiResponse;
		}

		#endregion

		private ApiResponse BatchDelete()
        {
			BillBatchPassInfoDto Dto = this.ConvertEntity<BillBatchPassInfoDto>(ApiParameter.Body);
			int delnum = 0;
			BillOutput billResult = new BillOutput();
			// The limit is enforced before any database work. For example, with a limit of 50, a
			// batch of 51 is rejected with Result false but still ApiCode.SUCCESS.
			if (Dto != null && Dto.BillInfos.Count> UserConfigSetting.DraftDelBillCount)
			{
				billResult.Result = false;
				billResult.Message = $"一次最多能删除{UserConfigSetting.DraftDelBillCount}张单据！";
				return new ApiResponse(ApiCode.SUCCESS, "单据批量过账调用失败！", billResult);
			}

			// Passed to the procedure as @DelData, so the column names and types must match what
			// Web_BatchDelBill expects; IsIni is always 0 for this path.
			DataTable dt = new DataTable();
			dt.Columns.Add("BillNumberId", typeof(int));
			dt.Columns.Add("BillType", typeof(int));
			dt.Columns.Add("IsIni", typeof(int));
			foreach (var item in Dto.BillInfos)
			{
				DataRow dr = dt.NewRow();
				dr["BillNumberId"] = item.BillNumberID;
				dr["BillType"] = (int)item.BillType;
				dr["IsIni"] = 0;
				dt.Rows.Add(dr);
			}

			// History inserts, plan-state updates and the procedure call all share this one
			// context.
			using (IDbContext db = IocManager.Resolve<IDbContextFactory>().Create())
			{
				BillDeleteService bds = new BillDeleteService();
				foreach (var item in Dto.BillInfos)
				{
					// History is written for every requested bill before the procedure runs,
					// including bills that the procedure may then fail to delete.
					bds.InsertHistoryBill(item.BillNumberID, (int)item.BillType, "", 1, 0, SessionManager.EID, db);
				}

				// Plan-state handling runs only for purchase and sale bills; other types skip this
				// block.
				if (Dto.BillInfos.Any(a => a.BillType == BillType.BUY_VCHTYPE || a.BillType == BillType.SALE_VCHTYPE))
				{
					//调入修改连续采购计划状态
					foreach (var item in Dto.BillInfos.Where(a => a.BillType == BillType.BUY_VCHTYPE || a.BillType == BillType.SALE_VCHTYPE))
					{
						bds.HandleBuyRequestPlanState(item.BillType, item.BillNumberID, item.BillCode, db);
					}
				}

				SqlDbParameters par = new SqlDbParameters();
				par.Add("@DelData", dt);
				par.Add("@OperateEID", SessionManager.EID);
				par.Add("@IP", GetIP());
				// Each returned row stands for one deleted bill and carries BillNumberID and
				// BillType, which the messaging loop reads.
				DataTable tab = db.QueryDataTable("Web_BatchDelBill", par, commandType: System.Data.CommandType.StoredProcedure);
				// For example, if 10 bills are sent and 7 rows come back, the message reports 7
				// succeeded and 3 failed.
				delnum = tab.Rows.Count;

				if (delnum > 0)
				{
					#region 消息发送
					if (UserConfigSetting.isallchannel)
					{
						SendPostMessage sendMessage = new SendPostMessage();
						foreach (DataRow dr in tab.Rows)
						{
							int BillNumberID = Convert.ToInt32(dr["BillNumberID"].ToString());
							int BillType = Convert.ToInt32(dr["BillType"].ToString());
							// Only returned bills whose type appears in this list get a message.
							List<int> arr = new List<int> { 300, 11, 45, 36 };
							// 0:借方  1:贷方
							int CreditOrDebit = 0;
							// Among the listed types, 45 and 36 are sent with 1; the others keep
							// 0.
							if (BillType == 45 || BillType == 36)
							{
								CreditOrDebit = 1;
							}

							// Maps the returned row back to the request item by both id and type,
							// so that item's ImportType can be read.
							var bill = Dto.BillInfos.Where(S => S.BillNumberID == BillNumberID && (int)S.BillType == BillType).FirstOrDefault();
							int CashGroupOpertationType = 1;
							// If no request item matches, the value stays 1.
							if (bill != null && bill.ImportType==(int)ImportSourceEnum.代调出参)
							{
								CashGroupOpertationType = 0;
							}
							// A message also needs a positive id.
							if (BillNumberID > 0 && arr.Contains(BillType))
							{
								sendMessage.QQDSendMessage(BillNumberID, "draft", "delete", BillType, CreditOrDebit, CashGroupOpertationType);
							}
						}
					}
					#endregion

					billResult.Result = true;
					// Result is true when at least one bill was deleted, even if others failed.
					billResult.Message = $"本次操作共删除了{Dto.BillInfos.Count}张单据，删除成功{delnum}张单据,失败{Dto.BillInfos.Count - delnum}张单据！";
				}
				else
				{
					// Reached only when the procedure returned no rows, so every bill in the batch
					// counts as failed.
					billResult.Result = false;
					billResult.Message = $"本次操作共删除了{Dto.BillInfos.Count}张单据，删除成功{delnum}张单据，失败{Dto.BillInfos.Count - delnum}张单据！";
				}
			}

			return new ApiResponse(ApiCode.SUCCESS, "单据批量过账调用成功！", billResult);
		}
		private string GetIP()
		{
			var request = HttpContext.Current?.Request;

			if (request==null)
				return string.Empty;

			var userIpAddress = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

			if (string.IsNullOrEmpty(userIpAddress))
				userIpAddress = request.ServerVariables["REMOTE_ADDR"];

			if (string.IsNullOrEmpty(userIpAddress))
				userIpAddress = request.UserHostAddress;

			//过滤掉不是ip格式的地址
			string matchIP = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
			// The pattern is anchored and limits each of the four octets to 0-255, so a
			// comma-separated forwarded list or a port suffix fails to match.
			if (!string.IsNullOrEmpty(userIpAddress) && System.Text.RegularExpressions.Regex.IsMatch(userIpAddress, matchIP))
				return userIpAddress;
			else
				return "127.0.0.1";
		}
	}
}
