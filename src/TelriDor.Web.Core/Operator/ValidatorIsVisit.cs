/*
 * Decides whether the current user may open a bill, and reads the bill number from a request.
 * IsVisit turns the input, browse and see flags into a yes or no answer: a new bill uses input, an
 * existing one combines browse and see, and for draft-aware tables it reads the Draft column to
 * choose between them. getBillNumberID takes the id either from the first argument of a method
 * call, through a case-insensitive billnumberid property, or from BillPageBaseParams, and returns
 * -1 when neither gives one.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Core.Operator
{
    public abstract class BaseLimitValidator
    {

    }
    /// <summary>
    /// 权限验证是否拥有该单据权限
    /// </summary>
    public class ValidatorIsVisit : BaseLimitValidator
    {
        /// <summary>
        /// 判断单据权限
        /// </summary>
        /// <param name="BillNumberId"></param>
        /// <returns></returns>
        public virtual bool IsVisit(int billtype, long? BillNumberId, string tablename, bool input, bool browse, bool see, bool isdraft = true)
        {
            // BillNumberId must have a value. An id above zero is treated as viewing an existing
            // bill; zero or below is treated as creating a new one.
            if (BillNumberId.Value > 0)//浏览
            {
                // When both flags agree, the answer is fixed without touching the database.
                if (browse && see) return true;
                if (!browse && !see) return false;
                if (isdraft)
                {
                    using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        SqlDbParameters parm = new SqlDbParameters();
                        parm.Add("@billnumberid", BillNumberId);
                        parm.Add("@billtype", billtype);

                        //生产委外单的dart关联在本身上draft等于0
                        string sql = $"select b.Draft from {tablename} b where b.BillNumberId=@billnumberid and b.billtype=@billtype";
                        // These two tables answer from browse alone, without running the query.
                        if (tablename == "Bill_SelfMadeOrderIndex" || tablename == "Bill_SubcontractOrderIndex")
                            return browse;
                        // tablename is spliced into the SQL text, so it must first match the
                        // identifier pattern; if it does not, access is refused.
                        if (!IsSafeTableName(tablename))
                            return false;
                        var draft = dbContext.ExecuteScalar<string>(sql, parm, commandType: System.Data.CommandType.Text);
                        if (!StringExtensions.IsNullOrEmpty(draft))
                        {
                            // bool.ToString gives "False" or "True". A stored False means a
                            // non-draft bill and uses browse, while True uses see; any other text,
                            // or an empty result, falls through to false.
                            if (draft == false.ToString())////已打非草稿单
                                return browse;
                            else if (draft == true.ToString()) //未打非草稿单
                                return see;
                        }
                    }
                }
                else
                {
                    // For tables that are not draft-aware, either flag is enough to grant access.
                    return see | browse;
                }
            }

            else//新增
            {
                return input;
            }
            return false;

        }

        private static bool IsSafeTableName(string tablename)
        {
            // Accepts one or more dot-separated identifiers, each optionally in square brackets,
            // such as dbo.[Bill_Index]; any space, quote or semicolon makes it fail.
            return !string.IsNullOrWhiteSpace(tablename)
                && Regex.IsMatch(tablename, @"^\[?[A-Za-z_][A-Za-z0-9_]*\]?(\.\[?[A-Za-z_][A-Za-z0-9_]*\]?)*$");
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private long getBillnumberValue(object obj)
        {
            // The property is matched by name ignoring case, and its value is parsed from its
            // string form: "1024" gives 1024, while "abc" gives -1.
            Object b = obj.GetType().GetProperty("billnumberid", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).GetValue(obj);
            if (b == null)
                return -1;
            long l = -1;
            if (long.TryParse(b.ToString(), out l))
            {
                return l;
            }
            return -1;
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="data"></param>
        protected long getBillNumberID(ILimitData data)
        {
            // A request that names a method takes its id only from the first method argument, even
            // when PageParams also carries one.
            if (!string.IsNullOrWhiteSpace(data.MethodName))
            {
                if (data.MethodParam != null && data.MethodParam.Length > 0)
                {
                    return getBillnumberValue(data.MethodParam[0]);
                }
                else
                {
                    return -1;
                }
            }

            if (data.PageParams is BillPageBaseParams)
            {
                if ((data.PageParams is BillPageBaseParams))
                    return (data.PageParams as BillPageBaseParams).BillNumberId;
                return -1;
            }


            return -1;
        }


    }
}
