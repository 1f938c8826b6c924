/*
 * Saves text-type user-defined field settings in one transaction. It updates the configured count
 * and writes each column's new length to the column definitions. It then updates visibility and
 * brings the bill-header and detail tables into line, adding missing NVARCHAR columns and resizing
 * existing ones, before rebuilding the view. The length update runs before the table step, whose
 * column list supplies the DataLen used for the NVARCHAR sizes. Errors roll back and come back as
 * an ERROR result.
 */
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.BillUserDefineConfig;
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig.TextDefine
{
    /// <summary>
    /// 文本类型
    /// </summary>
    [IocServiceNamed("TextDefine")]
    public class TextDefine : IUerDefineConfigManger, ITransientDependency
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
                //2、修改文本类型字段长度
                ModifyTetxColumnLen(db, udHelper, defineConfigInput.UserDefineColumnList);
                //3.更新是否显示
                udHelper.ModifyDefineVisible(db, editCount, filedType);
                //4、将新添设置的列加到用户自定表中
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
        /// Joins the stored text columns with the input on DefaultName and copies each matched
        /// input DataLen onto that ColumnID. Input entries with no stored match, and stored columns
        /// absent from the input, are left alone. A DefaultName that appears twice on either side
        /// yields one update row per matching pair.
        /// </summary>
        public void ModifyTetxColumnLen(IDbContext db, UserDefineHelper ud, List<UserDefineColumnInput> UserDefineColumnList)
        {
            var userDefines = ud.GetUserDefineColumnList(db, (int)DefineFiledTypeEnum.TextDefine, true);

            var updateMoudleParam = userDefines.Join(UserDefineColumnList, c => c.DefaultName,
                    d => d.DefaultName,
                    (e, d) => new Sys_Column_UserDefineDisplayNameEntity
                    {
                        ColumnID = e.ColumnID,
                        DataLen = d.DataLen
                    }).ToList();

            // Only DataLen is written, keyed by ColumnID, on the open transaction. An empty join
            // changes no rows.
            var effectCount = db.UpdateableRange(updateMoudleParam, db.Transaction).UpdateColumns(a => new { a.DataLen })
                                    .WhereColumns(a => new { a.ColumnID })
                                    .Execute();
        }


        public void InsertColumnToUserDefineTable(IDbContext db, UserDefineHelper ud, int FiledType)
        {
            var tableList = ud.GetUserDefineTableList(db);
            var userDefineColumnList = ud.GetUserDefineColumnList(db, FiledType, false);

            //单据
            var tableListBill = tableList.Where(s => s.TableType == (int)BillUserDefineTableTypeEnum.FiledTypeBill).ToList();
            var UserDefineColumnListBill = userDefineColumnList.Where(s => s.UseType == (int)BillUserDefineTableTypeEnum.FiledTypeBill).ToList();

            StringBuilder sb_Sqls = new StringBuilder();
            foreach (var table in tableListBill)
            {
                foreach (var column in UserDefineColumnListBill)
                {
                    // A missing column is added. An existing one is resized to the current
                    // DataLen, which first requires dropping its default constraint, because SQL
                    // Server will not alter a column that a default constraint depends on. The
                    // constraint is then re-created under the standard name.
                    if (ud.CheckTableFiled(db, table.DefineTable, column.UserDefineColumnName) == false)
                    {
                        // For example, DataLen 50, table T_Bill_Define and column Txt1 give "ADD
                        // [Txt1] NVARCHAR(50) CONSTRAINT [DF_T_Bill_Define_Txt1] DEFAULT('') NOT
                        // NULL". The empty-string default lets the NOT NULL column be added to a
                        // table that already holds rows.
                        sb_Sqls.AppendLine($" ALTER TABLE  [{table.DefineTable}] ADD [{column.UserDefineColumnName}] NVARCHAR({column.DataLen.ToString()}) CONSTRAINT [DF_{table.DefineTable}_{column.UserDefineColumnName}]  DEFAULT('')  NOT NULL;");
                    }
                    else
                    {
                        // The constraint name is looked up rather than assumed, since it may
                        // differ from DF_table_column. When none is found, only the alter and
                        // re-add statements are emitted.
                        var constrainName = ud.GetColumnConstraint(db, table.DefineTable, column.UserDefineColumnName);
                        if (!string.IsNullOrEmpty(constrainName))
                        {
                            sb_Sqls.AppendLine($" ALTER TABLE [{table.DefineTable}]  DROP CONSTRAINT [{constrainName}];");
                        }
                        // NOT NULL is stated again because ALTER COLUMN otherwise applies the
                        // session's default nullability.
                        sb_Sqls.AppendLine($" ALTER TABLE [{table.DefineTable}]  ALTER COLUMN [{column.UserDefineColumnName}] NVARCHAR({column.DataLen.ToString()}) NOT NULL;");
                        // Re-adding the default restores the '' default under the DF_table_column
                        // name, so a later save finds and drops it the same way.
                        sb_Sqls.AppendLine($" ALTER TABLE [{table.DefineTable}]  ADD CONSTRAINT  [DF_{table.DefineTable}_{column.UserDefineColumnName}] DEFAULT '' FOR [{column.UserDefineColumnName}];");
                    }

                }
            }

            //明细
            var tableListDetail = tableList.Where(s => s.TableType == (int)BillUserDefineTableTypeEnum.FiledTypeDetail).ToList();
            var UserDefineColumnListDetail = userDefineColumnList.Where(s => s.UseType == (int)BillUserDefineTableTypeEnum.FiledTypeDetail).ToList();
            // Detail tables get the same add-or-resize treatment, using the detail-use columns.
            foreach (var table in tableListDetail)
            {
                foreach (var column in UserDefineColumnListDetail)
                {
                    if (ud.CheckTableFiled(db, table.DefineTable, column.UserDefineColumnName) == false)
                    {
                        sb_Sqls.AppendLine($" ALTER TABLE  [{table.DefineTable}] ADD [{column.UserDefineColumnName}] NVARCHAR({column.DataLen.ToString()}) CONSTRAINT [DF_{table.DefineTable}_{column.UserDefineColumnName}]  DEFAULT('')  NOT NULL");
                    }
                    else
                    {
                        var constrainName = ud.GetColumnConstraint(db, table.DefineTable, column.UserDefineColumnName);
                        if (!string.IsNullOrEmpty(constrainName))
                        {
                            sb_Sqls.AppendLine($" ALTER TABLE [{table.DefineTable}]  DROP CONSTRAINT [{constrainName}];");
                        }
                        sb_Sqls.AppendLine($" ALTER TABLE [{table.DefineTable}]  ALTER COLUMN [{column.UserDefineColumnName}] NVARCHAR({column.DataLen.ToString()}) NOT NULL;");
                        sb_Sqls.AppendLine($" ALTER TABLE [{table.DefineTable}]  ADD CONSTRAINT  [DF_{table.DefineTable}_{column.UserDefineColumnName}] DEFAULT '' FOR [{column.UserDefineColumnName}];");
                    }
                }
            }

            // Unlike the numeric handler, existing columns also emit statements, so the batch is
            // empty only when there are no matching table and column pairs.
            if (!string.IsNullOrEmpty(sb_Sqls.ToString()))
            {
                db.Execute(sb_Sqls.ToString(), null);
            }
        }
    }
}
