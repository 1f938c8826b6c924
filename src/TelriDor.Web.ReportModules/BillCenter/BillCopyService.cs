/*
 * Copies selected bills into drafts through two web methods that share one validation pass and one
 * client-IP helper. Validation removes every bill that may not be copied and writes a failure
 * message for each one. It hands the shortened list back through a ref parameter, so the caller
 * must read the list only after validation has run. The bills that remain are loaded into a
 * two-column DataTable. That table goes to a stored procedure as @CopyData, along with the session
 * operator, the client IP and the operation type. Each method returns only the validation
 * messages.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using ImportType = TelriDor.Web.Models.ImportTypeEnum;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.ReportModules.Common.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.BillCenter
{
    /// <summary>
    /// Web service whose methods differ only in the procedure they call and in whether a copySerial
    /// flag is sent.
    /// </summary>
    public class BillCopyService : WebService
    {
        /// <summary>
        /// Resolves the context factory from the container, under an empty key, each time the
        /// property is read; the methods below do the same resolution inline.
        /// </summary>
        protected IDbContextFactory DbContextFactory => IocInstance.Resolve<IDbContextFactory>("");

        [WebMethod]
        public IList<BillOutput> doCopyBill(List<BillTypeIdDto> dtos, bool copySerial, int billOperationType)
        {
            //单据提示信息
            var resultOutputs = doCopyBillValidation(ref dtos);
            // Here dtos is the filtered list, so when the count limit is exceeded or every bill is
            // rejected, no database call is made.
            if (dtos.Count == 0) return resultOutputs;
            //数据表
            var dt = new DataTable();
            dt.Columns.Add("BillNumberId", typeof(int));
            dt.Columns.Add("BillType", typeof(int));
            foreach (var dto in dtos)
            {
                var row = dt.NewRow();
                row["BillNumberId"] = dto.BillNumberId;
                row["BillType"] = dto.BillType;
                dt.Rows.Add(row);
            }
            // The context is disposed when the using block ends, right after the single procedure
            // call.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var par = new SqlDbParameters();
                par.Add("@CopyData", dt);
                // The operator comes from the current session, not from the request payload.
                par.Add("@OperatorId", SessionManager.EID);
                par.Add("@Ip", GetIP());
                par.Add("@copySerial", copySerial);
                // Casting an int to an enum never checks that the value is a defined member, so
                // whatever the client sends is passed through.
                par.Add("@operatetype", (BillOperationLog.BillOperationType)billOperationType);
                var result = context.ExecuteReturnValueProcedure("Web_CopyBillToDraftAll", par);
            }
            return resultOutputs;
        }

        /// <summary>
        /// 验证单据复制信息
        /// </summary>
        private IList<BillOutput> doCopyBillValidation(ref List<BillTypeIdDto> dtos)
        {
            // Collects one BillOutput with Result false for each rejected bill; accepted bills get
            // no entry.
            IList<BillOutput> results = new List<BillOutput>();
            //根据单据数量判断是否忽略超出数据
            if (dtos != null && dtos.Count > UserConfigSetting.DraftCopyBillCount)
            {
                // Too many bills rejects the whole batch with one message that carries no bill id
                // or type. For example, with a limit of 50, selecting 51 bills copies nothing.
                var result = new BillOutput()
                {
                    Result = false,data = $"一次最多能复制{UserConfigSetting.DraftCopyBillCount}张单据！"
                };
                results.Add(result);
                // The caller sees this empty list through ref and returns before touching the
                // database.
                dtos = new List<BillTypeIdDto>();
                return results;
            }
            //数据处理
            var temp = dtos
                .FindAll(dto => dto.BillType == (int)BillType.THinStockBill && dto.ImportType == (int)ImportType.realitySystem)
                .ToList();
            // Each block below follows the same pattern: match by type and/or import type, add a
            // message per match, then remove the matches from dtos.
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    // This first rule assigns data with =; later rules use +=, which on a new
                    // object just yields the message, because concatenating a null string gives
                    // the other operand.
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data = $"【{result.BillCode}】系统自动生成的业务凭证不允许复制草稿！";
                    results.Add(res);
                });
                // Except keeps the remaining bills in their original order, and it also collapses
                // entries that are equal under the DTO's equality. Because Except only runs when a
                // rule matches, such duplicates survive if no rule fires.
                dtos = dtos.Except(temp).ToList();
            }
            // Rules run in sequence on the shrinking list, so a bill removed by an earlier rule
            // gets exactly one message and is never tested again.
            temp = dtos
                .FindAll(dto => dto.BillType == (int)BillType.THinStockBill && dto.ImportType == (int)ImportType.monthEndResult)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】月结存生成的业务凭证不允许复制草稿！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            // Back-flush rules pair a specific bill type with a specific import type; the same
            // import type on another bill type is not rejected here.
            temp = dtos
                .FindAll(dto => dto.BillType == (int)BillType.TIssueBill && dto.ImportType == (int)ImportType.pickingReverseBackFlush)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】系统不允许复制倒冲领料生成的单据！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            temp = dtos
                .FindAll(dto => dto.BillType == (int)BillType.TIssueProduct && dto.ImportType == (int)ImportType.issueReverseBackFlush)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】系统不允许复制倒冲领料生成的单据！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            // These import-type rules ignore bill type, so any bill carrying these import types is
            // rejected.
            temp = dtos
                .FindAll(dto => dto.ImportType == (int)ImportType.beforeExpenseForStockBill)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】该单据由采购入库单事前费用生成，不能复制草稿！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            temp = dtos
                .FindAll(dto => dto.ImportType == (int)ImportType.beforeExpenseForAssemblySplitBill)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】该单据由组装拆卸单事前费用生成，不能复制草稿！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            // A single rule covers several generated bill kinds, all marked with the same import
            // type.
            temp = dtos
                .FindAll(dto => dto.ImportType == (int)ImportType.generateWriteOffOrder)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】销售出库单代客垫付或我方支付，生成的应付增加、应收增加、付款单、费用单，不能复制草稿！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            // The expense-share rules reject by bill type alone, whatever the import type.
            temp = dtos
                .FindAll(x => x.BillType == (int)BillType.ExpenseShareBill)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】采购费用分摊单不允许复制草稿！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            temp = dtos
                .FindAll(x => x.BillType == (int)BillType.ExpenseShareSchemeBill)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】销售费用分摊单不允许复制草稿！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            temp = dtos
                .FindAll(x => x.BillType == (int)BillType.ExpenseShareScheme_Manufacture)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】生产费用分摊单不允许复制草稿！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            temp = dtos
                .FindAll(x => x.BillType == (int)BillType.ExpenseShareScheme_Subcontract)
                .ToList();
            if (temp.Count > 0)
            {
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】委外费用分摊单不允许复制草稿！";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }

            temp = dtos
               .FindAll(x => x.BillType == (int)BillType.TransitBill)
               .ToList();
            if (temp.Count > 0)
            {
                // The message uses the BillName of the first TransitBill still in dtos, which is
                // temp[0], so every rejected TransitBill shares that one name.
                var tip = $"{dtos.Where(x => x.BillType == (int)BillType.TransitBill).FirstOrDefault().BillName}不允许复制草稿！";
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】{tip}";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }

            temp = dtos
               .FindAll(x => x.BillType == (int)BillType.MemberPrestorageBill)
               .ToList();
            if (temp.Count > 0)
            {
                // The member recharge rules reject by bill type alone, like the expense-share
                // rules.
                var tip = "会员储值充值单不允许复制草稿！";
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】{tip}";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            temp = dtos
              .FindAll(x => x.BillType == (int)BillType.MemberPrestorageBatchBill)
              .ToList();
            if (temp.Count > 0)
            {
                var tip = "会员批量储值充值单不允许复制草稿！";
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】{tip}";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            temp = dtos
                .FindAll(x => x.BillType == (int)BillType.EquityClaim)
                .ToList();
            // EquityClaim bills are rejected only while the paymenforbill setting is on; otherwise
            // they stay in dtos and are copied.
            if (UserConfigSetting.paymenforbill && temp.Count > 0)
            {
                var tip = "因【单据配置 - 其他单据配置】中勾选了【收付款环节按单结算】配置，无法复制！";
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】{tip}";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }
            temp = dtos
                .FindAll(x => x.BillType == (int)BillType.EquityClaimBackWard)
                .ToList();
            // Same switch and message as the EquityClaim rule, applied to the backward type.
            if (UserConfigSetting.paymenforbill && temp.Count > 0)
            {
                var tip = "因【单据配置 - 其他单据配置】中勾选了【收付款环节按单结算】配置，无法复制！";
                temp.ForEach(result =>
                {
                    var res = new BillOutput() { Result = false };
                    res.Billnumberid = result.BillNumberId;
                    res.BillType = result.BillType;
                    res.data += $"【{result.BillCode}】{tip}";
                    results.Add(res);
                });
                dtos = dtos.Except(temp).ToList();
            }

            // By now dtos holds only the bills allowed to be copied, and the caller sends exactly
            // those.
            return results;
        }

        /// <summary>
        /// Same validation and table as doCopyBill, but sends no copySerial and calls
        /// Web_CopyOrderBillToDraftAll.
        /// </summary>
        [WebMethod]
        public IList<BillOutput> doCopyOrderBill(List<BillTypeIdDto> dtos, int billOperationType)
        {
            //单据提示信息
            var resultOutputs = doCopyBillValidation(ref dtos);
            // An empty list after validation means nothing is left to copy, so the method returns
            // the messages without a database call.
            if (dtos.Count == 0) return resultOutputs;
            //数据表
            var dt = new DataTable();
            dt.Columns.Add("BillNumberId", typeof(int));
            dt.Columns.Add("BillType", typeof(int));
            foreach (var dto in dtos)
            {
                var row = dt.NewRow();
                row["BillNumberId"] = dto.BillNumberId;
                row["BillType"] = dto.BillType;
                dt.Rows.Add(row);
            }

            // Resolves and disposes its own context, separately from any other call.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var par = new SqlDbParameters();
                par.Add("@CopyData", dt);
                par.Add("@OperatorId", SessionManager.EID);
                par.Add("@Ip", GetIP());
                par.Add("@operatetype", (BillOperationLog.BillOperationType)billOperationType);
                var result = context.ExecuteReturnValueProcedure("Web_CopyOrderBillToDraftAll", par);
            }
            
            return resultOutputs;
        }
        private String GetIP()
        {
            if (System.Web.HttpContext.Current == null) return string.Empty;
            var request = System.Web.HttpContext.Current.Request;
            if (request == null) return string.Empty;
            // X-Forwarded-For is checked first, then REMOTE_ADDR, then UserHostAddress; the first
            // non-empty value wins even if it later fails the format check.
            String reip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];//如果不是穿过代理服务器 那么此值为 空
            //如果通过代理服务器得到IP地址为NULL的情况下，用服务器变量"REMOTE_ADDR 
            if (string.IsNullOrEmpty(reip))
                reip = request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(reip))
            {
                reip = request.UserHostAddress;
            }
            var ipPattern = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if(!String.IsNullOrEmpty(reip)&& System.Text.RegularExpressions.Regex.IsMatch(reip, ipPattern))
            {
                return reip;
            }
           
            return "127.0.0.1";
        }
    }
}
