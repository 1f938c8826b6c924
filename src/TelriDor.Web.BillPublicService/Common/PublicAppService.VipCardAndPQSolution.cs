/*
 * Member-card helpers read one card row through a stored procedure, add a key column and a
 * computed used-money figure, and then either return it as JSON text or as a Chinese status
 * message. ReadVipCard and CheckVipCard both go through ReadVipCardInfo, so its derived columns
 * are what they see. The other methods load the production solutions for a product's type, find
 * the client's IPv4 address from the current HTTP request, and read whether purchase cancellation
 * is allowed. Each database method opens its own context in a using block and disposes of it
 * before returning, so no connection state is shared between calls.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using Castle.Windsor;
using Castle.Core;
using Castle.MicroKernel;
using TelriDor.DbConnection;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using static TelriDor.Web.FrameWorks.IocInstance;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.Languages;
using System.Data;
using JalviTec.ORM;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using Microsoft.CSharp.RuntimeBinder;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// 过账应用服务
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        private class CreditCheck
        {
            public decimal Total { get; set; }
            /// <summary>
            /// Credit starts at -1 rather than 0, so a credit that was never assigned can be told
            /// apart from a zero credit.
            /// </summary>
            public decimal Credit { get; set; } = -1;
        }

        /// <summary>
        /// Returns true only for the bill types listed below, which share one return statement;
        /// every other bill type falls to the default and returns false.
        /// </summary>
        private bool IsManufactureBill(BillType billtype)
        {
            switch (billtype)
            {
                case BillType.ItNoticeDirect:
                case BillType.ItNoticeSale:
                case BillType.ProductionOrder:
                case BillType.MaterialSheet:
                case BillType.FoundryOrder:
                case BillType.Service:
                case BillType.ProductParts:
                case BillType.CollatePart:
                case BillType.LabelPrint:
                case BillType.CardPrint:
                case BillType.ProduceUnitReply:
                case BillType.ProducePartReport:
                case BillType.ProduceProcessReport:
                case BillType.ItNoticeRequest:
                case BillType.ItNoticeBuy:
                case BillType.ItNoticeFollow:
                case BillType.ItNoticeReward:
                case BillType.ItNoticeRepair:
                case BillType.ItNoticeScrap:
                case BillType.OperateSignTime:
                case BillType.ProduceClockOn:
                case BillType.ProduceClockOff:
                case BillType.ProduceWorkReport:
                    return true;
                default:
                    return false;
            }
        }

        private DataRow ReadVipCardInfo(int vipcardid)
        {
            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                // The stored procedure is keyed by the card id, and the code below reads only the
                // first row of the result.
                DataTable dtVipcard = dbContext.QueryDataTable("QP_GetVipCardSign", new { CardId = vipcardid }, commandType: CommandType.StoredProcedure);
                dtVipcard.Columns.Add("keyword");
                dtVipcard.Columns.Add("usedmoney");

                if (dtVipcard == null || dtVipcard.Rows.Count == 0) return null;

                DataRow dr = dtVipcard.Rows[0];
                // keyword simply mirrors the card's id column.
                dr["keyword"] = dr["id"];
                // Used money is the initial charge plus later charges minus the remaining balance,
                // e.g. 100 + 50 - 30 = 120.
                dr["usedmoney"] = Convert.ToDecimal(dr["inichargemoney"]) + Convert.ToDecimal(dr["expensechargemoney"]) - Convert.ToDecimal(dr["balancechargemoney"]);

                return dr;
            }
        }

        /// <summary>
        /// 通过会员卡ID读取会员卡信息
        /// </summary>
        public string ReadVipCard(string vipcardid, bool ischeckvaluecard = false)
        {
            // vipcardid arrives as text, and only a value that parses as an int is looked up; any
            // other text gets the read-failure message.
            int tempVipCardId = -1;

            //如果是数字型，视为会员卡ID
            if (Int32.TryParse(vipcardid, out tempVipCardId))
            {
                DataRow dr = ReadVipCardInfo(tempVipCardId);

                // A row whose vipcardcode is empty counts as no card and gets the not-found
                // message.
                if (dr != null && !string.IsNullOrEmpty(dr["vipcardcode"].ToString()))
                {
                    // The deleted column is checked in order: 2 means disabled and 3 means
                    // reported lost. The stored-value check applies only when ischeckvaluecard is
                    // true and isvaluecard is 0.
                    if (Convert.ToInt32(dr["deleted"]).Equals(2))
                    {
                        return "该会员卡已停用！";
                    }
                    else if (Convert.ToInt32(dr["deleted"]).Equals(3))
                    {
                        return "该会员卡已挂失！";
                    }
                    else if (ischeckvaluecard && Convert.ToInt32(dr["isvaluecard"]).Equals(0))
                    {
                        return "该会员卡非储值会员卡！";
                    }
                    else
                    {
                        // The success result is JSON built by hand, while every other branch
                        // returns plain message text, so callers must tell the two apart by
                        // content.
                        StringBuilder sb = new StringBuilder();
                        sb.Append("{");
                        sb.AppendFormat("\"vipid\":\"{0}\",", dr["id"].ToString());
                        sb.AppendFormat("\"vipcardcode\":\"{0}\",", dr["vipcardcode"].ToString());
                        sb.AppendFormat("\"name\":\"{0}\",", dr["bname"].ToString());
                        sb.AppendFormat("\"zt\":\"{0}\",", dr["zt"].ToString());
                        // The balance comes from BalanceChargeMoney, not from the computed
                        // usedmoney column.
                        sb.AppendFormat("\"totalmoney\":\"{0}\",", decimal.Parse(dr["BalanceChargeMoney"].ToString()).ToQtyDisplay());
                        // enddate must parse as a DateTime; it is reduced to the short date form
                        // of the current culture.
                        sb.AppendFormat("\"enddate\":\"{0}\",", DateTime.Parse(dr["enddate"].ToString()).ToShortDateString());
                        sb.AppendFormat("\"name\":\"{0}\",", dr["bname"].ToString());
                        sb.AppendFormat("\"bid\":\"{0}\",", dr["bid"].ToString());
                        sb.AppendFormat("\"bfullname\":\"{0}\",", dr["bfullname"].ToString());
                        sb.AppendFormat("\"efullname\":\"{0}\",", dr["efullname"].ToString());
                        sb.AppendFormat("\"eid\":\"{0}\"", dr["eid"].ToString());
                        sb.Append("}");
                        return sb.ToString();
                    }
                }
                else
                {
                    return "未获取到会员卡信息，请重试！";
                }
            }
            else
                return "会员卡读取失败，请重试！";
        }

        /// <summary>
        /// vipid is passed to ReadVipCardInfo as the card id. The method returns a confirmation
        /// prompt only when a stored card code exists and differs from vipcardcode.
        /// </summary>
        public string CheckVipCard(string vipid, string vipcardcode)
        {
            int tempVipId = -1;

            if (int.TryParse(vipid, out tempVipId))
            {
                DataRow dr = ReadVipCardInfo(tempVipId);
                if (dr != null && !string.IsNullOrEmpty(dr["vipcardcode"].ToString()) && dr["vipcardcode"].ToString() != vipcardcode)
                {
                    return "该会员卡已经存在会员:" + dr["vipcardcode"].ToString() + "\r\n\r\n继续该会员卡将被覆盖为：" + vipcardcode + "\r\n\r\n是否继续？";
                }
                else
                {
                    // An empty string means there is nothing to confirm: no stored code, or the
                    // same code as the one given.
                    return "";
                }
            }
            // Non-numeric ids also return an empty string, so they are treated the same as having
            // no conflict.
            return "";
        }

        #region 生产方案

        /// <summary>
        /// 获取生产方案
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="Type">方案类型 1破洞 2裁剪</param>
        /// <returns></returns>
        public IHashObjectList GetPQSolution(int PID, int Type)
        {
            // The context comes from the IoC resolver here, while the other methods use the
            // injected factory.
            using (IDbContext dbContext = Resolve<IDbContextFactory>("").Create())
            {
                var ss = "SELECT TypeID FROM Bas_PType WHERE PID=@PID";

                var parameters = new SqlDbParameters();
                parameters.Add("@PID", PID);

                // First step: find the product's type id in Bas_PType by PID.
                IHashObject reader = dbContext.SelectFirstRow(ss, parameters);

                // string.Empty is the default passed for a missing typeid, and it is then sent on
                // to the table function.
                string PTypeID = reader.GetValue<string>("typeid", string.Empty);

                // Second step: the table-valued function returns the solution rows for that type
                // id.
                ss = "SELECT * FROM DBO.f_GetPQSolution(@PTypeID)";

                parameters = new SqlDbParameters();
                parameters.Add("@PTypeID", PTypeID);
                parameters.Add("@Type", Type);

                var reader2 = dbContext.Select(ss, parameters);
                return reader2;
            }
        }
        #endregion 生产方案

        #region 客户端识别
        public string GetIP()
        {
            if (HttpContext.Current == null) return string.Empty;

            HttpRequest Request = HttpContext.Current.Request;
            if (Request == null) return string.Empty;

            // Address sources are tried in order: the forwarded-for header, then REMOTE_ADDR, then
            // UserHostAddress.
            string ip = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = Request.UserHostAddress;
            }

            // The pattern accepts only a single dotted IPv4 address with each part from 0 to 255.
            string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
            {
                return ip;
            }
            else
                return "127.0.0.1";
        }
        #endregion 客户端识别

        #region 是否允许采购取消
        /// <summary>
        /// 是否允许采购取消
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetBuyQC()
        {
            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                // ISNULL turns a missing AllowBuyQC config row into 0, so the setting reads as
                // false when it is absent.
                IHashObject reader = dbContext.SelectFirstRow(@"
                SELECT
                ISNULL((
	                SELECT Value
	                FROM Sys_Userconfig
	                WHERE ConfigName='AllowBuyQC'
                ),0) AllowBuyQC
                ");

                bool Value = reader.GetValue<bool>("allowbuyqc", false);
                return Value;
            }
        }
        #endregion
    }
}
