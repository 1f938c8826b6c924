/*
 * Saves the settings for relevance-type user-defined fields. Inside one transaction it stores the
 * field count and the visibility and then rebuilds the user-defined views. On any exception it
 * rolls back and returns Code "ERROR" with the message. InsertColumnToUserDefineTable is a
 * separate public method. It builds ALTER TABLE statements that add missing DATETIME columns to
 * detail tables and executes them as one batch.
 */
using TelriDor.DbConnection;
using Galbenia.Dependency;
using System;
using System.Linq;
using System.Text;
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig.RelevanceDefine
{
    /// <summary>
    /// 关联类型
    /// </summary>
    [IocServiceNamed("RelevanceDefine")]
    public class RelevanceDefine : IUerDefineConfigManger, ITransientDependency
    {
        /// <summary>
        /// 定义配置保存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="defineConfigInput"></param>
        /// <returns></returns>
        public ResultOutput DefineConfigSave(IDbContext db, DefineConfigInput defineConfigInput)
        {
            // Relevance fields only store the count and the visibility and rebuild the views; no
            // table columns are created during this save.
            ResultOutput output = new ResultOutput();
            try
            {
                // The count update, the visibility update and the view rebuild all use this db, so
                // they are committed or rolled back together.
                db.BeginTransaction();
                // Both values come from the top-level input; UserDefineColumnList is not read
                // during this save.
                var filedType = (int)defineConfigInput.FiledType;
                var editCount = defineConfigInput.SettingCount;
                UserDefineHelper udHelper = new UserDefineHelper();
                //1、保存配置栏目数
                udHelper.ModifyDefineConfigCount(db, editCount, filedType);
                //2.更新是否显示
                udHelper.ModifyDefineVisible(db, editCount, filedType);
                //5.创建视图
                udHelper.ExecCreateUserDefineView(db);
                //提交事务
                db.Commit();
                return output;
            }
            catch (Exception ex)
            {
                // Code is set only on failure; on success the output is returned as it was
                // created.
                output.Code = "ERROR";
                output.Msg = ex.Message;
                //回滚
                db.Rollback();
                return output;
            }
        }

        /// <summary>
        /// 将自定义列插入到自定义表中上
        /// </summary>
        public void InsertColumnToUserDefineTable(IDbContext db, UserDefineHelper ud, int FiledType)
        {
            // Each detail table is paired with each detail column. For example, 3 detail tables
            // and 2 missing columns give 6 statements.
            var tableList = ud.GetUserDefineTableList(db);
            var userDefineColumnList = ud.GetUserDefineColumnList(db, FiledType, false);
            StringBuilder sb_Sqls = new StringBuilder();
            //明细
            var tableListDetail = tableList.Where(s => s.TableType == (int)BillUserDefineTableTypeEnum.FiledTypeDetail).ToList();
            // Only detail tables and detail-use columns are considered, so bill tables get no
            // columns from this method.
            var UserDefineColumnListDetail = userDefineColumnList.Where(s => s.UseType == (int)BillUserDefineTableTypeEnum.FiledTypeDetail).ToList();
            foreach (var table in tableListDetail)
            {
                // Existence is checked in the database for each pair before any statement is
                // executed.
                foreach (var column in UserDefineColumnListDetail)
                {
                    // Columns that already exist are skipped, so calling this again leaves their
                    // types unchanged.
                    if (ud.CheckTableFiled(db, table.DefineTable, column.UserDefineColumnName) == false)
                    {
                        sb_Sqls.AppendLine($" ALTER TABLE  [{table.DefineTable}] ADD [{column.UserDefineColumnName}] DATETIME NULL CONSTRAINT [DF_{table.DefineTable}_{column.UserDefineColumnName}] ");
                    }
                }
            }

            // When every column already exists, the builder stays empty and no SQL is sent.
            if (!string.IsNullOrEmpty(sb_Sqls.ToString()))
            {
                // The statements run as a single batch on db, so they join whatever transaction db
                // has open.
                db.Execute(sb_Sqls.ToString(), null);
            }
        }
    }
}
