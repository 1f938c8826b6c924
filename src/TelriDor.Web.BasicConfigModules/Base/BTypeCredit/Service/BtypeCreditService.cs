/*
 * Database side of the credit pages; each method opens its own IDbContext from the
 * IDbContextFactory resolved through IocInstance. CopyCredit and Save stamp the session EID onto
 * the dto as OperatorId before calling their stored procedures. GetLevel builds a level list from
 * the highest level in bas_stype.
 */
using System;
using System.Linq;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Service
{
    public class BtypeCreditService : IBtypeCreditService
    {
        public bool CopyCredit(BTypeCreditCopyDto dto)
        {
            dto.OperatorId = SessionManager.EID.ToString();
            
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@sid", dto.SID);
                parameters.Add("@sid1", dto.SID1);
                parameters.Add("@OperatorId", dto.OperatorId);
                int result = dbContext.ExecuteNonQueryProcedure("Gp_BtypeCreditCopy", parameters);
                // Only a procedure result of 0 counts as success; any other value returns false.
                return result == 0;
            }
        }

        public IHashObjectList GetLevel()
        {
            var strSql = @"select max(level) from bas_stype";
            int lvCount = 0;

            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                lvCount = dbContext.ExecuteScalar<int>(strSql, null);
            }

            IHashObjectList list = new HashObjectList();
            // Example: a maximum level of 3 yields entries "1", "2", "3", while a maximum of 0
            // yields an empty list.
            if (lvCount == 0)
            {
                return list;
            }
            IHashObject obj = null;
            for (int i = 1; i <= lvCount; i++)
            {
                obj = new HashObject();
                obj["level"] = i.ToString();
                list.Add(obj);
            }
            return list;
        }

        public int Save(BTypeCreditDto dto)
        {
             // Its return value is not used, and because it runs before the try, an exception from
             // it is not rewrapped below.
             ApplicationUtil.GetBaseInfo("bas_stype", dto.SID, 1);
            int success = 0;
            try
            {
                dto.OperatorId = SessionManager.EID.ToString();
               

                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@sid", dto.SID);
                    parameters.Add("@bid", dto.BID);
                    parameters.Add("@OperatorId", dto.OperatorId);
                    parameters.Add("@credit", dto.Credit);
                    parameters.Add("@iscredit", dto.Iscredit);
                    parameters.Add("@OperateSign", dto.OperateSign);

                    success = dbContext.ExecuteNonQueryProcedure("Gp_BtypeCreditSet", parameters);
                }
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception with only the original message; the original
                // exception type and stack trace are not kept.
                throw new Exception(ex.Message.ToString());
            }
            return success;
        }
    }
}
