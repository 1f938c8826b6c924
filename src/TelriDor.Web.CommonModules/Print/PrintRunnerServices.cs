/*
 * Serves print-related web methods: print-count limits, bill remarks for the print dialog,
 * stored-value card figures for printed bills, and per-bill-type print and export permissions.
 * Remaining prints are worked out from the configured limit per bill type, the PrintCount sums in
 * Bill_PrintRecord, the extra grants in Bill_AddPrintCountRecord and the fullPrintPassword config
 * row; both GetPrintCount methods check these in that order. Admin sessions, and limits of zero or
 * less, yield 999999999 prints. Every query opens its own IDbContext from the resolved
 * IDbContextFactory and disposes it before returning.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CommonModules.Print
{
    public class PrintRunnerServices : WebService
    {
        public PrintRunnerServices() : base()
        {
        }

        [WebMethod]
        public IHashObjectList ReportDetailList(string overrideType, IHashObject pars)
        {
            return new HashObjectList();
        }

        [WebMethod]
        public PrintMasterDataResult GetBtypeAndDealTypeData(bool isBtype, bool isDeal, IHashObject pars)
        {
            // Builds a BtypePrintProvider from the two flags and the raw parameters and returns
            // its Exuecte result unchanged; GetPtypeImage delegates the same way to
            // ImagePrintProvider.
            IPrintMasterProvider master = new BtypePrintProvider(isBtype, isDeal, pars);
            return master.Exuecte();
        }

        [WebMethod(NeedLogin = true)]
        public PrintDetailsDataResult GetPtypeImage(int billtype, HashObjectList pars)
        {
            IPrintDetailsProvider details = new ImagePrintProvider(billtype, pars);
            return details.Execute();
        }

        /// <summary>
        /// Works out how many more times one bill may print. The count goes in PrintCount, or IsPwd
        /// is set when only the print password can unlock more; MessageException is thrown when
        /// printing is refused.
        /// </summary>
        [WebMethod(NeedLogin = true)]
        public PrintCountModel GetPrintCount(string billnumberid, string billtype)
        {
            PrintCountModel entity = new PrintCountModel();
            entity.IsPwd = false;
            // Both ids parse with -1 as the fallback, so an empty or non-numeric billtype ends at
            // the next check with BillType -1 and PrintCount left at its default.
            int loadBilltype = StringExtensions.ConvertInt(billtype, -1);
            long loadbillnumberid = StringExtensions.ConvertInt(billnumberid, -1);
            if (loadBilltype <= 0)
            {
                entity.BillType = -1;
                entity.BillNumberID = loadbillnumberid;
                return entity;
            }
            // after is the configured full-print limit for this bill type; zero or less means no
            // limit applies.
            int after = UserConfigSetting.BillFullPrintCount(loadBilltype);
            // A bill id of zero or less means the bill is not saved and has no print record.
            // Admins print freely, a configured limit blocks printing outright, and without a
            // limit the count is unlimited.
            if (loadbillnumberid <= 0)
            {
                //如果是管理员可以无限制打印，如果不是管理且设置了小票打印次数则不能打印，反之能打印
                if (SessionManager.IsAdmin)
                {
                    entity.PrintCount = 999999999;
                    return entity;
                }
                if (after > 0)
                {
                    throw new MessageException("由于设置了打印次数控制，所以在新开单状态下无法打印！");
                }
                entity.PrintCount = 999999999;
                return entity;
            }
            // For a saved bill, no limit or an admin session skips the database reads.
            if (after <= 0 || SessionManager.IsAdmin)
            {
                entity.PrintCount = 999999999;
                return entity;
            }
            int printed = this.GetBillPrintRecord(loadbillnumberid, loadBilltype);
            //未用完
            if (printed < after)
            {
                // Example: a limit of 3 with 1 print recorded returns 2.
                entity.PrintCount = after - printed;
                return entity;
            }
            // Extra grants are read only once the limit is used up; their sum is returned as the
            // count rather than added to the limit.
            int addPrint = this.GetAddPrintCountRecord(loadbillnumberid, loadBilltype);
            //用完了但是有增加次数
            if (addPrint >= 1)
            {

                entity.PrintCount = addPrint;
                return entity;
            }
            //用完了但是无增加次数，判断是否有打印密码

            if (StringExtensions.IsNullOrWhiteSpace(this.GetPrintPassWord()))
            {
                // With no grants left and no print password configured, printing is refused; a
                // whitespace-only password counts as none.
                throw new MessageException("超过打印次数控制 不能打印!");
            }
            // A password exists, so IsPwd tells the caller to ask for it; PrintCount keeps its
            // default.
            entity.IsPwd = true;
            return entity;
        }

        /// <summary>
        ///获取临时增加的打印次数
        /// </summary>
        public int GetAddPrintCountRecord(long billNumberId, int billType,int PrintType = 0)
        {
            // Sums addprintcount over the grant rows for this bill, type and print type (0 unless
            // given), limited to the session's EID; ISNULL turns a null sum into 0.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var wheres = new SqlDbParameters();
                wheres.Add("@BillNumberId", billNumberId);
                wheres.Add("@BillType", billType);
                wheres.Add("@PrintType", PrintType);
                wheres.Add("@eid", SessionManager.EID);
                return dbContext.ExecuteScalar<int>("select ISNULL(sum(addprintcount),0) as addcount from Bill_AddPrintCountRecord where billnumberid=@billnumberid and eid=@eid and billtype=@billtype and PrintType =@PrintType group by billtype,billnumberid,eid", wheres);
            }
        }

        /// <summary>
        ///获取每张单据已打印的次数
        /// </summary>
        public int GetBillPrintRecord(long billNumberId, int billType,int PrintType = 0)
        {
            // A non-positive bill id or type returns 0 without a query. Otherwise PrintCount is
            // summed over Bill_PrintRecord for the bill, type and print type. Unlike the grant
            // query there is no EID filter, and ISNULL makes no matching rows give 0.
            if (billNumberId <= 0)
            {
                return 0;
            }
            if (billType <= 0)
            {
                return 0;
            }
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var wheres = new SqlDbParameters(); wheres.Add("@BillNumberId", billNumberId);
                wheres.Add("@BillType", billType);
                wheres.Add("@PrintType", PrintType);
                return dbContext.ExecuteScalar<int>(@"SELECT ISNULL(SUM(PrintCount),0) as record FROM [Bill_PrintRecord] WHERE BillNumberId=@BillNumberId AND BillType=@BillType and PrintType =@PrintType", wheres);
            }
        }

        /// <summary>
        /// Reads the fullPrintPassword value from sys_userconfig; callers only test it for null or
        /// whitespace and treat that as no password set.
        /// </summary>
        private string GetPrintPassWord()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.ExecuteScalar<string>("select [value] from sys_userconfig where configname ='fullPrintPassword'");
            }
        }
        /// <summary>
        /// Builds the stored-value card block for a printed bill: card name, address and balances,
        /// then the opening balance, amount paid by card and closing balance. The figures come from
        /// the saved, non-draft bill when one exists, and otherwise from the card note text and the
        /// amount passed in.
        /// </summary>
        [WebMethod(NeedLogin = true)]
        public IHashObject GetVipCzInfo(IHashObject pars)
        {
            // Expected keys are vipcardno, billnumberid, billtype, totalinmoney, vipcardnote and
            // nid, plus the optional ismult and billmult; Convert throws on values it cannot
            // convert.
            string vipcardno = Convert.ToString(pars["vipcardno"]);
            long billnumberid = Convert.ToInt32(pars["billnumberid"]);
            int billtype = Convert.ToInt32(pars["billtype"]);
            decimal totalinmoney = Convert.ToDecimal(pars["totalinmoney"]);
            string vipcardnote = Convert.ToString(pars["vipcardnote"]);
            string nid = Convert.ToString(pars["nid"]);
            // An empty card number returns an empty object before any query.
            if (string.IsNullOrEmpty(vipcardno))
            {
                return new HashObject();
            }

            IHashObject info;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var wheres = new SqlDbParameters();
                wheres.Add("@vipcardno", vipcardno);
                // Money and points balances each add the opening value to the running total, with
                // null treated as 0; TOP 1 keeps a single card if codes repeat.
                string sql = @"SELECT TOP 1 name as bname,[address] as baddr,isnull(beginmoney,0)+isnull(totalmoney,0) as totalmoney,isnull(begincent,0)+isnull(totalcent,0) as totalcent,isvaluecard as iscz  FROM  [Bas_VipCard] WHERE VipCardCode=@vipcardno";
                info = dbContext.SelectFirstRow(sql, wheres);
            }
            if (info == null)
            {
                return new HashObject();
            }
            IHashObject returnHashObj = new HashObject();
            returnHashObj["vipefullname"] = info["bname"];
            returnHashObj["viptotalmoney"] = info["totalmoney"];
            returnHashObj["viptotalcent"] = info["totalcent"];
            returnHashObj["vipbaddr"] = info["baddr"];
            bool isCZ = info.GetValue("iscz", false);
            bool ismulit = IsMulit(pars);
            // -1 marks a bill without a saved id. Any other id tries the saved bill first and
            // falls through to the note-based figures when the bill is not found or is a draft.
            if (billnumberid != -1)
            {
                string columname = string.Empty;
                string joinselect = string.Empty;
                StringBuilder joincontent1 = new StringBuilder();
                // For a multi-account bill, the card amount is the sum of totalinMoney across its
                // bill_MulAccount rows with aid '34', joined in as column total.
                if (ismulit)
                {
                    joinselect = "      , a.total";
                    joincontent1.Append(" INNER JOIN (");
                    joincontent1.Append(@"   SELECT sum(totalinMoney) as total,billnumberid,billtype  
                                        FROM bill_MulAccount a where  a.aid = '34'  and a.BillNumberID =@billnumberid  AND a.billtype=@billtype
                                        GROUP BY Billnumberid, billtype");
                    joincontent1.Append("  ) a ON i.billnumberid=a.billnumberid AND i.billtype=a.billtype  ");
                }
                columname = string.Format(@" SELECT TOP 1	i.billtype,i.draft,isnull(i.totalinmoney,0) as totalinmoney,BalanceChargeMoney as vipczmoney {0}
                                                   from v_billindextable  i
                                                   {1}
                                                   WHERE i.BillNumberID=@billnumberid and i.billtype=@billtype", joinselect, joincontent1.ToString());
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var wheres = new SqlDbParameters();
                    wheres.Add("@billnumberid", billnumberid);
                    wheres.Add("@billtype", billtype);
                    info = dbContext.SelectFirstRow(columname.ToString(), wheres);
                }

                // Only a saved, non-draft bill uses the stored BalanceChargeMoney as both the
                // opening and the closing balance.
                if ((info != null) && (info.GetValue<int>("draft") == 0))
                {
                    returnHashObj["vipczbeginmoney"] = info["vipczmoney"];
                    // Multi-account bills take the joined sum; other bills take their own
                    // totalinmoney.
                    decimal inmoney = ismulit ? (decimal)info["total"] : (decimal)info["totalinmoney"];
                    returnHashObj["vipcztotalinmoney"] = 0;
                    returnHashObj["vipczendmoney"] = info["vipczmoney"];
                    // The card amount counts only when it is non-zero and nid is "34" or the bill
                    // is multi-account. Sales subtract it and the two return types add it back: a
                    // balance of 100 with 30 paid gives 70 on a sale and 130 on a SALEBACK_VCHTYPE
                    // or RetailBackBill.
                    if (((nid == "34") || ismulit) && inmoney != 0)
                    {
                        returnHashObj["vipcztotalinmoney"] = inmoney;
                        returnHashObj["vipczendmoney"] = info.GetValue<decimal>("vipczmoney") + (billtype != (int)BillType.SALEBACK_VCHTYPE && billtype != (int)BillType.RetailBackBill ? -inmoney : inmoney);
                    }
                    return returnHashObj;
                }
            }

            // Fallback for new bills, drafts and bills not found: all three figures start at 0 and
            // stay 0 unless the card is a stored-value card.
            returnHashObj["vipczbeginmoney"] = 0;
            returnHashObj["vipcztotalinmoney"] = 0;
            returnHashObj["vipczendmoney"] = 0;
            if (isCZ)
            {
                if (ismulit)
                {
                    // IsMulit returning true means the ismult key exists, so GetVipInputTotal
                    // returns a non-null object here.
                    totalinmoney = GetVipInputTotal(pars).GetValue("total", 0M);
                }
                // The balance is parsed from the note between the two labels. It starts 5
                // characters after the first label's start, and its length stops one character
                // before the second label. Example: with the first label at 0 and the second at
                // 12, Substring(5, 6) reads "120.50". Convert.ToDecimal throws if that text is not
                // a number.
                int first = vipcardnote.IndexOf("储值余额：") + 5;
                int last = vipcardnote.IndexOf("积分余额：") - 1 - first;
                decimal venddate = Convert.ToDecimal(vipcardnote.Substring(first, last));
                returnHashObj["vipczbeginmoney"] = venddate;
                returnHashObj["vipcztotalinmoney"] = 0;
                returnHashObj["vipczendmoney"] = venddate;
                if (((nid == "34") || ismulit) && totalinmoney != 0)
                {
                    returnHashObj["vipcztotalinmoney"] = totalinmoney;
                    returnHashObj["vipczendmoney"] = venddate + (billtype != (int)BillType.SALEBACK_VCHTYPE && billtype != (int)BillType.RetailBackBill ? -totalinmoney : totalinmoney);
                }
            }
            return returnHashObj;
        }

        /// <summary>
        /// True only when ismult is present and reads as true; a missing key gives false without
        /// calling GetValue.
        /// </summary>
        private static bool IsMulit(IHashObject param)
        {
            if (!param.ContainsKey("ismult"))
            {
                return false;
            }
            return param.GetValue<bool>("ismult");
        }

        /// <summary>
        /// Returns the billmult object whose total the caller reads, an empty object when billmult
        /// is absent, or null when the parameters or their ismult key are missing.
        /// </summary>
        private static IHashObject GetVipInputTotal(IHashObject param)
        {
            if (param == null)
            {
                return null;
            }
            if (!param.ContainsKey("ismult"))
            {
                return null;
            }
            var hash = param.GetValue<IHashObject>("billmult");
            if (hash == null)
            {
                hash = new HashObject();
            }
            return hash;
        }
        #region bill printer control
        /// <summary>
        /// 单据保存或审核判断打印
        /// </summary>
        /// <param name="dto">参数</param>
        /// <returns>输出实体类</returns>
        [WebMethod]
        public BillPrinterOutEntity BillSavedOrPassedPrinter(BillPrinterEntity dto)
        {
            // Decides after a save or approval whether to offer printing: NotPrinter,
            // ConfirmPrinter or DirectPrinter, plus password and remaining-count details when
            // printing is allowed. A null dto returns NotPrinter with nothing else filled in.
            BillPrinterOutEntity output = new BillPrinterOutEntity();
            output.AllowPrinter = AllowPrinterType.NotPrinter;
            if (dto == null)
            {
                return output;
            }
            // OpertorId is overwritten with the session's EID, whatever the caller sent.
            dto.OpertorId = SessionManager.EID;
            bool isDraft = dto.Draft == 1;
            // ConfirmPrinter is chosen in three cases: both skip settings are on; a non-draft bill
            // of a type needing a print tip has the order setting on; or a draft, or a type
            // without a print tip, has the draft setting on. Example: a saved bill needing a tip
            // with only BillPrintOrderSkip on gets ConfirmPrinter, but the same bill as a draft
            // stays NotPrinter.
            bool orderNoAlerted = UserConfigSetting.BillPrintOrderSkip(dto.BillType);
            bool draftNoAlerted = UserConfigSetting.BillPrintDraftSkip(dto.BillType);
            output.SaveAfterAlert = UserConfigSetting.AfterSaveNoAlert;
            output.AllowPrinter = AllowPrinterType.NotPrinter;
            //"1" 草稿不提示，保存后提示 
            //"2" 保存不提示草稿提示
            if ((draftNoAlerted && orderNoAlerted)
            || ((BillTypesHelper.IsPrintTipRequired((BillType)dto.BillType) && orderNoAlerted && !isDraft)) ||
                ((!BillTypesHelper.IsPrintTipRequired((BillType)dto.BillType) || isDraft) && draftNoAlerted))
            {
                output.AllowPrinter = AllowPrinterType.ConfirmPrinter;
            }
            // A non-draft retail sale upgrades to DirectPrinter when direct retail printing and
            // the retail print-order setting are both on, overriding the result above.
            if (dto.BillType == (int)BillType.RETAILSALE_VCHTYPE && UserConfigSetting.RetailbillDirectPrint && !isDraft && UserConfigSetting.BillPrintOrder(BillType.RETAILSALE_VCHTYPE))
            {
                output.AllowPrinter = AllowPrinterType.DirectPrinter;
            }
            // Password and count are looked up only when some printing is allowed; PrintCount
            // comes from the private overload, where -1 means the limit and grants are used up.
            if (output.AllowPrinter != AllowPrinterType.NotPrinter)
            {
                string pwd = GetPrintPassWord();
                output.IsPwd = !StringExtensions.IsNullOrWhiteSpace(pwd);
                output.PrintCount = this.GetPrintCount(dto);
            }
            output.BillNumberID = dto.BillNumberID;
            output.BillType = dto.BillType;
            // Bill details are read for every outcome, including NotPrinter.
            output.BillInfo = this.GetPrintBillInfo(dto);
            return output;
        }
        /// <summary>
        /// Reads comment and explain from the bill type's index table. A non-positive id or type, a
        /// type with no index table, or no matching row each give an empty object.
        /// </summary>
        private IHashObject GetPrintBillInfo(BillPrinterEntity dto)
        {
            if (dto.BillType <= 0)
            {
                return new HashObject();
            }
            BillType type = dto.BillType.ToBillType();
            string indexTable = BillTypeOfTable.GetIndexTable(type);
            if (string.IsNullOrWhiteSpace(indexTable))
            {
                return new HashObject();
            }
            string selectColumnName = "idx.comment,idx.explain";
            if (dto.BillNumberID <= 0 || dto.BillType <= 0)
            {
                return new HashObject();
            }
            StringBuilder sqlString = new StringBuilder();
            sqlString.AppendLine(" SELECT ");
            sqlString.AppendLine(selectColumnName);
            // The table name is spliced into the SQL text from BillTypeOfTable; the ids go in as
            // parameters.
            sqlString.AppendLine($" FROM [{indexTable}] idx WHERE 1=1 ");
            // Packet bills are keyed by packetmodelID alone, so @billtype is passed but not used
            // for them.
            if (BillType.PACKET_VCHTYPE == type)
            {
                sqlString.AppendLine(" AND idx.packetmodelID =@billnumberid ");
            }
            else
            {
                sqlString.AppendLine("  AND  idx.billnumberid=@billnumberid AND idx.billtype=@billtype ");
            }
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var wheres = new SqlDbParameters();
                wheres.Add("@billnumberid", dto.BillNumberID);
                wheres.Add("@billtype", dto.BillType);
                IHashObject info = dbContext.Select(sqlString.ToString(), wheres).FirstOrDefault();
                if (info == null)
                {
                    return new HashObject();
                }
                return info;
            }
        }
        /// <summary>
        /// Follows the same order of checks as the GetPrintCount web method for a saved bill, but
        /// returns -1 instead of checking the password or throwing. Example: a limit of 2, 2 prints
        /// and one extra grant return 1; with no grant the result is -1.
        /// </summary>
        private int GetPrintCount(BillPrinterEntity dto)
        {
            int after = UserConfigSetting.BillFullPrintCount(dto.BillType);
            if (after <= 0 || SessionManager.IsAdmin)
            {
                return 999999999;
            }
            int printed = this.GetBillPrintRecord(dto.BillNumberID, dto.BillType);
            // With the limit used up, the extra-print count is checked below.
            if (printed < after)
            {
                return after - printed;
            }
            //可能会有增加的次数
            int addPrint = this.GetAddPrintCountRecord(dto.BillNumberID, dto.BillType);
            if (addPrint > 0) //用完了但是有增加次数
            {
                return addPrint;
            }
            return -1;
        }
        #endregion bill printer control

        /// <summary>
        /// Checks a batch of bills against the print limit. printtype 0 uses the bill type's
        /// full-print limit and any other value uses PrintLicenceNum. Bills already at the limit
        /// are listed by bill code in Result with IsTrue false, and IsPwd is true only when a print
        /// password is configured.
        /// </summary>
        [WebMethod]
        public BacthPrintModel CheckPrintCount(List<int> BillNumerIdList, int billtype, int printtype)
        {
            BacthPrintModel model = new BacthPrintModel();
            model.IsPwd = false;
            model.IsTrue = true;
            int fullCount = printtype == 0 ? UserConfigSetting.BillFullPrintCount(billtype) : UserConfigSetting.PrintLicenceNum;
            if (fullCount <= 0 || SessionManager.IsAdmin)
            {
                model.PrintCount = 999999999;
                return model;
            }
            // The ids travel as one comma-separated string that dbo.f_split splits back in SQL;
            // for example, [5, 9] becomes "5,9".
            string strlist = string.Join(",", BillNumerIdList);
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var wheres = new SqlDbParameters();
                wheres.Add("@BillNumberIds", strlist);
                wheres.Add("@BillType", billtype);
                wheres.Add("@fullPrintCount", fullCount);
                wheres.Add("@PrintType", printtype);
                // Print counts are summed per bill, then joined back to Bill_PrintRecord for the
                // bill codes, keeping each bill whose total has reached @fullPrintCount.
                IEnumerable<string> list = dbContext.Query<string>(@"select billcode from(select ISNULL(sum(PrintCount), 0) as PrintCount, BillNumberId ,billtype from Bill_PrintRecord 
                          where billnumberid IN(SELECT a FROM dbo.f_split(@BillNumberIds, ','))
                          and billtype = @BillType and @PrintType = PrintType group by billtype, billnumberid)a
                          left join Bill_PrintRecord b on a.BillNumberId = b.BillNumberId and a.billtype = b.billtype 
                          where a.PrintCount >= @fullPrintCount group by b.BillNumberId, b.BillCode", wheres);
                if (list != null && list.Count() > 0)
                {
                    string result = "";
                    var i = 0;
                    // Joins the codes with commas and no trailing comma; for example, A01 and A02
                    // give "A01,A02".
                    foreach (var item in list)
                    {
                        result += item;
                        if (i < list.Count() - 1)
                        {
                            result += ",";
                        }
                        i++;
                    }
                    model.Result = result;
                    if (StringExtensions.IsNullOrWhiteSpace(this.GetPrintPassWord()))
                    {
                        model.IsTrue = false;
                        model.IsPwd = false;
                    }
                    else
                    {
                        model.IsTrue = false;
                        model.IsPwd = true;
                    }
                }
                else
                {
                    // With no bill at the limit, the remaining count follows the most-printed
                    // bill. This query uses the chosen print type.
                    int fprintCount = dbContext.ExecuteScalar<int>(@"select top 1 ISNULL(sum(PrintCount), 0) as PrintCount from Bill_PrintRecord 
                                                    where billnumberid IN(SELECT a FROM dbo.f_split(@BillNumberIds, ','))
                                                    and billtype = @BillType and PrintType = @PrintType group by billtype, billnumberid order by PrintCount desc", wheres);
                    // Example: a limit of 5 with bills printed 2 and 4 times gives 1.
                    model.PrintCount = fullCount - fprintCount;
                }
                return model;
            }
        }

        /// <summary>
        /// Reports whether one bill type may be printed and exported. Both default to true, and
        /// each listed type clears print and export separately from its own LimitSetting flag; any
        /// other bill type is allowed both.
        /// </summary>
        [WebMethod]
        public BacthPrintOrExprotLimit isPrintOrExport(int BillType)
        {
            //总开关
            BacthPrintOrExprotLimit entity = new BacthPrintOrExprotLimit();
            bool isPrint = true, isExport = true;
            //零售单
            if (BillType == ((int)TelriDor.Web.Models.BillType.RETAILSALE_VCHTYPE))
            {
                if (!LimitSetting.LIMIT_RETAIL_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_RETAIL_EXPORT)
                {
                    isExport = false;
                }
            }
            //零售退货
            else if (BillType == (int)TelriDor.Web.Models.BillType.RetailBackBill)
            {
                if (!LimitSetting.LIMIT_RETAIL_BACK_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_RETAIL_BACK_EXPORT)
                {
                    isExport = false;
                }
            }//商品销售
            else if (BillType == (int)TelriDor.Web.Models.BillType.SALE_VCHTYPE)
            {
                if (!LimitSetting.LIMIT_SALE_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_SALE_EXPORT)
                {
                    isExport = false;
                }
            }//商品采购
            else if (BillType == (int)TelriDor.Web.Models.BillType.BUY_VCHTYPE)
            {
                if (!LimitSetting.LIMIT_BUY_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_BUY_EXPORT)
                {
                    isExport = false;
                }
            }//商品销售退货
            else if (BillType == (int)TelriDor.Web.Models.BillType.SALEBACK_VCHTYPE)
            {
                if (!LimitSetting.LIMIT_SALE_BACK_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_SALE_BACK_EXPORT)
                {
                    isExport = false;
                }
            }//商品采购退货
            else if (BillType == (int)TelriDor.Web.Models.BillType.BUYBACK_VCHTYPE)
            {
                if (!LimitSetting.LIMIT_BUY_BACK_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_BUY_BACK_EXPORT)
                {
                    isExport = false;
                }
            }//自制物品入库
            else if (BillType == (int)TelriDor.Web.Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
            {
                if (!LimitSetting.LIMIT_SELFMADERECEIVE_BILL_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_SELFMADERECEIVE_BILL_EXPORT)
                {
                    isExport = false;
                }
            }//委外入库
            else if (BillType == (int)TelriDor.Web.Models.BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
            {
                if (!LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_EXPORT)
                {
                    isExport = false;
                }
            }
            else if (BillType == (int)TelriDor.Web.Models.BillType.BUY_PQSENDBILL_VCHTYPE)
            {
                if (!LimitSetting.LIMIT_BUY_PQSEND_PRINT)
                {
                    isPrint = false;
                }
                if (!LimitSetting.LIMIT_BUY_PQSEND_EXPORT)
                {
                    isExport = false;
                }
            }
            entity.Print = isPrint;
            entity.Export = isExport;
            return entity;
        }
    }
}
