/*
 * Serves the branch price pages. Each method opens its own IDbContext, runs one query, stored
 * procedure or delete, and returns the result as a string, DataTable or affected-row count.
 * GetAllUnitsName flattens the unit table into a single text list. The other methods pass page or
 * DTO values straight through as parameters.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Services
{
    using TelriDor;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
    using System.Data;
    using TelriDor.DbConnection;
    using Galbenia.Web.Script;

    /// <summary>
    /// 物价-修改物价分支机构
    /// </summary>
    public class StypePmPriceService : IStypePmPriceService
    {

        public string GetAllUnitsName()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string unitnames = "";
                DataTable table = db.QueryDataTable("select uid,fullname from bas_ptype_unit", null);
                // Builds "uid=fullname" pairs joined by commas, with no comma after the last row.
                // For example, rows (1, Box) and (2, Piece) give "1=Box,2=Piece", and an empty
                // table gives "".
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string name = table.Rows[i]["fullname"].ToString();
                    string value = table.Rows[i]["uid"].ToString();

                    if (i < table.Rows.Count - 1)
                    {
                        unitnames += value + "=" + name + ",";
                    }
                    else
                    {
                        unitnames += value + "=" + name;
                    }


                }
                return unitnames;
            }
        }

        /// <summary>
        /// 获取单位表名称字段
        /// </summary>
        /// <param name="pageparms"></param>
        /// <returns></returns>
        public DataTable GetUnitsName(IHashObject pageparms)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                // OperatorId and pid are read from the page parameters by key and passed unchanged
                // to Web_GetStypePUnits.
                parms.Add("@OperatorId", pageparms["OperatorId"]);
                parms.Add("@pid", pageparms["pid"]);


                return db.QueryDataTable("Web_GetStypePUnits", parms, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 获取分支机构物价信息的单位信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public DataTable GetPtypeInfoUnits(StypePmPriceChangUnitDto dto)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                // Overwrites the caller's dto.OperatorId with the session enterprise id before
                // sending it, so any value set by the caller is replaced.
                dto.OperatorId = SessionManager.EID;
                parms.Add("@OperatorId", dto.OperatorId);
                parms.Add("@pid", dto.PID);
                parms.Add("@UnitId", dto.UnitId);
                parms.Add("@sid", dto.SID);
                return db.QueryDataTable("Web_QueryStypeInfoUnits", parms, null, null, CommandType.StoredProcedure);
            }
        }


        /// <summary>
        /// 删除物价信息
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public int DeletePriceInfo(int sid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                parms.Add("@sid", sid);
                // Removes every price row for the branch in bas_PType_STypePrice and returns how
                // many rows were deleted, 0 when none exist.
                return db.Execute("DELETE FROM bas_PType_STypePrice WHERE sid=@sid", parms);

            }
        }

    }
}
