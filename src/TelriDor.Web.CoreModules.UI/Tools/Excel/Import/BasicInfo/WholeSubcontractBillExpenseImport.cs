/*
 * Imports expense bills from an Excel sheet, where each sheet row carries a bill header, one
 * detail line and optionally one payment account. LoadVerify prepares the raw table: CopyDataTable
 * fills the blank headers of continuation rows from the row above, CheckUserDefine checks custom
 * columns against the database configuration, and the shared pre-check from the base class runs
 * last. SaveExcelData then groups the rows into bills with GetDataFromTable and sends headers,
 * detail lines and accounts as three tables to a checking procedure. It merges the procedure's
 * results, validates amounts and converts them to base currency, then passes every bill, failed or
 * not, to the bill import manager on the same database context. ManageBillList and CheckAccount do
 * per-bill lookups and account checks against the database and report errors the same way. Errors
 * are recorded by writing ErrMsg onto the row or bill rather than by throwing.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.Util;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 财务-费用单导入
    /// </summary>
    public class WholeSubcontractBillExpenseImport : BaseExcelTransfer, IExcelTransfer
    {

        /// <summary>
        /// 1表示信息级别，0表示业务级别
        /// </summary>
        int infomodel;

        /// <summary>
        /// 整单类型(-11收入14支出)
        /// </summary>
        int billmodel { get; set; }

        Galbenia.AutoMappers.ICreateMapper mapper { get; set; }

        /// <summary>
        /// 单据配置
        /// </summary>
        public ConfigInfo configInfo { get; set; }

        /// <summary>
        /// 费用单
        /// </summary>
        public ProcProcess proc { get; set; }

        public void test()
        {
        }

        public WholeSubcontractBillExpenseImport(string connectionString, int billmodel, int infomodel, string configModule = "-1")
            : base(connectionString, configModule)
        {
            // configInfo is created once here. SaveExcelData overwrites its Rate and CID for each
            // error-free bill before building a ProcProcess from it, so after that loop it holds
            // the values of the last such bill.
            configInfo = new ConfigInfo();
            configInfo.billtype = (ExcelType)billmodel;
            this.infomodel = infomodel;
            // The this. prefix is needed because the parameters share the names of the field and
            // the property.
            this.billmodel = billmodel;
            mapper = Manger.Resolve<ICreateMapper>();

        }

        public void AfterLoad()
        {
        }

        /// <summary>
        /// 读取并验证Excel数据（预验证及数据转换）
        /// </summary>
        /// <param name="excelData">excel导入的数据</param>
        /// <param name="columns">业务模型中可导入的列集合</param>
        /// <returns>已转换的业务模型数据集合</returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // The order matters: rows must first get their header copied down from the row above,
            // then custom fields are checked, then the shared pre-check runs on the completed
            // table.
            DataTable data = CopyDataTable(excelData, columns);
            // It works in place on the copied table, so its ErrMsg values and blanked custom cells
            // are what the base pre-check sees.
            CheckUserDefine(data, columns);
            // The table returned by DataPreCheckWhole, not the one passed in, is the one that gets
            // converted.
            data = DataPreCheckWhole(data, columns);
            // Each row becomes one IHashObject. Rows are grouped into bills later, in
            // GetDataFromTable.
            return ExcelDataConvert.DataTabelToList(data);

        }

        /// <summary>
        /// 检查自定义
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            // defines holds the header custom columns (DetailPart 0) and billDefines holds the
            // detail custom columns (DetailPart 1).
            List<UserDefineColumn> defines = new List<UserDefineColumn>();
            List<UserDefineColumn> billDefines = new List<UserDefineColumn>();
            // The context is stored in the base IDbContext member and disposed at the end of this
            // block, so SaveExcelData has to create a new one before it queries.
            using (IDbContext = DbContextFacotry.Create())
            {
                #region 查询数据
                // DisplayName is aliased to ColumnName, and that value is later compared with
                // Column.Caption from the sheet's column list.
                string sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DisplayName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                // The same parameter set serves both queries, since both filter only on @billType.
                var paramgradeID = new SqlDbParameters();
                paramgradeID.Add("@billType", billmodel);
                defines = this.IDbContext.Query<UserDefineColumn>(sql, paramgradeID).ToList();
                #endregion
                #region 查询数据表体
                string billsql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DisplayName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                billDefines = this.IDbContext.Query<UserDefineColumn>(billsql, paramgradeID).ToList();
                #endregion
                //验证是否存在数据为空的必填字段
                foreach (DataRow row in excelData.Rows)
                {
                    // Header custom fields are matched by their display name. Detail custom fields
                    // use the same display name with the "表体" prefix, as in the loop below.
                    foreach (var index in defines.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        // The match is by caption text only, so a configured mandatory column must
                        // appear in columns under exactly its display name.
                        Column column = columns.Find(t => t.Caption == index.ColumnName);
                        // ToString of DBNull gives an empty string, so missing cells and blank
                        // cells both count as empty.
                        if (string.IsNullOrEmpty(row[column.DataField].ToString()))
                        {
                            // Each failing check overwrites ErrMsg, so when several required
                            // fields are empty, only the last one checked is reported for the row.
                            row["ErrMsg"] = "表头自定义：" + column.Caption + "为必填项!";
                        }
                    }
                    // Detail custom columns are checked on every row as well, since each sheet row
                    // carries one detail line.
                    foreach (var bill in billDefines.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        Column column = columns.Find(t => t.Caption == "表体" + bill.ColumnName);
                        if (string.IsNullOrEmpty(row[column.DataField].ToString()))
                        {
                            row["ErrMsg"] = "表体自定义：" + column.Caption + "为必填项!";
                        }
                    }

                    //将Excel中多余的自定义列赋值为null,辅助下面插入数据库的操作
                    foreach (Column col in columns.Where(t => t.IsUserDefine))
                    {
                        // Only columns actually present in the sheet are touched. IsUserDefine
                        // columns that are missing from the table are ignored.
                        if (row.Table.Columns.Contains(col.DataField))
                        {

                            // Custom columns with IsDisplay false count as not configured here, so
                            // their values are blanked too.
                            var theDefind = defines.Where(t => t.IsDisplay);
                            var theBillDefind = billDefines.Where(t => t.IsDisplay);

                            // A custom column is kept only if it matches a displayed header define
                            // by caption, or a displayed detail define by caption with the prefix.
                            // Every other custom column present in the row is cleared.
                            if (theDefind.FirstOrDefault(t => t.ColumnName == col.Caption) == null
                               && theBillDefind.FirstOrDefault(t => "表体" + t.ColumnName == col.Caption) == null)
                            {
                                if (col.DataType == "System.Decimal")
                                {
                                    row[col.DataField] = DBNull.Value;
                                }
                                else
                                {
                                    row[col.DataField] = "";
                                }
                            }
                        }
                    }
                }
            }
        }

     
        /// <summary>
        /// 保存数据（返回数据未保存的列）
        /// 费用单导入 暂时只需要返回表头
        /// </summary>
        /// <param name="excelData">已转换的业务模型数据集合</param>
        /// <returns>未保存的列数据</returns>
        public List<Web.Core.Import.Model.ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // A rate equal to 1 is treated as the base currency, so amounts are copied without
            // conversion.
            int Rate = 1;
            // This runs before the try, so the catch and finally below do not cover it.
            List<WholeSubcontractExpenseIndexlMode> modelList = GetDataFromTable(excelData);
            // This stays null if the procedure returns fewer than three result sets, and callers
            // receive that null from the early return.
            List<Web.Core.Import.Model.ResultData> resultList = null;
            try
            {
                // successList ends up holding every bill. Failed ones are added in the error
                // branch and the rest are added at the end of the loop.
                List<WholeSubcontractExpenseIndexlMode> successList = new List<WholeSubcontractExpenseIndexlMode>();
                // A fresh context is needed here because CheckUserDefine disposed the one it used.
                // This one stays open until the finally block so the save service can use it.
                IDbContext = DbContextFacotry.Create();
                DataTable dtIndex = new DataTable();
                DataTable dtBill = new DataTable();
                DataTable dtAccount = new DataTable();
                //表头列
                string[] indexColumnArray = "RowId,ErrMsg,ErrNum,DetailNum,DealBtypeInfo,BtypeInfo,EtypeInfo,DtypeInfo,CtypeInfo,RateExc,BillDIYFullname_Ud26,BillDIYFullname_Ud27,BillDIYFullname_Ud28,BillDIYFullname_Ud29,BillDIYFullname_Ud30".Split(',');
                //表体
                string[] billColumnArray = "WRowId,BRowId,FeeTypeInfo,AtemInfo,BillDIYFullname_Ud26,BillDIYFullname_Ud27,BillDIYFullname_Ud28,BillDIYFullname_Ud29,BillDIYFullname_Ud30".Split(',');
                //账户
                string[] accountcolumnArray = "WRowId,ARowId,AFullName,NTotalInMoney".Split(',');
                // Columns added by name alone are string columns, so the integer ids and other
                // values assigned below are stored in their string form.
                foreach (string columnName in indexColumnArray)
                    dtIndex.Columns.Add(columnName);
                foreach (string columnName in billColumnArray)
                    dtBill.Columns.Add(columnName);
                foreach (string columnName in accountcolumnArray)
                    dtAccount.Columns.Add(columnName);
                // i numbers the bills from 1, j numbers the detail lines inside a bill, and q
                // numbers the account lines. The procedure's result rows are matched back through
                // these ids, so they are also stored on the models.
                int i = 1;
                // Example: the second bill with three lines and one account sends header RowId 2,
                // detail keys (2,1), (2,2) and (2,3), and account key (2,1).
                foreach (WholeSubcontractExpenseIndexlMode TmpModel in modelList)
                {
                    DataRow dtIndexRow = dtIndex.NewRow();
                    dtIndexRow["RowId"] = i;
                    dtIndexRow["ErrNum"] = TmpModel.ErrNum;
                    dtIndexRow["ErrMsg"] = TmpModel.ErrMsg;
                    dtIndexRow["DetailNum"] = TmpModel.DetailNum;
                    dtIndexRow["DealBtypeInfo"] = TmpModel.DealBtypeInfo;
                    dtIndexRow["BtypeInfo"] = TmpModel.BtypeInfo;
                    dtIndexRow["EtypeInfo"] = TmpModel.EtypeInfo;
                    dtIndexRow["DtypeInfo"] = TmpModel.DtypeInfo;
                    dtIndexRow["CtypeInfo"] = TmpModel.CtypeInfo;
                    dtIndexRow["RateExc"] = TmpModel.RateExc;
                    dtIndexRow["BillDIYFullname_Ud26"] = TmpModel.BillDIYFullname_Ud26;
                    dtIndexRow["BillDIYFullname_Ud27"] = TmpModel.BillDIYFullname_Ud27;
                    dtIndexRow["BillDIYFullname_Ud28"] = TmpModel.BillDIYFullname_Ud28;
                    dtIndexRow["BillDIYFullname_Ud29"] = TmpModel.BillDIYFullname_Ud29;
                    dtIndexRow["BillDIYFullname_Ud30"] = TmpModel.BillDIYFullname_Ud30;
                    dtIndex.Rows.Add(dtIndexRow);
                    TmpModel.IndexId = i;
                    int j = 1;
                    foreach (WholeSubcontractExpenseBillModel bill in TmpModel.list)
                    {
                        DataRow dtBillRow = dtBill.NewRow();
                        bill.RowId = j;
                        dtBillRow["WRowId"] = i;
                        dtBillRow["BRowId"] = j;
                        dtBillRow["FeeTypeInfo"] = bill.FeeTypeInfo;
                        dtBillRow["AtemInfo"] = bill.AtemInfo;
                        // An empty detail custom value is left unset, so that cell stays DBNull in
                        // the table rather than holding an empty string.
                        if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud26))
                        {
                            dtBillRow["BillDIYFullname_Ud26"] = bill.BillDIYFullname_Ud26;
                        }
                        if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud27))
                        {
                            dtBillRow["BillDIYFullname_Ud27"] = bill.BillDIYFullname_Ud27;
                        }
                        if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud28))
                        {
                            dtBillRow["BillDIYFullname_Ud28"] = bill.BillDIYFullname_Ud28;
                        }
                        if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud29))
                        {
                            dtBillRow["BillDIYFullname_Ud29"] = bill.BillDIYFullname_Ud29;
                        }
                        if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud30))
                        {
                            dtBillRow["BillDIYFullname_Ud30"] = bill.BillDIYFullname_Ud30;
                        }
                        dtBill.Rows.Add(dtBillRow);
                        j++;
                    }
                    int q = 1;
                    // Only accounts collected by GetDataFromTable appear here. A sheet row with an
                    // empty account name added none.
                    foreach (WholeImportAccount account in TmpModel.MultATypeList)
                    {
                        DataRow dtAccountRow = dtAccount.NewRow();
                        dtAccountRow["WRowId"] = i;
                        dtAccountRow["ARowId"] = q;
                        dtAccountRow["AFullName"] = account.AFullName;
                        dtAccountRow["NTotalInMoney"] = account.NTotalInMoney;
                        account.DetailId = q;
                        dtAccount.Rows.Add(dtAccountRow);
                        q++;
                    }
                    i++;
                }
                //存储过程参数
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@InfoModel", infomodel);
                param.Add("@BillType", billmodel);
                param.Add("@TB_WholeExpenseBill", dtBill);
                param.Add("@TB_WholeExpenseIndex", dtIndex);
                param.Add("@TB_WholeExpenseAccount", dtAccount);
                // This expects three result sets in order: header, detail and account. Each set is
                // keyed by the row ids sent in.
                var newntable = this.IDbContext.ExecuteProcedureEx("GP_WholeExpenseDataCheck", param, this.IDbContext.Transaction, 3600, CommandType.StoredProcedure, true);
                // With a null or short result the method returns null, and the finally block still
                // closes and disposes the context.
                if (newntable == null || newntable.Count() < 3)
                {
                    return resultList;
                }
                foreach (var group in modelList)
                {
                    // The header row id is a plain integer, so it can be placed straight into the
                    // Select filter.
                    DataRow[] indexRows = newntable[0].Select("rowid=" + group.IndexId + "");
                    // Only the first matching result row is used. A bill with no result row keeps
                    // its values from the sheet.
                    if (indexRows.Length >= 1)
                    {
                        //该行存在错误信息
                        ExcelDataConvert.DataRowInsertEntity(group, indexRows[0]);
                    }
                    // Bills that already failed skip conversion and account handling but are still
                    // passed to the save service.
                    if (string.IsNullOrEmpty(group.ErrMsg))
                    {
                        //集团模式时，导入会需要带出来的汇率，不然就会出现订单没有汇率场景
                        configInfo.Rate = group.Rate;
                        // CID is read with .Value, so every bill still free of errors at this
                        // point needs a CID after the header result has been merged.
                        configInfo.CID = group.CID.Value;
                        //配置处理实体
                        proc = new ProcProcess(IDbContext, configInfo);
                        // Lines are handled in order, and the first failing line stops the loop,
                        // so lines after it get no Total here. A line with a null NTotal is passed
                        // over without an error.
                        for (int n = 0; n < group.list.Count; n++)
                        {
                            // The detail result is found by both the bill id and the line id,
                            // since line numbers restart at 1 for every bill.
                            DataRow[] billRows = newntable[1].Select("wrowid=" + group.IndexId + " and browid=" + group.list[n].RowId + "");
                            if (billRows.Length >= 1)
                            {
                                //处理实体
                                ExcelDataConvert.DataRowInsertEntity(group.list[n], billRows[0]);
                            }
                            // A zero amount is refused, and so is an amount with more decimals
                            // than the configured total precision. Either stops the bill at that
                            // line, and ErrNum holds the zero-based line.
                            if (group.list[n].NTotal != null && group.list[n].NTotal == 0)
                            {
                                group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：原币金额值能录入正数和负数，不能录入0！", n + 1);
                                group.ErrNum = n;
                                break;
                            }
                            else if (group.list[n].NTotal != null && (DigitConfigExtension.ToTotalFormatting(group.list[n].NTotal)) != group.list[n].NTotal)
                            {
                                // Example: a zero amount or an over-precise amount on the third
                                // line gives message row 3 and ErrNum 2.
                                group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：录入的原币金额小数位数超过系统配置的小数位数！", n + 1);
                                group.ErrNum = n;
                                break;
                            }
                            else if (group.list[n].NTotal != null)
                            {
                                // Rate is the local constant 1, and configInfo.Rate was just set
                                // from group.Rate. Example: at rate 6.5 with calcType 0, NTotal
                                // 100 gives ToTotalFormatting(650). With any other calcType it
                                // gives ToTotalFormatting(100 / 6.5), about 15.38 before
                                // formatting.
                                if (configInfo.Rate == Rate)
                                {
                                    //本位币直接赋值
                                    group.list[n].Total = group.list[n].NTotal;
                                }
                                else
                                {
                                    //非本位币需要计算本位币
                                    if (group.calcType == 0)
                                    {
                                        //按汇率乘方式计算
                                        group.list[n].Total = DigitConfigExtension.ToTotalFormatting(group.list[n].NTotal * group.Rate);
                                    }
                                    else
                                    {
                                        //按汇率除方式计算
                                        group.list[n].Total = DigitConfigExtension.ToTotalFormatting(group.list[n].NTotal / group.Rate);
                                    }
                                }
                            }
                        }
                        // This catches errors set by the line checks above. The continue keeps the
                        // bill from being added a second time at the end of the loop, and account
                        // results are not merged for it.
                        if (!string.IsNullOrEmpty(group.ErrMsg))
                        {
                            //存在错误信息退出
                            successList.Add(group);
                            continue;
                        }
                        for (int n = 0; n < group.MultATypeList.Count; n++)
                        {
                            // Accounts are matched by the bill id and the DetailId numbered q when
                            // the account table was built.
                            DataRow[] accountRows = newntable[2].Select("wrowid=" + group.IndexId + " and arowid=" + group.MultATypeList[n].DetailId + "");
                            if (accountRows.Length >= 1)
                            {
                                //处理实体
                                ExcelDataConvert.DataRowInsertEntity(group.MultATypeList[n], accountRows[0]);
                            }
                        }
                        // Several accounts are flagged with AID -9999 and IfMulAccount. A single
                        // account supplies its own AID. With no accounts, AID keeps whatever the
                        // procedure set.
                        if (group.MultATypeList.Count() > 1)
                        {
                            group.AID = -9999;
                            group.IfMulAccount = true;
                        }
                        else if (group.MultATypeList.Count == 1)
                        {
                            //有信息
                            group.AID = group.MultATypeList[0].AID;
                            group.IfMulAccount = false;
                        }
                    }
                    successList.Add(group);
                }
                // The save service uses this same context, so the connection is only closed in
                // finally after saving.
                var billManager = Manger.Resolve<IWholeBillImportManager>();
                // billmodel is reinterpreted as WholeBillType, and its ToString text becomes
                // InstallName for the manager.
                var wholeBilltype = (WholeBillType)this.billmodel;
                // Passing dbContext gives the manager this method's open context, and OperatorID
                // comes from the current session.
                billManager.Initialize(new WholeBillImportManagerConfiguration
                {
                    ConnectionString = this.connectionString,
                    OperatorID = SessionManager.EID,
                    InstallName = wholeBilltype.ToString(),
                    RandomID = "",
                    dbContext = this.IDbContext
                });
                // Save receives all bills, including those with ErrMsg set, and its results are
                // what this method returns.
                resultList = billManager.Save(successList, null);
                // RowID is renumbered from 0 in the order the save service returns its results.
                int BillIndex = 0;
                // Example: three results get RowID 0, 1 and 2, replacing whatever RowID the
                // manager set.
                resultList.ForEach(t =>
                {
                    t.RowID = BillIndex;
                    BillIndex++;
                });
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown. The finally block still closes the
                // context.
                TelriDor.LoggerExtension.Info(TelriDor.Web.FrameWorks.IocInstance.Log, "test:" + ex.Message);
                throw ex;
            }
            finally
            {
                // This runs on every exit from the try, including the early null return and the
                // rethrow, so the context is closed on each of those paths.
                IDbContext.Close();
                IDbContext.Dispose();
            }
            return resultList;
        }
        /// <summary>
        /// 处理表体分录信息
        /// </summary>
        /// <param name="list">分录集合</param>
        /// <param name="group">订单模型</param>
        public void ManageBillList(List<WholeSubcontractExpenseBillModel> list, WholeSubcontractExpenseIndexlMode group)
        {
            int i = 1;
            // param1 is built here but never passed to any query below.
            var param1 = new SqlDbParameters();
            param1.Add("@sid", UserInfoSetting.SID);
            // Lines are checked in order. The first failure sets ErrMsg and ErrNum, the zero-based
            // line index j, and returns, so later lines keep their unresolved ids. Example: an
            // unknown item on the third line gives message row 3 and ErrNum 2.
            for (int j = 0; j < list.Count; j++)
            {
                WholeSubcontractExpenseBillModel bill = list[j];
                // One parameter set is reused for the item and for every custom field of the line.
                // Each custom field lookup adds its own named parameter.
                var param = new SqlDbParameters();
                param.Add("@aiteminfo", bill.AtemInfo);
                // If infomodel is 0, values are matched by UserCode; otherwise they are matched by
                // FullName.
                if (infomodel == 0)
                {
                    #region 根据代号对照导入
                    //获取账户id
                    var accountId = this.IDbContext.QueryFirstOrDefault<int?>("select AId from Ac_Items where UserCode=@aiteminfo and Deleted=0 and sonnum=0 and typeid like '0000400003%' and AId !=60", param);
                    // In code mode the first matching account is taken with no duplicate check.
                    // The query keeps only undeleted items with sonnum 0 under the type id prefix
                    // shown, other than AId 60.
                    if (accountId == null)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的账户信息必须是“所有项目\\支出类\\费用合计”下的子节点且没被停用！", j + 1);
                        group.ErrNum = j;
                        return;
                    }
                    else
                    {
                        bill.AId = accountId.Value;
                    }
                    // A custom field is looked up only when it is filled. An empty one leaves its
                    // BillDIY id untouched.
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud26))
                    {
                        param.Add("@BillDIYFullname_Ud26", bill.BillDIYFullname_Ud26);
                        // The query reads only the parameter added just above it. Parameters added
                        // for earlier fields stay in the set but are not referenced.
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>("SELECT EID FROM Bas_Employee WHERE UserCode=@BillDIYFullname_Ud26 and Deleted=0 and sonnum=0 and typeId not in('00000','00001')", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义职员必须是具体职员，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud26 = aid.Value;
                        }
                    }
                    // Ud27 is resolved in Bas_PType, Ud28 in Bas_BType, Ud29 in Bas_Department and
                    // Ud30 in Bas_Stock. Each lookup uses the same undeleted and sonnum 0 filters
                    // plus its own typeId exclusions.
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud27))
                    {
                        param.Add("@BillDIYFullname_Ud27", bill.BillDIYFullname_Ud27);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>("SELECT PID FROM Bas_PType WHERE UserCode=@BillDIYFullname_Ud27 and Deleted=0 and sonnum=0 and  typeId!='00000'", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义商品必须是具体商品，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud27 = aid.Value;
                        }
                    }
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud28))
                    {
                        param.Add("@BillDIYFullname_Ud28", bill.BillDIYFullname_Ud28);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>(@"SELECT BID FROM Bas_BType WHERE UserCode=@BillDIYFullname_Ud28 and Deleted=0 and sonnum=0 and typeId not in ('00000','00001','00002')", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义单位必须是具体单位，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud28 = aid.Value;
                        }
                    }
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud29))
                    {
                        param.Add("@BillDIYFullname_Ud29", bill.BillDIYFullname_Ud29);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>("SELECT DID FROM Bas_Department WHERE UserCode=@BillDIYFullname_Ud29 and Deleted=0 and sonnum=0 and typeId!='00000'", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义部门必须是具体部门，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud29 = aid.Value;
                        }
                    }
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud30))
                    {
                        param.Add("@BillDIYFullname_Ud30", bill.BillDIYFullname_Ud30);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>("SELECT KID FROM Bas_Stock WHERE UserCode=@BillDIYFullname_Ud30 and Deleted=0 and sonnum=0 and typeId!='00000'", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义仓库必须是具体仓库，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud30 = aid.Value;
                        }
                    }
                    #endregion
                }
                else
                {
                    #region 根据全名对照导入
                    //获取账户id
                    var accountRows = this.IDbContext.Select("select AId from Ac_Items where fullname=@aiteminfo and Deleted=0 and sonnum=0 and typeid like '0000400003%' and AId !=60", param);
                    // Name mode uses Select instead of QueryFirstOrDefault so that more than one
                    // match can be seen. Zero matches and several matches are separate errors, and
                    // only exactly one match is accepted.
                    if (accountRows == null || accountRows.Count() <= 0)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的账户信息必须是“所有项目\\支出类\\费用合计”下父节点且没被停用！", j + 1);
                        group.ErrNum = j;
                        return;
                    }
                    else if (accountRows.Count() > 1)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：账户名称存在重复，请选择编号匹配进行导入！", j + 1);
                        group.ErrNum = j;
                        return;
                    }
                    else
                    {

                        bill.AId = accountRows[0].GetValue<int>("aid");
                    }
                    // The custom field lookups in name mode take the first match by FullName,
                    // unlike the account lookup, so duplicate names are not reported for them.
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud26))
                    {
                        param.Add("@BillDIYFullname_Ud26", bill.BillDIYFullname_Ud26);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>("SELECT EID FROM Bas_Employee WHERE FullName=@BillDIYFullname_Ud26 and Deleted=0 and sonnum=0 and typeId not in('00000','00001')", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义职员必须是具体职员，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud26 = aid.Value;
                        }
                    }
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud27))
                    {
                        param.Add("@BillDIYFullname_Ud27", bill.BillDIYFullname_Ud27);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>("SELECT PID FROM Bas_PType WHERE FullName=@BillDIYFullname_Ud27 and Deleted=0 and sonnum=0 and  typeId!='00000'", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义商品必须是具体商品，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud27 = aid.Value;
                        }
                    }
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud28))
                    {
                        param.Add("@BillDIYFullname_Ud28", bill.BillDIYFullname_Ud28);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>(@"SELECT BID FROM Bas_BType WHERE FullName=@BillDIYFullname_Ud28 and Deleted=0 and sonnum=0 and typeId not in ('00000','00001','00002')", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义单位必须是具体单位，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud28 = aid.Value;
                        }
                    }
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud29))
                    {
                        param.Add("@BillDIYFullname_Ud29", bill.BillDIYFullname_Ud29);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>("SELECT DID FROM Bas_Department WHERE FullName=@BillDIYFullname_Ud29 and Deleted=0 and sonnum=0 and typeId!='00000'", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义部门必须是具体部门，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud29 = aid.Value;
                        }
                    }
                    if (!string.IsNullOrEmpty(bill.BillDIYFullname_Ud30))
                    {
                        param.Add("@BillDIYFullname_Ud30", bill.BillDIYFullname_Ud30);
                        var aid = this.IDbContext.QueryFirstOrDefault<int?>("SELECT KID FROM Bas_Stock WHERE FullName=@BillDIYFullname_Ud30 and Deleted=0 and sonnum=0 and typeId!='00000'", param);
                        if (aid == null)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义仓库必须是具体仓库，且没有被停用，请确认后重试！", j + 1);
                            group.ErrNum = j;
                            return;
                        }
                        else
                        {
                            bill.BillDIY_Ud30 = aid.Value;
                        }
                    }
                    #endregion
                }
                // Amount checks run only after every lookup for the line has passed. A null NTotal
                // skips them with no error, as in SaveExcelData.
                if (bill.NTotal != null)
                {
                    if (bill.NTotal == 0)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：原币金额值能录入正数和负数，不能录入0！", j + 1);
                        group.ErrNum = j;
                        return;
                    }
                    else if ((DigitConfigExtension.ToTotalFormatting(bill.NTotal)) != bill.NTotal)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：录入的原币金额小数位数超过系统配置的小数位数！", j + 1);
                        group.ErrNum = j;
                        return;
                    }
                    else
                    {
                        // i stays 1, so a rate of 1 means the base currency and the amount is
                        // copied unchanged.
                        if (group.Rate == i)
                        {
                            bill.Total = bill.NTotal;
                        }
                        else
                        {
                            if (group.calcType == 0)
                            {
                                // Example: NTotal 200 at rate 0.5 gives 100 with calcType 0 and
                                // 400 otherwise, each passed through ToTotalFormatting.
                                bill.Total = DigitConfigExtension.ToTotalFormatting(bill.NTotal * group.Rate);
                            }
                            else
                            {
                                bill.Total = DigitConfigExtension.ToTotalFormatting(bill.NTotal / group.Rate);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 导入账户信息处理
        /// </summary>
        /// <param name="group"></param>
        public void CheckAccount(WholeSubcontractExpenseIndexlMode group)
        {
            List<WholeImportAccount> multaccountlist = new List<WholeImportAccount>();
            // The first pass stops at the first account with a non-positive amount or an empty
            // name, and records its zero-based position in ErrNum.
            for (int i = 0; i < group.MultATypeList.Count; i++)
            {
                WholeImportAccount t = group.MultATypeList[i];
                // Every account line needs a positive amount and a name. Empty lines are refused
                // here instead of being skipped later.
                if (t.NTotalInMoney <= 0)
                {
                    group.ErrMsg = string.Format("表尾第{0}行：实付或者实收金额不能为空或小于等于0", i + 1);
                    group.ErrNum = i;
                    return;
                }
                if (string.IsNullOrEmpty(t.AFullName))
                {
                    group.ErrMsg = string.Format("表尾第{0}行：付款或者收款账户不能为空", i + 1);
                    group.ErrNum = i;
                    return;
                }
            }
            // After the first pass every entry has a name and a positive amount, so this filter
            // keeps the whole list.
            var editMultaccountlist = group.MultATypeList.Where(t => !string.IsNullOrEmpty(t.AFullName) && t.NTotalInMoney > 0).ToList();
            // Account names must be unique within a bill. Any repeated name fails the whole bill.
            var distinctMultaccountlist = editMultaccountlist.GroupBy(x => x.AFullName).Select(y => y.FirstOrDefault()).ToList();
            // Grouping by name keeps the first account of each name, so a shorter result means a
            // name is repeated. This error sets no ErrNum, so ErrNum keeps any earlier value.
            if (distinctMultaccountlist.Count() < editMultaccountlist.Count())
            {
                group.ErrMsg = "多账户不允许重复";
                return;
            }
            // The list is rebuilt from the procedure results, so each entry holds the resolved AID
            // and converted money instead of raw sheet values.
            group.MultATypeList?.Clear();
            // k follows the position in the distinct list, which is the order in which names first
            // appear in the sheet.
            int k = 1;
            foreach (var item in distinctMultaccountlist)
            {
                WholeImportAccount account = new WholeImportAccount();
                // Each account gets a fresh parameter set, because the output parameters are read
                // back from it after the call.
                SqlDbParameters paramaccount = new SqlDbParameters();
                paramaccount.Add("@BillType", billmodel);
                paramaccount.Add("@AccountInfo", item.AFullName);
                paramaccount.Add("@NMoney", item.NTotalInMoney);
                paramaccount.Add("@Rate", group.Rate);
                paramaccount.Add("@RateModel", group.calcType);
                paramaccount.Add("@InfoModel", infomodel);
                //添加输出参数
                paramaccount.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output, null);
                paramaccount.Add("@aid", 0, DbType.Int32, ParameterDirection.Output);
                paramaccount.Add("@money", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                try
                {
                    // Each account check runs and commits in its own transaction.
                    this.IDbContext.BeginTransaction();
                    this.IDbContext.Execute("GP_WholeAccountCheck", paramaccount, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    this.IDbContext.Commit();
                    // Output values are read only after the commit. An empty @ErrMsg means the
                    // account was accepted.
                    var errmsg = paramaccount.Get<string>("@ErrMsg");
                    if (string.IsNullOrEmpty(errmsg))
                    {
                        // TotalInMoney takes the procedure's @money result, while NTotalInMoney
                        // keeps the amount from the sheet.
                        account.AID = paramaccount.Get<int>("@aid");
                        account.NTotalInMoney = item.NTotalInMoney;
                        account.TotalInMoney = paramaccount.Get<decimal>("@money");
                        group.MultATypeList?.Add(account);
                    }
                    else
                    {
                        // k counts the distinct accounts from 1. ErrNum stores it zero-based.
                        group.ErrMsg = "表尾第" + k + "行" + errmsg;
                        group.ErrNum = k - 1;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the call ends the check with the exception text and no ErrNum.
                    // Accounts already added stay in the rebuilt list.
                    group.ErrMsg = "导入失败：" + ex.Message;
                    return;
                }
                k++;
            }

            // Several accounts are flagged with AID -9999 and IfMulAccount, in the same way
            // SaveExcelData does.
            if (group.MultATypeList.Count() > 1)
            {
                group.AID = -9999;
                group.IfMulAccount = true;
                return;
            }
            else if (group.MultATypeList.Count == 1)
            {
                //有信息
                group.AID = group.MultATypeList[0].AID;
                group.IfMulAccount = false;
            }
        }

        /// <summary>
        /// 将excel数据转化为数据集合
        /// </summary>
        /// <param name="excellist"></param>
        /// <returns></returns>
        public List<WholeSubcontractExpenseIndexlMode> GetDataFromTable(List<IHashObject> excellist)
        {
            List<WholeSubcontractExpenseIndexlMode> modelList = new List<WholeSubcontractExpenseIndexlMode>();
            WholeSubcontractExpenseIndexlMode model = new WholeSubcontractExpenseIndexlMode();
            WholeSubcontractExpenseBillModel bill = new WholeSubcontractExpenseBillModel();
            WholeImportAccount account = null;
            //list列表
            int rCount = 0;
            //联立序号
            int rowcount = 1;
            //行数
            for (int i = 0; i < excellist.Count; i++)
            {
                //转换列类型
                try
                {
                    // The same hash object is converted three times, once per model type, so a
                    // single sheet row supplies header, account and detail fields at once.
                    model = ExcelDataConvert.HashObjectToModel<WholeSubcontractExpenseIndexlMode>(excellist[i]);
                    model.list = new List<WholeSubcontractExpenseBillModel>();
                    model.MultATypeList = new List<WholeImportAccount>();
                    account = ExcelDataConvert.HashObjectToModel<WholeImportAccount>(excellist[i]);
                    bill = ExcelDataConvert.HashObjectToModel<WholeSubcontractExpenseBillModel>(excellist[i], true);
                }
                catch (Exception ex)
                {
                    // A row that fails to convert becomes a bill holding only the error message.
                    // The next row is then compared against this placeholder.
                    WholeSubcontractExpenseIndexlMode tmp = new WholeSubcontractExpenseIndexlMode();
                    tmp.ErrMsg = ex.Message;
                    modelList.Add(tmp);
                    continue;
                }
                bool isemptyrow = false;
                //如果是表体信息则另外比较
                if (i > 0 && ExcelDataConvert.ModelEqualModel(model, modelList[modelList.Count - 1]))
                {
                    // rCount counts the extra rows after a bill's first row, and rowcount counts
                    // all its rows. Example: the third row of a bill gives rCount 2 and rowcount
                    // 3.
                    rCount++; rowcount++;
                    //上一行发生错误需要复制
                    if (string.IsNullOrEmpty(modelList[modelList.Count - 1].ErrMsg)
                        && !string.IsNullOrEmpty(model.ErrMsg))
                    {
                        // The row's own conversion error is copied only if the bill has none yet,
                        // so the bill keeps its first such error. ErrNum is rCount - 1, which is 0
                        // for the bill's second row.
                        modelList[modelList.Count - 1].ErrMsg = model.ErrMsg;
                        modelList[modelList.Count - 1].ErrNum = rCount - 1;
                    }
                    // From here model is the existing bill, so the account and detail below are
                    // appended to it. isemptyrow stops it from being added to modelList again.
                    model = modelList[modelList.Count - 1];
                    isemptyrow = true;
                }
                else
                {
                    // A new bill restarts both counters and clears ErrNum. Any ErrMsg set during
                    // conversion is kept.
                    rCount = 0; rowcount = 1;
                    model.ErrNum = 0;
                }
                // For example, a bill spread over three sheet rows ends with DetailNum 3.
                model.DetailNum = rowcount;
                // A row may carry a payment account. Rows without an account name add only a
                // detail line.
                if (!string.IsNullOrEmpty(account.AFullName))
                {
                    //表尾的数据
                    model.MultATypeList.Add(account);
                }
                // A detail line needs both a fee item and an original amount. A missing item is
                // reported before a missing amount.
                if (bill.NTotal != null && bill.AtemInfo != "")
                {
                    //列表
                    model.list.Add(bill);
                }
                else if (string.IsNullOrEmpty(bill.AtemInfo))
                {
                    // This overwrites ErrMsg even if the bill already had one, so a later row's
                    // missing item or amount replaces an earlier message. ErrNum is the zero-based
                    // row within the bill, rowcount - 1.
                    model.ErrMsg = "费用项目信息列为必填项，不能为空!";

                    model.ErrNum = rowcount - 1;
                }
                else
                {
                    model.ErrMsg = "原币金额列为必填项，不能为空!";
                    model.ErrNum = rowcount - 1;
                }
                if (isemptyrow == false)
                {
                    modelList.Add(model);
                }
            }
            return modelList;
        }

        /// <summary>
        /// 复制dataable信息处理
        /// </summary>
        /// <param name="t"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            // Blanking BtypeInfo first keeps the header-completeness check below from counting it
            // as a filled or missing header cell when third-party payment is off.
            UpdateData(t);
            // Each row either repeats its bill header in full or leaves it blank. A blank header
            // means the row is another detail line of the bill above and takes a copy of that
            // header.
            for (int i = 0; i < t.Rows.Count; i++)
            {
                //是否检查复制多行数据都为null类型
                int flag_checkNos0rNotSupper_s = -1;
                //表体第一行
                int FeeTypeIndex = t.Columns["FeeTypeInfo"].Ordinal;
                
                // Only the first six columns decide whether a row starts a new bill. Columns 6 up
                // to FeeTypeInfo are checked afterwards, and only for continuation rows.
                for (int j = 0; j < 6; j++)
                {
                    // Cells are trimmed, so a cell holding only whitespace counts as empty.
                    if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        // columns[j] is read at the same position j as the table cell, so the
                        // first six entries of columns have to line up with the table's first six
                        // columns.
                        string name = columns[j].Caption;
                        string code = columns[j].DataField;
                        // Without third-party payment, BtypeInfo has already been blanked by
                        // UpdateData, so an empty value there must not count as a missing or
                        // partial header.
                        if(false == TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay) {
                            if(code.Equals("BtypeInfo")) {
                                continue;
                            }
                        }
                        // Row 0 has no row above to copy from. A row above that already failed
                        // cannot be a source either, so the error carries forward rather than
                        // copying bad data.
                        if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                        {
                            // For row 0 the message names the empty column. The flag is never 0
                            // when this break is reached, so a row stopped here is not copied
                            // into.
                            t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行整单导入{0}不能为空", name) : "上一行数据不完整不能复制";
                            break;
                        }
                        // An empty first column marks the row as a candidate continuation row. The
                        // remaining header cells must then also be empty.
                        if (j == 0)
                        {
                            // Trace: a continuation row has all six cells empty, so the flag turns
                            // 0 at column 0 and stays 0 through column 5.
                            flag_checkNos0rNotSupper_s = 0;
                            continue;
                        }
                        // The first header cell was filled but this one is empty, so the header is
                        // only partly filled.
                        if (flag_checkNos0rNotSupper_s == 1)
                        {
                            // Example: a row with column 0 filled and column 3 empty sets the flag
                            // to 1 at column 0 and stops here at column 3.
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    else if (flag_checkNos0rNotSupper_s == 0)
                    {
                        // Column 0 was empty but this cell is filled, which is the other partial
                        // case. The flag is reset so the row is not copied.
                        t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                        flag_checkNos0rNotSupper_s = -1;
                        break;
                    }
                    else if (flag_checkNos0rNotSupper_s == -1)
                    {
                        flag_checkNos0rNotSupper_s = 1;
                    }
                }
                // Only a full continuation row reaches here. Any non-empty cell in the optional
                // header columns still breaks the all-or-nothing rule.
                if (flag_checkNos0rNotSupper_s == 0)
                {
                    // Unlike the first-pass errors, an error found here still lets the copy below
                    // run. The row then gets the header from above and also keeps the error.
                    for (int j = 6; j < FeeTypeIndex; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    // This copies the header cells of the row above. Because rows are handled top
                    // to bottom, a run of continuation rows all inherit from the first full row.
                    for (int j = 0; j < FeeTypeIndex; j++)
                    {
                        // The copy is by position, so every header column must come before
                        // FeeTypeInfo in the table.
                        t.Rows[i][j] = t.Rows[i - 1][j];
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// 处理默认值
        /// </summary>
        /// <param name="t"></param>
        public void UpdateData(DataTable t)
        {
            // When third-party payment is off, every row is blanked, so the table must have a
            // BtypeInfo column.
            foreach (DataRow dr in t.Rows)
            { 
                //没有启用第三方配送
                if (false == TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay) {
                    dr["BtypeInfo"] = "";
                }               
               
            }
        }
    }
}
