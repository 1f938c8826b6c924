/*
 * Imports a whole-bill Excel sheet in which each sheet row holds a full bill header and one body
 * line, and turns those rows into saved bills. LoadVerify copies blank header rows from the row
 * above and checks required user-defined fields. It clears user-defined fields that are not
 * displayed, then converts the table into hash rows. SaveExcelData groups adjacent rows with equal
 * headers into bills and runs a stored-procedure check on each bill. It resolves body codes or
 * names into IDs, computes base totals, and passes every bill, including the failed ones, to the
 * bill import manager. Errors are carried as ErrMsg on the row or bill, so one bad row never stops
 * the others, and ManageBillList depends on the IDbContext that SaveExcelData opens around it.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.Models;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.WholeBill
{
    /// <summary>
    /// Excel transfer for whole bills: the base class supplies the context factory, the shared
    /// IDbContext and DataPreCheckWhole.
    /// </summary>
    public class WholeBillImportGather : BaseExcelTransfer, IExcelTransfer
    {

        /// <summary>
        /// Supplies the bill type, the InfoModel match mode (0 matches by code, anything else by
        /// full name) and the connection string used by the manager.
        /// </summary>
        public WholeBillImportParam importparam { get; set; }

        /// <summary>
        /// Resolved from the container in the constructor; SaveExcelData passes a map configuration
        /// inline on each call.
        /// </summary>
        ICreateMapper mapper { get; set; }

        /// <summary>
        /// configModule defaults to "-1" and is handed to the base class together with the import's
        /// connection string.
        /// </summary>
        public WholeBillImportGather(WholeBillImportParam param, string configModule = "-1") : base(param.Connection, configModule)
        {
            importparam = param;
            mapper = Manger.Resolve<ICreateMapper>();
        }

        public void AfterLoad()
        {

        }
        /// <summary>
        /// The order is required: CopyDataTable first fills blank header cells from the row above,
        /// so the later checks see the copied values and not blanks.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            //无效行检测
            DataTable dt = CopyDataTable(excelData, columns);
            CheckUserDefine(dt, columns);

            //DataTabelToList
            dt = DataPreCheckWhole(dt, columns);

            return ExcelDataConvert.DataTabelToList(dt);

        }
        //自定义检测
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            // Header definitions (DetailPart=0) and body definitions (DetailPart=1) for this bill
            // type are kept apart because body captions carry a prefix.
            List<UserDefineColumn> UserDefineColumns = new List<UserDefineColumn>();
            List<UserDefineColumn> UserDefineColumns2 = new List<UserDefineColumn>();
            // The new context is also stored in base.IDbContext and is disposed when this block
            // ends, so SaveExcelData creates its own context later.
            using (var conn = base.IDbContext = base.DbContextFacotry.Create())
            {
                var sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";

                var param = new SqlDbParameters();
                // The same parameter set serves both queries, since they differ only in the
                // DetailPart filter.
                param.Add("@billType", importparam.BillType);

                UserDefineColumns = conn.Query<UserDefineColumn>(sql, param).ToList();

                sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                UserDefineColumns2 = conn.Query<UserDefineColumn>(sql, param).ToList();

            }

            // Each failing check overwrites ErrMsg, so when a row misses several required fields
            // only the last one found is reported.
            foreach (DataRow dr in excelData.Rows)
            {
                foreach (var index in UserDefineColumns.Where(t => t.IsMustInput && t.IsDisplay))
                {
                    // A header definition is tied to its sheet column by matching the column
                    // caption to the definition's DefaultName.
                    var col = columns.Find(t => t.Caption == index.ColumnName);
                    if (string.IsNullOrEmpty(dr[col.DataField].ToString()))
                    {
                        dr["ErrMsg"] = $"表头自定义：{col.Caption}为必填项!";
                    }
                }
                foreach (var bill in UserDefineColumns2.Where(t => t.IsMustInput && t.IsDisplay))
                {
                    // Body columns are captioned with the 表体 prefix in front of the definition
                    // name, so the prefix is added before the match.
                    var col = columns.Find(t => t.Caption == "表体" + bill.ColumnName);
                    if (string.IsNullOrEmpty(dr[col.DataField].ToString()))
                    {
                        dr["ErrMsg"] = $"表体自定义：{col.Caption}为必填项!";
                    }
                }

                // User-defined columns with no displayed definition have their values cleared, so
                // hidden fields never carry imported data forward.
                foreach (var col in columns.Where(t => t.IsUserDefine))
                {

                    var shownHeaderDefines = UserDefineColumns.Where(t => t.IsDisplay);
                    var shownBodyDefines = UserDefineColumns2.Where(t => t.IsDisplay);
                    // A column is kept only when neither a displayed header definition nor a
                    // displayed body definition (with the prefix) matches its caption fails to
                    // appear; otherwise it is cleared.
                    if (shownHeaderDefines.FirstOrDefault(t => t.ColumnName == col.Caption) == null && shownBodyDefines.FirstOrDefault(t => "表体" + t.ColumnName == col.Caption) == null)
                    {
                        // A decimal column cannot take an empty string, so it gets DBNull instead.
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
            }
        }

        //data save

        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // Turns the flat rows into bills, each with its list of body lines; rows that failed
            // earlier become bills that carry only ErrMsg.
            List<WholeIndexModelGather> modelList = GetDataFromTable(excelData);
            var result = new List<ResultData>();

            List<WholeIndexModelGather> wiList = new List<WholeIndexModelGather>();
            try
            {
                // One context serves the procedure calls, the lookups in ManageBillList and the
                // manager's save, and it is closed in the finally block.
                base.IDbContext = base.DbContextFacotry.Create();
                for (int i = 0; i < modelList.Count; i++)
                {
                    var item = modelList[i];
                    // Bills that already carry an error skip the procedure and the lookups, and
                    // are passed on as error-only entries.
                    if (string.IsNullOrEmpty(item.ErrMsg))
                    {

                        // The map configuration is built from the target type's attributes on each
                        // call.
                        var ProcParam = mapper.Map<ProcParamInModel>(item, cfg =>
                        {
                            cfg.CreateAutoAttributeMaps(typeof(ProcParamInModel));
                        });
                        ProcParam.BillType = (BillType)importparam.BillType;
                        ProcParam.InfoModel = importparam.InfoModel;

                        //单据号存储过程验证
                        var procout = new ProcParamOutModel ();
                        var proc = new ProcProcess(IDbContext, null);
                        // The procedure fills procout; a non-empty ErrMsg there rejects the whole
                        // bill.
                        proc.ExceProc(ProcParam, procout, "GP_WholeBillCheck");

                        if (!string.IsNullOrEmpty(procout.ErrMsg))
                        {
                            // Only DetailNum, ErrNum and the procedure's message are kept, so the
                            // manager gets the row count and position but no body lines.
                            var m = new WholeIndexModelGather { DetailNum = item.DetailNum, ErrNum = item.ErrNum, ErrMsg = procout.ErrMsg };
                            wiList.Add(m);
                        }
                        else
                        {
                            // Copies the procedure's output fields onto the bill before its body
                            // lines are resolved.
                            mapper.Map(procout, item, cfg =>
                            {
                                cfg.CreateMap<ProcParamOutModel, WholeIndexModelGather>();
                                ;
                            });
                            // ManageBillList may set ErrMsg and ErrNum on the bill instead of
                            // throwing, and the bill is still added with its lines.
                            ManageBillList(item.list, item);
                            wiList.Add(item);
                        }
                    }
                    else
                    {
                        var m = new WholeIndexModelGather { DetailNum = item.DetailNum, ErrNum = item.ErrNum, ErrMsg = item.ErrMsg };
                        wiList.Add(m);
                    }
                }

                // The manager is given the same IDbContext, so its save runs on the context this
                // method opened and later closes.
                var billmanager = Manger.Resolve<IWholeBillImportManager>();
                var billType = (WholeBillType)importparam.BillType;
                billmanager.Initialize(new WholeBillImportManagerConfiguration
                {
                    ConnectionString = importparam.Connection,
                    OperatorID = SessionManager.EID,
                    InstallName = billType.ToString(),
                    RandomID = "",
                    dbContext = IDbContext
                });
                // The result list is indexed only after Save, because RowID is set from the order
                // of the returned results.
                result = billmanager.Save(wiList);

                // RowID is a zero-based counter in result order, so three results get 0, 1 and 2.
                int BillIndex = 0;
                result.ForEach(t =>
                {
                    t.RowID = BillIndex;
                    BillIndex++;
                });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the context opened above is always released.
                IDbContext.Close();
                IDbContext.Dispose();
            }
            return result;

        }

        /// <summary>
        /// 处理表体行业务
        /// </summary>
        /// <param name="list">表体列表</param>
        /// <param name="group">表头</param>
        public void ManageBillList(List<WholeBillModelGather> list, WholeIndexModelGather group)
        {

            // Compared with the bill's Rate: a rate equal to 1 means the amount is copied to Total
            // without conversion.
            int calcType = 1;
            var pa = new SqlDbParameters();
            pa.Add("@sid", UserInfoSetting.SID);

            // Ordering by Period ascending and taking the top row gives the start date of the
            // earliest period for this SID.
            var BeginDate = IDbContext.QueryFirstOrDefault<DateTime?>(@"select top 1 StartDate  FROM Sys_MonthProc a where SID=@sid

    ORDER BY a.Period ", pa);

            var thisDate = group.BillDate.ConverterDate(DateTime.Now);
            // If there is no period row, BeginDate is null, the lifted comparison is false, and no
            // date error is raised.
            if (thisDate < BeginDate)
            {
                group.ErrMsg = "录单日期小于本期开始日期！";
                return;
            }
            // The first failing check records its message and returns, so later body lines are
            // left unresolved; ErrNum is zero-based while the message counts from 1, so a failure
            // on the third line says 第3行 and sets ErrNum to 2.
            for (int i = 0; i < list.Count; i++)
            {
                var aitem = list[i];
                // A new parameter set for each line keeps every named parameter added only once
                // per query set.
                var po = new SqlDbParameters();
                po.Add("@aiteminfo", aitem.AtemInfo);
                // InfoModel 0 matches each entity by UserCode; the else branch matches by
                // FullName.
                if (importparam.InfoModel == 0)
                {

                    //账户                        
                    var AId = IDbContext.QueryFirstOrDefault<int?>("select AId from Ac_Items where UserCode=@aiteminfo and Deleted=0 and sonnum=0 ", po);
                    // Each lookup needs a leaf record (sonnum=0) that is not deleted;
                    // QueryFirstOrDefault takes the first match, so several rows sharing a code
                    // are not reported.
                    if (!AId.HasValue)
                    {
                        group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的账户信息必须是子节点且没被停用！";
                        group.ErrNum = i;
                        return;
                    }
                    aitem.AId = AId.Value;

                    // Custom fields Ud26 to Ud30 are optional and are looked up only when their
                    // text is filled in; each must resolve to a leaf record, and some typeId
                    // values are left out.
                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud26))
                    {
                        po.Add("@BillDIYFullname_Ud26", aitem.BillDIYFullname_Ud26);
                        var  EId = IDbContext.QueryFirstOrDefault<int?>(@"SELECT EID FROM Bas_Employee WHERE UserCode=@BillDIYFullname_Ud26 and Deleted=0 and sonnum=0 and typeId not in('00000','00001')", po);
                        if (!EId.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义职员必须是具体职员，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud26 = EId.Value;
                    }

                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud27))
                    {
                        po.Add("@BillDIYFullname_Ud27", aitem.BillDIYFullname_Ud27);
                        var PId = IDbContext.QueryFirstOrDefault<int?>(@"SELECT PID FROM Bas_PType WHERE UserCode=@BillDIYFullname_Ud27 and Deleted=0 and sonnum=0 and  typeId!='00000'",
                           po);
                        if (!PId.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义商品必须是具体商品，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud27 = PId.Value;
                    }

                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud28))
                    {
                        po.Add("@BillDIYFullname_Ud28", aitem.BillDIYFullname_Ud28);
                        var BId = IDbContext.QueryFirstOrDefault<int?>(@"SELECT BID FROM Bas_BType WHERE UserCode=@BillDIYFullname_Ud28 and Deleted=0 and sonnum=0 and typeId not in ('00000','00001','00002')",  po);
                        if (!BId.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义单位必须是具体单位，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud28 = BId.Value;
                    }

                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud29))
                    {
                        po.Add("@BillDIYFullname_Ud29", aitem.BillDIYFullname_Ud29);
                        var DID = IDbContext.QueryFirstOrDefault<int?>(@"SELECT DID FROM Bas_Department WHERE UserCode=@BillDIYFullname_Ud29 and Deleted=0 and sonnum=0 and typeId!='00000'",
                          po);
                        if (!DID.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义部门必须是具体部门，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud29 = DID.Value;
                    }

                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud30))
                    {
                        po.Add("@BillDIYFullname_Ud30", aitem.BillDIYFullname_Ud30);
                        var KID = IDbContext.QueryFirstOrDefault<int?>(@"SELECT KID FROM Bas_Stock WHERE UserCode=@BillDIYFullname_Ud30 and Deleted=0 and sonnum=0 and typeId!='00000'", po);
                        if (!KID.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义仓库必须是具体仓库，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud30 = KID.Value;
                    }
                }
                else
                {
                    
                    //账户                        
                    var AId = IDbContext.Select("select AId from Ac_Items where fullname=@aiteminfo and Deleted=0 and sonnum=0", po);

                    if (AId==null || AId.Count <= 0)
                    {
                        group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的账户信息必须是父节点且没被停用！";
                        group.ErrNum = i;
                        return;
                    }
                    if (AId.Count > 1)
                    {
                        group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：账户名称存在重复，请选择编号匹配进行导入！";
                        group.ErrNum = i;
                        return;
                    }
                    // The single matching row is read through its lowercase "aid" key.
                    aitem.AId = AId[0].GetValue<int>("aid");
                    // The five optional custom-field lookups repeat by FullName, and here too
                    // QueryFirstOrDefault keeps the first of any duplicate names.
                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud26))
                    {
                        po.Add("@BillDIYFullname_Ud26", aitem.BillDIYFullname_Ud26);
                        var EId = IDbContext.QueryFirstOrDefault<int?>(@"SELECT EID FROM Bas_Employee WHERE FullName=@BillDIYFullname_Ud26 and Deleted=0 and sonnum=0 and typeId not in('00000','00001')", po);
                        if (!EId.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义职员必须是具体职员，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud26 = EId.Value;
                    }

                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud27))
                    {
                        po.Add("@BillDIYFullname_Ud27", aitem.BillDIYFullname_Ud27);
                        var PId = IDbContext.QueryFirstOrDefault<int?>(@"SELECT PID FROM Bas_PType WHERE FullName=@BillDIYFullname_Ud27 and Deleted=0 and sonnum=0 and  typeId!='00000'", po);
                        if (!PId.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义商品必须是具体商品，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud27 = PId.Value;
                    }

                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud28))
                    {
                        po.Add("@BillDIYFullname_Ud28", aitem.BillDIYFullname_Ud28);
                        var BId = IDbContext.QueryFirstOrDefault<int?>(@"SELECT BID FROM Bas_BType WHERE FullName=@BillDIYFullname_Ud28 and Deleted=0 and sonnum=0 and typeId not in ('00000','00001','00002')", po);
                        if (!BId.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义单位必须是具体单位，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud28 = BId.Value;
                    }

                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud29))
                    {
                        po.Add("@BillDIYFullname_Ud29", aitem.BillDIYFullname_Ud29);
                        var DID = IDbContext.QueryFirstOrDefault<int?>(@"SELECT DID FROM Bas_Department WHERE FullName=@BillDIYFullname_Ud29 and Deleted=0 and sonnum=0 and typeId!='00000'", po);
                        if (!DID.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义部门必须是具体部门，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud29 = DID.Value;
                    }

                    if (!string.IsNullOrEmpty(aitem.BillDIYFullname_Ud30))
                    {
                        po.Add("@BillDIYFullname_Ud30", aitem.BillDIYFullname_Ud30);
                        var KID = IDbContext.QueryFirstOrDefault<int?>(@"SELECT KID FROM Bas_Stock WHERE FullName=@BillDIYFullname_Ud30 and Deleted=0 and sonnum=0 and typeId!='00000'",
                    po);
                        if (!KID.HasValue)
                        {
                            group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：你录入的表体自定义仓库必须是具体仓库，且没有被停用，请确认后重试！";
                            group.ErrNum = i;
                            return;
                        }
                        aitem.BillDIY_Ud30 = KID.Value;
                    }

                }
                // A null NTotal skips every amount check and leaves Total unset.
                if (aitem.NTotal != null)
                {
                    if (aitem.NTotal == 0)
                    {
                        group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：原币金额值能录入正数和负数，不能录入0！";
                        group.ErrNum = i;
                        return;
                    }
                    // ToTotalFormatting gives the value in the configured decimal format; if that
                    // differs from the input, the input had more decimal places than allowed.
                    if (aitem.NTotal.ToTotalFormatting() != aitem.NTotal)
                    {
                        group.ErrMsg = $"明细表中第{i + 1}行表体信息错误：录入的原币金额小数位数超过系统配置的小数位数！";
                        group.ErrNum = i;
                        return;
                    }
                    // Worked example: NTotal 100 at Rate 6.5 gives ToTotalFormatting(650) when the
                    // bill's calcType is 0, and ToTotalFormatting(100 / 6.5) otherwise.
                    if (group.Rate == calcType)
                    {
                        aitem.Total = aitem.NTotal;
                    }
                    else
                    {
                        if (group.calcType == 0)
                        {
                            aitem.Total = (aitem.NTotal * group.Rate).ToTotalFormatting();
                        }
                        else
                        {
                            aitem.Total = (aitem.NTotal / group.Rate).ToTotalFormatting();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Folds consecutive rows that share a header into one bill: each row adds a body line or
        /// an error to the newest bill, or starts a new bill.
        /// </summary>
        public List<WholeIndexModelGather> GetDataFromTable(List<IHashObject> excellist)
        {
            List<WholeIndexModelGather> finalmodels = new List<WholeIndexModelGather>();
            WholeIndexModelGather perv_model = new WholeIndexModelGather();
            WholeBillModelGather billperv_model = new WholeBillModelGather();
            int count = 0;
            // The one-based position of the current row within its bill, so DetailNum ends up as
            // the number of sheet rows in the bill.
            int dColumnIndex = 1;
            for (int i = 0; i < excellist.Count; i++)
            {
                try
                {
                    // Each row is converted twice, once as a header model and once as a body-line
                    // model.
                    perv_model = ExcelDataConvert.HashObjectToModel<WholeIndexModelGather>(excellist[i]);
                    perv_model.list = new List<WholeBillModelGather>();
                    billperv_model = ExcelDataConvert.HashObjectToModel<WholeBillModelGather>(excellist[i], true);
                }
                catch (Exception ex)
                {
                    // A row that cannot be converted becomes an error-only bill of its one sheet
                    // row. The next row then compares its header against that error-only bill.
                    var m = new WholeIndexModelGather { ErrMsg = ex.Message, DetailNum = 1 };
                    finalmodels.Add(m);
                    continue;
                }

                int add = 0;

                // Only the newest bill is compared, so equal headers that are not adjacent produce
                // separate bills.
                if (i > 0 && ExcelDataConvert.ModelEqualModel(perv_model, finalmodels[finalmodels.Count - 1]))
                {
                    count++;
                    dColumnIndex++;
                    // A header error from a later row is copied to the bill only if the bill has
                    // no error yet, so the first error stays, with ErrNum set to the zero-based
                    // row index in the bill.
                    if (string.IsNullOrEmpty(finalmodels[finalmodels.Count - 1].ErrMsg) && !string.IsNullOrEmpty(perv_model.ErrMsg))
                    {
                        finalmodels[finalmodels.Count - 1].ErrMsg = perv_model.ErrMsg;
                        finalmodels[finalmodels.Count - 1].ErrNum = dColumnIndex - 1;
                    }
                    // Further work now goes to the existing bill, and add=1 stops it from being
                    // added a second time.
                    perv_model = finalmodels[finalmodels.Count - 1];
                    add = 1;
                }
                else
                {
                    count = 0;
                    dColumnIndex = 1;
                    // A new bill counts its error position from its first row.
                    perv_model.ErrNum = 0;
                }
                // For example, the third of three equal-header rows sets DetailNum to 3 on their
                // shared bill.
                perv_model.DetailNum = dColumnIndex;
                // A line is added when it has an amount and AtemInfo is not the empty string; a
                // null AtemInfo with an amount also passes, because null is not equal to "".
                if (billperv_model.NTotal.HasValue && billperv_model.AtemInfo != "")
                {
                    perv_model.list.Add(billperv_model);
                }
                else if (string.IsNullOrEmpty(billperv_model.AtemInfo) )
                {
                    // This and the amount error overwrite any earlier bill error and point ErrNum
                    // at this row, for example 1 for the second row of a bill.
                    perv_model.ErrMsg = "账户信息列为必填项，不能为空!";
                    perv_model.ErrNum = dColumnIndex - 1;
                }
                else
                {
                    perv_model.ErrMsg = "原币金额列为必填项，不能为空!";
                    perv_model.ErrNum = dColumnIndex - 1;
                }

                // Only rows that start a new bill are added; continuation rows changed the newest
                // bill in place.
                if (add == 0)
                    finalmodels.Add(perv_model);
            }
            return finalmodels;
        }

        //复制数据表复制相邻行
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            // BtypeInfo is blanked before the scan, so when third-party pay is off that column
            // neither counts as filled nor as missing.
            UpdateData(t);

            for (int rowIndex = 0; rowIndex < t.Rows.Count; rowIndex++)
            {
                // -1 means not yet known, 0 means the header is blank (decided by column 0), and 1
                // means the header is filled.
                int fullBillIfNull = -1;//判断每行数据表头是否全填或全不填-1标记初始值。
                // The first six table positions are read as header cells, and their captions come
                // from columns by the same index, so columns must follow the table's column order.
                for (int columnIndex = 0; columnIndex < 6; columnIndex++)
                {

                    if (string.IsNullOrEmpty(t.Rows[rowIndex][columnIndex].ToString().Trim()))
                    {
                         var Caption = columns[columnIndex].Caption;
                        var DataField = columns[columnIndex].DataField;
                        // The blank BtypeInfo set by UpdateData is skipped here, so a row without
                        // third-party pay is not flagged as incomplete.
                        if (!UserConfigSetting.UsedThirdPartyPay && DataField.Equals("BtypeInfo")) continue;

                        // A blank header can be copied only from a clean row above; the first row,
                        // or a row under a failed row, is flagged instead.
                        if (rowIndex == 0 || (!string.IsNullOrEmpty(t.Rows[rowIndex - 1]["ErrMsg"].ToString())))
                        {
                            t.Rows[rowIndex]["ErrMsg"] = rowIndex == 0 ? $"第一行整单导入{Caption}不能为空" : "上一行数据不完整不能复制";
                            break;
                        }
                        // A blank first cell marks the whole header as blank, and the remaining
                        // header cells must then also be blank.
                        if (columnIndex == 0)
                        {
                            fullBillIfNull = 0;
                            continue;
                        }
                        // A blank cell after filled ones means the header is only partly filled.
                        if (fullBillIfNull == 1)
                        {
                            t.Rows[rowIndex]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }

                    }
                    else
                    {
                        // A filled cell after a blank first cell is also a partial header; the
                        // flag is reset to -1 so the row is not copied.
                        if (fullBillIfNull == 0)
                        {
                            t.Rows[rowIndex]["ErrMsg"] = "每行的表头或全填或全不填";
                            fullBillIfNull = -1;
                            break;
                        }
                        if (fullBillIfNull == -1) fullBillIfNull = 1;
                    }
                }

                //如果表头数据是空的
                if (fullBillIfNull == 0)
                {
                    // A blank header also requires positions 7 to 40 to be blank; position 6 is
                    // not checked in either scan.
                    for (int columnIndex = 7; columnIndex < 41; columnIndex++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[rowIndex][columnIndex].ToString().Trim()))
                        {
                            t.Rows[rowIndex]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    // rowIndex is at least 1 here because row 0 never reaches flag 0, and the row
                    // above is already filled, so a run of blank rows each copy the last filled
                    // row; for example rows 1 and 2 both get row 0's cells 0 to 40.
                    for (var columnIndex = 0; columnIndex < 41; columnIndex++)
                    {
                        t.Rows[rowIndex][columnIndex] = t.Rows[rowIndex - 1][columnIndex];
                    }

                }
            }
            return t;
        }
        /// <summary>
        /// When third-party pay is off, BtypeInfo is emptied on every row, so that value is ignored
        /// for the whole import.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow item in t.Rows)
            {
                if (!UserConfigSetting.UsedThirdPartyPay)
                {
                    item["BtypeInfo"] = "";
                }
            }
        }
    }
}
