/*
 * Backs the VIP card consumption report page and its point-clearing actions. Initialize publishes
 * permissions, titles and a card-type option string into Context, along with a
 * VipConsumeDataSource bound to the page parameters. That data source fills the grid from the
 * stored procedure Web_QueryNvipCardConsume, filtered by card number, holder, remark, type, state
 * and the other filter fields. ClearPoint zeroes points for an explicit list of card IDs, while
 * ClearAllPoint passes the same filter values the grid uses to GP_ClearVipCardConsume. Each
 * database call opens its own ERP context and disposes it before returning.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.CommonModules.Selectors;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Operator;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using TelriDor.Web.VipModules.Application.VipParameterSetting;
using TelriDor.Web.Core;

namespace TelriDor.Web.VipModules.UI.VipConsume
{
    public class VipConsume : ReportBaseController<VipConsumePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["VipConsumeDataSource"] = new VipConsumeDataSource(pageParams);
            Context["xftz"] = LimitSetting.LIMIT_VIP_XFTZ_BILL;
            Context["jfcl"] = LimitSetting.LIMIT_VIP_JFCL_BILL;
            Context["jfql"] = LimitSetting.LIMIT_VIP_JF_BATCH_CLEAR;
            // Title text depends on VersionInfo.IsS6Version, and GetPageInfo makes the same
            // choice, so the two must change together.
            Context["repname"] = VersionInfo.IsS6Version() ? "会员卡消费管理" : "会员消费管理";
            Context["colname"] = "会员";
            // Index 1 of GetVipCardLx's result is the joined id=name list of every non-deleted
            // card type, because tid "0" selects the unfiltered query.
            var cardlx = GetVipCardLx("0")[1].ToString();
            // Prepends a 99999 placeholder entry. With types 3 and 5 this yields
            // "99999=请选择,3=A,5=B", and with no types only the placeholder remains.
            Context["returnString"] = cardlx == "" ? "99999=请选择" : "99999=请选择," + cardlx;
            Context["isExport"] = LimitSetting.LIMIT_VIPCARD_CONSUME_MANAGE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_VIPCARD_CONSUME_MANAGE_PRINT;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_VIPCARD_CONSUME_MANAGE",
                PageTitle = VersionInfo.IsS6Version() ? "会员卡消费管理" : "会员消费管理",
            };
        }

        /// <summary>
        /// Returns three values: the first row's card type id, the comma-joined id=name list, and
        /// the first row's discount label. With no matching rows, the defaults 1, an empty string
        /// and 不优惠 come back unchanged.
        /// </summary>
        public object[] GetVipCardLx(string tid)
        {
            int vipcardtypeid = 1;
            string sid = "";
            string yh = "不优惠";
            string idlist = "";
            string sql = @"SELECT  vipcardtypeid ,
                                    typename ,
                                    CASE discounttype
                                    WHEN 0 THEN '不优惠'
                                    WHEN 1 THEN '预设折扣1'
                                    WHEN 2 THEN '预设折扣2'
                                    WHEN 3 THEN '预设折扣3'
                                    WHEN 4 THEN '预设折扣4'
                                    ELSE '会员价'
                                    END AS yh
                                        FROM    dbo.Bas_VipCardType
                                        WHERE   deleted <> '1'
                                    ORDER BY vipcardtypeid;
                                    ";
            // Any tid other than "0" switches to the query filtered to that single type id. @tid
            // is added either way and is not referenced by the unfiltered query.
            if (tid != "0")
            {
                sql = @"SELECT  vipcardtypeid ,
                        typename ,
                        CASE discounttype
                        WHEN 0 THEN '不优惠'
                        WHEN 1 THEN '预设折扣1'
                        WHEN 2 THEN '预设折扣2'
                        WHEN 3 THEN '预设折扣3'
                        WHEN 4 THEN '预设折扣4'
                        ELSE '会员价'
                        END AS yh
                            FROM    Bas_VipCardType
                            WHERE   deleted <> '1'
                        AND vipcardtypeid = @tid
                        ORDER BY vipcardtypeid; ";
            }

            using (var ctx = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                var param = new SqlDbParameters();
                param.Add("@tid", tid);

                var vt = ctx.QueryDataTable(sql, param);
                foreach (DataRow dr in vt.Rows)
                {
                    // idlist is still empty only on the first row, so the id and discount label
                    // reported are those of the lowest type id, given the ORDER BY.
                    if (idlist == "")
                    {
                        vipcardtypeid = Convert.ToInt32(dr["vipcardtypeid"]);
                        yh = dr["yh"].ToString();
                    }
                    // Each row appends id=name plus a comma, so rows (3, A) and (5, B) give
                    // "3=A,5=B,".
                    idlist += dr["vipcardtypeid"].ToString() + "=" + dr["typename"].ToString() + ",";
                }

                if (idlist != "")
                {
                    // Drops the trailing comma, turning "3=A,5=B," into "3=A,5=B". This is skipped
                    // when no rows were read, so the length passed is never -1.
                    sid = idlist.Left(idlist.Length - 1);
                }
                return new object[] { vipcardtypeid, sid, yh };
            }
        }

        /// <summary>
        /// Joins the non-empty entries with commas and skips null or empty ones. For example, {"a",
        /// "", "b"} gives "a,b", and an all-empty array gives an empty string.
        /// </summary>
        public string doFormatList(string[] list)
        {
            string re = "";
            for (int i = 0; i < list.Length; i++)
            {
                if (!string.IsNullOrEmpty(list[i]))
                {
                    if (string.IsNullOrEmpty(re))
                    {
                        re += list[i];
                    }
                    else
                    {
                        re = re + "," + list[i];
                    }
                }

            }
            return re;
        }


        /// <summary>
        /// 查询全部的数据
        /// </summary>
        /// <param name="Params"></param>
        /// <returns></returns>
        private DataTable QueryAllSelectionInfo(IHashObject Params)
        {
            var parameter = new VipConsumePageParams
            {
                CardNo = "",
                CardPerson = "",
                ScardComment = "",
                CardType = "",
                CardState = "",
                Etypeid = "",
                LjTotal = "",
                LjJf = "",
                SortField = "",
                SortType = "",
            };
            // Builds a separate data source and runs its query directly through doQuery with the
            // page's pageParams.
            var dataSorce = new VipConsumeDataSource(pageParams);
            return dataSorce.doQuery(pageParams);
        }


        /// <summary>
        /// 处理链接的字符
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <param name="splitStr">分隔符</param>
        /// <param name="list">字符串</param>
        private string DealList(DataRow dr, string columnName, string splitStr, string list)
        {
            // Appends the column value only when it is neither DBNull nor empty. The separator is
            // added only when list already has content, so the result never starts with splitStr.
            if (dr[columnName] != DBNull.Value && dr[columnName].ToString() != string.Empty)
            {
                if (string.IsNullOrEmpty(list))
                {
                    list += dr[columnName].ToString();
                }
                else
                {
                    list = list + splitStr + dr[columnName].ToString();
                }
            }
            return list;
        }
        #region Ajax方法

        #region 清空积分

        [WebMethod]
        public string ClearPoint(List<int> VipCardIDList)
        {
            // The IDs are sent as one comma-joined string, so [4, 9] becomes "4,9" and f_split
            // turns it back into rows inside the UPDATE. An empty list sends an empty string.
            string list = string.Join(",", VipCardIDList);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@VipCardIDList", list);
                    // Both TotalCent and BeginCent are reset to zero for the matched cards.
                    int reslt = ctx.Execute("UPDATE Bas_VipCard SET TotalCent = 0,BeginCent=0 WHERE ID IN (SELECT * FROM f_split(@VipCardIDList,','))", param);

                    // Zero affected rows, as when no ID matched, is reported as failure rather
                    // than success.
                    if (reslt > 0)
                    {
                        return "积分清零成功！";
                    }
                    else
                    {

                        return "操作失败！";
                    }
                }
                catch (Exception ex)
                {
                    // Failures inside the try are logged and returned as a message string rather
                    // than thrown. Resolving and creating the context happen before the try, so
                    // errors there still propagate.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    return "操作异常！";

                }
            }
        }

        #endregion 清空积分

        #region 批量清空积分

        [WebMethod]
        public string ClearAllPoint(VipConsumePageParams pageparam)
        {
            // Builds the same filter parameters as VipConsumeDataSource.Query except the sort
            // fields, with the operator taken from SessionManager.EID.
            var parm = new SqlDbParameters();
            parm.Add("@chvOperatorID", SessionManager.EID);
            parm.Add("@CardNo", pageparam.CardNo);
            parm.Add("@CardPerson", pageparam.CardPerson);
            parm.Add("@ScardComment", pageparam.ScardComment);
            parm.Add("@CardType", pageparam.CardType);
            parm.Add("@CardState", pageparam.CardState);
            parm.Add("@Etypeid", pageparam.Etypeid);
            parm.Add("@LjTotal", pageparam.LjTotal);
            parm.Add("@LjJf", pageparam.LjJf);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                try
                {

                    ctx.ExecuteNonQueryProcedure("GP_ClearVipCardConsume", parm);
                    // Success is reported whenever the procedure returns without throwing, and no
                    // affected-row count is checked here.
                    return "积分清零成功！";

                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    return "操作异常！";
                }
            }
        }

        #endregion 批量清空积分

        #endregion

    }
    /// <summary>
    /// 数据来源
    /// </summary>
    [Serializable]
    public class VipConsumeDataSource : MemoryDataProviderBase<VipConsumePageParams>
    {
        #region Defined

        /// <summary>
        /// Hands ConnectionUtils.GetSessionConnectionString and the initial parameters to the base
        /// provider.
        /// </summary>
        public VipConsumeDataSource(VipConsumePageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)//参数设置
        {
        }

        public override void SetQueryParams(VipConsumePageParams argument)//PagerQueryParams参数、
        {


            // Stores the argument object itself rather than a copy, so Query reads whatever values
            // that object holds when it runs.
            queryParams = argument;
        }

        public DataTable doQuery(VipConsumePageParams argument)
        {
            // Parameters must be set before Query runs, since Query reads them from the
            // queryParams field.
            SetQueryParams(argument);
            return Query();
        }

        protected override DataTable Query()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                // This local shadows the queryParams field, which is why the field is read through
                // "this." on every following line.
                var queryParams = new SqlDbParameters();
                queryParams.Add("@chvOperatorID", SessionManager.EID);
                queryParams.Add("@CardNo", this.queryParams.CardNo);
                queryParams.Add("@CardPerson", this.queryParams.CardPerson);
                queryParams.Add("@ScardComment", this.queryParams.ScardComment);
                queryParams.Add("@CardType", this.queryParams.CardType);
                queryParams.Add("@CardState", this.queryParams.CardState);
                queryParams.Add("@Etypeid", this.queryParams.Etypeid);
                queryParams.Add("@LjTotal", this.queryParams.LjTotal);
                queryParams.Add("@LjJf", this.queryParams.LjJf);
                queryParams.Add("@SortField", this.queryParams.SortField);
                queryParams.Add("@SortType", this.queryParams.SortType);

                // Sort field and direction go to the procedure along with the filters.
                return dbContext.QueryDataTable("Web_QueryNvipCardConsume", queryParams, commandType: CommandType.StoredProcedure);
            }
        }


        #endregion
    }
    [Serializable]
    public class VipConsumePageParams : PageBaseParams
    {
        public string CardNo { get; set; }
        public string CardPerson { get; set; }
        public string ScardComment { get; set; }
        public string CardType { get; set; }
        public string CardState { get; set; }
        public string Etypeid { get; set; }
        public string LjTotal { get; set; }
        public string LjJf { get; set; }
        public string SortField { get; set; }
        public string SortType { get; set; }
        /// <summary>
        /// Defaults to UserInfoSetting.UserTypeID, but Query and ClearAllPoint send
        /// SessionManager.EID as the operator instead of reading this property.
        /// </summary>
        public string ChvOperatorId { get; set; } = Config.UserInfoSetting.UserTypeID;
    }
}
