/*
 * Saves VIP parameter settings by flattening the settings entity into name/value rows and passing
 * them as one table to the GP_SaveVipConfig stored procedure. Save opens a context and transaction
 * in the IDbContext property and calls DoSave. On success it commits; on failure it logs, rolls
 * back and rethrows. DoSave builds the table with CreateData and executes it through a second
 * context that it creates itself.
 */
using System;
using System.Data;
using System.Reflection;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.VipModules.Core;

namespace TelriDor.Web.VipModules.Core.VipParameterSetting.Domain
{
    public class VipParameterSettingDomainService : IVipParameterSettingDomainService, ITransientDependency
    {
        protected IDbContext IDbContext { get; set; }
        public ILogger Logger { get; set; } = FrameWorks.IocInstance.Log;
        protected IDbContextFactory DbContextFacotry { get; }

        public VipParameterSettingDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Save(VipParameterSettingEntity entity)
        {
            if (entity == null)
                throw new NullReferenceException("entity");

            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    DoSave(entity);
                    this.IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    this.Logger.Log(LogLevel.Error, ex.Message,ex);
                    this.IDbContext.Rollback();
                    throw;
                }
            }
            return true;
        }

        public void DoSave(VipParameterSettingEntity entity)
        {
            var dt = this.CreateData<VipParameterSettingEntity>(entity);
            // This context is separate from the IDbContext that Save opened, and it is this
            // context's own Transaction that gets passed to Execute.
            using (var dbc = this.DbContextFacotry.Create())
            {
                //存储过程方式
                var dbParameter = new SqlDbParameters();
                dbParameter.Add("@table",dt);
                dbc.Execute("GP_SaveVipConfig", dbParameter, dbc.Transaction, commandType: CommandType.StoredProcedure);
            }

        }

        /// <summary>
        /// Makes one row per public property of T, so MinCanUseCent = 5 becomes (MinCanUseCent,
        /// "5"). The columns are given no type, so they hold strings.
        /// </summary>
        public DataTable CreateData<T>(T entity)
        {
            DataTable dt = new DataTable();
            //为DataTable增加行
            dt.Columns.Add("ConfigName");
            dt.Columns.Add("ConfigValue");
            // Properties come from the compile-time type T, so extra properties of a subclass
            // passed as the base type are left out.
            Type type = typeof(T);        //获取对象对应的类， 对应的类型
            foreach (PropertyInfo p in type.GetProperties())
            {
                DataRow workRow = dt.NewRow();
                workRow["ConfigName"] = p.Name;
                workRow["ConfigValue"] = p.GetValue(entity,null);
                dt.Rows.Add(workRow);
            }
            return dt;
        }
    }
}
