/*
 * Saves the assembly-part user-defined field settings in one database transaction. It updates the
 * configured column count and visibility for the input's single field type, then rebuilds the
 * user-defined view. Any exception rolls all of this back, and the failure is reported through the
 * returned result rather than thrown.
 */
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.BillUserDefineConfig;
using Galbenia.Dependency;
using System;
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig.AssemblyDefine
{
    /// <summary>
    /// 装配件
    /// </summary>
    [IocServiceNamed("AssemblyDefine")]
    public class AssemblyDefine : IUerDefineConfigManger, ITransientDependency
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
                // The transaction starts before any helper call so that the count, visibility and
                // view steps are committed or rolled back together.
                db.BeginTransaction();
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
                // On failure the caller gets Code "ERROR" with the exception message; on success
                // the result is returned as constructed.
                output.Code = "ERROR";
                output.Msg = ex.Message;
                //回滚
                db.Rollback();
                return output;
            }
        }
    }
}
