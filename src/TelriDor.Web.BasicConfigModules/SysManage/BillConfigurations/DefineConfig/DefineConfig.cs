/*
 * Loads the user-defined field settings for a settings page, saves a list of per-type settings,
 * and reports how far a save has got. The save runs on a background task. It hands each input to a
 * manager resolved by the field type's enum name, then runs set-based SQL that copies display-name
 * rows into the module and report column tables. Progress is kept in a static dictionary under a
 * key the caller supplies. GetProgress reads that same key and removes the entry once it reads
 * 100. UserDefineHelper holds SQL helpers that change counts and visibility, find tables by name
 * pattern, and add any missing INT columns with a zero default.
 */
using Galbenia.Web.Ajax;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.BillUserDefineConfig;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig
{
    /// <summary>
    /// Initialize fills Context["Options"] with the counts map, and through GetAllDefineConfig it
    /// also fills textdefineGrid and baseDefineList, so all three are set after base.Initialize.
    /// </summary>
    public class DefineConfig : ParamsPagerController
    {
        //缓存编辑时保存出来的进度条
        private static ConcurrentDictionary<string, ProressOutput> progress = new ConcurrentDictionary<string, ProressOutput>();
        public override void Initialize()
        {
            base.Initialize();
            Context["Options"] = GetAllDefineConfig();
        }
        /// <summary>
        /// Builds a map keyed by the lowercased enum name, with the name mapping to SettingCount
        /// and name plus "count" mapping to MaxCount. For example, a config row whose FiledType is
        /// TextDefine yields "textdefine" and "textdefinecount". Dictionary.Add throws if two
        /// config rows share the same FiledType.
        /// </summary>
        public Dictionary<string, int> GetAllDefineConfig()
        {
            Dictionary<string, int> defineConfigs = new Dictionary<string, int>();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                List<Sys_ALL_Column_UserDefine_ConfigEntity> list = dbContext.Queryable<Sys_ALL_Column_UserDefine_ConfigEntity>().ToList();
                foreach (var item in list)
                {
                    // The IsDefined check skips config rows whose numeric type has no enum member,
                    // instead of adding keys made from the bare number.
                    if (Enum.IsDefined(typeof(DefineFiledTypeEnum), item.FiledType))
                    {
                        DefineFiledTypeEnum defineFiledTypeEnum = (DefineFiledTypeEnum)item.FiledType;
                        defineConfigs.Add(defineFiledTypeEnum.ToString().ToLower(), item.SettingCount);
                        defineConfigs.Add(defineFiledTypeEnum.ToString().ToLower()+"count", item.MaxCount);
                    }
                }
                //获取文本类型的用户自定义字段名称，获取用户设置的数量
                var textUserDefineColumnList = dbContext.Queryable<Sys_Column_UserDefineDisplayNameEntity>().Where(s => s.UseType == 2).ToList();
                // The indexer throws KeyNotFoundException if no config row maps to TextDefine, so
                // that row must exist before the page can load.
                var TextDefineCount = defineConfigs["textdefine"];
                // Keeps only the first TextDefineCount text rows by ShowOrder. With a count of 3
                // and five rows, the three lowest ShowOrder rows go to the grid; a count of zero
                // or less gives an empty list.
                var textList = textUserDefineColumnList.Where(s =>s.FiledType == (int)DefineFiledTypeEnum.TextDefine).OrderBy(s=>s.ShowOrder).Take(TextDefineCount).ToList();
                Context["textdefineGrid"] = textList;
                //获取基础信息要使用的字段类型，绑定生产组别的列表字典
                List<int> baseFileds = new List<int>() { 6, 7, 8, 9, 10};
                if (SysDataSetting.ProdcutClassify != "0")
                {
                    baseFileds.Add(11);
                }
                if (UserConfigSetting.IfSType)
                {
                    baseFileds.Add(12);
                }

                TextDefineCount = defineConfigs["textdefine"];
                // Keeps one row per field type, the one with the lowest ShowOrder, copied into a
                // new entity that carries only FiledType and DefaultName. SettingCount is set on
                // these copies, not on the queried rows.
                var baseDefineList = textUserDefineColumnList.Where(s => baseFileds.Contains(s.FiledType)).GroupBy(s => s.FiledType).SelectMany(group =>
                {
                    return group.OrderBy(item => item.ShowOrder).Take(1).Select(item => new Sys_Column_UserDefineDisplayNameEntity { FiledType = item.FiledType, DefaultName = item.DefaultName });
                }).ToList();
                foreach (var item in baseDefineList)
                {
                    //这里要判断下，是否数据库添加了枚举数据，基础信息模块自定义面板字段要用到
                    if (Enum.IsDefined(typeof(DefineFiledTypeEnum), item.FiledType))
                    {
                        DefineFiledTypeEnum defineFiledTypeEnum = (DefineFiledTypeEnum)item.FiledType;
                        // Takes the SettingCount stored under the lowercased enum name. If a
                        // defined type has no config row, this indexer throws.
                        item.SettingCount = defineConfigs[defineFiledTypeEnum.ToString().ToLower()];
                    }
                  
                }
                Context["baseDefineList"] = baseDefineList;
            }
            return defineConfigs;
        }

        //保存自定义设置
        [WebMethod]
        public void SaveDefine(List<DefineConfigInput> defineConfigList, string Key)
        {
            // The session connection string is read here on the request thread, and the background
            // task opens its own context from it.
            string connStringSession = ConnectionUtils.GetSessionConnectionString;

            ProressOutput proressOutput = new ProressOutput();

             // The task is not awaited, so SaveDefine returns at once and results are only visible
             // through GetProgress under the same Key. An exception inside the task ends at the
             // catch below and leaves the progress entry as it was last written.
             Task.Run(() =>
            {
                try
                {
                    using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").CreateDbContext(connStringSession))
                    {
                        string ResultMessage = string.Empty;
                        // i counts only failed items, so the summary reads "\n1.<name>" plus the
                        // failure text, "\n2.<name>" plus the failure text, and so on.
                        int i = 1;
                        foreach (var item in defineConfigList)
                        {
                            // ② 自定义文本的设置
                            var userdefineConfigManger = base.Resolve<IUserDefineManger>();
                            // Each input is saved by the manager chosen for its FiledType. A Code
                            // other than "SUCCESS" marks that item as failed, but the loop goes on
                            // with the next item.
                            var resultObj = userdefineConfigManger.UserDefineSave(dbContext, item);
                            var filedType = item.FiledType;
                            // The display alias of the field type is used in both the per-item
                            // message and the failure summary.
                            var GetfiledName = EnumDescriptionAttribute.GetFieldText(item.FiledType); //获取字段的别名
                            var Message = "处理成功";
                            if (resultObj.Code != "SUCCESS")
                            {
                                Message = "处理失败";
                                ResultMessage += "\n" + i.ToString() + "." + GetfiledName + Message;
                                i++;
                            }
                            proressOutput.Message = GetfiledName + Message;
                            //对于进度条的处理
                            if (!progress.ContainsKey(Key))
                            {
                                proressOutput.ProressNum = 15;
                                progress.TryAdd(Key, proressOutput);
                            }
                            else
                            {
                                proressOutput.ProressNum += 15;
                                progress[Key] = proressOutput;
                            }
                        }

                        // Any failed item turns the overall Code into "Error", while ProressNum
                        // still reaches 100.
                        if (!string.IsNullOrEmpty(ResultMessage))
                        {
                            proressOutput.Code = "Error";
                        }

                        //③ 处理自定义面板字段同步
                        SyncUserDefineFields(dbContext);

                        // GetProgress treats exactly 100 as finished, so this is set last,
                        // together with the message that carries the numbered failure list.
                        proressOutput.ProressNum = 100;
                        proressOutput.Message = "已全部处理完成！" + ResultMessage;

                    }
                }
                catch
                {


                }
            });

        }

        /// <summary>
        /// 同步Sys_Column_UserDefineDisplayName 到 Sys_Column_UserDefine
        /// </summary>
        /// <param name="db"></param>
        private void SyncUserDefineFields(IDbContext db)
        {
            // Three INSERT…SELECT statements, each guarded by NOT EXISTS, so a rerun adds only
            // ColumnIDs that are missing. First, for base-info modules that already have a
            // DetailPart 0 row, it adds UseType 1 rows of field types 1–3 as DetailPart 0. Second,
            // for each module and DetailPart pair of the other modules, it adds UseType 2 rows,
            // leaving out type 1 everywhere and type 5 on non-zero parts. Third, for each existing
            // report type and detail part, it adds visible UseType 2 rows of the listed types.
            // Modules with no rows at all get nothing.
            var sql = @"
            -- 批量同步基础信息模块字段
            INSERT INTO Sys_Column_UserDefine (ConfigModuleID,ColumnID,DefaultName,DisplayName,DataTypeID,IsNullable,ShowOrder,DetailPart,IntDigit,DecimalDigit)
            SELECT m.ConfigModuleID,d.ColumnID,d.DefaultName,d.DisplayName,d.DataTypeID,0,d.ShowOrder,0,d.IntDigit,d.DecimalDigit 
            FROM (SELECT DISTINCT a.ConfigModuleID FROM Sys_Column_UserDefine a INNER JOIN Sys_Column_ConfigMoudle b ON a.ConfigModuleID = b.ConfigModuleID WHERE b.IsBaseInfoUserDefine = 1) m
            CROSS JOIN Sys_Column_UserDefineDisplayName d
            WHERE d.UseType = 1 AND d.filedtype IN (1,2,3)
            AND EXISTS (SELECT 1 FROM Sys_Column_UserDefine WHERE ConfigModuleID = m.ConfigModuleID AND DetailPart = 0)
            AND NOT EXISTS (SELECT 1 FROM Sys_Column_UserDefine u WHERE u.ConfigModuleID = m.ConfigModuleID AND u.DetailPart = 0 AND u.ColumnID = d.ColumnID);

            -- 批量同步非基础信息模块字段
            INSERT INTO Sys_Column_UserDefine (ConfigModuleID,ColumnID,DefaultName,DisplayName,DataTypeID,IsNullable,ShowOrder,DetailPart,IntDigit,DecimalDigit)
            SELECT m.ConfigModuleID,d.ColumnID,d.DefaultName,d.DisplayName,d.DataTypeID,0,d.ShowOrder,m.DetailPart,d.IntDigit,d.DecimalDigit 
            FROM (SELECT DISTINCT a.ConfigModuleID,a.DetailPart FROM Sys_Column_UserDefine a INNER JOIN Sys_Column_ConfigMoudle b ON a.ConfigModuleID = b.ConfigModuleID WHERE b.IsBaseInfoUserDefine = 0) m
            CROSS JOIN Sys_Column_UserDefineDisplayName d
            WHERE d.UseType = 2
            AND ((m.DetailPart = 0 AND d.filedtype NOT IN (1)) OR (m.DetailPart <> 0 AND d.filedtype NOT IN (1,5)))
            AND EXISTS (SELECT 1 FROM Sys_Column_UserDefine WHERE ConfigModuleID = m.ConfigModuleID AND DetailPart = m.DetailPart)
            AND NOT EXISTS (SELECT 1 FROM Sys_Column_UserDefine u  WHERE u.ConfigModuleID = m.ConfigModuleID AND u.DetailPart = m.DetailPart AND u.ColumnID = d.ColumnID);

            --报表自定义插入扩展的
            INSERT INTO sys_userdefine_reportConfig(reporttype,columnid,showorder,defaultname,DisplayName,detailpart)
            SELECT grp.reporttype,src.columnid,src.showorder,src.defaultname,src.DisplayName,grp.detailpart
            FROM (SELECT DISTINCT reporttype, detailpart FROM sys_userdefine_reportConfig) grp
            CROSS JOIN Sys_Column_UserDefineDisplayName src
            WHERE src.visible = 1 and src.UseType = 2 and src.FiledType in (2,3,4,6,7,8,9,10,11,12) 
            AND NOT EXISTS (
                SELECT 1 FROM sys_userdefine_reportConfig t
                WHERE t.reporttype = grp.reporttype
                AND t.detailpart = grp.detailpart
                AND t.columnid = src.columnid
            );
            ";

            db.Execute(sql);
        }
        ///获取编辑时当时编辑的进度
        [WebMethod]
        public ProressOutput GetProgress(string key)
        {
            // An unknown key yields a fresh placeholder at 0. That happens before the first item
            // is recorded, for a key never used, or after a finished entry was already returned. A
            // finished entry is removed as it is returned, so only one call ever sees the final
            // message.
            if (progress.ContainsKey(key))
            {
                var progressOutput = progress[key];
                if (progressOutput.ProressNum == 100)
                {
                    progress.TryRemove(key, out _);
                    return progressOutput;
                }
                else
                {
                    // Returns the live shared object, which the background task may still be
                    // updating.
                    return progress[key];
                }
            }
            else
            {
                return new ProressOutput { ProressNum = 0, Message = "正在处理中，请耐心等待！" };
            }
        }

        [WebMethod]
        public List<Sys_Column_UserDefineDisplayNameEntity> GetTextGridData(int SettingCount)
        {
            //获取文本类型的用户自定义字段名称，获取用户设置的数量
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Same query as the text grid in GetAllDefineConfig, but it takes the count from
                // the caller instead of the config table.
                var textList = dbContext.Queryable<Sys_Column_UserDefineDisplayNameEntity>().Where(s => s.UseType == 2 && s.FiledType == (int)DefineFiledTypeEnum.TextDefine).OrderBy(s => s.ShowOrder).Take(SettingCount).ToList();
                return textList;
            }

        }

        /// <summary>
        /// Code starts as "SUCCESS" and only SaveDefine's failure path sets it to "Error".
        /// ProressNum rises in steps of 15 and ends at 100.
        /// </summary>
        public class ProressOutput
        {
            public int ProressNum { get; set; }

            public string Message { get; set; }
            public string Code { get; set; } = "SUCCESS";
        }

    }
    /// <summary>
    /// One save request per field type. FiledType picks the manager that handles it, and
    /// UserDefineColumnList starts as an empty list rather than null.
    /// </summary>
    [Serializable]
    public class DefineConfigInput
    {
        public DefineFiledTypeEnum FiledType { get; set; }

        public int SettingCount { get; set; }
        public List<UserDefineColumnInput> UserDefineColumnList { get; set; } = new List<UserDefineColumnInput>();
    }

    [Serializable]
    public class UserDefineColumnInput
    {
        public string DefaultName { get; set; }
        public string UserDefineColumnName { get; set; }
        public int DataLen { get; set; }

        public DefineFiledTypeEnum FiledType { get; set; }

        public int SettingCount { get; set; }

    }

    /// <summary>
    /// Each query passes db.Transaction, so it joins whatever transaction the caller has open on
    /// the context.
    /// </summary>
    public class UserDefineHelper
    {

        /// <summary>
        /// 通过字段类型修改定义的设置数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="SettingCount"></param>
        /// <param name="FiledType"></param>
        public void ModifyDefineConfigCount(IDbContext db, int SettingCount, int FiledType)
        {
            // Updates every config row with this FiledType, not just one.
            var dbparam = new SqlDbParameters();
            dbparam.Add("@SettingCount", SettingCount);
            dbparam.Add("@FiledType", FiledType);
            var sql = @"update Sys_ALL_Column_UserDefine_Config set SettingCount = @SettingCount where FiledType = @FiledType";
            db.Execute(sql, param: dbparam, transaction: db.Transaction);
        }

        /// <summary>
        /// 通过字段类型修改定义的可视化，传入设置数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="SettingCount"></param>
        /// <param name="FiledType"></param>
        public void ModifyDefineVisible(IDbContext db, int SettingCount, int FiledType)
        {
            var dbparam = new SqlDbParameters();
            dbparam.Add("@FiledType", FiledType);
            dbparam.Add("@SettingCount", SettingCount);
            // First hides every row of the field type, then shows the first SettingCount rows by
            // ShowOrder within each UseType, because ROW_NUMBER restarts for each usetype. With
            // SettingCount 2 and rows under UseType 1 and 2, up to four rows become visible.
            var sql = @"update Sys_Column_UserDefineDisplayName set Visible = 0 where  FiledType = @FiledType;
                                 update a set Visible = 1 from Sys_Column_UserDefineDisplayName a 
                                inner join (
                                    SELECT columnid,ROW_NUMBER() OVER (PARTITION BY usetype ORDER BY showorder) AS RowNum
                                 FROM  Sys_Column_UserDefineDisplayName WHERE FiledType = @FiledType)b on a.ColumnID = b.ColumnID where b.RowNum<=@SettingCount;";

            db.Execute(sql, param: dbparam, transaction: db.Transaction);
        }

        /// <summary>
        /// 返回自定义表的所有设置项
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<UserDefineParams> GetUserDefineTableList(IDbContext db)
        {
            //bill的也在bas 表也有对应要获取的表
            var billPattern = "bill_%_UserDefine";
            // In LIKE the underscore matches any single character, so these patterns also accept
            // names with some other character in those places.
            var pattern1 = "bas_%_UserDefine";
            var pattern2 = "mod_%_UserDefine";
            var param = new SqlDbParameters();
            param.Add("@likePattern", billPattern);
            param.Add("@likePattern1", pattern1);
            param.Add("@likePattern2", pattern2);

            // sql 获取所有自定义表
            var searchsql = @"
                            SELECT  t.name AS definetable,2 as tabletype FROM  sys.tables t 
                            JOIN  sys.columns c ON t.object_id = c.object_id
                            WHERE  t.name LIKE @likePattern  AND c.name LIKE '%UD%' GROUP BY   t.name HAVING  COUNT(DISTINCT c.column_id) > 0
                            union
                            SELECT  t.name AS definetable,2 as tabletype FROM  sys.tables t 
                            JOIN  sys.columns c ON t.object_id = c.object_id
                            WHERE  t.name LIKE @likePattern2  AND c.name LIKE '%UD%' GROUP BY   t.name HAVING  COUNT(DISTINCT c.column_id) > 0
                            union
							SELECT  t.name AS definetable,2 as tabletype FROM  sys.tables t 
                            JOIN  sys.columns c ON t.object_id = c.object_id
                            WHERE  t.name ='Bas_Bom_UserDefine' GROUP BY   t.name HAVING  COUNT(DISTINCT c.column_id) > 0                            
                            union
							SELECT  t.name AS definetable,2 as tabletype FROM  sys.tables t 
                            JOIN  sys.columns c ON t.object_id = c.object_id
                             WHERE  t.name ='Bas_OrderBom_UserDefine' GROUP BY   t.name HAVING  COUNT(DISTINCT c.column_id) > 0                            
							union
							SELECT  t.name AS definetable,2 as tabletype FROM  sys.tables t 
                            JOIN  sys.columns c ON t.object_id = c.object_id
                            WHERE  t.name ='Bas_ProcedureFlow_UserDefine' GROUP BY   t.name HAVING  COUNT(DISTINCT c.column_id) > 0
                            union
                            SELECT  t.name AS TableName,1 as tabletype FROM  sys.tables t 
                            JOIN  sys.columns c ON t.object_id = c.object_id
                            WHERE  t.name LIKE @likePattern1  AND c.name LIKE '%UD%' 
							and t.name !='Bas_Bom_UserDefine'
							and t.name !='Bas_OrderBom_UserDefine'
							and t.name !='Bas_ProcedureFlow_UserDefine'
							GROUP BY   t.name HAVING  COUNT(DISTINCT c.column_id) > 0";

            // Tables matching the bill_ or mod_ pattern that have a column containing UD are
            // tagged 2. The three named Bas tables are tagged 2 whatever their columns are. Other
            // tables matching bas_ that have a UD column are tagged 1. UNION removes duplicates
            // and takes column names from the first select, so the TableName alias still fills
            // DefineTable.
            var userDefineTableList = db.Query<UserDefineParams>(searchsql, param: param, transaction: db.Transaction).ToList();

            return userDefineTableList;
        }

        public bool NotSelectTable(string tableName)
        {
            //不要根据UDA字段同步的表
            var excludeList = new List<string>()
            {
                "Bas_Bom_UserDefine",
                "Bas_OrderBom_UserDefine",
                 "Bas_ProcedureFlow_UserDefine"
            };

            // List.Contains uses ordinal, case-sensitive comparison, so a name in different casing
            // is not excluded.
            return excludeList.Contains(tableName);
        }

        /// <summary>
        /// 获取用户自定义视图名称，类型，可见的状态下
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<UserDefineParams> GetUserDefineColumnList(IDbContext db, int FiledType, bool IsAll = false)
        {
            var dbparam = new SqlDbParameters();
            dbparam.Add("@filedType", FiledType);
            // The default IsAll false adds the Visible filter. Only the selected columns fill
            // UserDefineParams; its other properties stay at their defaults.
            var sql = "select UserDefineColumnName,DefaultName,UseType,DataLen,ColumnID from Sys_Column_UserDefineDisplayName where filedType = @filedType ";
            if (IsAll == false)
            {
                sql += " and Visible = 1";
            }
            var userColumnNameList = db.Query<UserDefineParams>(sql, param: dbparam, transaction: db.Transaction).ToList();
            return userColumnNameList;
        }

        /// <summary>
        /// 检查是否存在该自定义数据表该字段
        /// </summary>
        /// <param name="db"></param>
        /// <param name="TableName"></param>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        public bool CheckTableFiled(IDbContext db, string TableName, string ColumnName)
        {
            var dbparam = new SqlDbParameters();
            dbparam.Add("@TableName", TableName);
            dbparam.Add("@ColumnName", ColumnName);
            var sql = "SELECT 1  FROM INFORMATION_SCHEMA.COLUMNS  WHERE TABLE_NAME = @TableName AND COLUMN_NAME = @ColumnName";
            // Runs one query per table and column pair, and matches on table name alone, without a
            // schema.
            var result = db.QuerySingle<int>(sql, param: dbparam, transaction: db.Transaction);
            if (result == 1)
            {
                return true;
            }
            return false;

        }

        //检查主表对应的自定义字段是否存在约束
        public string GetColumnConstraint(IDbContext db, string TableName, string ColumnName)
        {
            var dbparam = new SqlDbParameters();
            dbparam.Add("@TableName", TableName);
            dbparam.Add("@ColumnName", ColumnName);
            var sql = @"SELECT  dc.name
                                FROM sys.default_constraints dc
                                JOIN sys.columns c ON dc.parent_column_id = c.column_id AND dc.parent_object_id = c.object_id
                                JOIN sys.objects o ON c.object_id = o.object_id
                                WHERE o.name = @TableName AND c.name = @ColumnName;";
            // Gives the name of the default constraint bound to that column on the named table.
            var result = db.QuerySingle<string>(sql, param: dbparam, transaction: db.Transaction);
            return result;
        }

        /// <summary>
        /// 执行创建自定义视图的存储过程
        /// </summary>
        /// <param name="db"></param>
        public void ExecCreateUserDefineView(IDbContext db)
        {
            db.Execute("Gp_Create_UserDefine_View", transaction: db.Transaction, commandType: CommandType.StoredProcedure);
        }
        //FiledType只处理自定义设置里的FiledType的是新增或者修改

        /// <summary>
        /// 这里是基础自定义视图更新时执行
        /// 当点击保存自定义面板时的自定义的设置，用于添加对应类型的自定义面板的字段，处理方式是所有的表都执行，不区分单表双表
        /// 如果需要执行视图则最后执行视图存储视图，切记切记
        /// </summary>
        /// <param name="db"></param>
        /// <param name="FiledType"></param>
        public void InsertBaseSelectColumnToUserDefineTable(IDbContext db, int FiledType)
        {
            //所有要进行的表的表名的字典，从所有表里筛选固定前缀的表
            var UserTableList = this.GetUserDefineTableList(db);

            //用户自定义类型的字段名称
            var userColumnNameList = this.GetUserDefineColumnList(db, FiledType);

            var insertSql = new StringBuilder();


            // Only type 2 tables are used, together with the visible UseType 2 columns of this
            // FiledType. The three Bas tables come back as type 2 from the query but are skipped
            // by NotSelectTable.
            var definetableList = UserTableList.Where(s => s.TableType==2 ).ToList();
            var newdefinecolumnList = userColumnNameList.Where(s => s.UseType == 2).ToList();
            foreach (var item in definetableList)
            {
                if (NotSelectTable(item.DefineTable) == false)
                {
                    foreach (var columnitem in newdefinecolumnList)
                    {
                        if (CheckTableFiled(db, item.DefineTable, columnitem.UserDefineColumnName) == false)
                        {
                            // Each missing column becomes INT NOT NULL with a default constraint
                            // named DF_ plus table plus column; table T and column C give DF_T_C.
                            // SQL Server fills existing rows with the default 0, so adding a NOT
                            // NULL column to a non-empty table succeeds.
                            insertSql.AppendLine(" ALTER TABLE  [" + item.DefineTable + "] ADD [" + columnitem.UserDefineColumnName + "] INT CONSTRAINT [DF_" + item.DefineTable + "_" + columnitem.UserDefineColumnName + "]  DEFAULT(0) NOT NULL");
                        }
                    }
                }

            }
           
            // All the ALTER statements go as one batch in the caller's transaction, and only when
            // at least one column was missing.
            if (!string.IsNullOrEmpty(insertSql.ToString()))
            {
              db.Execute(insertSql.ToString(), null, db.Transaction);
            }
        }
    }

    /// <summary>
    /// One row shape shared by the helper queries. Each query fills only the properties it selects;
    /// table discovery, for example, fills only DefineTable and TableType.
    /// </summary>
    public class UserDefineParams
    {
        public int NumberDefineCount { get; set; }
        public int ShowOrder { get; set; }
        public int ColumnID { get; set; }
        public int ColumnNumber { get; set; }
        public int DefaultNumber { get; set; }
        public string UserDefineColumnName { get; set; }
        public string DefaultName { get; set; }
        public int UseType { get; set; }
        public string DefineTable { get; set; }
        public int TableType { get; set; }
        public int DataLen { get; set; }
    }

    /// <summary>
    /// Resolved as a transient dependency. It picks the IUerDefineConfigManger registered under the
    /// FiledType's enum name and forwards the save to it.
    /// </summary>
    public class UserDefineManger : IUserDefineManger, Galbenia.Dependency.ITransientDependency
    {
        public Galbenia.Dependency.IIocManager iocManager { get; set; }

        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }
        public ILogger Logger { get; set; } = NullLogger.Instance;

        public UserDefineManger(Galbenia.Dependency.IIocManager ioc)
        {
            this.iocManager = ioc;
        }

        public ResultOutput UserDefineSave(IDbContext db, DefineConfigInput defineConfigInput)
        {
            // ResolveAsDisposable releases the resolved manager when the using block ends, after
            // the result has been taken. A missing registration throws FatalException, and in
            // SaveDefine's task that jumps to the catch and skips the remaining items.
            using (var obj = this.iocManager.ResolveAsDisposable<IUerDefineConfigManger>(defineConfigInput.FiledType.ToString()))
            {
                if (obj.Object == null)
                {
                    throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "IUerDefineConfigManger.DefineConfigSave"));
                }
                var result = obj.Object.DefineConfigSave(db, defineConfigInput);
                return result;
            }
        }
    }
}
