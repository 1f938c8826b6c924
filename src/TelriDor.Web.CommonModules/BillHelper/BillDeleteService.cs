/*
 * Deletes a bill after checking the caller's rights, choosing among three paths by the bill's
 * state: opening-balance bills and drafts go to DeleteDraftCore, posted bills go to DeleteCore.
 * Every entry point, including the internal InsideDeleteBillAction, ends in DoDeleteBillAction.
 * That method replaces the caller's EID with the session operator, re-reads the draft flag from
 * the database, and turns the core's BillHandleResult, or any exception it throws, into a
 * BillResultOutput. checkIsIni and IfBillExist are standalone lookups, and each opens its own
 * database context.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 单据删除
    /// </summary>
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// 单据删除
        /// </summary>
        [WebMethodAttribute]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput DoDeleteBill(BillAuditDeletePageParam redWordParamsInput, bool skipconfirm=false)
        {
            // skipconfirm is passed straight through here, while DoDeleteBillApp always leaves it
            // at its default of false.
            return DoDeleteBillAction(redWordParamsInput,SessionManager.EID,skipconfirm);
        }

        [WebMethodAttribute]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput DoDeleteBillApp(string redWordParamsInput,int EID)
        {
            // A JSON text of null deserializes to null, so DoDeleteBillAction throws at its null
            // check before anything is deleted.
            var input = Newtonsoft.Json.JsonConvert.DeserializeObject<BillAuditDeletePageParam>(redWordParamsInput);
            // The EID argument is not used; the session operator deletes the bill. A refused or failed
            // delete answers its errors alone (no Result).
            var response = this.DoDeleteBillAction(input, SessionManager.EID);
            // The operation log is written as ReverseAudit, not Pass, and only for a WithOk
            // result. Any other message type writes no log here.
            if (response.Result != null && response.Result.Type == MsgType.WithOk)
            {
                BillOperationLogHandler.RecordBillOperationLog(input.BillNumberId, (int)input.BillType, BillTypeOfTable.GetIndexTable(input.BillType), true, BillOperationType.ReverseAudit);
            }

            return response;
        }

        /// <summary>
        /// 单据删除
        /// </summary>
        [WebMethodAttribute]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput DoDeleteBillAction(BillAuditDeletePageParam redWordParamsInput, int EID,bool skipconfirm=false)
        {
            // This check comes before the EID overwrite, so a null input throws instead of
            // returning a failed output.
            if (redWordParamsInput == null)
            {
                throw new NullReferenceException("redWordParamsInput");
            }
            // A web call's EID is not used either: the bill is deleted under the session operator, the
            // one DoDeleteBill and the internal calls pass.
            EID = SessionManager.EID;
            // IsIni = 1 marks an opening-balance bill. It needs LIMIT_INI_BILL_DELETE, and it
            // still goes through DeleteDraftCore, not DeleteCore.
            if (redWordParamsInput.IsIni == 1)
            {//期初单据删除
                if(LimitSetting.LIMIT_INI_BILL_DELETE)
                {
                    // checkIsIni returns true when the SID has the stypeinicanmodify setting at
                    // '1', and that refuses the delete. The wording of the refusal depends on the
                    // product version.
                    if (checkIsIni(redWordParamsInput.SID))
                    {
                        return BillResultOutput.Failed(VersionInfo.IsS6Version() ? "删除单据中分支机构存在已开账的分支机构,禁止删除!" : "系统已开账,禁止删除!");
                    }


                    try
                    {
                        var handle = new BillHandleResult();
                        handle = DeleteDraftCore(redWordParamsInput,EID,skipconfirm);
                        // A null handle means the core returned no result. That case is logged
                        // with the bill code and answered with a generic failure, with no
                        // exception ID.
                        if (handle != null)
                        {
                            return new BillResultOutput(handle);
                        }


                        Logger.Error("单据删除失败，billcode：" + redWordParamsInput.BillCode);
                        return BillResultOutput.Failed("单据删除失败！");
                    }
                    catch (BillHandleResultException bEx)
                    {
                        Logger.Error(redWordParamsInput.BillCode, bEx);
                        return new BillResultOutput(bEx.HandleResult);
                    }
                    catch (Exception e)
                    {
                        // Logger.Error returns an error ID, and it is added to the message only
                        // when it is not empty.
                        var errStr = Logger.Error("单据删除异常，billcode：" + redWordParamsInput.BillCode, e);
                        return BillResultOutput.Failed("单据删除失败！" + (!string.IsNullOrEmpty(errStr) ? ("异常ID：" + errStr) : string.Empty));
                    }
                }
                else
                {
                    return BillResultOutput.Failed("没有“允许删除期初单据”的权限，不能删除期初单据！");
                }
            }
            else
            {
                // isDraft starts as the submitted value and is passed by ref to GetDraft, which
                // may replace it with the stored state.
                int isDraft = redWordParamsInput.Draft;

                //根据billnumberid,billtype重新查询一次是否草稿，避免提交的草稿状态有误
                GetDraft(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType, ref isDraft);

                // The checked value is written back, so both the branch below and the core delete
                // methods see the stored draft state rather than the submitted one.
                redWordParamsInput.Draft = isDraft;


                if (redWordParamsInput.Draft == 1)
                {//草稿删除
                    // A draft can be deleted either with the draft-delete permission or, without
                    // that permission, when it is one of the listed bill types. Any other bill
                    // type without the permission is refused with the message further down.
                    if (LimitSetting.LIMIT_VCHMNG_DRAFT_DELETE || 
                        redWordParamsInput.BillType == BillType.PRICEQUERY_VCHTYPE ||redWordParamsInput.BillType == BillType.PRICERESPONSE_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SELFMADE_HANDOVERBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SELFMADE_TICKET_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.BUY_QCBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.BUY_PQSENDBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SELFMADE_QCBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SELFMADE_PQSENDBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SUBCONTRACT_QCBILL_VCHTYPE
                        || redWordParamsInput.BillType == BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE)
                    {
                        //判断当前用户是否“允许删除草稿”权限
                        //煤炭模块的单据，直接删除

                        try
                        {
                            var handle = new BillHandleResult();
                            handle = DeleteDraftCore(redWordParamsInput, EID, skipconfirm);
                            if (handle != null)
                            {
                                //判断是否开启“企微发送草稿消息”的权限
                                if (UserConfigSetting.isallchannel && handle.Type == MsgType.WithOk)
                                {
                                    //只有  采购订单  采购入库      销售订单      销售出库单
                                    List<int> AllowBills = new List<int>(){300, 11, 45, 36};
                                    // Within this block the local int named BillType takes the
                                    // place of the enum name, so BillType here means the number.
                                    var BillType = (int)redWordParamsInput.BillType;
                                    PushMessageSDK.SendPostMessage sendPostMessage = new PushMessageSDK.SendPostMessage();
                                    // A push is sent only for bill types 300, 11, 45 and 36, and
                                    // only when the core returned a positive BillNumberid. The
                                    // message uses the "draft" and "delete" arguments.
                                    if (handle.BillNumberid > 0 && AllowBills.Contains(BillType))
                                    {
                                        sendPostMessage.QQDSendMessage(Convert.ToInt32(handle.BillNumberid), "draft", "delete", BillType);
                                    }
                                  
                                }

                                return new BillResultOutput(handle);
                            }


                            Logger.Error("单据删除失败，billcode：" + redWordParamsInput.BillCode);
                            return BillResultOutput.Failed("单据删除失败！");
                        }
                        catch (BillHandleResultException bEx)
                        {
                            Logger.Error(redWordParamsInput.BillCode, bEx);
                            return new BillResultOutput(bEx.HandleResult);
                        }
                        catch (Exception e)
                        {
                            var errStr = Logger.Error("单据删除异常，billcode：" + redWordParamsInput.BillCode, e);
                            return BillResultOutput.Failed("单据删除失败！" + (!string.IsNullOrEmpty(errStr) ? ("异常ID：" + errStr) : string.Empty));
                        }
                    }
                    else
                    {
                        return BillResultOutput.Failed("没有“允许删除草稿”的权限，不能删除草稿！");
                    }
                }
                else if (redWordParamsInput.Draft == 0)
                {//过账单据删除

                    try
                    {
                        // The permission check sits inside the try, so a refusal returns a failed
                        // output directly. Exceptions from DeleteCore are caught by the handlers
                        // below.
                        if (LimitSetting.LIMIT_DELETE_PASS_BILL)
                        {
                            var handle = new BillHandleResult();
                            handle = DeleteCore(redWordParamsInput, EID, skipconfirm);
                            if (handle != null)
                            {
                                //判断是否开启“企微发送草稿消息”的权限
                                if (UserConfigSetting.isallchannel && handle.Type == MsgType.WithOk)
                                {
                                    //只有  采购订单  采购入库      销售订单      销售出库单
                                    List<int> AllowBills = new List<int>() { 300, 11, 45, 36 };
                                    var BillType = (int)redWordParamsInput.BillType;
                                    PushMessageSDK.SendPostMessage sendPostMessage = new PushMessageSDK.SendPostMessage();
                                    if (handle.BillNumberid > 0 && AllowBills.Contains(BillType))
                                    {
                                        // The posted-bill path sends the same "draft" and "delete"
                                        // arguments as the draft path.
                                        sendPostMessage.QQDSendMessage(Convert.ToInt32(handle.BillNumberid), "draft", "delete", BillType);
                                    }

                                }

                                return new BillResultOutput(handle);
                            }


                            Logger.Error("单据删除失败，billcode：" + redWordParamsInput.BillCode);
                            return BillResultOutput.Failed("单据删除失败！");
                        }
                        else
                        {
                            return BillResultOutput.Failed("没有“删除已过账单据”的权限，不能删除过账单据！");
                        }
                    }
                    catch (BillHandleResultException bEx)
                    {
                        Logger.Error(redWordParamsInput.BillCode, bEx);
                        return new BillResultOutput(bEx.HandleResult);
                    }
                    catch (Exception e)
                    {
                        var errStr = Logger.Error("单据删除异常，billcode：" + redWordParamsInput.BillCode, e);
                        return BillResultOutput.Failed("单据删除失败！" + (!string.IsNullOrEmpty(errStr) ? ("异常ID：" + errStr) : string.Empty));
                    }


                }
                else
                {//表单无草稿字段

                    // A Draft value other than 0 or 1 deletes nothing and returns an output with
                    // an empty list of validation errors.
                    return new BillResultOutput(new List<ValidationError>());
                }
            }
        }

        /// <summary>
        ///内部功能调用，不对外公布
        /// </summary>
        public BillResultOutput InsideDeleteBillAction(BillAuditDeletePageParam redWordParamsInput)
        {
            // A BillNumberId of zero or less deletes nothing and returns an empty validation list.
            if (redWordParamsInput.BillNumberId > 0)
            {
                using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    // The caller's parameters are replaced by the stored index row of the bill's
                    // index table. If no row matches, the input becomes null and
                    // DoDeleteBillAction throws at its null check.
                    redWordParamsInput = db.QueryFirstOrDefault<BillAuditDeletePageParam>(string.Format("select * from {0} where billnumberid=@billnumberid and billtype=@billtype",BillTypeOfTable.GetIndexTable(redWordParamsInput.BillType)),
                        new {billnumberid=redWordParamsInput.BillNumberId, billtype=redWordParamsInput.BillType });
                }
                    
                 
                // Internal calls always pass skipconfirm as true and act as the session operator.
                return DoDeleteBillAction(redWordParamsInput, SessionManager.EID, true);
            }
            return new BillResultOutput(new List<ValidationError>());
        }

        public bool checkIsIni(int sid)
        {
            bool result = false;
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
               // top 1 1 returns a row only when a config row named stypeinicanmodify is joined to
               // a user config row with value '1' for this sid. With no such row, the result stays
               // false.
               string strCheckSql = "SELECT top 1 1 FROM Sys_SType_Config C,sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo " +
                                               "AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1'  AND U.sid = {0}";
                strCheckSql = string.Format(strCheckSql, sid);
                if (db.SelectFirstRow(strCheckSql) != null)
                {
                   result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// 检查单据是否存在
        /// </summary>
        public bool IfBillExist(long billnumberid, int billtype)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The index table name for a bill type is read from Sys_billname before the bill
                // itself can be looked up.
                string checkBillTableSql = @"select IndexTable
                from Sys_billname where billtype = @BillType";
                var param = new SqlDbParameters();
                param.Add("@BillType", billtype);
                var indexTable = db.SelectFirstRow(checkBillTableSql, param, db.Transaction, 3600);
                if (indexTable != null && indexTable.Count > 0)
                {
                    // The same parameter set is reused for the second query, which now carries
                    // both @BillType and @BillNumberId.
                    param.Add("@BillNumberId", billnumberid);
                    var billTableName=indexTable.GetValue<string>("indextable");
                    // The table name comes from Sys_billname and is put into the SQL text, because
                    // a table name cannot be passed as a parameter.
                    string checkBillSql = string.Format("select billnumberid from {0} where billtype = @BillType and billnumberid = @BillNumberId", billTableName);
                    var bill = db.SelectFirstRow(checkBillSql, param, db.Transaction, 3600);
                    // The method returns true only when a row with this billnumberid and billtype
                    // exists in that index table.
                    if (bill != null)
                        return true;
                    else return false;
                }
                else return true;//默认单据存在返回，主要是为了自动删除时控制报错次数
            }
        }
    }



}
