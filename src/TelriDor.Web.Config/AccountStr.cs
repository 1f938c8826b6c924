/*
 * Exposes fixed integer account item IDs and reads from dbo.Ac_Items the aid of every row whose
 * ParId begins with one fixed ten-character prefix and whose SonNum is 0. One overload opens and
 * disposes its own database context, and the other runs on a context the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Config
{
    public class AccountStr
    {
        public static int Cash = 1;
        public static int MemberStorage = 34;
        public static int InnerReceivables = 28;
        public static int PrePay = 27;
        public static int PreGet = 39;

        public static List<int> Cashs
        {
            get
            {
                // Each read runs the query again, because the list is not cached.
                return GetCashID();
            }
        }

        //获取所有现金科目ID
        public static List<int> GetCashID()
        {
            List<int> cashs = new List<int>();

            IHashObjectList result = new HashObjectList();
            using (var dbc = IocInstance.Resolve<IDbContextFactory>(String.Empty).Create())
            {
                result = dbc.Select("SELECT aid FROM dbo.Ac_Items WHERE LEFT(ParId,10) ='0000100003' AND SonNum=0");
            }

            foreach (var item in result)
            {
                cashs.Add(Convert.ToInt32(item["aid"]));
            }
            return cashs;
        }

        //获取所有现金科目ID
        public static List<int> GetCashID(IDbContext dbContext)
        {
            List<int> cashs = new List<int>();

            IHashObjectList result = new HashObjectList();
            // The caller owns this context: it is neither created nor disposed here, so the query
            // runs on the caller's connection.
            result = dbContext.Select("SELECT aid FROM dbo.Ac_Items WHERE LEFT(ParId,10) ='0000100003' AND SonNum=0");

            foreach (var item in result)
            {
                cashs.Add(Convert.ToInt32(item["aid"]));
            }
            return cashs;
        }
    }
}
