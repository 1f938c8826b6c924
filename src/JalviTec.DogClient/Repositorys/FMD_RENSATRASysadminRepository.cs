/*
 * Manages the admin records kept per company in the master database. It offers lookups and deletes
 * by company ID or dog number, an upsert keyed on CompanyID, and table upkeep. Update compares the
 * live column count of fmd_rwxsysadmin with a fixed count and re-runs SqlSugar's CodeFirst table
 * setup when they differ.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JalviTec.DogClient.Entitys;
using SqlSugar;
using System;

namespace JalviTec.DogClient.Repositorys
{
    public class FMD_RensatraSysAdminRepository: BaseRepository<FMD_RENSATRASysadminEntity>
    {
        /// <summary>
        /// Update expects the table to have this many columns. Any other count, including 0 when
        /// the table is absent, triggers InitTables.
        /// </summary>
        private const int ColumnCount =  16;
        public FMD_RensatraSysAdminRepository(ISqlSugarClient context): base(context)
        {
        }

        /// <summary>
        /// Returns the number of rows deleted, which is 0 when none match.
        /// </summary>
        public int DeleteWithCompanyID(long companyID)
        {
            return this.Db.Deleteable<FMD_RENSATRASysadminEntity>(where => where.CompanyID == companyID).ExecuteCommand();
        }
        public int DeleteWithDog(string dogNo)
        {
            return this.Db.Deleteable<FMD_RENSATRASysadminEntity>(where => where.DogNumber == dogNo).ExecuteCommand();
        }

        public FMD_RENSATRASysadminEntity? QueryWithCompanyID(long companyID)
        {
            return GetFirst(exp => exp.CompanyID == companyID);
        }

        public FMD_RENSATRASysadminEntity? QueryAsDogNo(string dogNo)
        {
            return GetFirst(exp => exp.DogNumber == dogNo);
        }

        public void AddOrUpdate(FMD_RENSATRASysadminEntity entity)
        {
            // CreateTime is reset to the current UTC time on both insert and update.
            // AccountRepository.WriteAccountInfo compares it with the stored write time to decide
            // whether to rewrite the license rows.
            entity.CreateTime = DateTime.UtcNow;

            // An existing row with this CompanyID is updated by CompanyID. Otherwise a new row is
            // inserted and the generated identity is written back into entity.
            if (IsAny(exp => exp.CompanyID == entity.CompanyID))
            {
                //执行更新
                this.AsUpdateable(entity)
                    .WhereColumns(it => new { it.CompanyID }) 
                    .ExecuteCommand();
            }
            else
            {
                //执行插入
                this.AsInsertable(entity).ExecuteCommandIdentityIntoEntity();
            }
        }

        public void InitTables()
        {
            // Builds the table from the entity's mapping through SqlSugar's CodeFirst.
            Db.CodeFirst.InitTables<FMD_RENSATRASysadminEntity>();
        }
        /// <summary>
        /// 更新表结构
        /// </summary>
        public void Update()
        {
            if (GetColumns().Count != ColumnCount)
            {
                InitTables();
            }
        }

        /// <summary>
        /// 获取数据表字段
        /// </summary>
        /// <returns></returns>
        public IList<string> GetColumns()
        {
            // Lists column names from the SysColumns catalog; when the table does not exist,
            // Object_Id gives NULL and the list is empty.
            return Db.Ado.SqlQuery<string>("select [name] FROM SysColumns Where id=Object_Id('fmd_rwxsysadmin')");
        }

        public bool ExitsTable()
        {
            var exitSql = "IF EXISTS(SELECT  [name] FROM dbo.SysObjects WHERE ID = object_id(N'[fmd_rwxsysadmin]') AND OBJECTPROPERTY(ID, 'IsTable') = 1) SELECT 1 as ext  ELSE SELECT 0 as ext";
            // The query always returns one row: 1 when an object of that name exists and is a
            // table, otherwise 0.
            return Db.Ado.SqlQuery<int>(exitSql).First() == 1;
        }
    }
}
