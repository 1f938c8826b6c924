/*
 * Performs the database work for common comments and explanations. Delete removes one row by ID
 * from the table chosen by NType. EditOrAdd passes every DTO field to the QP_DealExpAndComment
 * procedure and returns the procedure's return value.
 */
using System;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment.Services
{
    public class ExpAndCommentService : IExpAndCommentService
    {
        /// <summary>
        /// 删除
        /// </summary>
        public int Delete(ExpAndCommentDto dto)
        {
            // NType is compared case-insensitively here, so 'EXP' selects the explanation table
            // and any other value selects the comment table.
            string QueryType = (dto.NType.ToLower() == "exp") ? "delete from Bas_OftenExplain where id = @id" : "delete from Bas_OftenComment where id = @id";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@id", dto.ID);

                try
                {
                    return db.Execute(QueryType, para);
                }
                catch (Exception)
                {
                    throw new Exception("执行删除算法出错！");
                }
            };

        }

        /// <summary>
        /// 添加或修改
        /// </summary>
        public int EditOrAdd(ExpAndCommentDto dto)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters para = new SqlDbParameters();
                // A null ID is sent as an empty string so that the parameter always carries a
                // value.
                para.Add("@id", dto.ID ?? string.Empty);
                para.Add("@usercode", dto.UserCode);
                para.Add("@content", dto.Content);
                para.Add("@optype", dto.OpType);
                para.Add("@ntype", dto.NType);

                int result = db.ExecuteReturnValueProcedure("QP_DealExpAndComment", para);
                return result;
            };
        }


    }
}
