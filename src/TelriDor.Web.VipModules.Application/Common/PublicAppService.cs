/*
 * Builds default headers for new business bills and answers the lookups that bill screens make,
 * opening a short-lived database context from the injected factory in each method.
 * NewBill(BillType) fills the employee and account-set fields from the login and configuration
 * settings, takes the currency fields from the first GetAccountCurrency row and requests a bill
 * code. It then resolves the department from EID and loads the header user-defined fields. The
 * two-argument NewBill builds on that result and overlays remembered values from a previous
 * header. Bill codes come from the Gp_GetBillCode procedure, fed by IfAutoBillCode and the
 * CheckBillInfo lookup table, with IfReGetBillCode deciding on edits. The remaining methods return
 * partner, balance, credit, column-permission, membership-card and navigation data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common.Dto;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService.UserDefine;

namespace TelriDor.Web.VipModules.Application.Common
{
    /// <summary>
    /// Keeps no state besides the context factory, and each method disposes the context it creates
    /// before returning, so one instance can serve many calls in any order.
    /// </summary>
    public class PublicAppService : IPublicAppService, ITransientDependency
    {
        private IDbContextFactory _dbConnectionFacotry;
        public PublicAppService(IDbContextFactory dbConnectionFacotry)
        {
            _dbConnectionFacotry = dbConnectionFacotry;
        }

        #region 待优化（已处理）
        /// <summary>
        /// 根据账套id与单据类型获取业务单据表头所有信息
        /// (单据信息)
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public BillHeaderDto NewBill(BillType billType)
        {
            //先读取用户参数，再判断账套参数、业务单据定义界面单据信息（列方案控制）
            BillHeaderDto dto = new BillHeaderDto();
            dto.MakerName = UserInfoSetting.UserName;
            // Employee, department and account-set fields come from the login only when bill
            // employees are not editable and the user is not an administrator. Otherwise EID stays
            // at its default, and the later department lookup and user-defined step run with that
            // value.
            if (!UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin)
            {
                dto.EID = SessionManager.EID;
                dto.EFullName = UserInfoSetting.UserName;
                dto.DID = UserInfoSetting.DID;
                dto.DFullName = UserInfoSetting.DepartmentName;
                dto.SID = UserInfoSetting.SID;
                dto.SFullName = UserInfoSetting.SFullName;
            }

            //账套参数,如果人员关联账套则使用空的账套id，发票才会显示账套下拉框（testing后d） 
            if (!UserConfigSetting.IfSType)
            {
                // With IfSType off, the login's SID and SFullName are copied for every user,
                // administrators included, so the code request below receives that SID. With it
                // on, an administrator or an editable-employee setting leaves SID at its default.
                dto.SID = UserInfoSetting.SID;
                dto.SFullName = UserInfoSetting.SFullName;
            }
            // The date is a culture-independent yyyy-MM-dd string because the same text is kept in
            // the dto and sent to Gp_GetBillCode as @BillDate.
            dto.BillDate = DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
            dto.BillType = billType;
            // Both ids start at -1 rather than 0, and this BillNumberId of -1 is what reaches the
            // numbering procedure as @BillNumberId for the new header.
            dto.BillNumberId = -1;
            dto.CheckIndex = -1;
            //账套中设置的单据是否自动取号
            if (UserConfigSetting.IfBillCode == false)
            {
                //手动生成单据号
                //测试环境数据 1000900|F003050200120170517027
                dto.BillCode = string.Empty;
            }
            else
            {
                //自动生成单据号
                if (IfAutoBillCode((int)billType))
                {
                    // With per-type numbering, EFullName and KFullName fill the procedure's @Month
                    // and @Day slots and DFullName goes to @DFullName. KFullName is not assigned
                    // above, so it holds whatever the new dto starts with. CheckBillInfo(type, 2,
                    // 1) supplies @BillFlag; for example, bill type 11 gives "XK".
                    dto.BillCode = GetBillCode((int)dto.BillType, dto.EFullName, dto.KFullName, dto.BillDate, CheckBillInfo((int)billType, 2, 1), dto.SID, dto.BillNumberId, dto.DFullName);
                }
                else
                {
                    // Otherwise the current month and day fill @Month and @Day as unpadded
                    // numbers, for example month 3 and day 5 become "3" and "5". They come from
                    // the clock, not from BillDate, and the department name is sent empty.
                    dto.BillCode = GetBillCode((int)dto.BillType, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), dto.BillDate, CheckBillInfo((int)billType, 2, 1), dto.SID, dto.BillNumberId, string.Empty);
                }
            }

            //账套账期
            var ac = GetAccountCurrency().FirstOrDefault();
            // The currency row used is the one with the highest sysrow, because GetAccountCurrency
            // sorts descending; at least one non-deleted ac_currency row must exist before a bill
            // can be created.
            dto.CID = ac.CID;
            dto.Rate = ac.Rate;
            dto.SysRow = ac.SysRow;
            dto.BasisType = ac.BasisType;
            //根据业务员查询部门
            dto = getDInfoByEID(dto);

            //单据界面头部自定义项
            NewBillGetHeaderUserDefine(billType, null, dto);

            // By now DID and DFullName have been replaced by EID's department when one is found.
            // With no previous header passed, NewBillGetHeaderUserDefine reloads the header
            // user-defined fields whenever the bill type has a module and a lookup key is set.
            return dto;
        }
        /// <summary>
        /// 根据账套id与单据类型获取业务单据表头所有信息
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billparams">参考客户ID、供应商ID、业务员，经办人ID、事务类型</param>
        /// <returns></returns>
        public BillHeaderDto NewBill(BillType billType, BillHeaderDto billparams)
        {
            //获取账套账期信息
            var ac = GetAccountCurrency().FirstOrDefault();
            // The base header is built first, with its own code and user-defined fields, and its
            // currency fields are then overwritten from a second GetAccountCurrency query taken
            // before it; both read the same first row unless the table changes between the calls.
            BillHeaderDto dto = NewBill(billType);
            dto.CID = ac.CID;
            dto.Rate = ac.Rate;
            dto.SysRow = ac.SysRow;
            dto.BasisType = ac.BasisType;//账套账期
            // A null previous header skips every memory rule, so the result differs from
            // NewBill(billType) only by the repeated currency, department and user-defined steps.
            if (billparams != null)
            {
                // The remembered date is used only when AllowModBillDate is 1 or the user is an
                // administrator; otherwise today's date is set again.
                if (UserConfigSetting.BillMemoryDate)
                {
                    //单据日期从参数判断,不再是硬性设置.
                    if (UserConfigSetting.AllowModBillDate != 1 && !UserInfoSetting.IsAdmin)
                        dto.BillDate = DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                    else
                        dto.BillDate = billparams.BillDate;
                    // The code is requested again because BillDate may have changed and is sent as
                    // @BillDate. This replaces the code made inside NewBill(billType), and with
                    // IfBillCode off it becomes an empty string.
                    dto.BillCode = GetBillCode(dto);//根据单据日期重新取号
                }
                // Partner memory copies BID, DealBID and their names for every bill type except
                // 450.
                if (UserConfigSetting.BillMemoryBtype && (int)billType != 450)
                {
                    dto.BID = billparams.BID;
                    dto.BFullName = billparams.BFullName;
                    dto.DealBID = billparams.DealBID;
                    dto.DealBName = billparams.DealBName;

                    int[] releaseBills = { 34, 6, 161 };//采购入库、采购退货、采购换货单
                    int[] receiveBills = { 11, 45, 160, 181, 312 };//销售出库、销售退货、销售换货、会员储值充值单
                    // Only these eight bill types read payment terms, and the type decides which
                    // term column becomes AlertDay.
                    if (Array.IndexOf(releaseBills, (int)billType) != -1 || Array.IndexOf(receiveBills, (int)billType) != -1)
                    {
                        // The two member stored-value types look up the partner by BID, with a
                        // null BID becoming 0. The other types use DealBID; for example, type 34
                        // reads DealBID.
                        int filterBId = (billType == BillType.QP_VIP_CZMONEY_VCHTYPE || billType == BillType.QP_VIP_PLADDMONEY_VCHTYPE) ? (billparams.BID ?? 0) : billparams.DealBID;
                        var billCreate = GetBtypeMonthDay(filterBId);
                        if (billCreate != null)
                        {
                            if (Array.IndexOf(releaseBills, (int)billType) != -1)
                            {
                                // A term of 0 leaves AlertDay null and any other value is copied,
                                // so paymentLTime 30 gives AlertDay 30. The two arrays share no
                                // value, so at most one of these branches runs, and a missing
                                // partner row leaves AlertDay untouched.
                                dto.AlertDay = (billCreate.paymentLTime == 0) ? default(int?) : billCreate.paymentLTime;
                            }
                            if (Array.IndexOf(receiveBills, (int)billType) != -1)
                            {
                                dto.AlertDay = (billCreate.ARLimitTime == 0) ? default(int?) : billCreate.ARLimitTime;
                            }
                        }
                    }
                }
                //刷新经办人
                if (UserConfigSetting.Forbtyperefreshetype && UserConfigSetting.BillMemoryBtype)
                {
                    // Refresh-by-partner takes the employee from the partner's record. A missing
                    // partner or an EID of 0 leaves the employee as it was and lets the next block
                    // decide.
                    var employeeInfo = GetBtypeInfo(billparams.BID ?? 0);
                    if (employeeInfo != null && employeeInfo.EID != 0)
                    {
                        dto.EID = employeeInfo.EID;
                        dto.EFullName = employeeInfo.EFullName;
                    }
                }
                //禁止刷新经办人（如果此业务员对应的部门对应的业务伙伴有记忆，就刷新出来的部门）
                if (!UserConfigSetting.Forbtyperefreshetype || !UserConfigSetting.BillMemoryBtype || dto.EID == 0)
                {
                    // This block runs when refresh-by-partner is off, partner memory is off, or no
                    // employee was found (EID still 0). The branch then depends on employee
                    // memory, on whether the login's EtypeID is "00001", and on whether bill
                    // employees are editable.
                    if (UserConfigSetting.BillMemoryEtype)
                    {
                        //如果是业务员账户，以原有的业务员设置不发生改变
                        if (SessionManager.GetLoginUserInfo().EtypeID == "00001")
                        {
                            // Such a login keeps the remembered employee but not its department;
                            // the department is looked up from EID after this block.
                            dto.EFullName = billparams.EFullName;
                            dto.EID = billparams.EID;
                        }
                        else if (UserConfigSetting.BillEditEmployee)
                        {
                            // The editable-employee setting copies the remembered department as
                            // well, though the later lookup replaces it whenever EID has a
                            // department row.
                            dto.EFullName = billparams.EFullName;
                            dto.EID = billparams.EID;
                            dto.DFullName = billparams.DFullName;
                            dto.DID = billparams.DID;
                        }
                        else
                        {
                            // Otherwise the logged-in user becomes the employee, overriding any
                            // remembered value.
                            dto.EFullName = SessionManager.GetLoginUserInfo().FullName;
                            dto.EID = SessionManager.EID;
                        }
                    }
                    else if (SessionManager.GetLoginUserInfo().EtypeID == "00001")
                    {
                        // Without employee memory, a "00001" login starts with no employee (EID
                        // 0).
                        dto.EFullName = string.Empty;
                        dto.EID = 0;
                    }
                    else if (UserConfigSetting.BillEditEmployee)
                    {
                        //UserConfigSetting.BillEditEmployee代表业务员是否可改
                        dto.EFullName = billparams.EFullName;
                        dto.EID = billparams.EID;
                    }
                    else
                    {
                        dto.EFullName = SessionManager.GetLoginUserInfo().FullName;
                        dto.EID = SessionManager.EID;
                    }
                }
            }
            //根据业务员查询部门
            dto = getDInfoByEID(dto);

            //单据界面头部自定义项
            NewBillGetHeaderUserDefine(billType, billparams, dto);

            return dto;
        }
        #endregion

        #region 创建单据时 账表期信息

        /// <summary>
        /// 获取账套与账期信息
        /// </summary>
        /// <returns></returns>
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // ToList materializes the rows before the context is disposed, and the descending
                // sysrow order decides which row the NewBill methods take with FirstOrDefault.
                return db.Query<AcCurrencyDto>(@"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by sysrow desc").ToList();
            }
        }
        /// <summary>
        /// 查询业务员部门信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private BillHeaderDto getDInfoByEID(BillHeaderDto dto)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // The inner join returns no row when EID has no employee or the employee's DID has
                // no department row, and in that case the dto comes back unchanged.
                string sql = @"SELECT d.did,d.FullName FROM dbo.Bas_Employee e INNER JOIN dbo.Bas_Department d ON d.DID = e.DID where e.eid=@eid";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", dto.EID);
                var info = db.Query(sql, parameters).FirstOrDefault();
                if (info == null)
                {
                    return dto;
                }
                // The same dto object is modified and returned, so callers that reassign the
                // result keep the same reference.
                dto.DID = info.did;
                dto.DFullName = info.FullName;
            }
            return dto;
        }

        #endregion

        #region 单据编码对应相关逻辑处理
        /// <summary>
        /// 业务单据单据编码处理
        /// </summary>
        ///<param name="bill">保存参考业务单据信息，包含BillType、BillNumberId、BillCode、EFullName、DFullName、SID、BillDate</param>
        /// <returns></returns>
        public string GetBillCode(BillCodeDto bill)
        {
            //如果单号已经存在且非修改时牵涉到重新取号的触发字段(点击引用来源、暂估入库自动清单等)，则取原单号
            if (bill.BillCode.IsNotNullOrEmpty() && bill.TriggerKey.IsNotNullOrEmpty() && !IfReGetBillCode((int)bill.BillType, bill.TriggerKey))
            {
                // The existing code is kept only when a code exists, a trigger key is given, and
                // IfReGetBillCode finds that the key does not feed numbering. Without a trigger
                // key, a new code is requested even for a bill that already has one.
                return bill.BillCode;
            }
            string strBillCode = string.Empty;
            //账套中设置的单据是否自动取号
            if (UserConfigSetting.IfBillCode == false)
            {
                //手动生成单据号,测试环境数据 1000900|F003050200120170517027
                return "";//单据编号取消必填，然后不赋默认值
            }
            else
            {
                //自动生成单据号
                if (IfAutoBillCode((int)bill.BillType))
                {
                    // Same two numbering paths as NewBill, except that BillnumberId comes from the
                    // caller, so a stored bill's id reaches Gp_GetBillCode.
                    strBillCode = GetBillCode((int)bill.BillType, bill.EFullName, bill.KFullName, bill.BillDate, CheckBillInfo((int)bill.BillType, 2, 1), bill.SID, bill.BillnumberId, bill.DFullName);
                }
                else
                {
                    strBillCode = GetBillCode((int)bill.BillType, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), bill.BillDate, CheckBillInfo((int)bill.BillType, 2, 1), bill.SID, bill.BillnumberId, string.Empty);
                }
            }

            return strBillCode;
        }

        /// <summary>
        /// 根据业务员信息、业务时间、账套参数、单据类型等信息返回单据号
        /// </summary>
        ///<param name="bill">保存参考业务单据信息，包含BillType、BillNumberId、BillCode、EFullName、DFullName、SID、BillDate</param>
        /// <returns></returns>
        public string GetBillCode(BillHeaderDto bill)
        {
            // Unlike the BillCodeDto overload, this has no keep-existing-code check: with
            // IfBillCode on, both branches request a fresh code from the procedure.
            string strBillCode = string.Empty;
            //账套中设置的单据是否自动取号
            if (UserConfigSetting.IfBillCode == false)
            {
                //手动生成单据号,测试环境数据 1000900|F003050200120170517027
                return "";//单据编号取消必填，然后不赋默认值
            }
            else
            {
                //自动生成单据号
                if (IfAutoBillCode((int)bill.BillType))
                {
                    strBillCode = GetBillCode((int)bill.BillType, bill.EFullName, bill.KFullName, bill.BillDate, CheckBillInfo((int)bill.BillType, 2, 1), bill.SID, bill.BillNumberId, bill.DFullName);
                }
                else
                {
                    strBillCode = GetBillCode((int)bill.BillType, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), bill.BillDate, CheckBillInfo((int)bill.BillType, 2, 1), bill.SID, bill.BillNumberId, string.Empty);
                }
            }

            return strBillCode;
        }
        #endregion

        #region 单据往来信息
        /// <summary>
        /// 根据业务单位ID与业务员ID查询业务员信息与待摊费用余额
        /// </summary>
        /// <param name="bid">业务单位ID</param>
        /// <param name="eid">业务员id</param>
        /// <returns></returns>
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            string sql = @"SELECT isnull(bas_employee.deleted,'') as deleted FROM bas_BTYPE left join bas_employee on bas_BTYPE.eid = bas_employee.eid where bas_BTYPE.bid = @bid";
            EmployeeDto dto = null;
            using (var db = _dbConnectionFacotry.Create())
            {
                var deleted = db.Query(sql, new { bid = bid }).FirstOrDefault();
                // A bid with no partner row, or whose linked employee is marked deleted, returns
                // null before the stored procedure runs.
                if (deleted == null || Convert.ToBoolean(deleted.deleted)) return null;
                // Only the first row from GP_QueryBtypeEmployeeInfo is used, and a null from it is
                // returned as is.
                dto = db.Query<EmployeeDto>("GP_QueryBtypeEmployeeInfo", new { BID = bid, EID = eid }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
            if (dto != null)
            {
                int did = dto.DID;
                //判断业务员是否有经办权限
                if (!IsEmployeeOper(did, eid) || IsDepartmentDisable(did))//如果是经办属于停用组织则部门清空
                {
                    // The department is cleared when the employee cannot operate for it or when it
                    // is disabled. IsDepartmentDisable counts a missing department row as
                    // disabled, so a DID without a row is cleared too.
                    dto.DID = 0;
                    dto.DFullName = string.Empty;
                }
            }
            return dto;
        }

        /// <summary>
        /// 查询业务往来总额
        /// </summary>
        /// <param name="bid">业务伙伴ID</param>
        /// <param name="sid">账套id</param>
        /// <param name="cid">账期id</param>
        /// <returns></returns>
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // The SQL is assembled in parts: four column sums, then one of two arapbalance
            // formulas chosen by bill type, then the filter.
            string sql = @" select sum(isnull(artotal,0)) as artotal,
                                sum(isnull(preartotal,0)) as preartotal,
                                sum(isnull(aptotal,0)) as aptotal,
                                sum(isnull(preaptotal,0)) as preaptotal,";
            // For purchase orders and receipts the balance is AP − AR + PreAR − PreAP, the
            // opposite sign of the other formula. With AR 100, PreAR 20, AP 50 and PreAP 10 this
            // gives 50 − 100 + 20 − 10 = −40, while the other branch gives 100 − 20 − (50 − 10) =
            // 40.
            if (billType == (int)BillType.BUYORDER_VCHTYPE || billType == (int)BillType.BUY_VCHTYPE)//采购订单、采购入库单
            {
                //客户 = 应付-应收+预收
                sql += "sum(isnull(APTotal,0)-isnull(ARTotal,0)+isnull(PreARTotal,0)-isnull(preaptotal,0))  as arapbalance ";
            }
            else
            {
                //供应商 = 应收-预收-（应付-预付）
                sql += "sum(isnull(artotal,0)-isnull(preartotal,0)-(isnull(aptotal,0)-isnull(preaptotal,0)))  as arapbalance ";
            }
            // bid and sid are fixed and the rows are grouped by bid, so at most one row returns.
            sql += " from MAIN_btype_araptotal where bid=@bid and sid=@sid  group by bid";
            YSYFTotalDto dto = null;
            using (var db = _dbConnectionFacotry.Create())
            {
                dto = db.Query<YSYFTotalDto>(sql, new { cid = cid, bid = bid, sid = sid }).FirstOrDefault();
            }

            // The credit flag is set only when a balance row exists; with none, the method returns
            // null and JudgeCredit is not called.
            if (dto != null)
            {
                dto.IsArapOverCredit = JudgeCredit(bid, sid);
                return dto;
            }

            return null;
        }

        /// <summary>
        /// 根据账套类型查询事务类型
        /// </summary>
        /// <param name="sid">账套id</param>
        /// <returns></returns>
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Passes the session's EID along with the bill type and sid, so the answer can
                // differ per logged-in user; returns null when the procedure returns no row.
                return db.Query<ACBillAtypeDto>("Web_GetAtype", new { billtype = billType, sid = sid, eid = SessionManager.EID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// 根据往业务伙伴ID查询业务伙伴信息
        /// </summary>
        /// <param name="bid"></param>
        public BtypeDto GetBtypeInfo(int bid)
        {
            // Each link-man list is joined in ShowOrder through FOR XML PATH with a two-character
            // separator: two backslashes, since the C# string is verbatim. STUFF(...,1,2,'')
            // deletes the first two characters to drop the leading separator, so names A and B
            // come back as A\\B. A partner with no matching rows gets null in that column.
            string sql = @"SELECT FullName,
                                    (SELECT TelAndAddress FROM Bas_BType_Assist WHERE BID=B.BID) as TelAndAddress,
                                    (SELECT STUFF((SELECT '\\' + LinkMan FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkMan IS NOT null AND LinkMan <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS LinkMan,
                                    (SELECT STUFF((SELECT '\\' + LinkTel FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkTel IS NOT NULL AND LinkTel <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS TEL,
                                    (SELECT STUFF((SELECT '\\' + LinkAddress FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkMan IS NOT null AND LinkMan <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS LinkAddress FROM dbo.bas_btype B WHERE B.bid=@bid";

            using (var db = _dbConnectionFacotry.Create())
            {
                return db.Query<BtypeDto>(sql, new { bid = bid }).FirstOrDefault();
            }
        }
        #endregion

        #region 表头显示列方案
        /// <summary>
        /// 获取表体单元格的显示权限
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        public DataTable GetBillGridVisibleControlRight(int ModuleID, int EID)
        {
            // Only columns with both a control row and a display-name row appear, returned as the
            // raw DataTable for one module and employee.
            string sql = @" SELECT b.ColumnName,a.IsDisplay
                            FROM  Sys_Column_Control a
                            INNER JOIN Sys_Column_DisplayName b ON a.ColumnID = b.ColumnID
                            WHERE a.ConfigModuleID = @ModuleID
                            AND a.EID = @EID";
            using (var db = _dbConnectionFacotry.Create())
            {
                return db.QueryDataTable(sql, new { ModuleID = ModuleID, EID = EID });
            }
        }

        /// <summary>
        /// 根据业务伙伴ID获取业务伙伴的账期信息与客户信用额度
        /// </summary>
        /// <param name="bid">业务伙伴ID</param>
        /// <returns></returns>
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            // The left join keeps a partner that has no assist row, with its term columns null.
            // NewBill reads paymentLTime and ARLimitTime from this result, and an unknown bid
            // gives null.
            string sql = @" SELECT bb.BID,bb.IsClient,bba.chkfkmonthday,bba.apmonth,bba.fkmonthday,bba.paymentLTime,
                                bba.chkskmonthday,bba.armonth,bba.skmonthday,bba.ARLimitTime
                            FROM dbo.Bas_BType bb
                            LEFT JOIN dbo.Bas_BType_Assist bba ON bb.BID = bba.BID
                            WHERE bb.BID = @BID";

            using (var db = _dbConnectionFacotry.Create())
            {
                return db.Query<BtypeMonthDayDto>(sql, new { BID = bid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取表体单元格的精确列权限
        /// </summary>
        /// <param name="BillType"></param>
        /// <param name="columname"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        public bool GetBillGridVisibleControlAccurateRight(int BillType, string columname, int EID)
        {
            bool flag = true;
            int c = -1;
            // The subquery covers every configuration module of the bill type with DetailPart 1 or
            // 2, and the column is matched by name for one employee.
            string sql = @" SELECT b.ColumnName,a.IsDisplay
                            FROM  Sys_Column_Control a
                            INNER JOIN Sys_Column_DisplayName b ON a.ColumnID = b.ColumnID
                            WHERE a.ConfigModuleID IN
                            (
                              SELECT ConfigModuleID FROM Sys_Column_ConfigMoudle WHERE BillType = @BillType AND DetailPart IN (1,2)
                            )
                            AND b.ColumnName = @columname
                            AND a.EID = @EID";
            using (var db = _dbConnectionFacotry.Create())
            {
                // The number of matching permission rows is counted; only an exact 0 gives false.
                c = db.Query(sql, new { BillType = BillType, EID = EID, columname = columname }).Count();
            }
            if (c == 0)
            {
                flag = false;
            }
            return flag;
        }
        #endregion

        #region 读取会员卡信息

        /// <summary>
        /// 根据会员卡ID读取会员卡相关信息
        /// </summary>
        /// <param name="vipcardid">会员卡ID</param>
        /// <returns></returns>
        private DataRow ReadVipCardInfo(int vipcardid)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Two columns are appended to the procedure's table so that the returned row can
                // carry the values computed below.
                var dt = db.QueryDataTable("QP_GetVipCardSign", new { id = vipcardid }, commandType: CommandType.StoredProcedure);
                dt.Columns.Add("keyword");
                dt.Columns.Add("usedmoney");

                if (dt == null || dt.Rows.Count == 0)
                    return null;
                DataRow row = dt.Rows[0];
                // keyword repeats the card's id.
                row["keyword"] = row["id"];
                // usedmoney is the initial charge plus the expense charge minus the balance, for
                // example 100 + 50 − 30 = 120. Convert.ToDecimal throws on a DBNull in any of the
                // three columns.
                row["usedmoney"] = Convert.ToDecimal(row["inichargemoney"]) + Convert.ToDecimal(row["expensechargemoney"]) - Convert.ToDecimal(row["balancechargemoney"]);
                return row;
            }
        }

        /// <summary>
        /// 获取根据会员卡ID获取会员卡信息
        /// </summary>
        /// <param name="vipcardid"></param>
        /// <returns></returns>
        public string ReadVipCard(string vipcardid, bool ischeckvaluecard = false)
        {
            // A vipcardid that is not an integer gets a failure message. Every outcome is a plain
            // string, so callers must tell a message from JSON by its content.
            int id = -1;
            //根据卡id读取会员卡是否存在，以及会员卡是否有效
            if (int.TryParse(vipcardid, out id))
            {
                var dr = ReadVipCardInfo(id);
                if (dr != null && !string.IsNullOrEmpty(dr["vipcardcode"].ToString()))
                {
                    // deleted values 2 and 3 are rejected before the stored-value check; any other
                    // value continues to the JSON.
                    if (Convert.ToInt32(dr["deleted"]).Equals(2))
                        return "该会员卡已停用！";
                    if (Convert.ToInt32(dr["deleted"]).Equals(3))
                        return "该会员卡已挂失！";
                    if (ischeckvaluecard)
                    {
                        if (Convert.ToInt32(dr["isvaluecard"]).Equals(0))
                            return "该会员卡非储值会员卡！";
                    }

                    //返回json格式
                    StringBuilder sb = new StringBuilder();
                    // The JSON is built by hand, and every value, ids and amounts included, is
                    // written as a quoted string.
                    sb.Append("{");
                    sb.AppendFormat("\"vipid\":\"{0}\",", dr["id"].ToString());
                    sb.AppendFormat("\"vipcardcode\":\"{0}\",", dr["vipcardcode"].ToString());
                    sb.AppendFormat("\"name\":\"{0}\",", dr["bname"].ToString());
                    sb.AppendFormat("\"zt\":\"{0}\",", dr["zt"].ToString());
                    // decimal.Parse, DateTime.Parse and ToShortDateString use the current culture,
                    // and a null enddate makes the date parse throw.
                    sb.AppendFormat("\"totalmoney\":\"{0}\",", decimal.Parse(dr["BalanceChargeMoney"].ToString()).ToQtyDisplay());
                    sb.AppendFormat("\"enddate\":\"{0}\",", DateTime.Parse(dr["enddate"].ToString()).ToShortDateString());
                    sb.AppendFormat("\"name\":\"{0}\",", dr["bname"].ToString());
                    sb.AppendFormat("\"bid\":\"{0}\",", dr["bid"].ToString());
                    sb.AppendFormat("\"bfullname\":\"{0}\",", dr["bfullname"].ToString());
                    sb.AppendFormat("\"efullname\":\"{0}\",", dr["efullname"].ToString());
                    sb.AppendFormat("\"eid\":\"{0}\"", dr["eid"].ToString());
                    sb.Append("}");
                    return sb.ToString();
                }
                return "未获取到会员卡信息，请重试！";
            }
            return "会员卡读取失败，请重试！";
        }

        /// <summary>
        /// 根据会员ID与会员卡编号判断是否存在会员卡
        /// </summary>
        /// <param name="vipid">会员ID</param>
        /// <param name="vipcardcode">会员卡编号</param>
        /// <returns></returns>
        public string CheckVipCard(string vipid,string vipcardcode)
        {
            int id = -1;
            //根据卡id读取会员卡是否存在，以及会员卡是否有效
            if (int.TryParse(vipid, out id))
            {var dr = ReadVipCardInfo(id);
                if (dr != null && !string.IsNullOrEmpty(dr["vipcardcode"].ToString()))
                {
                    // An empty string means no conflict: a non-numeric id, no card, an empty
                    // stored code and a matching code all return it. Only a different stored code
                    // returns the overwrite confirmation.
                    if (dr["vipcardcode"].ToString() != vipcardcode)
                    {
                        return ("该会员卡已经存在会员:"+dr["vipcardcode"].ToString()+"\r\n\r\n继续该会员卡将被覆盖为：" + vipcardcode +"\r\n\r\n是否继续？");
                    }
                    
                }
            }
            return "";
        }
        #endregion

        #region 其它私有方法(查询单据编码控制信息)

        /// <summary>
        /// 实际存储到数据库的过程中的记录
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="InputOption"></param>
        /// <param name="OutputOption"></param>
        /// <returns></returns>
        private string CheckBillInfo(int billType, int InputOption, int OutputOption)
        {
            // Each entry holds five comma-separated fields; index 2 is compared with billType as
            // text and index 1 is returned, which is how every caller in the class uses it. The
            // first match wins, so billType 34 returns "JK". An unlisted type returns null, which
            // is then sent to Gp_GetBillCode as @BillFlag.
            var arr = new string[]{
             "仓库入库单据,RK,418,4829,AB1B2EKP",
             "仓库出库单据,CK,419,4837,AB1B2EKP",
             "仓库调拨单据,CD,420,4845,AB1B2EKP",
             "期初未实物入库单据,WR,422,0000,AB1B2EKP",
             "期初未实物出库单据,VC,421,0000,AB1B2EKP",
             "固定资产增加单,ZJ,212,2530,AB1B2E",
             "固定资产减少单,GJ,213,2535,AB1B2E",
             "固定资产折旧单,GZZJ,214,2540,E",
             "卡片原值变更,GB,410,4701,E",
             "零售单,LS,305,151,AB1EKP",
             "销售订单,XD,300,132,B1EKP",
             "组合品销售订单,ZXD,313,133,B1EKP",
             "销售出库单,XK,11,51,AB1EKP",
             "组合品销售出库单,ZXK,12,54,AB1EKP",
             "销售退货单,XT,45,52,AB1EKP",
             "组合品销售退货单,ZXT,46,55,AB1EKP",
             "收款单,XS,4,53,B1B2E",
             "受托代销收货单,SS,144,214,B2EKP",
             "受托代销结算单,SJ,145,215,AB2EP",
             "受托代销退货单,ST,146,216,B2EKP",
             "受托代销调价单,SI,147,217,B2EP",
             "委托代销发货单,WF,140,210,B1EKP",
             "委托代销结算单,WJ,141,211,AB1EP",
             "委托代销退货单,WT,142,212,B1EKP",
             "委托代销调价单,WI,143,213,B1EP",
             "采购订单,JD,301,133,B2EKP",
             "采购入库单,JK,34,62,AB2EKP",
             "采购退货单,JT,6,63,AB2EKP",
             "付款单,JF,66,64,B1B2E",
             "同价调拨,TD,17,69,EKKP",
             "变价调拨,BD,21,70,EKKP",
             "调拨申请单,DHSQ,22,71,EKKP",
             "报损单,BS,9,71,EKP",
             "报溢单,BY,14,72,EKP",
             "赠送单,ZS,139,171,B1B2EKP",
             "获赠单,HZ,126,172,B1B2EKP",
             "成本调价单,TJ,57,73,EKP",
             "生产拆装单,CZ,16,122,EKKP",
             "借出开单,CK,87,140,B1B2EKP",
             "借进开单,JJ,71,139,B1B2EKP",
             "借出还回,CH,88,142,B1B2EKP",
             "借进还出,JC,72,141,B1B2EKP",
             "应收款增加,YZ,116,78,E",
             "应收款减少,YJ,115,79,E",
             "应付款增加,FZ,128,80,E",
             "应付款减少,FJ,129,81,E",
             "费用单,FY,36,123,AB1B2E",
             "其他收入单,QS,93,124,AB1B2E",
             "转款单,ZK,77,125,AE",
             "固定资产购买,GG,84,194,AB1B2E",
             "固定资产变卖,GB,85,195,AB1B2E",
             "固定资产折旧,GZ,78,196,E",
             "待摊费用发生,FF,5,192,AE",
             "待摊费用摊销,FT,10,193,AE",
             "返利核算执行单,FQ,148,245,AB1EP",
             "价保执行单,JB,149,247,AB1EP",
             "获利核算执行单,HQ,150,276,AB2EP",
             "获得价保执行单,JG,151,403,AB2EP",
             "入库货位单,RF,152,407,EKPL",
             "出库货位单,CF,153,408,EKPL",
             "货位调拨单,DF,154,409,EKPLL",
             "换货单,HH,155,428,AB1EKKP",
             "商品维修受理单,WS,157,432,AB1B2EKKP",
             "现金费用单,XF,158,499,AE",
             "业务凭证,KP,159,515,AE",
             "销售换货单,XH,160,580,AB1EKKP",
             "采购换货单,CH,161,581,AB2EKKP",
             "销售发票,XFP,162,621,B1EP",
             "采购发票,CFP,163,625,B2EP",
             "库存盘点,PM,306,152,EKP",
             "业务员提成规则设置,TC,164,619,P",
             "维修接件单,WJJ,165,647,B1EKP",
             "维修单,WWX,166,648,B1EKP",
             "维修取件单,WQJ,167,649,AB1EKP",
             "整机更换单,WGH,168,650,AB1EKP",
             "送修单,WSX,169,651,B2EKP",
             "送修返回单,WSF,170,652,B2EKP",
             "报修单,WBX,171,653,B1EP",
             "上门维修单,WSW,172,654,B1EKP",
             "维修品调入单,WDR,173,655,EKKP",
             "维修品调出单,WDC,174,656,EKKP",
             "维修品调拨单,WDB,175,657,EKKP",
             "维修估价单,WGJ,177,659,B1EKP",
             "快修单,KXD,178,660,B1EKP",
             "旧件回收单,HS,180,661,E",
             "会员储值充值单,CZD,181,664,E",
             "积分兑换单,JFD,183,665,B1EKP",
             "报价单,BJD,184,666,B1EP",
             "询价单,XJD,185,667,B2EP",
             "保险理赔单,LP,186,1369,B1EP",
             "分支机构调拨出库单,SCD,187,716,EKKP",
             "分支机构调拨入库单,SRD,188,719,EKKP",
             "预收款单,YSK,189,725,B1EP",
             "预付款单,YFK,190,728,B2EP",
             "领料出库单,LLD,191,729,B1B2EKP",
             "返修单,FXD,192,730,ESDB1",
             "工具入库台账单,GJR,193,731,EP",
             "工具出库台账单,GJC,194,732,EP",
             "救援单,JYD,196,733,EKPB1",
             "领料退回单,LLT,197,734,EKB1B2P",
             "维修回访单,WXHF,198,735,B1B2EP",
             "维修结算单,JDDJ,195,1463,B1EP",
             "三包索赔单,SPD,200,1464,B1B2EP",
             "其他入库单,QTRK,201,736,B2EKP",
             "其他出库单,QTCK,202,737,B1EKP",
             "请购单,QG,204,738,EP",
             "序列号调整单,XLHTZ,203,739,EP",
             "采购费用分摊,JKFY,205,740,E",
             "销售费用分摊,XDFY,206,741,E",
             "维修销售发票,WXFP,207,742,BE",
             "零售退货单,RB,215,745,AB1EKP",
             "固定资产盘点单,GDZCPD,307,2539,E",
             "资金调拨单,ZJDBD,310,4318,S",
             "提成单,TCD,311,619,S",
             "参照计划提成设置,TCSZ,309,4373,P",
             "会员批量储值充值单,PLCZD,312,664,E",
             "发出商品退货单,FCT,403,4604,B1EKP",
             "发出商品出库单,FC,402,4595,B1EKP",
             "暂估入库单,GR,400,4574,B2EKP",
             "暂估退货单,GT,401,4583,B2EKP",
             "采购暂估开票,CZG,404,4616,B2EP",
             "销售发货开票,XFH,405,4624,B1EP",
            "往来核销单,WLHX,450,4624,B1B2EP",
            "上架单,SJIA,412,4804,B1ESKD",
            "拣货单,JH,413,4796,B1ESKD",
            "运输配送单,YP,414,4818,B2ESKD",
            "运输分摊单,YSFY,415,4927,B1ESKD"
             };

            foreach (var item in arr)
            {
                string[] mm = item.Split(Convert.ToChar(","));

                if (mm[InputOption] == Convert.ToString(billType))
                {
                    return mm[OutputOption];
                }
            }
            return null;
        }

        /// <summary>
        /// 判断往来超过信用额度
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        private bool JudgeCredit(int bid, int sid)
        {
            // result is the net balance AR − PreAR − AP + PreAP over both the plain and the
            // 00-suffixed columns, minus the credit limit. AR 800, PreAR 100, AP 200, PreAP 0,
            // zero 00 columns and credit 500 give 500 − 500 = 0.
            string sql = @"select
                            isnull(ARTotal,0)  -isnull(PreARTotal,0)-isnull(APTotal,0)+isnull(PreAPTotal,0) +
                            isnull(ARTotal00,0)  -isnull(PreARTotal00,0)-isnull(APTotal00,0)+isnull(PreAPTotal00,0)-b.credit as result
                            from MAIN_btype_araptotal  a
                            right join
                            Bas_Btype_Credit b on a.bid=b.bid and a.sid=b.sid where b.credit is not null and b.bid=@bid and b.sid=@sid
                            ";

            // With IniCanModify equal to "1", the 00-suffixed columns are left out of the sum.
            if (UserConfigSetting.IniCanModify == "1")
            {
                sql = @"select
                            isnull(ARTotal,0)  -isnull(PreARTotal,0)-isnull(APTotal,0)+isnull(PreAPTotal,0)-b.credit as result
                            from MAIN_btype_araptotal  a
                            right join
                            Bas_Btype_Credit b on a.bid=b.bid and a.sid=b.sid where b.credit is not null and b.bid=@bid and b.sid=@sid
                            ";
            }
            List<dynamic> resultlist = null;
            using (var db = _dbConnectionFacotry.Create())
            {
                resultlist = db.Query(sql, new { bid = bid, sid = sid }).ToList();
            }
            // A result of 0 or more counts as over the limit, so the example above is true. A
            // partner without a non-null credit row gives no row and false. The right join gives a
            // credit row without totals a result of −credit.
            bool result = resultlist.Count >= 1 && resultlist[0].result >= 0;
            return result;
        }



        /// <summary>
        /// 生成单据编码
        /// </summary>
        /// <param name="billType">单据类型编号</param>
        /// <param name="szMonth">月份</param>
        /// <param name="szDay">日</param>
        /// <param name="szBillFlag">编码介绍符</param>
        /// <returns>Orderno 单据编码</returns>
        private string GetBillCode(int billType, string szMonth, string szDay, string billdate, string szBillFlag, int sid, long billNumberId, string dfullname)
        {
            // @BCode is an output parameter set by Gp_GetBillCode and read back after the call;
            // any rows the procedure returns are discarded.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BCode", string.Empty, System.Data.DbType.String, ParameterDirection.Output);
            parameters.Add("@BType", billType);
            parameters.Add("@Month", szMonth);
            parameters.Add("@Day", szDay);
            parameters.Add("@BillDate", billdate);
            parameters.Add("@BillFlag", szBillFlag);
            //增加sid参数，取号头会用到
            parameters.Add("@sid", sid);
            parameters.Add("@DFullName", dfullname);
            parameters.Add("@BillNumberId", billNumberId);

            using (var db = _dbConnectionFacotry.Create())
            {
                db.Query("Gp_GetBillCode", parameters, commandType: CommandType.StoredProcedure);
                return parameters.Get<string>("@BCode");
            }
        }


        /// <summary>
        /// 编辑单据时，有些操作会导致单据号重新生成，即原业务单据号与现展示的业务单据号是不一样的
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="triggerName"></param>
        /// <returns></returns>
        private bool IfReGetBillCode(int billtype, string triggerName)
        {
            // This trigger name forces a new code whenever IfSType is on, without reading
            // Sys_CodeConfig.
            if (triggerName == "分支机构" && UserConfigSetting.IfSType)
            {
                return true;
            }
            string sql = "SELECT * FROM Sys_CodeConfig WHERE billtype=@billtype";
            using (var db = _dbConnectionFacotry.Create())
            {
                var view = db.Query(sql, new { billtype = billtype });
                // triggerName may carry several keys joined by '|', and empty pieces are dropped,
                // so "A||B" gives {A, B}. A null or empty trigger gives an empty set that matches
                // nothing.
                var keys = new HashSet<string>((triggerName ?? string.Empty).Split('|').Where(item => !string.IsNullOrEmpty(item)));
                foreach (var item in view)
                {
                    foreach (var column in item)
                    {
                        // Decimal columns are skipped so numeric settings never match a trigger
                        // name; a key that equals any other column value of the number rule forces
                        // a new number. NULL column values are skipped.
                        if (column.Value != null && column.Value.GetType() != typeof(decimal) && keys.Contains(column.Value.ToString()))
                            return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 判断是否自动取号
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private bool IfAutoBillCode(int billType)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                //检查权限
                var value = db.Query("SELECT TOP 1 value FROM Sys_Userconfig WHERE ConfigName='BillCodeConfig'").FirstOrDefault();

                // Without a BillCodeConfig row the answer is false. Otherwise it needs the stored
                // value to be "1" and at least one Sys_codeConfig row for the bill type, and false
                // sends callers to the month-and-day numbering path.
                if (value == null)
                {
                    return false;
                }

                //检查单据权限
                var billcode = db.Query("SELECT TOP 1 * FROM Sys_codeConfig WHERE BillType=@billType", new { billType = billType }).ToList();
                if (billcode.Count > 0 && value.value == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 指定往来单位往来额度是否停用（true代表可用，false代表停用）
        /// </summary>
        /// <param name="aids">往来科目IDs</param>
        /// <param name="afullnames">往来科目名称</param>
        /// <returns></returns>
        public string GetAccounIsUse(string aids, string afullnames)
        {
            string result = string.Empty;
            // Ids and names are paired by position. The first id marked Deleted = 1 in Ac_Items
            // stops the loop with a message using its paired name; for example, aids "5,7" and
            // names "X,Y" with 7 deleted yield the message for Y. An empty string, also returned
            // when either list is empty, means no listed account is disabled. Convert.ToInt32
            // throws on a non-numeric id.
            if (!string.IsNullOrEmpty(aids) && !string.IsNullOrEmpty(afullnames))
            {
                string[] acs = aids.Split(',');
                string[] fns = afullnames.Split(',');
                using (var db = _dbConnectionFacotry.Create())
                {
                    for (int i = 0; i < acs.Count(); i++)
                    {
                        object deleted = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM Ac_Items WHERE aid=@aid AND Deleted=1", new { aid = Convert.ToInt32(acs[i]) });
                        //判断往来额度是否停用
                        if (deleted != null)
                        {
                            result = string.Format("{0}是停用账户，请确认后重试！",fns[i].ToString());
                            return result;
                        }
                       
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 判断业务员是否有经办权限
        /// </summary>
        /// <param name="did">部门ID</param>
        /// <returns></returns>
        private bool IsEmployeeOper(int did, int eid)
        {
            // True when did is among the ids that F_GetAllManagerBaseTypeId returns for the given
            // employee and the fixed arguments; any non-zero count converts to true.
            string sql = "SELECT COUNT(id) as count FROM F_GetAllManagerBaseTypeId('',9,@UserId) WHERE id =@did";
            using (var db = _dbConnectionFacotry.Create())
            {
                dynamic count = db.Query(sql, new { UserId = eid, did = did }).FirstOrDefault();
                if (count == null)
                {
                    return false;
                }
                return Convert.ToBoolean(count.count);
            }
        }

        /// <summary>
        /// 判断部门是否停用
        /// </summary>
        /// <param name="did">部门ID</param>
        /// <returns></returns>
        private bool IsDepartmentDisable(int did)
        {
            // A department with no row counts as disabled; otherwise its deleted value decides,
            // with non-zero meaning disabled.
            string sql = "SELECT deleted FROM dbo.bas_Department WHERE did = @did";
            using (var db = _dbConnectionFacotry.Create())
            {
                dynamic deleted = db.Query(sql, new { did = did }).FirstOrDefault();
                //判断部门是否停用
                if (deleted == null)
                {
                    return true;
                }
                return Convert.ToBoolean(deleted.deleted);
            }
        }
        /// <summary>
        /// 获取系列属性参与生产基础数据（成品、配件）只获取单条数据
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public object GetBaseData(int typeid, string type)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Returns the procedure's first row as a dynamic object, or null when it returns
                // none.
                return db.QueryFirstOrDefault("Web_CustomLoadDisplayField", new { typeId = typeid, type = type }, commandType: System.Data.CommandType.StoredProcedure);
            }
        }
        #endregion

        #region 单据界面头部自定义项单据获取缺失问题

        public void NewBillGetHeaderUserDefine(TelriDor.Web.Models.BillType billType, TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto oldBillHeader, TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto newBillHeader)
        {
            QueryRelativeBaseInfoProvider QueryRelativeBaseInfoProvider = new QueryRelativeBaseInfoProvider();

            string configModuleId = string.Empty;
            // An empty module id ends the method without touching the header.
            QueryRelativeBaseInfoProvider.GetRelativeBaseInfoByBillType(billType, out configModuleId);
            if (string.IsNullOrEmpty(configModuleId))
                return;

            // A header with DID, EID, DealBID, BID, KID, KOutID and KInID all zero has nothing to
            // look up and is left unchanged; a null BID counts as zero.
            if ((newBillHeader.DID == 0 && newBillHeader.EID == 0 && newBillHeader.DealBID == 0 && (newBillHeader.BID ?? 0) == 0)
                && (newBillHeader.KID == 0 && newBillHeader.KOutID == 0 && newBillHeader.KInID == 0))
                return;

            //判断是否需要重新取值
            bool isReGetData = false;
            QueryRelativeBaseInfoDto queryWhere = new QueryRelativeBaseInfoDto();
            // Without a previous header the fields are reloaded. With one, each key above zero
            // either equals the old key, which copies that key's old fields, or differs and sets a
            // reload. Keys of zero are skipped, so clearing a key neither copies nor reloads.
            if (oldBillHeader == null)
            {
                isReGetData = true;
            }
            else
            {
                //往来单位
                if (newBillHeader.DealBID > 0)
                {
                    // The field groups follow their keys: Ud39–Ud42 go with DealBID, Ud43–Ud45
                    // with BID, Ud33–Ud35 with EID and Ud36–Ud38 with DID.
                    if (newBillHeader.DealBID == oldBillHeader.DealBID)
                    {
                        newBillHeader.BillDisplay_Ud39 = oldBillHeader.BillDisplay_Ud39;
                        newBillHeader.BillDisplay_Ud40 = oldBillHeader.BillDisplay_Ud40;
                        newBillHeader.BillDisplay_Ud41 = oldBillHeader.BillDisplay_Ud41;
                        newBillHeader.BillDisplay_Ud42 = oldBillHeader.BillDisplay_Ud42;
                    }
                    else
                    {
                        isReGetData = true;
                    }
                }

                //单位
                if (newBillHeader.BID > 0)
                {
                    if (newBillHeader.BID == oldBillHeader.BID)
                    {
                        newBillHeader.BillDisplay_Ud43 = oldBillHeader.BillDisplay_Ud43;
                        newBillHeader.BillDisplay_Ud44 = oldBillHeader.BillDisplay_Ud44;
                        newBillHeader.BillDisplay_Ud45 = oldBillHeader.BillDisplay_Ud45;
                    }
                    else
                    {
                        isReGetData = true;
                    }
                }

                //职员
                if (newBillHeader.EID > 0)
                {
                    if (newBillHeader.EID == oldBillHeader.EID)
                    {
                        newBillHeader.BillDisplay_Ud33 = oldBillHeader.BillDisplay_Ud33;
                        newBillHeader.BillDisplay_Ud34 = oldBillHeader.BillDisplay_Ud34;
                        newBillHeader.BillDisplay_Ud35 = oldBillHeader.BillDisplay_Ud35;
                    }
                    else
                    {
                        isReGetData = true;
                    }
                }

                //部门
                if (newBillHeader.DID > 0)
                {
                    if (newBillHeader.DID == oldBillHeader.DID)
                    {
                        newBillHeader.BillDisplay_Ud36 = oldBillHeader.BillDisplay_Ud36;
                        newBillHeader.BillDisplay_Ud37 = oldBillHeader.BillDisplay_Ud37;
                        newBillHeader.BillDisplay_Ud38 = oldBillHeader.BillDisplay_Ud38;
                    }
                    else
                    {
                        isReGetData = true;
                    }
                }
            }

            if (isReGetData)
            {
                queryWhere.BId = newBillHeader.BID ?? 0;
                queryWhere.BillnumberId = newBillHeader.BillNumberId;
                queryWhere.BillType = newBillHeader.BillType;
                queryWhere.ConfigModuleID = configModuleId;
                queryWhere.DealBId = newBillHeader.DealBID;
                queryWhere.DetailPart = 0;
                queryWhere.DId = newBillHeader.DID;
                queryWhere.EId = newBillHeader.EID;
                // One warehouse key is chosen in the order KID, KOutID, KInID, else 0; KID 0,
                // KOutID 7 and KInID 9 give 7.
                queryWhere.KId = ((newBillHeader.KID > 0) ? newBillHeader.KID : ((newBillHeader.KOutID > 0) ? newBillHeader.KOutID : ((newBillHeader.KInID > 0) ? newBillHeader.KInID : 0)));

                var billUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                billUserDefineDataProvider.SetUserDefineIndexRelativeBaseInfo(queryWhere, newBillHeader);
            }
        }

        #endregion

        /// <summary>
        /// 获取资产折旧时使用的寿命
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public int GetPtypeUsefullifeday(int pid)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                var ps = new SqlDbParameters();
                ps.Add("@pid", pid);
                // A missing product returns 0.
                var drv = db.SelectFirstRow("SELECT UsefulLifeDay FROM Bas_PType WHERE PID=@PID", ps);
                if (drv != null)
                {
                    return drv.GetValue<int>("usefullifeday");
                }
                return 0;
            }
        }

        /// <summary>
        /// 上一张或者下一张单据（包括草稿单据）
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billNumberID"></param>
        /// <param name="flag"></param>
        /// <param name="IsIni"></param>
        /// <returns></returns>
        public DataTable GetLastOrNextBillInfo(BillType billtype, long billNumberID, int flag, bool IsIni)
        {
            DataTable grid = new DataTable();
            using (var db = _dbConnectionFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // Navigation is left to GP_GetLastOrNextBillInfo. This method forwards the session
                // EID, the bill type, the current id, flag, IsIni and three LimitSetting values,
                // and returns the procedure's table.
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@billtype", billtype);
                parameters.Add("@billnumberid", billNumberID);
                parameters.Add("@flag", flag);
                parameters.Add("@isini", IsIni);
                parameters.Add("@queryotherbill", TelriDor.Web.Config.LimitSetting.LIMIT_OTHER_BILL_PROGRESS_VIEW);
                parameters.Add("@queryotherdraftbill", TelriDor.Web.Config.LimitSetting.LIMIT_OTHER_DRAFT_BILL_VIEW);
                parameters.Add("@queryotherinvoicebill", TelriDor.Web.Config.LimitSetting.LIMIT_ALLOWSEE_THIERINVOICE);
                grid = db.QueryDataTable("GP_GetLastOrNextBillInfo", parameters, commandType: CommandType.StoredProcedure);
                return grid;
            }
        }
    }
}
