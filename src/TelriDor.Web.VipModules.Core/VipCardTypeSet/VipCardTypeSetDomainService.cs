/*
 * Saves and deletes VIP card type settings through stored procedures, each call in its own
 * transaction on a context created from the factory and stored in the IDbContext property.
 * DealLxSet copies the entity's fields into named parameters, turns the points-to-money exchange
 * list into a two-column DataTable via CentToMoneyTable, executes Gp_nVipInsertCardSet and
 * commits. DelLxSet runs Gp_DelVipCardLx for one id and returns the procedure's output value. Both
 * roll back and rethrow on failure.
 */
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System.Data;
using System;
using TelriDor.Web.VipModules.Core;

namespace TelriDor.Web.VipModules.Core.VipCardTypeSet
{
    public class VipCardTypeSetDomainService : IVipCardTypeSetDomainService, ITransientDependency
    {
        protected IDbContext IDbContext { get; set; }
        public ILogger Logger { get; set; } = FrameWorks.IocInstance.Log;
        protected IDbContextFactory DbContextFacotry { get; }

        public VipCardTypeSetDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public bool DealLxSet(VipCardTypeSetEntity entity)
        {
            // A null entity fails before any context is created.
            if (entity == null)
                throw new NullReferenceException("entity");

            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    var dbParameter = new SqlDbParameters();
                    dbParameter.Add("ntype", entity.Ntype);
                    dbParameter.Add("typename", entity.Typename);
                    dbParameter.Add("discounttype", entity.Discounttype);
                    dbParameter.Add("cardtypediscount", entity.Cardtypediscount);
                    dbParameter.Add("ifjf", entity.Ifjf);
                    dbParameter.Add("comment ", entity.Comment);
                    dbParameter.Add("validdate ", entity.Validdate);
                    dbParameter.Add("validtype ", entity.Validtype);
                    // PointRules is sent under the name jfgz.
                    dbParameter.Add("jfgz", entity.PointRules);
                    dbParameter.Add("givecent", entity.Givecent);
                    dbParameter.Add("typelevel", entity.Typelevel);
                    dbParameter.Add("standardcent", entity.Standardcent);
                    dbParameter.Add("deductcent", entity.Deductcent);
                    dbParameter.Add("VipCardTypeId", entity.VipCardTypeId);
                    dbParameter.Add("IfBirthDay", entity.IfBirthDay);
                    dbParameter.Add("BirthDayMultiple", entity.BirthDayMultiple);
                    dbParameter.Add("IfDate", entity.IfDate);
                    dbParameter.Add("DateMultiple", entity.DateMultiple);
                    dbParameter.Add("StartDate", entity.StartDate);
                    dbParameter.Add("EndDate", entity.EndDate);
                    dbParameter.Add("IfSalesIntegral", entity.IfSalesIntegral);
                    // The employee id comes from the session, not from the entity.
                    dbParameter.Add("eid", SessionManager.EID);
                    dbParameter.Add("CentToMoney", entity.CentToMoney);
                    // The exchange list goes as a single DataTable parameter built by
                    // CentToMoneyTable.
                    dbParameter.Add("centtomoneyset", this.CentToMoneyTable(entity.Centtomoneyset));
                    this.IDbContext.Execute("Gp_nVipInsertCardSet", dbParameter, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    this.IDbContext.Commit();
                }
                catch (Exception er)
                {
                    // Rollback runs before the exception propagates, so none of this call's writes
                    // stay in the database.
                    this.IDbContext.Rollback();
                    throw er;
                }
            }
            // True is returned only on success; failures surface as exceptions, never as false.
            return true;

        }
        /// <summary>
        /// Builds a table with decimal columns JFCent and JFMoney. A null or empty list still
        /// yields the table with no rows, while one entry of 100 points and 1 money gives a single
        /// row (100, 1).
        /// </summary>
        private DataTable CentToMoneyTable(IList<IntegralExchangeEntity> list)
        {
            //整理表
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("JFCent", typeof(decimal));
            dataTable.Columns.Add("JFMoney", typeof(decimal));
            if (list != null && list.Count > 0)
            {
                foreach (IntegralExchangeEntity item in list)
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["JFCent"] = ((item.JfCent));
                    dataRow["JFMoney"] = ((item.JfMoney));
                    dataTable.Rows.Add(dataRow);
                }
            }

            return dataTable;
        }

        public int DelLxSet(string nid)
        {
            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                int num = 0;
                try
                {
                    var dbParameter = new SqlDbParameters();
                    dbParameter.Add("@nid", nid);
                    dbParameter.Add("@ID", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_DelVipCardLx", dbParameter, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    num = dbParameter.Get<int>("@ID");
                    this.IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    // Unlike DealLxSet, this method logs failures before rolling back, and the
                    // bare throw keeps the original stack trace.
                    this.Logger.Log(LogLevel.Error, ex.Message, ex);
                    this.IDbContext.Rollback();
                    throw;
                }
                return num;
            }


        }
    }
}
