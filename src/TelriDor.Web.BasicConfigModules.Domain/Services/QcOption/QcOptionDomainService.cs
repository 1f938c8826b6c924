/*
 * Writes quality-check option rows of TB_Bas_QcOption_Entity. SaveQcOption works inside a context
 * and transaction owned by the caller, while Delete opens its own context and transaction from the
 * factory and stores the context in the IDbContext property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcOption;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.QcOption;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.QcOption
{
    public class QcOptionDomainService :  IQcOptionDomainService, ITransientDependency
    {

        private IQcOptionRepository _QcOptionRepository;

        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;


        public QcOptionDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        
        }



        /// <summary>
        /// 保存
        /// </summary>
        public void SaveQcOption(Dictionary<string, List<TB_Bas_QcOption_Entity>> entity, IDbContext IDbContext)
        {
            // For each dictionary key, Delete is given an entity carrying only that key as PQSId,
            // and then the key's list is inserted, both on the caller's transaction. Nothing is
            // committed or rolled back here, so after a thrown Exception the caller must do so. An
            // empty dictionary does nothing.
            try
            {

                foreach (var item in entity)
                {
                    IDbContext.Delete(new TB_Bas_QcOption_Entity() { PQSId = item.Key }, IDbContext.Transaction);

                    IDbContext.InsertableRange<TB_Bas_QcOption_Entity>(item.Value, IDbContext.Transaction).Execute();


                }




            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }



        }


        public bool Delete(DeleteQcOptionEntity entites)
        {

            using (IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();

                try
                {
                    // Each detail removes the rows that match all three of PQSId, PID and PQID.
                    // The whole batch commits together or rolls back, and true is returned only
                    // after commit; an empty Details list commits nothing and still returns true.
                    foreach (var item in entites.Details)
                    {
                        var entity = IDbContext.Deleteable<TB_Bas_QcOption_Entity>(IDbContext.Transaction).Where(s => s.PQSId == item.PQSId && s.PID == item.PID && s.PQID == item.PQID).Execute();
                    }

                    IDbContext.Commit();
                 
                    return true;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();

                    throw new Exception(ex.Message);
                }
            
                

            }
        }




    }
}
