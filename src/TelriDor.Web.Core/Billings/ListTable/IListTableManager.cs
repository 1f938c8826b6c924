/*
 * Writes a bill's list-table entries and then runs a balance check through a stored procedure.
 * Initialize must run first, because Execute and CheckLoanBalance read the context it stores.
 * Execute calls BeforeVerify and then Post. Only when Post succeeds does it map the entity and
 * call CheckLoanBalance, which throws a BillHandleResultException when the procedure returns a
 * negative value. If BeforeVerify fails, Execute returns an ERROR result and never calls Post.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System.Data;

namespace TelriDor.Web.Core.Billings.ListTable
{
    public interface IListTableManager:IBillBaseServiceManager,ITransientDependency
    {
        bool BeforeVerify();

        ResultOutput Execute<TEntity>(TEntity entity);

        void CheckLoanBalance(IBillIndexEntity entity);
    }

    /// <summary>
    /// 统一列表操作
    /// </summary>
    public abstract class ListTableManager:IListTableManager
    {

        protected IDbContext dbContext { get; private set; }

        public void Initialize(IDbContext db)
        {
            dbContext = db;
        }

        public abstract bool BeforeVerify();

        public abstract ResultOutput Post<TEntity>(TEntity entity);

        public ResultOutput Execute<TEntity>(TEntity entity)
        {
            if (this.BeforeVerify())
            {
                var rs = this.Post<TEntity>(entity);

                if (rs.IsSuccess())
                {
                    // Registers a BillType-to-int conversion through ToInt for this one mapping,
                    // with mapper validation turned off.
                    var e = entity.MapTo<TEntity, BillIndexEntity>(MapperValidation.None, expression =>
                        expression.CreateMap<BillType, int>().ConvertUsing(obj => obj.ToInt())
                    );


                    CheckLoanBalance(e);


                }

                // Post's result is returned as-is. When Post fails, the balance check is skipped.
                return rs;
            }
            else
            {
                return new ResultOutput
                {
                    Code="ERROR",
                    Msg="执行写入单据项目时失败"
                };
            }
        }

        /// <summary>
        /// 判断账户
        /// </summary>
        public virtual void CheckLoanBalance(IBillIndexEntity entity)
        {
            var p = new SqlDbParameters();

            p.Add("@intBillNumberID", entity.BillNumberID);
            p.Add("@intBillType", entity.BillType);

            // The out parameters are read back through p.Get after the call. The procedure runs
            // inside the context's current transaction.
            p.AddOutParams("@intReturn", 0, DbType.Int32);
            p.AddOutParams("@strMsg", "", DbType.String);

            dbContext.Execute("GP_Post_CheckLoanBalance",
                                p,
                                dbContext.Transaction,
                                null,
                                CommandType.StoredProcedure);


            int output = p.Get<int>("@intReturn");
            // Zero or a positive value passes. A return of -1, for example, throws with the
            // procedure's @strMsg text and State Error.
            if (output < 0)
            {
                string OutputMsg = p.Get<string>("@strMsg");
                throw new Exceptions.BillHandleResultException(new BillHandleResult()
                {
                    Message = OutputMsg,
                    State=BillHandleState.Error,
                    Type=MsgType.WithError
                });
            }
        }

    }
}
