/*
 * Backs the subcontract stock-count list page. Initialize stores permission keys, the serial-type
 * visibility flag and a SubStockCheckDataProvider built from pageParams in the page Context. The
 * web methods act on sheets by number and type. DisposeBill runs a stored procedure to make draft
 * bills and turns its output codes into a message through ValidateBillOutput. ModiPass clears a
 * sheet's done flag. DelBill deletes a list of sheets one at a time and collects a message for
 * each failure.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Selectors;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    /// <summary>
    /// Controller for the count-sheet list; it exposes permission flags to the page and actions on
    /// single sheets or lists of sheets.
    /// </summary>
    public class SubStockCheckSearch : ReportBaseController<SubStockCheckParam>
    {
        /// <summary>
        /// Runs the base setup first, then fills Context; each permission key is stored under its
        /// own name, and the delete-one and delete-many keys are separate settings.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            base.Context["limit_isprint"] = LimitSetting.LIMIT_SUBCONTRACTCHECK_PRINT;    // 打印
            base.Context["limit_isimport"] = LimitSetting.LIMIT_SUBCONTRACTCHECK_EXPORT;  // 导出
            base.Context["limit_uncheck"] = LimitSetting.LIMIT_SUBCONTRACTNOTCHECKMATERIAL_SEARCH;    //未盘点物料
            base.Context["limit_delete"] = LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_DELETE;          //删除单据    
            base.Context["limit_modifystate"] = LimitSetting.LIMIT_SUBCONTRACTNOTCHECK_BILL_MODIFY;      // 设置盘点状态
            base.Context["limit_modify"] = LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_MODIFY;         //修改单据

            base.Context["limit_addbill"] = LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL;               //盘点
            base.Context["limit_handle"] = LimitSetting.LIMIT_SUBCONTRACTCHECK_MANAGE;                  //盘点处理
            base.Context["limit_summary"] = LimitSetting.LIMIT_SUBCONTRACTCHECK_COLLECT;                 //盘点交易明细

            base.Context["limit_deleteall"] = LimitSetting.LIMIT_SUBCONTRACTCHECK_BILL_DELETE;           //批量批量删除

            // 显示管理类型
            base.Context["goodstypevisvisible"] = UserConfigSetting.mngSerial && UserConfigSetting.serialRelation;
            // The provider gets pageParams, whose fields become the filters in its Query.
            base.Context["DataSource"] = new SubStockCheckDataProvider(pageParams);
        }

        /// <summary>
        /// Gives the report framework the page's permission key and its title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACTCHECK_SEARCH",             
                PageTitle = "委外库存盘点",
            };
        }

        #region 单据草稿功能（盘点自动生成单据）
        /// <summary>
        /// Sends the sheet number, the date range, the operator, the serial-check flag and the
        /// date-type flag to Gp_AutoSubcontractPanDianDraft, then reads its three outputs to build
        /// the reply.
        /// </summary>
        [WebMethod]
        public ResultInfo DisposeBill(DisposeBillDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError($"参数{nameof(dto)}错误。");
            }
            // A zero or negative number or type is rejected before any database call.
            if (dto.BillNumberID <= 0 || dto.BillType <= 0)
            {
                return new ResultInfo().ToError("单据编号为空");
            }

            #region 设置存储过程参数
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billNumberid", dto.BillNumberID);
            p.Add("@startdate", dto.StartDate);
            p.Add("@enddate", dto.EndDate);
            p.Add("@eid", SessionManager.EID);
            // The three output parameters come back as strings and are parsed to integers below; a
            // value that is not a number throws and ends in the generic error.
            p.Add("@bcode", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
            p.Add("@autocount", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
            p.Add("@returnValue", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
            p.Add("@isserialcheck", dto.IsSerialCheck);
            p.Add("@billdatetype", dto.BillDateType);
            p.Add("@ip", BillOperationLogHandler.GetIP());
            #endregion
            #region 盘点时生成草稿单
            string bcode = "";
            string autocount = "0";
            string returnvalue = "0";
            // The context is created through the IoC container with an empty name instead of
            // base.CreateDbContext.
            using (IDbContext i = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // The returned table is not kept; only the output parameters in p are read
                    // after the call.
                    i.QueryDataTable("Gp_AutoSubcontractPanDianDraft", p, null, null, System.Data.CommandType.StoredProcedure, true);

                    bcode = p.Get<string>("@bcode");
                    autocount = p.Get<string>("@autocount");
                    returnvalue = p.Get<string>("@returnValue");

                    // For example, returnvalue "0" with autocount "3" gives success listing bcode,
                    // while returnvalue "-100" gives the missing-quantity error.
                    return this.ValidateBillOutput(Convert.ToInt32(returnvalue), Convert.ToInt32(autocount), bcode);
                }
                catch (Exception ex)
                {
                    base.Log.Log(TelriDor.LogLevel.Fatal, ex.Message, ex);
                    // The original exception is logged and then replaced, so the caller sees only
                    // the generic message.
                    throw new Exception("执行盘点处理出错！");
                }
            }
            #endregion
        }
        /// <summary>
        /// returnvalue 0 means the procedure ran; autocount 0 then means every line had a zero
        /// difference. Negative values are known failures, and any other value is the number of a
        /// detail line with no batch chosen.
        /// </summary>
        private ResultInfo ValidateBillOutput(int returnvalue, int autocount, string bcode)
        {
            ResultInfo result = new ResultInfo();
            // Only a return value of 0 can give success, and even then only if autocount is not 0.
            if (returnvalue == 0)
            {
                if (autocount == 0)
                {
                    result.ToError($"此张盘点单明细所产生的盈亏数量都为0，无法生成报损、报溢单，请确认后重试！");
                }
                else
                {
                    result.ToSuccess($"盘点单生成草稿成功！\n\n生成下列编号的草稿\n\n{bcode}");
                }
                return result;
            }
            switch (returnvalue)
            {
                case -1:
                    result.ToError($"盘点单不存！");
                    break;
                case -2:
                    result.ToError($"获取单据编号错误！");
                    break;
                case -3:
                    result.ToError($"写入单据主索引表出错！");
                    break;
                case -4:
                    result.ToError($"获取版本信息出错！");
                    break;
                case -5:
                    result.ToError($"已达到试用版限制的单据张数！");
                    break;
                case -100:
                    result.ToError($"所选盘点单中部分商品未录入盘点数量，请先修改并录入盘点数量！");
                    break;
                default:
                    result.ToError($"盘点单明细中的第 {returnvalue} 行商品，还没有选择批次，请确认后重试！\n");
                    break;
            }
            return result;
        }
        #endregion

        #region 获取弹出专业版的url
        /// <summary>
        /// Passes the bill type straight to SelectorUtilsService and returns its result unchanged.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
        #region 修改审核状态
        /// <summary>
        /// Sets isdone to 0 on the index row that matches both the number and the type. The count
        /// of changed rows is not checked, so a sheet that does not exist still gets the success
        /// message.
        /// </summary>
        [WebMethod]
        public ResultInfo ModiPass(StockCheckBillQueryDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError($"参数{nameof(dto)}错误。");
            }
            // The same guard as DisposeBill keeps invalid keys away from the UPDATE.
            if (dto.BillNumberID <= 0 || dto.BillType <= 0)
            {
                return new ResultInfo().ToError("单据编号为空");
            }

            try
            {
                SqlDbParameters p; 
                p = new SqlDbParameters
                {
                    {"@billNumberid", dto.BillNumberID },
                    {"@billtype", dto.BillType }
                };
                string sql = @"UPDATE Bill_SubcontractStockCheckIndex SET isdone=0 WHERE BillNumberID=@billnumberid and billtype=@billtype";
                using (var dbContext = base.CreateDbContext())
                {
                    dbContext.Execute(sql, p); 
                }
                return new ResultInfo().ToSuccess($"修改盘点状态成功");
            }
            catch (Exception ex)
            {
                // Unlike DisposeBill, a database error is returned as a failure message with its
                // text and is not rethrown.
                return new ResultInfo().ToError("修改盘点状态失败" + $"失败原因：{ex.Message}");
            }

        }
        #endregion
        #region 删除单据
        /// <summary>
        /// 删除单据方法
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod]
        public HashObjectList DelBill(List<StockCheckBillQueryDto> list)
        {
            // Holds one entry for each sheet that failed and none for sheets that were deleted, so
            // an empty list means every sheet was deleted.
            HashObjectList result = new HashObjectList();
            // Each sheet is handled on its own; a failure adds a message and moves on to the next
            // sheet instead of stopping the batch.
            foreach (var dto in list)
            {
                if (dto == null)
                {
                    string msgerr = $"参数{nameof(dto)}错误。";
                    var hasErr = new HashObject();
                    hasErr["msg"] = "【" + dto?.BillCode + "】" + msgerr;
                    result.Add(hasErr);
                    continue;
                }
                // Every message starts with the sheet's BillCode in brackets, so the caller can
                // tell which sheet each message belongs to.
                if (dto.BillNumberID <= 0 || dto.BillType <= 0)
                {
                    string msgerr = "单据编号为空";
                    var hasErr = new HashObject();
                    hasErr["msg"] = "【" + dto.BillCode + "】" + msgerr;
                    result.Add(hasErr);
                    continue;
                }
                //草稿类型的单据
                var deletePageParam = new BillDeleteService.BillAuditDeletePageParam
                {
                    Draft = 1,
                    BillNumberId = dto.BillNumberID,
                    BillType = (BillType)dto.BillType,
                    BillCode = dto.BillCode
                };
                //单据删除之前，验证是否已经有后续单据了（转换成后续单据）
                var buss = new BillDeleteService();
                // Each sheet is deleted as a draft (Draft = 1) through a new BillDeleteService
                // instance.
                var resultInfo = buss.DoDeleteBill(deletePageParam, false);

                // A message of any type other than WithOk counts as a failure, and it takes priority
                // over the Errors list.
                if (resultInfo.Result != null && resultInfo.Result.Type != MsgType.WithOk)
                {
                    var msg = resultInfo.Result.Message;
                    var hasErr = new HashObject();
                    hasErr["msg"] = "【" + dto.BillCode + "】" + msg;
                    result.Add(hasErr);
                    continue;
                }
                else if (resultInfo.Errors?.Count > 0)
                {
                    // Only the first error is reported for each sheet.
                    var msg = resultInfo.Errors[0].ErrorMessage;
                    var hasErr = new HashObject();
                    hasErr["msg"] = "【" + dto.BillCode + "】" + msg;
                    result.Add(hasErr);
                    continue;
                }
            }

            // The caller gets every collected message at once, after all sheets have been tried.
            return result;
        }
        #endregion

    }
}
