/*
 * Saves the settings for basic selection field types, such as departments and staff, where one
 * request can carry several field types. Each listed column gets its count, its visibility and its
 * table columns updated. All of this runs in one transaction, and the user-defined view is rebuilt
 * once at the end. A failure rolls everything back and comes back as an ERROR result.
 */
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.BillUserDefineConfig;
using Galbenia.Dependency;
using System;
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig.BasSelectDefine
{
    /// <summary>
    /// 基本选单类型
    /// </summary>
    [IocServiceNamed("BasSelectDefine")]
    public class BasSelectDefine : IUerDefineConfigManger, ITransientDependency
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
                //包括“部门、人员、会计科目、客户供应商、仓库、商品选项卡、商品单位、单据类型”
                UserDefineHelper udHelper = new UserDefineHelper();
                // Each entry carries its own field type and count, unlike the single-type
                // handlers. An empty list goes straight to the view rebuild.
                foreach (var column in defineConfigInput.UserDefineColumnList)
                {
                    var filedType = (int)column.FiledType;
                    var editCount = column.SettingCount;
                    //1、保存配置栏目数
                    udHelper.ModifyDefineConfigCount(db, editCount, filedType);
                    //2.更新是否显示
                    udHelper.ModifyDefineVisible(db, editCount, filedType);
                    //3创建表栏位及视图
                    udHelper.InsertBaseSelectColumnToUserDefineTable(db, filedType);
                }
                //5.创建视图
                udHelper.ExecCreateUserDefineView(db);
                //提交事务
                db.Commit();
                return output;
            }
            catch (Exception ex)
            {
                // Any failure inside the loop, including one on a later entry, discards the work
                // done for earlier entries as well.
                output.Code = "ERROR";
                output.Msg = ex.Message;
                //回滚
                db.Rollback();
                return output;
            }
        }
    }
}
