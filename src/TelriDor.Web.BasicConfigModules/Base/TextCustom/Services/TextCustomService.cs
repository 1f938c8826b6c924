/*
 * Implements ITextCustomService against Bas_OftenTextCustom, opening a fresh database context for
 * each call and disposing it when the call ends.
 */
using Galbenia.Web.Script;
using Galbenia.Dependency;

using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Base.TextCustom.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.TextCustom.Services
{
    /// <summary>
    /// 文本自定义服务
    /// </summary>
    public class TextCustomService : ITextCustomService
    {
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id">主键</param>
        /// <returns>返回删除结果</returns>
        public int Delete(long id)
        {
            // Removes only the row with this id; unlike the tree page's delete, it does not touch
            // child rows or adjust a parent's sonnum.
            string sql = "delete from Bas_OftenTextCustom where id = @id";

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@id", id);

                try
                {
                    return db.Execute(sql, param);
                }
                catch (System.Exception)
                {
                    // Any database failure is replaced by a generic message, so the original
                    // exception detail does not reach the caller.
                    throw new System.Exception("执行删除算法出错！");
                }
            }
        }

        public int EditOrAdd(TextCustomDto dto)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // A null ID is sent as an empty string rather than null; the other fields are
                // passed as they are.
                param.Add("@id", dto.ID ?? string.Empty);
                param.Add("@usercode", dto.UserCode);
                param.Add("@content", dto.Content);
                param.Add("@createtime", dto.Createtime);
                param.Add("@optype", dto.OpType);
                param.Add("@parid", dto.Parid);
                // Whether to insert or update is decided inside GP_DealTextCustom from these
                // values, and its return value is passed back.
                return db.ExecuteReturnValueProcedure("GP_DealTextCustom", param);
            }
        }
    }
}
