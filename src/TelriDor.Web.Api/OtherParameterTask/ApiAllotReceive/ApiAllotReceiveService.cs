/*
 * Checks stock allot acceptance requests before handing them to the report module's acceptance
 * logic. Each public operation first runs CheckUserConfig and returns its message as a failure if
 * a setting blocks acceptance. It then loads bill rows from Bill_StockIndex or the detail tables
 * with SQL and filters or checks them. Only then does it call AllotReceive or ConfirmReceive. The
 * batch operations take a comma-joined string of bill ids and rebuild that string from the rows
 * that passed filtering, so the downstream call sees only eligible bills. DoReceive instead checks
 * each detail line's quantities and serial counts against what is still unaccepted.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Stocks.AllotReceive;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TelriDor.Web.Api.OtherParameterTask.ApiAllotReceive
{
    public class ApiAllotReceiveService : IApiAllotReceiveService, ITransientDependency
    {
        public class AllotReceiveInput
        {
            public List<long> BillnumberIds { get; set; }
        }

        /// <summary>
        /// Accepts pending bills in a batch. For example, ids "1,2,3" where bill 2 is already
        /// accepted become "1,3" before AllotReceive.DoBatchReceive runs. If every bill is already
        /// accepted, the call fails without touching them.
        /// </summary>
        public BillResultOutput DoBatchReceive(string billnumberids)
        {
            var checkUserConfig = CheckUserConfig();
            if (!string.IsNullOrEmpty(checkUserConfig))
            {
                return BillResultOutput.Failed(checkUserConfig);
            }

            //根据单据id查询单据信息
            var allotreceives = CheckAllotReceiveBill(billnumberids);

            //验收标志=0；未验收
            allotreceives = allotreceives.Where(s => s.AllotReceive == 0).ToList();
            if (allotreceives.Count <= 0)
            {
                return BillResultOutput.Failed($"您选择的单据中全部为【验收已完成】的单据，请重新选择！");
            }

            billnumberids = string.Join(",", allotreceives.Select(s => s.BillnumberId).ToList());

            var allotReceiveController = new ReportModules.Stocks.AllotReceive.AllotReceive();
            var result = allotReceiveController.DoBatchReceive(billnumberids);
            return result;
        }

        /// <summary>
        /// Cancels acceptance for accepted bills, skipping those that an allot back bill already
        /// references. It fails when none of the selected bills is accepted.
        /// </summary>
        public BillResultOutput DoBatchReceiveCancel(string billnumberids)
        {
            var checkUserConfig = CheckUserConfig();
            if (!string.IsNullOrEmpty(checkUserConfig))
            {
                return BillResultOutput.Failed(checkUserConfig);
            }

            //根据单据id查询单据信息
            var allotreceives = CheckAllotReceiveBill(billnumberids);

            //验收标志=1；已验收
            allotreceives = allotreceives.Where(s => s.AllotReceive == 1).ToList();
            if (allotreceives.Count <= 0)
            {
                return BillResultOutput.Failed($"您选择的单据中全部为【未验收】的单据，请重新选择！");
            }

            billnumberids = string.Join(",", allotreceives.Select(s => s.BillnumberId).ToList());

            //检查是否被调拨退回单引用
            var allotbacks = CheckAllotBackBill(billnumberids);
            // Each referenced bill appears once in allotbacks, so an equal or larger count means
            // every accepted bill is referenced. For example, 3 accepted and 3 referenced fails,
            // while 3 accepted and 1 referenced goes on with the other 2.
            if (allotreceives.Count <= allotbacks.Count)
            {
                return BillResultOutput.Failed($"您选择的单据中全部被调拨退回单引用且过账，请重新选择！");
            }

            var allotBackIds = allotbacks.Select(s => s.BillnumberId).ToList();
            var nosAllotbackIds = allotreceives.Select(s => s.BillnumberId).ToList();
            // Removes the referenced ids so only unreferenced accepted bills are cancelled.
            nosAllotbackIds.RemoveAll(a => allotBackIds.Contains(a));
            var allotReceiveController = new ReportModules.Stocks.AllotReceive.AllotReceive();
            var result = allotReceiveController.DoBatchReceiveCancel(string.Join(",", nosAllotbackIds));
            return result;
        }

        /// <summary>
        /// Refund uses the same filtering as DoBatchReceive, so only unaccepted bills reach
        /// AllotReceive.DoBatchRefund.
        /// </summary>
        public BillResultOutput DoBatchRefund(string billnumberids)
        {
            var checkUserConfig = CheckUserConfig();
            if (!string.IsNullOrEmpty(checkUserConfig))
            {
                return BillResultOutput.Failed(checkUserConfig);
            }

            //根据单据id查询单据信息
            var allotreceives = CheckAllotReceiveBill(billnumberids);

            //验收标志=0；未验收
            allotreceives = allotreceives.Where(s => s.AllotReceive == 0).ToList();
            if (allotreceives.Count <= 0)
            {
                return BillResultOutput.Failed($"您选择的单据中全部为【验收已完成】的单据，请重新选择！");
            }

            billnumberids = string.Join(",", allotreceives.Select(s => s.BillnumberId).ToList());

            var allotReceiveController = new ReportModules.Stocks.AllotReceive.AllotReceive();
            var result = allotReceiveController.DoBatchRefund(billnumberids);
            return result;
        }

        /// <summary>
        /// Checks one bill's acceptance entry in this order: settings, bill found among those
        /// needing acceptance, bill time, acceptor chosen, at least one positive quantity, then
        /// per-line limits. The first failing check returns its message, and ConfirmReceive is not
        /// called.
        /// </summary>
        public BillResultOutput DoReceive(ConfirmReceiveIndex input)
        {
            var checkUserConfig = CheckUserConfig();
            if (!string.IsNullOrEmpty(checkUserConfig))
            {
                return BillResultOutput.Failed(checkUserConfig);
            }

            //根据单据id查询单据信息
            var allotreceives = CheckAllotReceive(input.BillNumberID, (int)input.BillType);

            if (allotreceives.Count <= 0)
            {
                return BillResultOutput.Failed($"请选择要验收的单据！");
            }
            var firstReceive = allotreceives.FirstOrDefault()!;
            var billnumberid = firstReceive.BillnumberId;
            var billcode = firstReceive.BillCode;
            var billtime = firstReceive.BillTime;
            //验证验收时间
            var validateTime = new AllotReceive().ValidateBillTime(billtime);
            if (validateTime == 1)
                return BillResultOutput.Failed($"单据编号【{billcode}】，验收日期必须大于单据日期，请修改单据日期后再进行验收！");
            if (validateTime == 2)
                return BillResultOutput.Failed($"单据编号【{billcode}】，验收的时间不能小于本期开始日期！");
            if (validateTime == 3)
                return BillResultOutput.Failed($"单据编号【{billcode}】，验收的时间不能小于业务冻结时间！");
            if (input.AllotAccepter == 0)
            {
                return BillResultOutput.Failed($"请选择【验收人】！");
            }
            var details = input.Details;
            if (details.Count >= 0)
            {
                // An empty details list has no positive quantity, so it fails here too.
                var isValiad = details.Any(s => s.CurrentReceiveMQty > decimal.Zero);
                if (!isValiad)
                {
                    return BillResultOutput.Failed($"本次验收入库数量全部未填写，请确认后重试！");
                }
            }
            foreach (var item in details)
            {
                // A line whose ID matches no loaded row gets a blank DTO with zero undone
                // quantities, so any positive quantity on it fails the next check.
                var allotreceive = allotreceives.Where(s => s.ID == item.ID).FirstOrDefault() ?? new ApiAllotReceiveService.AllotReceiveDto();
                if (allotreceive.UndoneReceiveMQty != decimal.Zero)
                {
                    if (item.CurrentReceiveMQty == decimal.Zero)
                    {
                        item.CurrentReceiveMQty = decimal.Zero;
                        item.CurrentReceiveQty = decimal.Zero;
                    }
                }
                // For example, with 5 undone base units, entering 6 fails and entering 5 passes.
                if (allotreceive.UndoneReceiveMQty < item.CurrentReceiveMQty)
                {
                    return BillResultOutput.Failed($"明细第{item.__RowIndex + 1}行，本次验收入库数量大于未验收入库数量，请确认后重试！");
                }

                if (allotreceive.UndoneReceiveFloatQty < item.CurrentReceiveFloatQty)
                {
                    return BillResultOutput.Failed($"明细第{item.__RowIndex + 1}行，本次验收浮动入库数量大于未验收浮动入库数量，请确认后重试！");
                }

                if (allotreceive.UndoneReceiveFloatQty != decimal.Zero)
                {
                    if (item.CurrentReceiveFloatQty == decimal.Zero)
                    {
                        item.CurrentReceiveFloatQty = decimal.Zero;
                    }
                }

                // When a line takes all remaining base units and floating quantity is still
                // outstanding, the floating amount must be taken in full too. For example, undone
                // base 5, entered 5 and undone float 2 require an entered float of 2.
                if (allotreceive.UndoneReceiveMQty != decimal.Zero && item.CurrentReceiveMQty != decimal.Zero && allotreceive.UndoneReceiveMQty == item.CurrentReceiveMQty && allotreceive.UndoneReceiveFloatQty != decimal.Zero)
                {
                    if (item.CurrentReceiveFloatQty != allotreceive.UndoneReceiveFloatQty)
                    {
                        return BillResultOutput.Failed($"明细第{item.__RowIndex + 1}行，本次验收浮动入库数量不等于未验收浮动入库数量，请确认后重试！");
                    }
                }

                if (allotreceive.UndoneReceiveMQty == item.CurrentReceiveMQty)
                {
                    item.CurrentReceiveMQty = allotreceive.UndoneReceiveMQty;
                }

                // Serial checks apply only to serial-managed products, and only when the serial
                // setting is on.
                if (allotreceive.IfSerial && UserConfigSetting.mngSerial)
                {
                    // Passes when neither a quantity nor serials are given, or when the quantity
                    // equals the number of serials split on 'я'. For example, three serials
                    // require a quantity of 3. The query fills ReceiveSerial only for bills
                    // already marked accepted; otherwise it is empty.
                    if (!(item.CurrentReceiveQty == decimal.Zero && string.IsNullOrEmpty(allotreceive.ReceiveSerial) || item.CurrentReceiveQty != decimal.Zero && !string.IsNullOrEmpty(allotreceive.ReceiveSerial) && item.CurrentReceiveQty == allotreceive.ReceiveSerial.Split('я').Count()))
                    {

                        return BillResultOutput.Failed($"明细第{item.__RowIndex + 1}行，序列号验收入库数量不等于验收入库数量，请通过序列号面板操作！");

                    }
                    // When the line takes all of its undone quantity, the undone base quantity is
                    // copied onto the item.
                    if (allotreceive.UndoneReceiveQty == item.CurrentReceiveQty)
                    {
                        item.CurrentReceiveMQty = allotreceive.UndoneReceiveMQty;
                    }
                }
            }
            var allotReceiveController = new ConfirmReceive();
            // Receives the input as adjusted by the loop above.
            var result = allotReceiveController.DoReceive(input);
            return result;

        }

        /// <summary>
        /// 验证是否需要验收
        /// </summary>
        /// <param name="billnumberids"></param>
        /// <returns></returns>
        public List<AllotReceiveDto> CheckAllotReceiveBill(string billnumberids)
        {
            // A connection is created for each query and disposed by the using block once the rows
            // are read.
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billnumberids", billnumberids);

                // The ids travel as one comma-joined parameter rather than being spliced into the
                // SQL text.
                var sql = $@"select billnumberid,billcode,AllotReceive,billtime from Bill_StockIndex where IsNeedAllotReceive = 1 AND RedWord = 0 AND Draft = 0 and BillType in (17,21)
                                and billnumberid in (SELECT a FROM dbo.f_split(@billnumberids,',')) ";
                return conn.Query<AllotReceiveDto>(sql, parameters).ToList();
            }
        }

        /// <summary>
        /// 查询是否存在调拨退回验收单
        /// </summary>
        /// <param name="billnumberids"></param>
        /// <returns></returns>
        public List<AllotReceiveDto> CheckAllotBackBill(string billnumberids)
        {
            // Returns ids of allot bills that a non-draft bill of type 23 references through
            // MoveBillNumberID. Grouping leaves one row per referenced bill, which the count
            // comparison in DoBatchReceiveCancel relies on.
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billnumberids", billnumberids);

                var sql = @$"select MoveBillNumberID as BillNumberID from Bill_AllotBackBill a 
                                inner join Bill_StockIndex b 
                                on a.BillNumberID = b.BillNumberId and a.BillType = b.BillType
                                where a.BillType = 23 and b.Draft = 0 and a.MoveBillNumberID in (SELECT a FROM dbo.f_split(@billnumberids,','))
                                group by a.MoveBillNumberID ";
                return conn.Query<AllotReceiveDto>(sql, parameters).ToList();
            }
        }

        /// <summary>
        /// 查询调拨单验收明细
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public List<AllotReceiveDto> CheckAllotReceive(long billnumberid, int billtype)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Type ALLOT_VCHTYPE reads Bill_MoveBill and its serial table; any other type
                // reads the BJ tables.
                var tableName = billtype == (int)BillType.ALLOT_VCHTYPE ? "Bill_MoveBill" : "Bill_MoveBJBill"; 
                var serialTableName = billtype == (int)BillType.ALLOT_VCHTYPE ? "Bill_MoveBill_Serial" : "Bill_MoveBjBill_Serial";
                var parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", billnumberid);

                // Undone quantity is quantity minus received minus initial received, for example
                // 10 - 4 - 1 = 5. It is forced to 0 once the bill is marked accepted. For accepted
                // bills, each serial already accepted for the line gets a leading 'я', and STUFF
                // removes the first one, giving "AяB" for two serials. Table names come only from
                // the two fixed choices above, so the bill id is the only parameter.
                var sql = @$" select T2.BillNumberId,T2.ID,T1.BillCode,T1.BillTime,Qty,p.IfSerial,
								CASE WHEN T1.AllotReceive=1 THEN 0 ELSE ISNULL(t2.Qty,0)-ISNULL(t2.ReceiveQty,0)-ISNULL(t2.IniReceiveQty,0) END AS UndoneReceiveQty
								,CASE WHEN T1.AllotReceive=1 THEN 0 ELSE ISNULL(t2.MQty,0)-ISNULL(t2.ReceiveMQty,0)-ISNULL(t2.IniReceiveMQty,0) END AS UndoneReceiveMQty
								,CASE WHEN T1.AllotReceive=1 THEN 0 ELSE ISNULL(t2.FloatQty,0)-ISNULL(t2.ReceiveFloatQty,0)-ISNULL(t2.IniReceiveFloatQty,0) END AS UndoneReceiveFloatQty
							    ,CASE WHEN (P.IfSerial=1 OR 1=1) AND T1.AllotReceive=1 
			                    THEN ISNULL(STUFF(
			                    (
					                    SELECT 'я' + Serial
					                    FROM {serialTableName}
					                    WHERE BillNumberID = t2.BillNumberID AND BillDetailID=t2.ID 
					                    AND Serial IN 
					                    (SELECT AB.Serial FROM AllotReceive_Detail_Serial AB 
						                    JOIN AllotReceive_Detail ABI ON AB.AllotReceiveDetailID=ABI.ID
						                    WHERE ABI.MoveBillNumberID = t2.BillNumberID AND ABI.MoveBillID=t2.ID AND ABI.MoveBillType=t2.BillType AND ABI.ReceiveType=0)
					                    FOR XML PATH('')
				                    ),1,1,''
			                        ),'') ELSE '' END AS ReceiveSerial 
								from Bill_StockIndex T1 inner join {tableName} T2
								on t1.BillNumberId = t2.BillNumberId and t1.BillType = t2.BillType
								LEFT JOIN dbo.Bas_PType  p ON p.PID=t2.PID
								where T1.IsNeedAllotReceive = 1 AND T1.RedWord = 0 AND T1.Draft = 0   and T1.billnumberid = @billnumberid ";
                return conn.Query<AllotReceiveDto>(sql, parameters).ToList();
            }
        }

        /// <summary>
        /// Returns the message of the first failing check in the order below. Callers treat any
        /// non-empty result as a failure message.
        /// </summary>
        public string CheckUserConfig()
        {
            if (!UserConfigSetting.UseGoodsAllotIntranAndCheck)
            {
                return $"没有启用【启用商品调拨在途、验货管理】，不能验收操作！";
            }
            if (UserConfigSetting.IniCanModify == "0")
            {
                return $"业务系统还没有开账，不能验收操作！";
            }
            if (!SysDataSetting.IfValidateAccount)
            {
                return $"业务系统没有激活，不能验收操作！";
            }

            return "";
        }

        /// <summary>
        /// 数据实体
        /// </summary>
        public class AllotReceiveDto
        {
            /// <summary>
            /// 单据Id
            /// </summary>
            public long BillnumberId { get; set; }
            /// <summary>
            /// Detail line id, matched against each input detail's ID in DoReceive.
            /// </summary>
            public int ID { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillCode { get; set; }

            /// <summary>
            /// 验收标志
            /// </summary>
            public int AllotReceive { get; set; }

            /// <summary>
            /// 单据时间
            /// </summary>
            public DateTime BillTime { get; set; }

            /// <summary>
            /// 未验收数量
            /// </summary>
            public decimal UndoneReceiveQty { get; set; }

            /// <summary>
            /// 基本单位未验收数量
            /// </summary>
            public decimal UndoneReceiveMQty { get; set; }

            /// <summary>
            /// 浮动基本单位未验收数量
            /// </summary>
            public decimal UndoneReceiveFloatQty { get; set; }

            /// <summary>
            /// 是否序列号管理
            /// </summary>
            public bool IfSerial { get; set; }

            /// <summary>
            /// 验收序列号
            /// </summary>
            public string ReceiveSerial { get; set; }
        }
    }
}
