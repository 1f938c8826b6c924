/*
 * Saves numeric user-defined field settings in one transaction. After the count and visibility
 * updates, each configured numeric column that is missing from a bill-header or detail table is
 * added as NUMERIC(28,8) with a zero default. The user-defined view is then rebuilt. The schema
 * changes are gathered into one SQL batch, which runs on the same context after the transaction
 * has begun.
 */
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.BillUserDefineConfig;
using Galbenia.Dependency;
using System;
using System.Data;
using System.Linq;
using System.Text;
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig.NumberDefine
{
    /// <summary>
    /// 数值类型
    /// </summary>
    [IocServiceNamed("NumberDefine")]
    public class NumberDefine : IUerDefineConfigManger, ITransientDependency
    {
        /// <summary>
        /// 定义配置保存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="defineConfigInput"></param>
        /// <returns></returns>
        public ResultOutput DefineConfigSave(IDbContext db, DefineConfigInput defineConfigInput)
        {
            ResultOutput output = new ResultOutput();
            try
            {
                db.BeginTransaction();
                var filedType = (int)defineConfigInput.FiledType;
                var editCount = defineConfigInput.SettingCount;
                UserDefineHelper udHelper = new UserDefineHelper();
                //1、保存配置栏目数
                udHelper.ModifyDefineConfigCount(db, editCount, filedType);
                //2.更新是否显示
                udHelper.ModifyDefineVisible(db, editCount, filedType);
                //3、将新添设置的列加到用户自定表中
                InsertColumnToUserDefineTable(db, udHelper, filedType);
                //5.创建视图
                udHelper.ExecCreateUserDefineView(db);
                //提交事务
                db.Commit();
                return output;
            }
            catch (Exception ex)
            {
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
            // Reads every user-defined table and the numeric columns for this field type. The
            // false flag is passed to the helper unchanged.
            var tableList = ud.GetUserDefineTableList(db);
            var userDefineColumnList = ud.GetUserDefineColumnList(db, FiledType, false);

            //单据
            var tableListBill = tableList.Where(s => s.TableType == (int)BillUserDefineTableTypeEnum.FiledTypeBill).ToList();
            // Bill-use columns are matched only against bill tables, and detail-use columns only
            // against detail tables. Both use the same enum values, on TableType and UseType.
            var UserDefineColumnListBill = userDefineColumnList.Where(s => s.UseType == (int)BillUserDefineTableTypeEnum.FiledTypeBill).ToList();
            StringBuilder sb_Sqls = new StringBuilder();
            foreach (var table in tableListBill)
            {
                foreach (var column in UserDefineColumnListBill)
                {
                    // Only missing columns are added, so saving again does not re-add a column. A
                    // column that already exists keeps its current type.
                    if (ud.CheckTableFiled(db, table.DefineTable, column.UserDefineColumnName) == false)
                    {
                        // For example, table T_Bill_Define and column Num1 produce "ALTER TABLE
                        // [T_Bill_Define] ADD [Num1] NUMERIC(28,8) CONSTRAINT
                        // [DF_T_Bill_Define_Num1] DEFAULT(0)". Because the constraint name joins
                        // the table name and the column name, each table gets its own default
                        // name.
                        sb_Sqls.AppendLine($" ALTER TABLE  [{table.DefineTable}] ADD [{column.UserDefineColumnName}] NUMERIC(28,8) CONSTRAINT [DF_{table.DefineTable}_{column.UserDefineColumnName}]  DEFAULT(0) ;");
                    }

                }
            }

            //明细
            var tableListDetail = tableList.Where(s => s.TableType == (int)BillUserDefineTableTypeEnum.FiledTypeDetail).ToList();
            var UserDefineColumnListDetail = userDefineColumnList.Where(s => s.UseType == (int)BillUserDefineTableTypeEnum.FiledTypeDetail).ToList();
            foreach (var table in tableListDetail)
            {
                foreach (var column in UserDefineColumnListDetail)
                {
                    if (ud.CheckTableFiled(db, table.DefineTable, column.UserDefineColumnName) == false)
                    {
                        sb_Sqls.AppendLine($" ALTER TABLE  [{table.DefineTable}] ADD [{column.UserDefineColumnName}] NUMERIC(28,8) CONSTRAINT [DF_{table.DefineTable}_{column.UserDefineColumnName}]  DEFAULT(0) ");
                    }
                }
            }

            // When every column already exists, the builder stays empty and no SQL is sent.
            if (!string.IsNullOrEmpty(sb_Sqls.ToString()))
            {
                // All the statements go to the database in a single Execute call.
                db.Execute(sb_Sqls.ToString(), null);
            }
        }
    }
}
