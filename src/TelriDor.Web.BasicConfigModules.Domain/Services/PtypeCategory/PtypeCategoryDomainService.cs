/*
 * Saves a product category by mapping the entity onto the parameters of the P_Bas_SaveGoodsType
 * stored procedure. Each call runs on a fresh context inside one transaction. A successful call
 * commits; on any error it rolls back and rethrows as BasicException, carrying only the message.
 */
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeCategory;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Ptype;
using System;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Web;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PtypeCategory
{
    /// <summary>
    /// 商品数据操作实现类
    /// </summary>
    public class PtypeCategoryDomainService : IPtypeCategoryDomainService, ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;

        public PtypeCategoryDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        public void DoSave(PtypeCategoryEntity entity)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    var parameter = new SqlDbParameters();
                    // When OpType is "a", the procedure gets an empty PCID instead of entity.PCID;
                    // every other OpType passes the existing PCID.
                    if (entity.OpType == "a")
                    {
                        parameter.Add("@PCID", string.Empty);
                    }
                    else {
                        parameter.Add("@PCID", entity.PCID);
                    }
                    parameter.Add("@UserCode", entity.UserCode);
                    parameter.Add("@FullName", entity.FullName);
                    parameter.Add("@Parid", entity.Parid);
                    // @Leveal is always sent as 0, whatever the entity holds.
                    parameter.Add("@Leveal", 0);
                    parameter.Add("@Comment", entity?.Comment);
                    // OpType is also passed through unchanged, so the procedure receives the same
                    // value that chose the PCID above.
                    parameter.Add("@optype", entity.OpType);
                    IDbContext.Execute("P_Bas_SaveGoodsType", parameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    // Callers see a BasicException with the original message; the original
                    // exception type is not kept.
                    throw new BasicException(ex.Message);
                }
            }
        }
    }
}
