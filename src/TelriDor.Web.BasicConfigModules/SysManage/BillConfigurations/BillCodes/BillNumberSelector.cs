/*
 * Lists the bill code setting rows from Sys_GDSETCODE that apply to the bill type given in the
 * page parameters. Initialize asks three helpers whether the type is in a fixed list. It turns
 * their answers, plus a special case for 710, into IDs to leave out, and adds a NOT IN filter only
 * when there is at least one. Each row carries a PreCode computed by dbo.F_Get_YMD_BillCode from
 * its SETCODECHAR, and the rows go to Context["Items"].
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;
using System.Linq;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core;
using Galbenia.Web;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillCodes
{
    /// <summary>
    /// 单据编号选择器页面
    /// </summary>
    public class BillNumberSelector : DbPage
    {
        public override void Initialize()
        {
            base.Initialize();
            // The unboxing cast throws if billtype is absent or does not hold a boxed int.
            int billType = (int)pageParams["billtype"];

            List<int> billTypes = new List<int>();
            List<int> exceptValues = new List<int>();
            // For billType 710 the first two checks hit, 13 is added, and existSetWType is true,
            // so the filter is NOT IN (1,15,13). For billType 5 only ID 16 is excluded.
            if (noSetStock(billType))//不设置 仓库类编码
                exceptValues.Add(1);
            if (noSetDealBtype(billType))//不设置 往来类编码
                exceptValues.Add(15);
            if (billType == 710)
                exceptValues.Add(13);
            if (!existSetWType(billType))
                exceptValues.Add(16);
            // The filter is appended by string formatting, but every value in it is an int taken
            // from the checks above.
            string sql = "SELECT ID,SETCODECHAR,des,dbo.F_Get_YMD_BillCode(SETCODECHAR)  as PreCode FROM dbo.Sys_GDSETCODE ";
            if (exceptValues.Count > 0)
            {
                string except = string.Join(",", exceptValues);
                sql += string.Format(" WHERE ID NOT IN ({0})", except);
            }

            Context["Items"] = DbHelper.Select(sql);
        }

        /// <summary>
        /// True when BillType is in this fixed list, which makes Initialize exclude ID 1.
        /// </summary>
        private bool noSetStock(int BillType)
        {
            List<int> lstBilltypes = new List<int>(new int[] {
                 4, 66, 702, 77, 130, 131, 450, 700, 701, 706, 707, 708, 709, 710, 711, 712, 800,
                 107, 108, 109, 727, 728, 729, 801, 806, 807, 808, 809, 810, 827, 828, 829,
                 162, 163, 205, 206, 204, 185, 184, 116, 115, 128, 129, 189, 190, 36, 158, 93, 159, 181, 312
            });

            if (lstBilltypes.Contains(BillType))
                return true;
            else
                return false;
        }

        /// <summary>
        /// True when BillType is in this fixed list, which makes Initialize exclude ID 15.
        /// </summary>
        private bool noSetDealBtype(int BillType)
        {

            List<int> lstBilltypes = new List<int>(new int[]{
                 205, 206, 17, 21, 306, 9, 14, 22, 23, 16, 116, 115, 128, 129, 450, 158, 77, 57, 159,
                 601, 602, 204, 700, 701, 702, 703, 706, 704, 705, 807, 707, 708, 709, 710, 711, 712, 727, 728, 729
            });
            if (lstBilltypes.Contains(BillType))
                return true;
            else
                return false;

        }

        /// <summary>
        /// True for these types only. Any other type gets ID 16 excluded, so that row is offered
        /// only for them.
        /// </summary>
        private bool existSetWType(int BillType)
        {

            List<int> lstBilltypes = new List<int>(new int[]{
                 700, 701, 703, 704, 707, 708, 710, 711, 712, 727, 728, 729
            });
            if (lstBilltypes.Contains(BillType))
                return true;
            else
                return false;
        }
    }
}
