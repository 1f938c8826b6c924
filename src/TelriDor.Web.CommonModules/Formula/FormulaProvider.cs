/*
 * Stores, reads and applies user-defined column formulas for bill grids (Bill_FormulaConfig and
 * its detail table) and for reports (Report_FormulaConfig and its detail table). Each database
 * method creates and disposes its own context, so calls share no open transaction. SaveData and
 * Report_SaveData replace a formula in one transaction: they delete the rows that match KeyID and
 * DataField, then insert the header and its details. UpdateFormula copies one formula to several
 * bills by rewriting a shared FormulaEntity and calling SaveData for each bill, while
 * CheckExistFormula and getCaption report which bills already hold a formula. Validation is handed
 * to IReportFormulaBase, and report evaluation to ReportFormula.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.UI.Grid.Formula;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.UI.Grid;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Formula
{
    public class FormulaProvider : WebService, IFormulaProvider
    {
        /// <summary>
        /// Field initializers run before the constructor body, so Manger is already set when the
        /// constructor resolves the services below.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        /// <summary>
        /// Every method creates its contexts from this factory except QueryBilltypes, which
        /// resolves its own factory from IocInstance.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        protected IReportFormulaBase ReportFormulaBase { get; }

        public FormulaProvider() : base()
        {
            DbContextFacotry = Manger.Resolve<IDbContextFactory>();
            // The service is resolved by the name held in
            // UserConfigSetting.ReportFormulaVersionName, so that setting decides which registered
            // IReportFormulaBase handles CheckFormualValid.
            ReportFormulaBase = Manger.Resolve<IReportFormulaBase>(UserConfigSetting.ReportFormulaVersionName);
        }

        #region Bill
        //保存数据
        public void SaveData(FormulaEntity input)
        {
            // Replaces the bill formula for one KeyID and DataField pair. Both tables are cleared
            // for that pair, then the header and its details are inserted in a single transaction,
            // so a failure partway keeps the old formula.
            using (var db = DbContextFacotry.Create())
            {
                try
                {
                    db.BeginTransaction();
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@KeyID", input.KeyID);
                    param.Add("@DataField", input.DataField);
                    //删除表
                    db.Execute(@"DELETE FROM dbo.Bill_FormulaConfig WHERE KeyID = @KeyID AND DataField = @DataField
        DELETE FROM dbo.Bill_FormulaConfigDetail WHERE KeyID = @KeyID AND DataField = @DataField; "
                       , param, db.Transaction);
                    //插入数据
                    db.Execute(@" INSERT INTO dbo.Bill_FormulaConfig
                                                            ( DataField ,
                                                              KeyID ,
                                                              UDFormulaStr ,
                                                              UDFormulaValue ,
                                                              DigitNum ,
                                                              ShowSum,
                                                              IsViewControl,
                                                              BillType
                                                            )
                                                    VALUES  ( @DataField , -- DataField - nvarchar(100)
                                                              @KeyID , -- KeyID - varchar(100)
                                                              @UDFormulaStr , -- UDFormulaStr - varchar(1000)
                                                              @UDFormulaValue , -- UDFormulaValue - varchar(1000)
                                                              @DigitNum , -- DigitNum - int
                                                              @ShowSum ,  -- ShowSum - int
                                                              @IsViewControl,
                                                              @BillType
                                                            )", input, db.Transaction);
                    // Each detail row is forced onto the header's KeyID and DataField, as in
                    // Report_SaveData.
                    if (input.FormulaColumnValueList.Count > 0)
                    {
                        foreach (var FormulaColumnValueList in input.FormulaColumnValueList)
                        {
                            FormulaColumnValueList.KeyID = input.KeyID;
                            FormulaColumnValueList.DataField = input.DataField;
                            db.Insert(FormulaColumnValueList, db.Transaction);
                        }
                    }
                    //标志用户操作
                    FormulaManagerLog.RecordLog(db, input.BillType, input.UDFormulaStr, input.DataField, input.DataFieldName, input.DesignCaption, input.GridCaption);
                    db.Commit();
                }
                catch (Exception ex)
                {
                    // Any failure is rolled back and logged here and is not rethrown, including a
                    // null FormulaColumnValueList, which throws on Count. Callers such as
                    // UpdateFormula cannot tell a failed save from a successful one.
                    db.Rollback();
                    IocInstance.Log.Error(ex);
                }
            }
        }
        #endregion

        #region Report

        //保存数据
        public Result Report_SaveData(Report_FormulaConfig input, List<Report_FormulaConfigDetail> details,int AddOrModify = 0)
        {
            using (var db = DbContextFacotry.Create())
            {
                try
                {
                    // AddOrModify 1 means save as a new formula. If a row with the same
                    // DesignCaption already exists under this KeyID, the method returns Result
                    // "1001" before writing anything. Any other value skips this check and
                    // overwrites the formula.
                    if (AddOrModify == 1) //保存为新公式)
                    {
                        if (IORMContextExtensions.Count<Report_FormulaConfig>(db, new
                        {
                            DesignCaption = input.DesignCaption,
                            KeyID = input.KeyID
                        }, db.Transaction) >= 1)
                        {
                            return new Result("1001");
                        }
                    }
                    // The transaction starts only after the duplicate check, so the early "1001"
                    // return leaves nothing to roll back.
                    db.BeginTransaction();
                    //删除表
                    db.Delete<Report_FormulaConfig>(new { DataField = input.DataField, KeyID = input.KeyID }, db.Transaction);
                    //删除子表
                    db.Delete<Report_FormulaConfigDetail>(new { DataField = input.DataField, KeyID = input.KeyID }, db.Transaction);
                    //插入数据
                    db.Insert(input, db.Transaction);
                    // Each detail takes the header's DataField and KeyID, so the two Delete calls
                    // on the next save find and remove it together with its header.
                    foreach (var detail in details)
                    {
                        detail.DataField = input.DataField;
                        detail.KeyID = input.KeyID;
                        //插入数据
                        db.Insert(detail, db.Transaction);
                    }
                    db.Commit();

                    return new Result(true, "", "");
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    IocInstance.Log.Error(ex);

                    // On failure the exception message is passed back in the Result with code
                    // "-1", after rollback and logging.
                    return new Result(false, ex.Message, "-1");
                }
            }
        }

        /// <summary>
        /// Sets IsViewControl on several bill formulas under one KeyId. DataField is a
        /// comma-separated list expanded by dbo.f_split, so "mqty,ntotal" updates both rows. Errors
        /// are rolled back and logged, not reported to the caller.
        /// </summary>
        [WebMethod]
        public void UpdateFormulaViewControl(string KeyId, string DataField,int ViewControl)
        {
            using (var db = DbContextFacotry.Create())
            {
                try
                {
                    db.BeginTransaction();
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@KeyID", KeyId);
                    param.Add("@DataField", DataField);
                    param.Add("@ViewControl", ViewControl);                  
                    //更新数据
                    db.Execute(@"UPDATE dbo.Bill_FormulaConfig SET IsViewControl = @ViewControl WHERE KeyID = @KeyID AND DataField IN (SELECT a FROM dbo.f_split(@DataField,',')); "
                       , param, db.Transaction);

                    db.Commit();
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    IocInstance.Log.Error(ex);
                }
            }
        }

        [WebMethod]
        public void UpdateFormulaData(string KeyIds)
        {
            using (var db = DbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@KeyIds", KeyIds);
                    var formulaList = db.Query<FormulaEntity>(@"SELECT DataField ,
                    KeyID,
                    UDFormulaStr,
                    UDFormulaValue,
                    DigitNum,
                    ShowSum,
                    IsViewControl FROM dbo.Bill_FormulaConfig WHERE KeyID IN(SELECT * FROM dbo.f_split(@KeyIds, ','))"
                            , param).ToList();
                    foreach (var item in formulaList)
                    {
                        SqlDbParameters param1 = new SqlDbParameters();
                        param1.Add("@KeyId", item.KeyID);
                        param1.Add("@DataField", item.DataField);
                    }
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    IocInstance.Log.Error(ex);
                }
            }
        }

        /// <summary>
        /// 校验编辑后的自定义公式是否正确
        /// </summary>
        [WebMethod]
        public bool CheckFormualValid(IList<string> formulaColumnValueList, string parseContext)
        {
            //执行解析
            return ReportFormulaBase.CheckFormualValid(formulaColumnValueList, parseContext);
        }

        /// <summary>
        /// 根据单据的搜索条件，查询对应的公式配置
        /// </summary>
        [WebMethod]
        public List<FormulaEntity> GetFormulaInfo(string KeyIds)
        {
            // Loads the headers for every KeyID in the comma-separated KeyIds. It then runs one
            // more query per header to attach that header's detail rows, so three headers cost
            // four queries.
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@KeyIds", KeyIds);
                var list = db.Query<FormulaEntity>(
                    @"SELECT DataField ,
               KeyID,
               UDFormulaStr,
               UDFormulaValue,
               DigitNum,
               ShowSum,
               IsViewControl FROM dbo.Bill_FormulaConfig WHERE KeyID IN(SELECT * FROM dbo.f_split(@KeyIds, ','))"
                        , param).ToList();
                foreach (var item in list)
                {
                    SqlDbParameters param1 = new SqlDbParameters();
                    param1.Add("@KeyId", item.KeyID);
                    param1.Add("@DataField", item.DataField);
                    // Details are matched on both KeyID and DataField, because one KeyID can carry
                    // formulas for several columns.
                    item.FormulaColumnValueList = db.Query<Bill_FormulaConfigDetail>(@"SELECT * FROM dbo.Bill_FormulaConfigDetail WHERE KeyID = @KeyId AND DataField = @DataField", param1).ToList();
                }
                return list;
            }
        }


        /// <summary>
        /// 根据单据的搜索条件，查询对应的公式配置
        /// </summary>
        [WebMethod]
        public List<Report_FormulaConfig> GetReportFormulaInfo(string KeyIds)
        {
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@KeyIds", KeyIds);
                // Returns report header rows only, with no detail rows, for every KeyID in the
                // comma-separated KeyIds.
                return db.Query<Report_FormulaConfig>(@"SELECT DesignCaption,
                DataField,
                KeyID,
                UDFormulaStr,
                UDFormulaValue,
                DigitNum,
                ShowSum,
                DataType    FROM Report_FormulaConfig
                WHERE KeyID IN(SELECT * FROM dbo.f_split(@KeyIds, ','))"
                        , param).ToList();
            }
        }

        /// <summary>
        /// 查询单据类型
        /// </summary>
        public DataTable QueryBilltypes()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Lists each grid KeyId with its bill type and name. For bill types 160 and 161,
                // DetailPart selects an in or out suffix. The LEFT JOIN keeps KeyIds that have no
                // matching name row, and those come back with null BillType and BillName.
                return db.QueryDataTable(@"SELECT bn.BillType,
                CASE WHEN bn.BillType = 160 AND DetailPart = 1
                THEN bn.BillName + ('（入）')
                WHEN bn.BillType = 160 AND DetailPart = 2
                THEN bn.BillName + ('（出）')
                WHEN bn.BillType = 161 AND DetailPart = 1
                THEN bn.BillName + ('（出）')
                WHEN bn.BillType = 161 AND DetailPart = 2
                THEN bn.BillName + ('（入)')
                ELSE bn.BillName
                END AS BillName, KeyId FROM Sys_GridKeyId gridkey LEFT JOIN dbo.Sys_BillName bn ON gridkey.BillType = bn.BillType");
            }
        }
        //检测其他单据是否已经存在公式
        public List<CheckExistFormulaOutput> CheckExistFormula(List<FormulaBillType> items, string datafield)
        {
            // Only bills whose stored formula for datafield is non-empty are returned. An empty
            // items list gives an empty result.
            List<CheckExistFormulaOutput> ret = new List<CheckExistFormulaOutput>();
            using (var db = DbContextFacotry.Create())
            {
                foreach (var item in items)
                {
                    //检查value值
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@KeyId", item.KeyID);
                    param.Add("@DataField", datafield);
                    // One query runs per bill, and only the first matching row is read.
                    var row = db.SelectFirstRow(@"SELECT UDFormulaStr FROM dbo.Bill_FormulaConfig WHERE KeyID = @KeyId AND DataField = @DataField", param);
                    if (row != null && !string.IsNullOrEmpty(row.GetValue<string>("udformulastr", "")))
                    {
                        // getCaption throws for a datafield it does not list, which ends the whole
                        // check.
                        var caption = getCaption(datafield, item.BillType);
                        CheckExistFormulaOutput o = new CheckExistFormulaOutput() { BillName = item.BillName, FormulaContent = row.GetValue<string>("udformulastr", ""), Caption = caption };
                        ret.Add(o);
                    }
                }
            }
            return ret;
        }

        private string getCaption(string datafield, int billtype)
        {
            // Indexing the dictionary literal throws KeyNotFoundException for any datafield not
            // listed. Keys are compared case-sensitively, so "MQty" fails where "mqty" succeeds.
            var caption = new Dictionary<string, string>
            {
                {"mqty","数量" },
                { "nmprice","单价"},
                {"ntotal","金额" },
                {"discount","扣率" },
                {"nmdiscountprice","折后单价" },
                {"ndiscounttotal","折后金额" },
                {"tax","税率（%）" },
                {"nmtaxprice","含税单价" },
                {"ntaxmoney","税额" },
                {"ntaxtotal","价税合计" },
                { "billdiy_ud1","文本自定义1"},
                { "billdiy_ud2","文本自定义2"},
                { "billdiy_ud3","文本自定义3"},
                { "billdiy_ud4","文本自定义4"},
                { "billdiy_ud5","文本自定义5"},
                { "billdiy_ud6","文本自定义6"},
                { "billdiy_ud7","文本自定义7"},
                { "billdiy_ud8","文本自定义8"},
                { "billdiy_ud9","文本自定义9"},
                { "billdiy_ud10","文本自定义10"},
                { "billdiy_ud11","文本自定义11"},
                { "billdiy_ud12","文本自定义12"},
                { "billdiy_ud13","文本自定义13"},
                { "billdiy_ud14","文本自定义14"},
                { "billdiy_ud15","文本自定义15"},
                { "billdiy_ud16","数字自定义1"},
                { "billdiy_ud17","数字自定义2"},
                { "billdiy_ud18","数字自定义3"},
                { "billdiy_ud19","数字自定义4"},
                { "billdiy_ud20","数字自定义5"},
                { "billdiy_ud21","数字自定义6"},
                { "billdiy_ud22","数字自定义7"},
                { "billdiy_ud23","数字自定义8"},
                { "billdiy_ud24","数字自定义9"},
                { "billdiy_ud25","数字自定义10"},
                { "billdiy_ud26","数字自定义11"},
                { "billdiy_ud27","数字自定义12"},
                { "billdiy_ud28","数字自定义13"},
                { "billdiy_ud29","数字自定义14"},
                { "billdiy_ud30","数字自定义15"},
            }[datafield];
            // For bill types 301, 34, 6 and 161, mqty, nmprice and ntotal get the 采购 prefix and
            // every other field gets 销售. For example, ("tax", 301) gives 销售税率（%）, while ("tax",
            // 11) returns 税率（%） unchanged.
            if (Array.IndexOf(new int[] { 301, 34, 6, 161 }, billtype) >= 0)
            {
                //(301-采购入库单;34-采购入库退货单;6-采购退货通知单;161-采购退货出库单;)
                if (datafield == "mqty" || datafield == "nmprice" || datafield == "ntotal")
                {
                    caption = "采购" + caption;
                }
                else
                {
                    caption = "销售" + caption;
                }
            }

            return caption;
        }

        //执行计算公式
        public List<CheckExistFormulaOutput> UpdateFormula(List<FormulaBillType> items, FormulaEntity input)
        {
            // The same input object is reused for every bill, so each rewrite builds on the one
            // before. For bill types 11 then 301, UDFormulaStr first has 采购 replaced by 销售, then
            // 销售 replaced by 采购. Once a type from the first group sets IsViewControl to false, it
            // stays false for later bills.
            List<CheckExistFormulaOutput> ret = new List<CheckExistFormulaOutput>();
            foreach (var item in items)
            {
                input.KeyID = item.KeyID;
                // A bill type not listed in either group keeps the formula text as the previous
                // item left it.
                switch (item.BillType)
                {
                    //采购销售公式转换
                    //采购->销售
                    case 11:
                    case 45:
                    case 160:
                    case 215:
                    case 300:
                    case 305:
                        input.UDFormulaStr = input.UDFormulaStr.Replace("采购", "销售");
                        input.IsViewControl = false;
                        break;
                    //销售->采购
                    case 6:
                    case 34:
                    case 161:
                    case 301:
                        input.UDFormulaStr = input.UDFormulaStr.Replace("销售", "采购");
                        break;
                }
                input.BillType = item.BillType;
                // Each bill is saved in its own transaction. SaveData only logs a failure, so that
                // bill's entry is still added to the result.
                SaveData(input);
                // The caption is built for the target bill type, so the same DataField can read 采购
                // for one bill and 销售 for another.
                CheckExistFormulaOutput o = new CheckExistFormulaOutput() { Caption = getCaption(input.DataField, item.BillType), BillName = item.BillName, FormulaContent = input.UDFormulaStr };
                ret.Add(o);
            }

            return ret;
        }

        public bool isCostColumn(int BillType, FormulaEntity input)
        {
            return false;
        }

          

        public DataTable GetReportFormulaData(DataTable source, string KeyID, Dictionary<string, ColumnDetail> columnData)
        {
            // A null or empty table is returned as it is, without building a ReportFormula.
            if (source == null || source.Rows.Count < 1)
            {
                return source;
            }

            var report = new ReportFormula(KeyID,columnData);
            // The same DataTable instance is returned, holding whatever BindReportFormulaData
            // leaves in it.
            report.BindReportFormulaData(source);
            return source;

        }

        public bool IsExistForumla(string KeyId)
        {
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@KeyId", KeyId);
                // Only the first row returned for KeyId is checked. The result is true when that
                // row has a non-empty udformulastr, whatever the other DataField rows hold.
                var row = db.SelectFirstRow(@"select * from Report_FormulaConfig WHERE KeyID = @KeyId ", param);
                if (row != null && !string.IsNullOrEmpty(row.GetValue<string>("udformulastr", "")))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 新增或修改时，直接更新除DataField,KeyID,公式内容外的信息（小数位数，是否合计）
        /// </summary>
        public void UpdateDigitalAndSum(string KeyID, string DataField, int Digital, int Sum)
        {
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@KeyId", KeyID);
                param.Add("@DataField", DataField);
                param.Add("@DigitNum", Digital);
                param.Add("@ShowSum", Sum);
                // Runs without a transaction and leaves the formula text untouched. If no row
                // matches, nothing is updated and no error is raised.
                db.Execute(@"UPDATE Report_FormulaConfig SET DigitNum = @DigitNum,ShowSum = @ShowSum WHERE KeyID = @KEYID AND DataField = @DataField ", param);
            }
        }

        public Result ReportFormulaInvoker(ReportFormulaMethodDto dto)
        {
            // Missing Args become an empty HashObject, so an absent keyid or datafield arrives as
            // an empty string.
            var param = dto.Args ?? new HashObject();
            if (dto.MethodName == ReportFormulaMethodType.ClearFormula)
            {
                ClearReportFormula(param.GetValue<string>("keyid", ""), param.GetValue<string>("datafield", ""));
            }
            if (dto.MethodName == ReportFormulaMethodType.DelFormula)
            {
                deleteReportFormula(param.GetValue<string>("keyid", ""), param.GetValue<string>("datafield", ""));
            }
            // Success is returned for any MethodName, including one that matches neither branch,
            // and the number of affected rows is not checked.
            return new Result(true, "", "");
        }

        //清除 多维查询/多维汇总 公式
        private void ClearReportFormula(string KeyID, string DataField)
        {
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@KeyId", KeyID);
                param.Add("@DataField", DataField);
                // Keeps the Report_FormulaConfig row, so DigitNum, ShowSum and DesignCaption
                // survive, but blanks the formula text and value and removes the detail rows.
                // After this, IsExistForumla returns false if this is the first row returned for
                // the KeyID.
                db.Execute(@"
                UPDATE [Report_FormulaConfig] SET udformulaStr='',udformulavalue=''  WHERE KeyID = @KeyId AND DataField = @DataField ;
                DELETE FROM [Report_FormulaConfigDetail]  WHERE KeyID = @KeyId AND DataField = @DataField; "
                           , param);
            }
        }

        //删除 多维查询/多维汇总 公式
        private void deleteReportFormula(string KeyID,string DataField)
        {
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@KeyId", KeyID);
                param.Add("@DataField", DataField);
                // Unlike ClearReportFormula, this removes the header row itself. It also removes
                // the Bill_GridConfig row for the same KeyID and DataField.
                db.Execute(@"DELETE FROM  [Bill_GridConfig]  WHERE KeyID=@KeyId AND DataField = @DataField ;
                DELETE FROM [Report_FormulaConfig]  WHERE KeyID = @KeyId AND DataField = @DataField ;
                DELETE FROM [Report_FormulaConfigDetail]  WHERE KeyID = @KeyId AND DataField = @DataField; "
                            , param);
            }
        }
        #endregion
    }
}
