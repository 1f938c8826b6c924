/*
 * Database access for carriage units. Delete removes one Bas_CarriageUnit row by id, and EditOrAdd
 * hands every field to QP_DealCarriageUnit. Each method opens a fresh context and disposes it
 * after the call.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Carriage.Service
{
    using TelriDor.DbConnection;
    using TelriDor.Web.BasicConfigModules.Base.Carriage.Dtos;
    using TelriDor.Web.FrameWorks;
    using System;
    using System.Linq;

    public class CarriageUnitService : ICarriageUnitService
    {
        public int Delete(CarriageUnitDto dto)
        {
            const string sql = "delete from Bas_CarriageUnit where id = @id";
            using (var db = ((IDbContextFactory)IocInstance.Resolve<IDbContextFactory>("")).Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@id", dto.ID);
                try
                {
                    // Returns the affected row count, which is 0 when no row has that id. Any
                    // database error is replaced by an exception with a generic delete message, so
                    // the caller never sees the underlying error.
                    return db.Execute(sql, parameters);
                }
                catch (Exception)
                {
                    throw new Exception("执行删除算法出错！");
                }
            }
        }

        /// <summary>
        /// 编辑和添加
        /// </summary>
        /// <returns></returns>
        public int EditOrAdd(CarriageUnitDto dto)
        {
            using (var db = ((IDbContextFactory)IocInstance.Resolve<IDbContextFactory>("")).Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@id", dto.ID);
                parameter.Add("@usercode", dto.UserCode);
                parameter.Add("@fullname", dto.FullName);
                parameter.Add("@comment", dto.Comment);
                parameter.Add("@optype", dto.OpType);
                // The id, the field values and optype all go to the procedure together, and its
                // return value is passed back as the result.
                return db.ExecuteReturnValueProcedure("QP_DealCarriageUnit", parameter);
            }
        }
    }
}
