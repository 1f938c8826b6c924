/*
 * Imports whole "other" bills from an Excel sheet in two phases. LoadVerify works on the raw
 * DataTable: CopyDataTable blanks fields that are switched off in settings and fills empty header
 * cells from the row above, then CheckUserDefine flags missing required custom fields and blanks
 * custom columns that have no displayed config entry, and the rows become hash objects.
 * SaveExcelData groups consecutive rows with matching headers into documents, resolves each header
 * through GP_WholeOtherBillCheck and each line through GP_SingleOtherCheck, then hands every
 * group, failed or not, to the whole-bill import manager. The database context lives in the
 * inherited IDbContext property, so CheckIndexInfo and CheckBillInfo rely on SaveExcelData having
 * created it first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.WholeBill
{
    public class WholeBillImportOther : BaseExcelTransfer, IExcelTransfer
    {
        int infomodel;
        bool isPtypeUserCode;
        bool isPtypeEntrycode;

        private int billmodel { get; set; }

        /// <summary>
        /// Resolved once from the container in the constructor.
        /// </summary>
        private ICreateMapper mapper { get; set; }
        /// <summary>
        /// Handed to every ProcProcess that CheckBillInfo creates, so its bill type and code flags
        /// drive line processing.
        /// </summary>
        public ConfigInfo configInfo { get; set; }
        /// <summary>
        /// Replaced at the start of each CheckBillInfo call, so it holds the processor of the last
        /// document checked.
        /// </summary>
        public ProcProcess proc { get; set; }

        public void test() { 

        }

       /// <summary>
       /// The one billmodel integer is cast to ExcelType here and later to WholeBillType and
       /// BillType, so it selects the type in each of these enums.
       /// </summary>
       public WholeBillImportOther(string connectionString,int billmodel, int infomodel, bool isPtypeUserCode, bool isPtypeEntrycode, string configModule="-1")
            : base(connectionString,configModule)
        {
           configInfo = new ConfigInfo();
           configInfo.billtype = (ExcelType)billmodel;
           configInfo.Bybtypemulticode = isPtypeUserCode;
           configInfo.Bybtypeentrycode = isPtypeEntrycode;
           this.infomodel = infomodel;
           this.isPtypeUserCode = isPtypeUserCode;
           this.isPtypeEntrycode = isPtypeEntrycode;
           this.billmodel = billmodel;
           mapper = Manger.Resolve<ICreateMapper>();
        }

        public void AfterLoad()
        {
        }
        /// <summary>
        /// CopyDataTable changes the table in place and returns it, and it runs first so that the
        /// later checks see continuation rows with their inherited header values.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            //复制数据行,除去比较大小以外其他检查都做在这里，对于自定义列只能做数据为空，不能做数据重复
            DataTable excelData2 = CopyDataTable(excelData,columns);
            CheckUserDefine(excelData2, columns);
            excelData2 = DataPreCheckWhole(excelData2, columns);
            return ExcelDataConvert.DataTabelToList(excelData2);
        }
        
        /// <summary>
        /// 自定义字段基础信息
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            #region
            //表头
            var userdefineinfo = new List<UserDefineColumn>();
            //表体
            var userdefineinfobill = new List<UserDefineColumn>();
            // The new context is also assigned to the inherited IDbContext property, and the using
            // block disposes it when these checks end; SaveExcelData creates a fresh one.
            using (IDbContext ctx = IDbContext = DbContextFacotry.Create())
            {
                // //取出自定义列数据并赋值
                String sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                // One parameter set serves both queries, which differ only in DetailPart: 0
                // selects header custom columns, 1 selects detail custom columns.
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billType", billmodel);
                userdefineinfo = ctx.Query<UserDefineColumn>(sql, parameters).ToList();
                String sqlDetail = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                userdefineinfobill = ctx.Query<UserDefineColumn>(sqlDetail, parameters).ToList();

                #region
                // Each failed check assigns ErrMsg rather than appending to it, so when several
                // required fields of a row are empty only the last one found is reported.
                foreach (DataRow dr in excelData.Rows)
                {
                    #region
                    foreach (UserDefineColumn index in userdefineinfo.Where(t => (t.IsMustInput) && t.IsDisplay))
                    {
                        // Header custom columns are matched to sheet columns by caption equal to
                        // the configured default name.
                        var col = columns.Find(t => t.Caption == index.ColumnName);
                        if (string.IsNullOrEmpty(dr[col.DataField].ToString()))
                        {
                            dr["ErrMsg"] = "表头自定义：" + col.Caption + "为必填项!";
                        }
                    }
                    foreach (UserDefineColumn bill in userdefineinfobill.Where(t => (t.IsMustInput) && t.IsDisplay))
                    {
                        // Detail custom columns carry the prefix 表体 in their sheet caption, so the
                        // configured name is prefixed before matching.
                        var col = columns.Find(t => t.Caption == "表体" + bill.ColumnName);

                        if (string.IsNullOrEmpty(dr[col.DataField].ToString()))
                        {
                            dr["ErrMsg"] = "表体自定义：" + col.Caption + "为必填项!";
                        }
                    }
                    // A custom column with no displayed header or detail config entry is blanked
                    // on every row, so values typed into it are dropped.
                    foreach (var col in columns.Where(t => t.IsUserDefine))
                    {
                        var union = userdefineinfo.Where(t => t.IsDisplay);
                        var unionbody = userdefineinfobill.Where(t => t.IsDisplay);
                        if (union.FirstOrDefault(t => t.ColumnName == col.Caption) == null
                            && unionbody.FirstOrDefault(t => ("表体" + t.ColumnName) == col.Caption) == null)
                        {
                            // Decimal columns get DBNull because an empty string cannot be stored
                            // in a decimal DataColumn.
                            if (col.DataType == "System.Decimal")
                            {
                                dr[col.DataField] = DBNull.Value;
                            }
                            else
                            {
                                dr[col.DataField] = "";
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<Web.Core.Import.Model.ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // Rows are grouped into documents before anything touches the database.
            List<WholeIndexModelOther> list = GetDataFromTable(excelData);
            List < ResultData > resultList = null;
            try
            {
                // This context is shared by CheckIndexInfo, CheckBillInfo and the import manager,
                // and the finally block closes it whether or not saving succeeds.
                IDbContext = DbContextFacotry.Create();
                foreach (var group in list)
                {
                    // Groups that already failed while mapping skip the lookups below but are
                    // still passed to Save.
                    if (string.IsNullOrEmpty(group.ErrMsg))
                    {
                        CheckIndexInfo(group);
                        // DetailNum is reset to the actual number of lines once the header check
                        // has run.
                        group.DetailNum = group.list.Count;
                        // Lines are checked only after the header resolved, since CheckBillInfo
                        // sends the header's DealBID with every line.
                        if (string.IsNullOrEmpty(group.ErrMsg))
                        {
                            CheckBillInfo(group);
                        }
                    }
                }
                IWholeBillImportManager wholeBillImportManager = Manger.Resolve<IWholeBillImportManager>();
                WholeBillType billtype = (WholeBillType)billmodel;
                // InstallName is the name of the WholeBillType member for billmodel, and the
                // manager is handed the same context the checks used.
                wholeBillImportManager.Initialize(
                    new WholeBillImportManagerConfiguration()
                    {
                        ConnectionString = connectionString,
                         OperatorID =SessionManager.EID,
                        InstallName = billtype.ToString(),
                        RandomID = "",
                        dbContext = IDbContext
                    });
 
                resultList = wholeBillImportManager.Save(list, null);
                // RowID comes from each result's position in the returned list, starting at 0, not
                // from the sheet row.
                int BillIndex = 0;
                resultList.ForEach(t =>
                {
                    t.RowID = BillIndex;
                    BillIndex++;
                });
            }
            catch (Exception e)
            {
                // The exception is logged at Info level and then rethrown, so callers still see
                // the failure.
                FrameWorks.IocInstance.Log.Info("test:" + e.Message);
                throw e;
            }
            finally
            {
                IDbContext.Close();
                IDbContext.Dispose();
            }
            return resultList;
        }

        /// <summary>
        /// 校验单据数据表头
        /// </summary>
        /// <param name="group"></param>
        public void CheckIndexInfo(WholeIndexModelOther group)
        {
            //检查表头
            SqlDbParameters sqlParams = new SqlDbParameters();

            // Header references go in as the text read from the sheet; the procedure resolves them
            // and returns ids through the output parameters added below.
            sqlParams.Add("@BtypeInfo", group.BtypeInfo);
            sqlParams.Add("@EtypeInfo", group.EtypeInfo);
            sqlParams.Add("@DtypeInfo", group.DtypeInfo);
            sqlParams.Add("@KtypeInfo", group.KtypeInfo);
            sqlParams.Add("@BillDIYFullname_Ud26", group.BillDIYFullname_Ud26);
            sqlParams.Add("@BillDIYFullname_Ud27", group.BillDIYFullname_Ud27);
            sqlParams.Add("@BillDIYFullname_Ud28", group.BillDIYFullname_Ud28);
            sqlParams.Add("@BillDIYFullname_Ud29", group.BillDIYFullname_Ud29);
            sqlParams.Add("@BillDIYFullname_Ud30", group.BillDIYFullname_Ud30);
            sqlParams.Add("@InfoModel", infomodel);
            sqlParams.Add("@BillType", billmodel);
            sqlParams.Add("@DealBtypeInfo", group.DealBtypeInfo);
            // The procedure's @OtherTypeInfo input is fed from OthderInoutInfo, and its
            // @OtherTypeId output is stored in OtherInOutType.
            sqlParams.Add("@OtherTypeInfo", group.OthderInoutInfo);
            // A non-empty @ErrMsg from the procedure marks the whole document as failed.
            sqlParams.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);
            sqlParams.Add("@DealBID", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@BID", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@DID", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@EID", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@KID", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@OtherTypeId", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@BillDIY_Ud26", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@BillDIY_Ud27", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@BillDIY_Ud28", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@BillDIY_Ud29", 0, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@BillDIY_Ud30", 0, DbType.Int32, ParameterDirection.Output);

            //执行存储过程
            IDbContext.Execute("GP_WholeOtherBillCheck", sqlParams, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);

            // Ids are copied only when no error came back, so a failed header keeps whatever ids
            // the model already held.
            group.ErrMsg = sqlParams.Get<string>("@ErrMsg");
            if (string.IsNullOrEmpty(group.ErrMsg))
            {
                group.DealBID = sqlParams.Get<int?>("@DealBID");
                int? BID = sqlParams.Get<int?>("@BID");
                // BID is stored as a plain int: a null output becomes 0 through Convert.ToInt32.
                group.BID = Convert.ToInt32(BID);
                group.EID = sqlParams.Get<int?>("@EID");
                group.DID = sqlParams.Get<int?>("@DID");
                group.KID = sqlParams.Get<int?>("@KID");

                group.OtherInOutType = sqlParams.Get<int?>("@OtherTypeId");
                group.BillDIY_Ud26 = sqlParams.Get<int?>("@BillDIY_Ud26");
                group.BillDIY_Ud27 = sqlParams.Get<int?>("@BillDIY_Ud27");
                group.BillDIY_Ud28 = sqlParams.Get<int?>("@BillDIY_Ud28");
                group.BillDIY_Ud29 = sqlParams.Get<int?>("@BillDIY_Ud29");
                group.BillDIY_Ud30 = sqlParams.Get<int?>("@BillDIY_Ud30");
            }
        }
        /// <summary>
        /// 校验单据数据表体
        /// </summary>
        /// <param name="group"></param>
        public void CheckBillInfo(WholeIndexModelOther group)
        {
            // A fresh ProcProcess per document binds the current context and configInfo for the
            // per-line processing and the final CheckBillSerio call.
            proc = new ProcProcess(IDbContext, configInfo);
            //检查表体
            string message;
            // The loop stops at the first failing line: every error branch sets ErrMsg and ErrNum
            // on the group and returns, leaving later lines unchecked. ErrNum is the 0-based i
            // while the message shows i + 1, so a failure on the third line gives ErrNum 2 and
            // 第3行.
            for (var i = 0; i < group.list.Count(); i++)
            {
                WholeBillModelOther index = group.list[i];
                
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@BillType", billmodel);
                // A line uses the header's KtypeInfo when GetIsMulStock is false for this bill
                // type or its own cell is blank, and the value is written back to the line model.
                if (!MulStockSetting.GetIsMulStock((BillType)billmodel) || string.IsNullOrEmpty(index.KtypeInfo))
                {
                    index.KtypeInfo = group.KtypeInfo;
                }
                sqlParams.Add("@KtypeInfo", index.KtypeInfo);
                sqlParams.Add("@CargoInfo", index.CargoInfo);
                sqlParams.Add("@CagoModel", UserConfigSetting.mngcargospace);
                sqlParams.Add("@PtypeInfo", index.PtypeInfo);
                sqlParams.Add("@ItemInfo", index.ItemInfo);
                sqlParams.Add("@UnitInfo", index.UnitInfo);
                sqlParams.Add("@InfoModel", infomodel);
                sqlParams.Add("@isPtypeUserCode", this.isPtypeUserCode);
                sqlParams.Add("@isPtypeEntrycode", this.isPtypeEntrycode);
                // @BID receives the header's DealBID, not its BID.
                sqlParams.Add("@BID", group.DealBID);
                sqlParams.Add("@BillDIYFullname_Ud26", index.BillDIYFullname_Ud26);
                sqlParams.Add("@BillDIYFullname_Ud27", index.BillDIYFullname_Ud27);
                sqlParams.Add("@BillDIYFullname_Ud28", index.BillDIYFullname_Ud28);
                sqlParams.Add("@BillDIYFullname_Ud29", index.BillDIYFullname_Ud29);
                sqlParams.Add("@BillDIYFullname_Ud30", index.BillDIYFullname_Ud30);

                sqlParams.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);
                sqlParams.Add("@BillDIY_Ud26", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@BillDIY_Ud27", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@BillDIY_Ud28", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@BillDIY_Ud29", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@BillDIY_Ud30", 0, DbType.Int32, ParameterDirection.Output);

                sqlParams.Add("@PID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@KID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@CargoID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@ItemID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@ItemTypeID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@MUID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@IsBaseUnitID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@FloatUID", 0, DbType.Int32, ParameterDirection.Output);
                // The rate outputs are declared with precision 28 and scale 8 so their fractional
                // part survives the output round trip.
                sqlParams.Add("@MUnitRate", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);
                sqlParams.Add("@FloatUnitRate", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);
                sqlParams.Add("@UID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@PBUsercodeID", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@IsService", false, DbType.Boolean, ParameterDirection.Output);
                sqlParams.Add("@CostMethod", 0, DbType.Int32, ParameterDirection.Output);

                IDbContext.Execute("GP_SingleOtherCheck", sqlParams, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);

                //执行回存储过程
                index.ErrMsg = sqlParams.Get<string>("@ErrMsg");
                if (string.IsNullOrEmpty(index.ErrMsg))
                {
                    // Custom-field ids come back as int and are stored as decimal?; null stays
                    // null and, for example, 5 becomes 5m.
                    index.BillDIY_Ud26 = sqlParams.Get<int?>("@BillDIY_Ud26") == null ? default(decimal?) : (decimal)sqlParams.Get<int?>("@BillDIY_Ud26");
                    index.BillDIY_Ud27 = sqlParams.Get<int?>("@BillDIY_Ud27") == null ? default(decimal?) : (decimal)sqlParams.Get<int?>("@BillDIY_Ud27");
                    index.BillDIY_Ud28 = sqlParams.Get<int?>("@BillDIY_Ud28") == null ? default(decimal?) : (decimal)sqlParams.Get<int?>("@BillDIY_Ud28");
                    index.BillDIY_Ud29 = sqlParams.Get<int?>("@BillDIY_Ud29") == null ? default(decimal?) : (decimal)sqlParams.Get<int?>("@BillDIY_Ud29");
                    index.BillDIY_Ud30 = sqlParams.Get<int?>("@BillDIY_Ud30") == null ? default(decimal?) : (decimal)sqlParams.Get<int?>("@BillDIY_Ud30");
                    index.PID = sqlParams.Get<int?>("@PID");
                    index.KID = sqlParams.Get<int?>("@KID");
                    index.CargoID = sqlParams.Get<int?>("@CargoID");
                    index.ItemID = sqlParams.Get<int?>("@ItemID");
                    index.MUID = sqlParams.Get<int?>("@MUID");
                    index.IsBaseUnitID = sqlParams.Get<int?>("@IsBaseUnitID");
                    index.FloatUID = sqlParams.Get<int?>("@FloatUID");
                    index.MUnitRate = sqlParams.Get<decimal?>("@MUnitRate");
                    index.FloatUnitRate = sqlParams.Get<decimal?>("@FloatUnitRate");
                    index.UID = sqlParams.Get<int?>("@UID");
                    index.PBUsercodeID = sqlParams.Get<int?>("@PBUsercodeID");
                    // IsService, CostMethod and ItemTypeID are read as non-nullable types, unlike
                    // the ids above.
                    index.IsService = sqlParams.Get<bool>("@IsService");
                    index.CostingMethod = sqlParams.Get<int>("@CostMethod");
                    index.ItemTypeID = sqlParams.Get<int>("@ItemTypeID");

                    // Service items are rejected before SerialProcess, so such lines never reach
                    // it.
                    if (index.IsService == true)
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体商品是服务商品,不支持服务商品导入", i + 1);
                        group.ErrNum = i;
                        return;
                    }
                    // An empty or null message means success; anything else fails the document
                    // with the line number prefixed.
                    message = proc.SerialProcess<WholeBillModelOther>(index);
                    if (!string.IsNullOrEmpty(message))
                    {
                        group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：", i + 1) + message;
                        group.ErrNum = i;
                        return;
                    }
                    // Only when billmodel is 202 are GoodsNumDetail and GetReferCostPrice run on
                    // each accepted line.
                    if (billmodel == 202)
                    {
                        proc.GoodsNumDetail(index);
                        proc.GetReferCostPrice(index);
                    }
                }
                else
                {
                    group.ErrMsg = string.Format("明细表中第{0}行表体信息错误：", i + 1) + index.ErrMsg;
                    group.ErrNum = i;
                    return;
                }
            }
            //自定义字段重复校验
            message = proc.CheckBillSerio<WholeBillModelOther>(group.list);
            // Runs once over all lines after each passed on its own; its error sets ErrMsg but
            // leaves ErrNum as it was.
            if (!string.IsNullOrEmpty(message))
            {
                group.ErrMsg =message;
                return;
            }
      
        }

        /// <summary>
        /// table转换为list
        /// </summary>
        /// <param name="excellist"></param>
        /// <returns></returns>
        public List<WholeIndexModelOther> GetDataFromTable(List<IHashObject> excellist)
        {
            // Consecutive rows whose header ModelEqualModel finds equal to the last document's
            // header become one document with several lines; otherwise a row starts a new
            // document. Rows A, A, B give document A with two lines and DetailNum 2, then B with
            // one line and DetailNum 1; A, B, A gives three documents.
            List<WholeIndexModelOther> list = new List<WholeIndexModelOther>();
            WholeIndexModelOther index = new WholeIndexModelOther();
            WholeBillModelOther bill = new WholeBillModelOther();
            int rowCount = 0;
            int detailnum = 1;
            for (int i = 0; i < excellist.Count; i++)
            {
                try
                {
                    // Each sheet row yields both a header model and a line model.
                    index = ExcelDataConvert.HashObjectToModel<WholeIndexModelOther>(excellist[i]);
                    index.list = new List<WholeBillModelOther>();
                    bill = ExcelDataConvert.HashObjectToModel<WholeBillModelOther>(excellist[i], true);
                }
                catch (Exception e)
                {
                    // A row that fails to map becomes its own error-only document with no lines,
                    // counted as its one sheet row so Verify reports the error on it.
                    // The next row can never merge into it because that row starts a new group.
                    var errIndex = new WholeIndexModelOther() { ErrMsg = e.Message, DetailNum = 1 };
                    list.Add(errIndex);
                    continue;
                }
                int same = 0;
                // Rows are compared only with the last document, and every earlier row has added
                // one, so list is never empty when i > 0.
                if (i > 0 && ExcelDataConvert.ModelEqualModel(index, list[list.Count - 1]))
                {
                    rowCount++;
                    detailnum++;
                    // Only the first error inside a document is kept: a later row's error is
                    // copied up only while the document has none. ErrNum becomes detailnum - 1,
                    // the row's 0-based position in the document, so an error on the second row
                    // gives 1.
                    if (string.IsNullOrEmpty(list[list.Count - 1].ErrMsg) && !string.IsNullOrEmpty(index.ErrMsg))
                    {
                        list[list.Count - 1].ErrMsg = index.ErrMsg;
                        list[list.Count - 1].ErrNum = detailnum - 1;
                    }
                     // From here the line joins the existing document and the freshly mapped
                     // header is discarded.
                     index =list[list.Count - 1];
                    same = 1;
                }
                else
                {
                    rowCount = 0;
                    detailnum = 1;
                    // A new document starts with ErrNum 0 and counters reset to one line.
                    index.ErrNum = 0;
                }
                index.DetailNum = detailnum;
                index.list.Add(bill);
                if (same == 0)
                {
                    list.Add(index);

                }
            }
            return list;
        }

        /// <summary>
        /// A row whose first eight cells are all empty is a continuation row and receives columns 0
        /// to 40 from the row above. The table needs at least 41 columns, and columns must list the
        /// first eight in table order, since columns[j] supplies the caption and field for table
        /// column j.
        /// </summary>
        public DataTable CopyDataTable(DataTable t,List<Column> columns)
        {
            // Settings are applied first, so a field switched off is already blank when the cells
            // are checked.
            UpdateData(t);
            for (int i = 0; i < t.Rows.Count; i++)
            {
                // iStatus is -1 before any cell counts, 0 once the first cell is empty (a
                // continuation row), 1 once the first cell is filled (a full header); a row must
                // keep one state across all eight cells.
                int iStatus = -1;
                for (int j = 0; j < 8; j++)
                {
                    if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        var caption = columns[j].Caption;
                        var bindfield = columns[j].DataField;
                        // BtypeInfo may have just been cleared by UpdateData, and empty BtypeInfo
                        // or DealBtypeInfo cells are skipped without changing the state.
                        if (bindfield.Equals("BtypeInfo") || bindfield.Equals("DealBtypeInfo"))
                        {
                            continue;
                        }
                        // Row 0 has nothing to copy from, and a row below a failed row must not
                        // copy its data, so any empty header cell is an error there.
                        if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                        {
                            t.Rows[i]["ErrMsg"] = i == 0 ? $"第一行整单导入{caption}不能为空" : "上一行数据不完整不能复制";
                            break;
                        }
                        else
                        {
                            if (j == 0)
                            {
                                // An empty first cell marks a continuation row; continue skips the
                                // state update below.
                                iStatus = 0;
                                continue;
                            }
                            else if (iStatus != 1)
                            {
                                continue;
                            }
                            else
                            {
                                // An empty cell after a filled first cell means a half-filled
                                // header.
                                t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                                break;
                            }
                        }
                    }
                    // Reached only for non-empty cells: a filled cell in a continuation row is the
                    // opposite mismatch, and resetting to -1 stops the copy below.
                    if (iStatus == 0)
                    {
                        t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                        iStatus = -1;
                        break;
                    }
                    else if (iStatus == -1)
                    {
                        // The first non-empty cell fixes the row as a full header.
                        iStatus = 1;
                    }
                }

                // State 0 survives only when all eight cells were empty. Columns 8 to 40 must then
                // be empty too; a value there sets the error, but the copy below still runs and
                // overwrites it.
                if (iStatus == 0)
                {
                    for (int j = 8; j < 41; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }

                    // Rows run top-down, so row i - 1 is already filled and a run of continuation
                    // rows all inherit the last full header: with row 0 full and rows 1 and 2
                    // empty, both get row 0's values.
                    for (int j = 0; j < 41; j++)
                    {
                        t.Rows[i][j] = t.Rows[i - 1][j];
                    }
                }
            }
            return t;
        }

        //根据配置处理数据
        public void  UpdateData(DataTable t)
        {
            // Each field switched off in the user settings is blanked on every row; the named
            // columns must exist in the table.
            foreach (DataRow item in t.Rows)
            {
                if (!UserConfigSetting.UsedThirdPartyPay)
                {
                    item["BtypeInfo"] = "";
                }

                if (!UserConfigSetting.IsFreeItem)
                {
                    item["ItemInfo"] = "";
                }
                if (!UserConfigSetting.IfUseProduceDate)
                {
                    item["ProduceDate"] = "";
                }

                if (!UserConfigSetting.IfUseValidDate)
                {
                    item["ValidDate"] = "";
                }

                if (!UserConfigSetting.IfUseGoodsNumber)
                {
                    item["GoodsNumber"] = "";
                }

                // For billmodel 300, BoomType is also blanked when ProdcutClassify is the string
                // "0".
                if (billmodel == 300 && SysDataSetting.ProdcutClassify == "0")
                {
                    item["BoomType"] = "";
                }
            }
        }
    }
}
