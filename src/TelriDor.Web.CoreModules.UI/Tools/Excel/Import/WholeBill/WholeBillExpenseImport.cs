/*
 * Turns spreadsheet rows into whole expense bills in two passes. For preview, LoadVerify fills
 * blank header cells from the row above and flags mixed headers, enforces required user-defined
 * columns and blanks hidden ones, then runs the base pre-check. For saving, GetDataFromTable
 * merges adjacent rows with equal headers into one bill. SaveExcelData flattens the bills into
 * header, body and account tables keyed by RowId/WRowId, sends them to GP_WholeExpenseDataCheck,
 * merges the returned rows back, computes local totals from the rate and passes every bill to
 * IWholeBillImportManager.Save. CheckUserDefine and SaveExcelData open and dispose the IDbContext
 * field themselves; ManageBillList and CheckAccount use it without opening it, so a context must
 * already be open when they are called.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using DbType = System.Data.DbType;

#endregion

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.WholeBill
{
    /// <summary>
    /// Keeps the bill type, the match mode and a shared ConfigInfo across calls. The database
    /// context comes from the base class and lives only for one database operation.
    /// </summary>
    public class WholeBillExpenseImport : BaseExcelTransfer, IExcelTransfer
    {
        #region 构造函数

        /// <summary>
        /// billmodel is stored twice: cast to ExcelType for configInfo, and kept as an int for SQL
        /// parameters and for the WholeBillType name given to the import manager.
        /// </summary>
        public WholeBillExpenseImport(string connectionString, int billmodel, int infomodel,
            string configModule = "-1"):base(connectionString,configModule) 
        {
            // A single ConfigInfo instance is reused for every bill. SaveExcelData overwrites its
            // Rate and CID before building each ProcProcess.
            configInfo = new ConfigInfo();
            configInfo.billtype = (ExcelType) billmodel;
            this.infomodel = infomodel;
            this.billmodel = billmodel;
            mapper = Manger.Resolve<ICreateMapper>();
        }

        #endregion

        #region olddata
        private int infomodel;

        private int billmodel { get; set; }
        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// billtype is fixed by the constructor, while Rate and CID change per bill during
        /// SaveExcelData.
        /// </summary>
        public ConfigInfo configInfo { get; set; }
        /// <summary>
        /// Replaced for each error-free bill in SaveExcelData, so after a save it holds the
        /// processor of the last valid bill.
        /// </summary>
        public ProcProcess proc { get; set; }

        public void test()
        {
        }
        public void AfterLoad()
        {
        }
        #endregion

        #region 加载显示
        /// <summary>
        /// 加载预览；重点在导入预览告知错误、合法、自定义字段合法检查
        /// </summary>
        /// <param name="excelData">加载预览表</param>
        /// <param name="columns">列定义</param>
        /// <returns></returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // CopyDataTable works on excelData in place and returns the same table. Header cells
            // copied from the row above are therefore present before the required-field checks
            // run.
            var table = CopyDataTable(excelData, columns);
            // Writes ErrMsg into rows that miss a required user-defined value, and empties
            // user-defined columns that have no displayed definition.
            CheckUserDefine(table, columns);
            // The base pre-check may return a different table, so its result replaces the local
            // reference.
            table = DataPreCheckWhole(table,columns);
            return ExcelDataConvert.DataTabelToList(table);
        }
        #endregion



        #region 自定义字段检查
        /// <summary>
        /// Loads the user-defined column definitions for this bill type twice: DetailPart 0 gives
        /// header fields and DetailPart 1 gives body fields. It then checks each row against them.
        /// Every required and displayed definition must have a column whose Caption matches; body
        /// definitions are matched with the "表体" prefix. Each failing field overwrites ErrMsg, so a
        /// row missing several fields reports only the last one found.
        /// </summary>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            //1.查询自定义字段
            //表头
            List<UserDefineColumn> UserIndexDefineList = new List<UserDefineColumn>();
            //表体
            List<UserDefineColumn> UserBillDefineList = new List<UserDefineColumn>();
            //初始化连接
            IDbContext = this.IDbContext = this.DbContextFacotry.Create();
            // The context opened just above is disposed in the finally block, even if a query or a
            // missing column throws.
            try
            {
                string sqlIndex = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                // Both queries take only @billType, so one parameter set serves both.
                var p = new SqlDbParameters();
                p.Add("@billType",billmodel);
                UserIndexDefineList = IDbContext.Query<UserDefineColumn>(sqlIndex, p).ToList();
                
                string sqlBill = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";

                UserBillDefineList = IDbContext.Query<UserDefineColumn>(sqlBill, p).ToList();

                // Checks run per row, and results are written straight into the row's ErrMsg and
                // data cells.
                foreach (DataRow row in excelData.Rows)
                {
                    #region 检查必填
                    // A definition that is required but hidden is not enforced, because hidden
                    // columns are cleared further down anyway.
                    foreach (var index in UserIndexDefineList.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        Column col = columns.Find(t => t.Caption == index.ColumnName);
                        if (string.IsNullOrEmpty(row[col.DataField].ToString()))
                        {
                            row["ErrMsg"] = "表头自定义：" + col.Caption + "为必填项!";
                        }
                    }
                    // Body definitions follow the same rule. Their column captions carry the "表体"
                    // prefix, which the lookup adds to DefaultName.
                    foreach (var bill in UserBillDefineList.Where(t=>t.IsMustInput && t.IsDisplay))
                    {
                        Column col = columns.Find(t => t.Caption ==  "表体"+bill.ColumnName);
                        if (string.IsNullOrEmpty(row[col.DataField].ToString()))
                        {
                            row["ErrMsg"] = "表体自定义：" + col.Caption + "为必填项!";
                        }
                    }


                    #endregion

                    //是不是我不显示在这一步我进行空处理的


                    foreach (var col in columns.Where(t=>t.IsUserDefine))
                    {
                        // Both filters are lazy and are evaluated again for every user-defined
                        // column of every row.
                        var shownIndexDefines = UserIndexDefineList.Where(t => t.IsDisplay);
                        var shownBillDefines = UserBillDefineList.Where(t => t.IsDisplay);

                        // A user-defined column that matches no displayed header or body
                        // definition is cleared. Decimal columns get DBNull because a DataTable
                        // rejects an empty string in a Decimal column.
                        if (shownIndexDefines.FirstOrDefault(t=>t.ColumnName==col.Caption) == null 
                                                     && shownBillDefines.FirstOrDefault(t=>"表体"+t.ColumnName == col.Caption) == null)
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
            finally
            {
                if (IDbContext != null)
                    this.IDbContext.Dispose();
            }
        }
        #endregion

        #region 错误信息获取
        /// <summary>
        /// 控制合法性检测
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // A rate equal to 1 means the local total equals the original amount. For example,
            // NTotal 100 at Rate 1 gives Total 100. At Rate 7 with calcType 0 it gives 700. At
            // Rate 7 with any other calcType it gives 100/7, rounded by ToTotalFormatting.
            int rateModel = 1;//默认汇率模式=1
            // Rows are grouped into bills before any database work. Rows that failed to parse
            // arrive here as bills carrying only ErrMsg.
            List<WholeIndexModelExpense> groups = GetDataFromTable(excelData);
            // Stays null when the check procedure returns fewer than three tables, so callers can
            // get null instead of a list.
            List<ResultData> result = null;
            List<WholeIndexModelExpense> wholelist = new List<WholeIndexModelExpense>();

            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // This context serves the procedure, every ProcProcess and the import manager's
                // Save. It is closed and disposed in finally.
                IDbContext = this.DbContextFacotry.Create();
                DataTable tbindex = new DataTable();
                DataTable tbbill = new DataTable();
                DataTable tbaccount = new DataTable();
                //组装DataTable，表头列，每个表头列的数据根据GroupId进行分组
                var indexCols = new string[]
                {
                    "RowId","ErrMsg","ErrNum","DetailNum","DealBtypeInfo","BtypeInfo","EtypeInfo","DtypeInfo","CtypeInfo","RateExc",
                    
                    "BillDIYFullname_Ud26",
                    "BillDIYFullname_Ud27","BillDIYFullname_Ud28","BillDIYFullname_Ud29","BillDIYFullname_Ud30"
                };
                //组装DataTable，表体类型，目前包括1种：
                //具体表体
                var tb1Cols = new string[] { "WRowId", "BRowId", "FeeTypeInfo", "AtemInfo", 
                    "BillDIYFullname_Ud26",
                "BillDIYFullname_Ud27","BillDIYFullname_Ud28","BillDIYFullname_Ud29","BillDIYFullname_Ud30"};
                //组装DataTable，尾部类型，目前就1种
                var tb3Cols = new string[] { "WRowId", "ARowId", "AFullName", "NTotalInMoney" };

                // The columns are added without a type, so they default to string and every value
                // sent in the table-valued parameters is text.
                foreach (var ic in indexCols)
                    tbindex.Columns.Add(ic);
                foreach (var ic in tb1Cols)
                    tbbill.Columns.Add(ic);
                foreach (var ic in tb3Cols)
                    tbaccount.Columns.Add(ic);
                // A 1-based bill counter that links a header row to its body and account rows
                // through WRowId.
                var Rowid = 1;
                #region 拼装dataTable
                //拼装表头数据、表体数据和尾部数据
                foreach (var item in groups)
                {
                    #region 表头数据

                    var drIndex = tbindex.NewRow();

                    drIndex["RowId"] = Rowid;
                    drIndex["ErrNum"] = item.ErrNum;
                    drIndex["ErrMsg"] = item.ErrMsg;
                    drIndex["DetailNum"] = item.DetailNum;
                    drIndex["DealBtypeInfo"] = item.DealBtypeInfo;
                    drIndex["BtypeInfo"] = item.BtypeInfo;
                    drIndex["EtypeInfo"] = item.EtypeInfo;
                    drIndex["DtypeInfo"] = item.DtypeInfo;
                    drIndex["CtypeInfo"] = item.CtypeInfo;
                    drIndex["RateExc"] = item.RateExc;
                    
                    drIndex["BillDIYFullname_Ud26"] = item.BillDIYFullname_Ud26;
                    drIndex["BillDIYFullname_Ud27"] = item.BillDIYFullname_Ud27;
                    drIndex["BillDIYFullname_Ud28"] = item.BillDIYFullname_Ud28;
                    drIndex["BillDIYFullname_Ud29"] = item.BillDIYFullname_Ud29;
                    drIndex["BillDIYFullname_Ud30"] = item.BillDIYFullname_Ud30;

                    tbindex.Rows.Add(drIndex);

                    // Stored on the model so that rows from the procedure's output can be matched
                    // back to this bill by rowid.
                    item.IndexId = Rowid;
                    #endregion

                    #region 表体数据
                    // A 1-based line number within the bill. It becomes BRowId and is stored in
                    // dl.RowId for the lookup after the procedure.
                    int i = 1;//辅助设置表体的行号
                    foreach (var dl in item.list)
                    {
                        var drBill = tbbill.NewRow();
                        {
                            dl.RowId = i;

                            drBill["WRowId"] = Rowid;
                            drBill["BRowId"] = i;
                            // The fee type is always sent empty.
                            drBill["FeeTypeInfo"] = "";
                            drBill["AtemInfo"] = dl.AtemInfo;
                            // Empty user-defined values are left as DBNull rather than written as
                            // empty strings.
                            if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud26))
                            {
                                drBill["BillDIYFullname_Ud26"] = dl.BillDIYFullname_Ud26;
                            }
                            if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud27))
                            {
                                drBill["BillDIYFullname_Ud27"] = dl.BillDIYFullname_Ud27;
                            }
                            if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud28))
                            {
                                drBill["BillDIYFullname_Ud28"] = dl.BillDIYFullname_Ud28;
                            }
                            if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud29))
                            {
                                drBill["BillDIYFullname_Ud29"] = dl.BillDIYFullname_Ud29;
                            }
                            if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud30))
                            {
                                drBill["BillDIYFullname_Ud30"] = dl.BillDIYFullname_Ud30;
                            }
                            tbbill.Rows.Add(drBill);

                        }
                        i++;
                    }
                    #endregion

                    #region 尾部数据

                    // A 1-based account line number. It becomes ARowId and is stored in DetailId
                    // so the procedure's account rows can be found later.
                    int j = 1;
                    foreach (var dl3 in item.MultATypeList)
                    {
                        var drAccount = tbaccount.NewRow();

                        drAccount["WRowId"] = Rowid;
                        drAccount["ARowId"] = j;
                        drAccount["AFullName"] = dl3.AFullName;
                        drAccount["NTotalInMoney"] = dl3.NTotalInMoney;
                        dl3.DetailId = j;

                        tbaccount.Rows.Add(drAccount);
                        j++;
                    }


                    #endregion


                    Rowid++;
                }
                //封装参数【默认补充待收】
                var parasCheck = new SqlDbParameters();
                // The three DataTables go to the procedure as table-valued parameters, together
                // with the match mode and the bill type.
                parasCheck.Add("@InfoModel", infomodel);
                parasCheck.Add("@BillType", billmodel);
                parasCheck.Add("@TB_WholeExpenseBill", tbbill);
                parasCheck.Add("@TB_WholeExpenseIndex", tbindex);
                parasCheck.Add("@TB_WholeExpenseAccount", tbaccount);

                //SP返回table1:整单导入表头数据,2:整单导入表体数据,3:整单导入账户数据
                //整单 中bid，eid，did，pid，bTypeDefault只是一个参考【大家用dealbtypeinfo、btypeinfo来比对各自信息；为了和单据统一，将其他ID字段放在外面了。】
                //所以如果主体处理没要求的话，建议结构外层定义好的，就能不改代码即可继续使用。
                var tables = IDbContext.ExecuteProcedureEx("GP_WholeExpenseDataCheck", parasCheck,IDbContext.Transaction, 3600);
                // If the procedure returns fewer than three result sets, the method leaves early
                // and returns null; the finally block still releases the context.
                if (tables == null || tables.Count() < 3)
                    return result;
                #endregion
                #region 整单数据封装以及保存处理
                foreach (var item in groups)
                {
                    #region tb1
                    // Finds the procedure's header row for this bill. If no row is found, the
                    // model keeps the values parsed from the spreadsheet.
                    var drWholeIndex = tables[0].Select("rowid=" + item.IndexId); //整理后表头数据
                    if (drWholeIndex.Length >= 1)
                    {
                        // Fields of the model can be overwritten by values from the procedure row,
                        // so any ErrMsg present after this step is tested below.
                        ExcelDataConvert.DataRowInsertEntity(item, drWholeIndex[0]);//整理后表头数据，不影响初始传入数据
                    }

                    // A bill that already has an error skips totals and account handling, but it
                    // is still added to wholelist and reaches Save.
                    if (String.IsNullOrEmpty(item.ErrMsg))//无错误
                    {
                        configInfo.Rate = item.Rate;
                        // An error-free bill must have CID set by this point; .Value throws if it
                        // is null.
                        configInfo.CID = item.CID.Value;
                        proc =  new ProcProcess(IDbContext, configInfo);
                        

                        #region 表体循环
                        for (int i = 0; i < item.list.Count; i++)
                        {
                            //赋值
                            var drWholeBill = tables[1].Select("wrowid=" + item.IndexId + " and browid=" + item.list[i].RowId);
                            // Body lines are matched by the pair WRowId and BRowId; a line with no
                            // match keeps its parsed values.
                            if (drWholeBill.Length >= 1)
                            {
                                ExcelDataConvert.DataRowInsertEntity(item.list[i], drWholeBill[0]);
                            }
                            //计算
                            if (item.list[i].NTotal != null)
                            {
                                // The first invalid line stops the loop. ErrNum is zero-based
                                // while the message is one-based: for the third line, i is 2, the
                                // message says 第3行 and ErrNum is 2.
                                if (item.list[i].NTotal == 0)
                                {
                                    item.ErrMsg = string.Format("明细表中第{0}行表体信息错误：原币金额值能录入正数和负数，不能录入0！", i + 1);
                                    item.ErrNum = i;
                                    break;
                                }
                                // If rounding to the configured precision changes the amount, the
                                // amount had more decimals than allowed.
                                if (item.list[i].NTotal.ToTotalFormatting() != item.list[i].NTotal)
                                {
                                    item.ErrMsg = string.Format("明细表中第{0}行表体信息错误：录入的原币金额小数位数超过系统配置的小数位数！", i + 1);
                                    item.ErrNum = i;//放在最上层做检查[存储过程中]
                                    break;
                                }
                                // Rate 1 copies the original amount unchanged. Any other rate
                                // multiplies when calcType is 0 and divides otherwise, then
                                // rounds.
                                if (item.Rate == rateModel)
                                {
                                    item.list[i].Total = item.list[i].NTotal;
                                }
                                else
                                {
                                    if (item.calcType == 0)
                                    {
                                        item.list[i].Total = (item.list[i].NTotal * item.Rate).ToTotalFormatting();
                                    }
                                    else
                                    {
                                        item.list[i].Total = (item.list[i].NTotal / item.Rate).ToTotalFormatting();
                                    }
                                }
                            }
                            
                        }

                        //表体赋值完成后，我才检查尾部数据
                        if (!string.IsNullOrEmpty(item.ErrMsg))//若有错误则直接跳出
                        {
                            // The continue is needed here; without it the bill would be added a
                            // second time at the end of the loop.
                            wholelist.Add(item);
                            continue;
                        }

                        // Account lines are matched by WRowId and ARowId (DetailId). Unmatched
                        // lines keep their parsed values.
                        for (int i = 0; i < item.MultATypeList.Count; i++)
                        {
                            //tables[2]账户
                            var drWholeAccount = tables[2].Select("wrowid=" + item.IndexId + " and arowid=" + (item.MultATypeList[i]).DetailId);
                            if (drWholeAccount.Length >= 1)
                            {
                                ExcelDataConvert.DataRowInsertEntity(item.MultATypeList[i], drWholeAccount[0]);
                            }
                        }
                        #endregion

                        #region 尾部处理
                        // With no account lines, AID and IfMulAccount are left as they are.
                        if (item.MultATypeList.Count() > 1)
                        {
                            item.AID = -9999; //多账户标志
                            item.IfMulAccount = true;
                        }
                        else if (item.MultATypeList.Count == 1)
                        {
                            item.AID = item.MultATypeList[0].AID; //单账户直接赋值，账户金额不能修改
                            item.IfMulAccount = false;
                        }
                        #endregion 
                    }

                    #endregion
                    wholelist.Add(item);
                }

                // The manager is initialised with the context already open, so Save works on the
                // same connection as the check procedure.
                var iWholeBillImportManager = Manger.Resolve<IWholeBillImportManager>();//每个单据类型初始化一次
                // The numeric bill type must map to a WholeBillType member, whose name becomes
                // InstallName.
                var instal = (WholeBillType)billmodel;
                iWholeBillImportManager.Initialize(new WholeBillImportManagerConfiguration
                {
                    ConnectionString = connectionString,
                    OperatorID = SessionManager.EID,
                    InstallName = instal.ToString(),
                    RandomID = "",
                    dbContext = IDbContext
                });
                
                // wholelist holds every bill, including those with errors.
                result = iWholeBillImportManager.Save(wholelist, null) ;
                #endregion

                #region 为RowID（表示错误行号）进行编号处理
                // RowID is renumbered from 0 in the order Save returned the results, which
                // replaces any RowID that Save set.
                var BillIndex = 0;
                result.ForEach(t =>
                {
                    t.RowID = BillIndex;
                    BillIndex++;
                });
                #endregion
            }
            catch (System.Exception ex)
            {
                IocInstance.Log.Info("test:" + ex.Message);
                throw ex;
            }
            finally
            {
                // Runs on every exit: after success, after the early null return and after the
                // rethrow.
                if (IDbContext != null)
                    this.IDbContext.Close(); 
                this.IDbContext.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Resolves each body line's expense item and optional user-defined objects to IDs, then
        /// computes its local total. The first failing line sets group.ErrMsg and a zero-based
        /// group.ErrNum and returns, which leaves later lines unresolved. IDbContext must already
        /// be open.
        /// </summary>
        public void ManageBillList(List<WholeBillModelExpense> list,WholeIndexModelExpense group)
        {
            int rateModel = 1;//默认汇率模式=1
            var parameters = new SqlDbParameters();
                parameters.Add("@sid",UserInfoSetting.SID);
            for (int i = 0; i < list.Count; i++)
            {
                var dl = list[i];
                #region 解析处理代码
                // A fresh parameter set per line. The user-defined lookups add to it, so each
                // query sees only this line's values.
                var godisUnit = new SqlDbParameters();
                godisUnit.Add("@aiteminfo",dl.AtemInfo);
                // Code mode matches UserCode and takes the first ID returned. Name mode matches
                // FullName and rejects an expense item whose name occurs more than once.
                if (infomodel == 0)//编号
                {
                    //先获取账户信息
                    var aid = IDbContext.QueryFirstOrDefault<int?>("select AId from Ac_Items where UserCode=@aiteminfo and Deleted=0 and sonnum=0 and typeid like '0000400003%' and AId !=60",godisUnit);
                    // A null result means no item matched the code within the tree filter, so the
                    // line is rejected.
                    if (!aid.HasValue)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的账户信息必须是“所有项目\\支出类\\费用合计”下的子节点且没被停用！", i + 1);
                        group.ErrNum = i;
                        return;
                    }
                    dl.AId = aid.Value;

                    //获取自定义业务对象ID，校验部分[编号模式]
                    //职员
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud26))
                    {
                        // Each user-defined object is looked up only when its text is given. Empty
                        // text leaves the matching BillDIY ID unchanged.
                        godisUnit.Add("@BillDIYFullname_Ud26", dl.BillDIYFullname_Ud26);
                        var eid = IDbContext.QueryFirstOrDefault<int?>("SELECT EID FROM Bas_Employee WHERE UserCode=@BillDIYFullname_Ud26 and Deleted=0 and sonnum=0 and typeId not in('00000','00001')",godisUnit);
                        if (!eid.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义职员必须是具体职员，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud26 = eid;
                    }


                    //商品
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud27))
                    {
                        godisUnit.Add("@BillDIYFullname_Ud27", dl.BillDIYFullname_Ud27);
                        var pid = IDbContext.QueryFirstOrDefault<int?>("SELECT PID FROM Bas_PType WHERE UserCode=@BillDIYFullname_Ud27 and Deleted=0 and sonnum=0 and  typeId!='00000'",godisUnit);
                        if (!pid.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义商品必须是具体商品，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud27 = pid;
                    }

                    //往来单位
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud28))
                    {
                        godisUnit.Add("@BillDIYFullname_Ud28", dl.BillDIYFullname_Ud28);
                        var bid = IDbContext.QueryFirstOrDefault<int?>("SELECT BID FROM Bas_BType WHERE UserCode=@BillDIYFullname_Ud28 and Deleted=0 and sonnum=0 and typeId not in ('00000','00001','00002')",godisUnit);
                        if (!bid.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义单位必须是具体单位，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud28 = bid;
                    }

                    //部门
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud29))
                    {
                        godisUnit.Add("@BillDIYFullname_Ud29", dl.BillDIYFullname_Ud29);
                        var did = IDbContext.QueryFirstOrDefault<int?>("SELECT DID FROM Bas_Department WHERE UserCode=@BillDIYFullname_Ud29 and Deleted=0 and sonnum=0 and typeId!='00000'",godisUnit);
                        if (!did.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义部门必须是具体部门，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud29 = did;
                    }

                    //仓库
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud30))
                    {
                        godisUnit.Add("@BillDIYFullname_Ud30", dl.BillDIYFullname_Ud30);
                        var kid = IDbContext.QueryFirstOrDefault<int?>("SELECT KID FROM Bas_Stock WHERE UserCode=@BillDIYFullname_Ud30 and Deleted=0 and sonnum=0 and typeId!='00000'",godisUnit);
                        if (!kid.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义仓库必须是具体仓库，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud30 = kid;
                    }
                }
                else
                {
                    //先检索账户信息
                    var aidV = IDbContext.Select("select AId from Ac_Items where fullname=@aiteminfo and Deleted=0 and sonnum=0 and typeid like '0000400003%' and AId !=60",godisUnit);
                    // Selecting every matching row lets the code tell no match apart from several
                    // matches. Several matches ask the user to import by code instead.
                    if (aidV == null || aidV.Count <= 0)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的账户信息必须是“所有项目\\支出类\\费用合计”下父节点且没被停用！", i + 1);
                        group.ErrNum =  i;
                        return;
                    }
                    else if(aidV.Count > 1)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：账户名称存在重复，请选择编号匹配进行导入！", i + 1);
                        group.ErrNum = i;
                        return;
                    }

                    // With exactly one matching row, its aid value becomes the line's AId.
                    dl.AId = aidV[0].GetValue<int>("aid");
                    //校验部分[名称模式]
                    //职员
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud26))
                    {
                        // In name mode the user-defined lookups still take the first row returned,
                        // so duplicate names are not reported here.
                        godisUnit.Add("@BillDIYFullname_Ud26", dl.BillDIYFullname_Ud26);
                        var eid = IDbContext.QueryFirstOrDefault<int?>("SELECT EID FROM Bas_Employee WHERE FullName=@BillDIYFullname_Ud26 and Deleted=0 and sonnum=0 and typeId not in('00000','00001')",godisUnit);
                        if (!eid.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义职员必须是具体职员，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud26 = eid;
                    }


                    //商品
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud27))
                    {
                        godisUnit.Add("@BillDIYFullname_Ud27", dl.BillDIYFullname_Ud27);
                        var pid = IDbContext.QueryFirstOrDefault<int?>("SELECT PID FROM Bas_PType WHERE FullName=@BillDIYFullname_Ud27 and Deleted=0 and sonnum=0 and  typeId!='00000'",godisUnit);
                        if (!pid.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义商品必须是具体商品，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud27 = pid;
                    }

                    //往来单位
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud28))
                    {
                        godisUnit.Add("@BillDIYFullname_Ud28", dl.BillDIYFullname_Ud28);
                        var bid = IDbContext.QueryFirstOrDefault<int?>("SELECT BID FROM Bas_BType WHERE FullName=@BillDIYFullname_Ud28 and Deleted=0 and sonnum=0 and typeId not in ('00000','00001','00002')",godisUnit);
                        if (!bid.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义单位必须是具体单位，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud28 = bid;
                    }

                    //部门
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud29))
                    {
                        godisUnit.Add("@BillDIYFullname_Ud29", dl.BillDIYFullname_Ud29);
                        var did = IDbContext.QueryFirstOrDefault<int?>("SELECT DID FROM Bas_Department WHERE FullName=@BillDIYFullname_Ud29 and Deleted=0 and sonnum=0 and typeId!='00000'",godisUnit);
                        if (!did.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义部门必须是具体部门，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud29 = did;
                    }

                    //仓库
                    if (!string.IsNullOrEmpty(dl.BillDIYFullname_Ud30))
                    {
                        godisUnit.Add("@BillDIYFullname_Ud30", dl.BillDIYFullname_Ud30);
                        var kid = IDbContext.QueryFirstOrDefault<int?>("SELECT KID FROM Bas_Stock WHERE FullName=@BillDIYFullname_Ud30 and Deleted=0 and sonnum=0 and typeId!='00000'",godisUnit);
                        if (!kid.HasValue)
                        {
                            group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：你录入的表体自定义仓库必须是具体仓库，且没有被停用，请确认后重试！", i + 1);
                            group.ErrNum = i;
                            return;
                        }
                        dl.BillDIY_Ud30 = kid;
                    }
                }

                #region 行数据检查【目前检查原币金额】
                // These are the same amount rules as in SaveExcelData. Here a failure ends the
                // whole method through return, not just a loop.
                if (dl.NTotal != null)
                {
                    if (dl.NTotal == 0)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：原币金额值能录入正数和负数，不能录入0！", i + 1);
                        group.ErrNum = i;
                        return;
                    }
                    if (dl.NTotal.ToTotalFormatting() != dl.NTotal)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：录入的原币金额小数位数超过系统配置的小数位数！", i + 1);
                        group.ErrNum = i;//放在最上层做检查[存储过程中]
                        return;
                    }
                    // Same conversion as in SaveExcelData: Rate 1 copies the amount, calcType 0
                    // multiplies, any other value divides, then the result is rounded.
                    if (group.Rate == rateModel)
                    {
                        dl.Total = dl.NTotal;
                    }
                    else
                    {
                        if (@group.calcType == 0)
                        {
                            dl.Total = (dl.NTotal*group.Rate).ToTotalFormatting();
                        }
                        else
                        {
                            dl.Total = (dl.NTotal/group.Rate).ToTotalFormatting();
                        }
                    }
                }
                #endregion

                #endregion
            }
        }

        /// <summary>
        /// Checks the bill's account lines, rejects duplicate account names, then sends each
        /// account through GP_WholeAccountCheck. MultATypeList is rebuilt from the procedure's
        /// outputs, and the single-account or multi-account mode is set. Any failure sets ErrMsg
        /// and returns.
        /// </summary>
        public void CheckAccount(WholeIndexModelExpense group)
        {
            List<WholeImportAccount> listAccount = new List<WholeImportAccount>();
            #region 账户
            for (int i = 0; i < group.MultATypeList.Count; i++)
            {
                var dr = group.MultATypeList[i];
                // A non-positive amount fails first, so a row with both a bad amount and a missing
                // name reports the amount.
                if (dr.NTotalInMoney <= decimal.Zero)
                {
                    group.ErrMsg = string.Format("表尾第{0}行：实付或者实收金额不能为空或小于等于0", i + 1);
                    group.ErrNum = i;
                    return;
                }
                if (string.IsNullOrEmpty(dr.AFullName))
                {
                    group.ErrMsg = string.Format("表尾第{0}行：付款或者收款账户不能为空", i + 1);
                    group.ErrNum = i;
                    return;
                }
            }

            //账户完整性校验
            var listAccountT = group.MultATypeList.Where(t => !string.IsNullOrEmpty(t.AFullName) && t.NTotalInMoney > decimal.Zero).ToList();
            // Groups by account name and keeps the first row of each name.
            var groupAccount = from x in listAccountT
                               group x by x.AFullName into y
                               select y.FirstOrDefault();

            // For example, names A, B, A give three rows but two groups, so the bill is rejected.
            // ErrNum is not set in this case.
            if (groupAccount.Count() < listAccountT.Count) //去重
            {
                group.ErrMsg = "多账户不允许重复";
                return;
            }
            // Clearing is done before the loop, yet groupAccount still enumerates, because it
            // reads listAccountT, a separate list made by ToList. If a check fails midway,
            // MultATypeList holds only the accounts accepted before it.
            group.MultATypeList?.Clear();
            // j numbers accounts in grouped order for the message. ErrNum is j - 1.
            var j = 1; //错误索引
            foreach (var dr in groupAccount) //传递多账户模式
            {
                var suciMay = new WholeImportAccount();
                var accountparas = new SqlDbParameters();
                accountparas.Add("@BillType", billmodel);
                accountparas.Add("@AccountInfo", dr.AFullName);
                accountparas.Add("@NMoney", dr.NTotalInMoney);
                accountparas.Add("@Rate", group.Rate);
                accountparas.Add("@RateModel", group.calcType);
                accountparas.Add("@InfoModel",infomodel);
                // The procedure returns its error text, the account ID and the converted amount
                // through these output parameters. The amount has precision 28 and scale 8.
                accountparas.Add("@ErrMsg",string.Empty,DbType.String,ParameterDirection.Output);
                accountparas.Add("@aid",0, DbType.Int32,ParameterDirection.Output);
                accountparas.Add("@money",0, DbType.Decimal, ParameterDirection.Output,null,28,8);
                try
                {
                    // Each account check runs in its own transaction, committed before the outputs
                    // are read.
                    IDbContext.BeginTransaction();
                    IDbContext.Execute("GP_WholeAccountCheck", accountparas, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    IDbContext.Commit();
                    
                    //账户合法性
                    string ErrMsg = accountparas.Get<string>("@ErrMsg");
                    // An empty error text means the account is valid. The original amount is kept
                    // in NTotalInMoney and the procedure's converted amount goes into
                    // TotalInMoney.
                    if (string.IsNullOrEmpty(ErrMsg))
                    {
                        suciMay.AID = accountparas.Get<int>("@aid");

                        suciMay.NTotalInMoney = dr.NTotalInMoney;
                        suciMay.TotalInMoney = accountparas.Get<decimal>("@money");
                        group.MultATypeList?.Add(suciMay);
                    }
                    else
                    {
                        group.ErrMsg = "表尾第" + j + "行" + ErrMsg;
                        group.ErrNum = j - 1;
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    // A thrown error becomes the bill's ErrMsg, and ErrNum is left unchanged.
                    group.ErrMsg = "导入失败：" + ex.Message;
                    return;
                }
                j++;
            }

            //后续会有存储过程重新获取，避免多账户转单，账户金额不为0【几乎根本不可能给这笔钱，无意义】，没必要，直接做多账户处理就行。
            if (group.MultATypeList.Count() > 1)
            {
                group.AID = -9999; //多账户标志
                group.IfMulAccount = true;
            }
            else if (group.MultATypeList.Count == 1)
            {
                group.AID = group.MultATypeList[0].AID; //单账户直接赋值，账户金额不能修改
                group.IfMulAccount = false;
            }
            #endregion
        }

        /// <summary>
        /// excellist转换成list
        /// </summary>
        /// <param name="excellist"></param>
        /// <returns></returns>
        public List<WholeIndexModelExpense> GetDataFromTable(List<IHashObject> excellist)
        {
            List<WholeIndexModelExpense> result = new List<WholeIndexModelExpense>();
            WholeIndexModelExpense indexModel = new WholeIndexModelExpense();
            WholeBillModelExpense billModel = new WholeBillModelExpense();
            WholeImportAccount accountModel = null;
            var dataCount = 0;
            //根据表体来分组，在表体数据错误的情况下，获取单号来检查【DetailNum，整单含多笔业务时减1】
            var detailnum = 1;
            for (int i = 0; i < excellist.Count; i++)
            {
                #region 表头
                try
                {
                    // New lists are created here so that a fresh bill never shares lines with the
                    // previous one.
                    indexModel = ExcelDataConvert.HashObjectToModel<WholeIndexModelExpense>(excellist[i], false);
                    indexModel.list = new List<WholeBillModelExpense>();
                    indexModel.MultATypeList = new List<WholeImportAccount>();

                    accountModel = ExcelDataConvert.HashObjectToModel<WholeImportAccount>(excellist[i], false);
                    billModel = ExcelDataConvert.HashObjectToModel<WholeBillModelExpense>(excellist[i], true);
                }
                catch (System.Exception ex)
                {
                    WholeIndexModelExpense model = new WholeIndexModelExpense()
                    {
                        ErrMsg = ex.Message
                    };
                    result.Add(model);
                    continue;
                }
                #endregion
                var isG = true;//分组相同的校验并不需要中断【不把当前行加入result，继续往表体写入即可了】
                // Comparison is only with the last bill added. If the previous row failed to
                // parse, the comparison is made against that error-only bill.
                if (i > 0 && ExcelDataConvert.ModelEqualModel(indexModel, result[result.Count - 1]))
                {
                    dataCount++;
                    detailnum++;
                    // An error on a merged row is copied to the bill only if the bill has no error
                    // yet, so the first error is kept.
                    if (String.IsNullOrEmpty(result[result.Count - 1].ErrMsg) && !String.IsNullOrEmpty(indexModel.ErrMsg))
                    {
                        //内容有变换错误 导致取数据异常
                        result[result.Count - 1].ErrMsg = indexModel.ErrMsg;
                        result[result.Count - 1].ErrNum = dataCount - 1;
                    }
                    // From here on, body and account lines are added to the existing bill, and isG
                    // stops it from being added again.
                    indexModel = result[result.Count - 1];
                    isG = false;
                }
                else
                {
                    // A new bill restarts the row counters, so its first row has DetailNum 1.
                    dataCount = 0;
                    detailnum = 1;
                    indexModel.ErrNum = 0;
                }
                // Counts the rows in the current bill; for example, the third merged row sets
                // DetailNum to 3.
                indexModel.DetailNum = detailnum;
                // Each row can contribute one account line, and only when it has an account name.
                if (!string.IsNullOrEmpty(accountModel.AFullName))
                {
                    indexModel.MultATypeList.Add(accountModel);
                }

                // A body line needs both an item and an amount. A row with neither adds no body
                // line; a row with only one gives the bill an error pointing at this row.
                if (billModel.NTotal != null && billModel.AtemInfo != "")
                {
                    indexModel.list.Add(billModel);
                }
                else if (billModel.NTotal == null && string.IsNullOrEmpty(billModel.AtemInfo)) //可明细行整体为空，也可以单单只加入账户信息。
                {
                }
                else if (string.IsNullOrEmpty(billModel.AtemInfo))
                {
                    // Both required-field errors replace any earlier ErrMsg. ErrNum is the
                    // zero-based row within the bill.
                    indexModel.ErrMsg = "费用项目信息列为必填项，不能为空!";
                    indexModel.ErrNum = detailnum - 1;
                }
                else
                {
                    indexModel.ErrMsg = "原币金额列为必填项，不能为空!";
                    indexModel.ErrNum = detailnum - 1;
                }

                //分组相同的校验并不需要中断
                if (isG)
                {
                    // Only the first row of a bill adds it to result; merged rows have already
                    // updated it through the shared reference.
                    result.Add(indexModel);
                }
            }
            return result;
        }
        #endregion

        #region 业务核心处理


        /// <summary>
        /// 这个函数 用来排除每行表头或全填或全不填
        /// </summary>
        /// <param name="t"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            //在一个通用方法，对数据和字段进行处理
            UpdateData(t);
            // Columns 0–5 are header cells and 6–41 are body cells, so the table needs at least 42
            // columns plus ErrMsg and BtypeInfo. noten starts at -1 (undecided). It becomes 0 when
            // the first header cell is empty, which means the row copies the header from the row
            // above. It becomes 1 when the first header cell is filled.
            for (int i = 0; i < t.Rows.Count; i++)
            {
                var noten = -1;
                for (int j = 0; j < 6; j++) //表头数据
                {
                    if (String.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        var columnName = columns[j].Caption;
                        var dataField = columns[j].DataField;
                        // When third-party pay is off, UpdateData has just blanked BtypeInfo, so
                        // an empty BtypeInfo cell is not counted as empty.
                        if (!UserConfigSetting.UsedThirdPartyPay && dataField.Equals("BtypeInfo")) continue;
                        // Row 0 has nothing to copy from, and a row whose previous row has an
                        // error must not inherit from it.
                        if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))//第一行表头为空，或上一行有错误时不能复制
                        {
                            t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行整单导入{0}不能为空", columnName) : "上一行数据不完整不能复制";
                            break;
                        }
                        else if (j == 0)//脚本语言复制数据，仔细想还真有可能导致单元格都不同步的问题（比如你把2,3,5列复制到了第2行）
                        {
                            // An empty first header cell means the row copies from the row above,
                            // but only if the other header cells are also empty.
                            noten = 0;
                        }
                        else
                        {
                            // The first header cell is filled but a later one is empty, so the
                            // header is partly filled.
                            if (noten == 1)
                            {
                                t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                                break;
                            }
                        }
                    }
                    else //headNum != 0
                    {
                        // In copy mode a filled header cell is an error. noten returns to -1 so
                        // the row is not copied.
                        if (noten == 0)
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            noten = -1;
                            break;
                        }
                        else if (noten == -1)
                        {
                            noten = 1;
                        }
                    }
                }
                // noten stays 0 only when i > 0 and the previous row has no error, so reading
                // Rows[i - 1] is in range. The copy runs whether or not the body check sets
                // ErrMsg. For example, a second row with cells 0–5 empty takes all 42 values of
                // the first row, so GetDataFromTable merges it into the same bill.
                if (noten == 0) //表体数据 >=6
                {
                    for (int m = 6; m < 42; m++)
                    {
                        if (!String.IsNullOrEmpty(t.Rows[i][m].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    //上一行未报错，且当前行非第一行【赋值前一行数据到当前行】
                    for (int m = 0; m < 42; m++)
                    {
                        t.Rows[i][m] = t.Rows[i - 1][m];
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Blanks the BtypeInfo column in every row when third-party pay is off; the setting is
        /// read again for each row.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow dr in t.Rows)
            {
                if (!UserConfigSetting.UsedThirdPartyPay)
                {
                    dr["BtypeInfo"] = "";
                }
            }
        }
        #endregion


    }
}
