/*
 * Card type editor page. Initialize builds the 'data' object that fills the form: in edit mode
 * (Ntype "m") it loads the type's row from BAS_VIPCARDTYPE and its points-to-money steps, and
 * otherwise it supplies defaults. It also builds the points-rule option list from
 * Bas_VipPointRuleSet. The web methods let the form show a rule's wording, check that a type level
 * is free and that a standard amount fits between neighbouring levels, and save through
 * VipCardTypeSetAppService. The checks exclude the type being edited through _vipcardtypeid, which
 * is derived from the request's page parameters.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BaseModules.Utils;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.Application.VipCardTypeSet;
using TelriDor.Web.VipModules.Application.VipCardTypeSet.Dtos;
using TelriDor.Web.VipModules.UI.VipCardTypeSet.PageParams;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.UI.VipCardTypeSet
{
    public class VipCardTypeSetEdit : ParamsPagerController<VipCardTypeSetEditPageParams>
    {
        /// <summary>
        /// 所编辑的会员类型ID，新增时为-1；与 Initialize 一样取自本次请求的页面参数，各页面互不影响
        /// </summary>
        private string _vipcardtypeid => pageParams.Ntype?.ToLower() == "m" ? pageParams.VipCardTypeid ?? "-1" : "-1";
        protected IIocManager Manger = IocManager.Instance;

        public override void Initialize()
        {
            base.Initialize();
            // Index 1 of GetVipCardYhLx is the comma-joined "id=title" list, which is empty when
            // no rules exist. The 9999 entry paired with "不积分" is always put first; for example,
            // rules 1=A and 2=B give "9999=不积分,1=A,2=B".
            if (GetVipCardYhLx("0")[1].ToString() == "")
            {
                Context["returnString"] = "9999=不积分";
            }
            else
            {
                Context["returnString"] = "9999=不积分," + GetVipCardYhLx("0")[1];
            }

            // Starts empty, so edit mode without an ID still publishes an empty exchange list.
            IHashObjectList centtomoneyset = new HashObjectList();
            DataTable dt = null;
            var mapper = Manger.Resolve<ICreateMapper>();
            var hashObject = new HashObject();
            hashObject["ntype"] = pageParams.Ntype;
            hashObject["point"] = pageParams.Point;
            hashObject["vipcardtypeid"] = pageParams.VipCardTypeid;
            // Compared case-insensitively, so "M" also selects edit mode.
            if (pageParams.Ntype.ToLower() == "m")
            {
                // Sets Point as a boolean, true only when the Point parameter equals 1.
                hashObject["Point"] = pageParams.Point == 1;
                // Without an ID both queries are skipped and dt stays null, so no card type fields
                // are copied and the exchange list stays empty.
                if (!string.IsNullOrEmpty(pageParams.VipCardTypeid))
                {
                    using (var cnn = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var parm = new SqlDbParameters();
                        parm.Add("@VipCardTypeID", pageParams.VipCardTypeid);
                        // The same @VipCardTypeID parameter set serves both queries.
                        dt = cnn.QueryDataTable("select PointRules, TypeName,ifsalesintegral,ifbirthday,birthdaymultiple,ifdate,startdate,enddate,datemultiple,centtomoney,ValidDate,ValidType,discounttype,ifPoint,cardtypediscount,GiveCent,Comment,typelevel,standardcent,deductcent from BAS_VIPCARDTYPE where vipcardtypeid=@VipCardTypeID", parm);
                        // Exchange steps are ordered by Id and aliased to jfcent and jfmoney.
                        centtomoneyset = cnn.Select("SELECT VipCardTypeID,PointCent as jfcent,PointMoney as jfmoney FROM BAS_VIPCARD_POINTEXCHANGE WHERE VipCardTypeID=@VipCardTypeID ORDER BY Id", parm);
                    }
                }
                // Every field is taken from the first row; the ifpoint column is published under
                // the key ifjf.
                if (dt != null)
                {
                    hashObject["centtomoney"] = dt.Rows[0]["centtomoney"];
                    hashObject["typename"] = dt.Rows[0]["typename"];
                    hashObject["validdate"] = dt.Rows[0]["validdate"];
                    hashObject["validtype"] = dt.Rows[0]["validtype"];
                    hashObject["ifjf"] = dt.Rows[0]["ifpoint"];
                    hashObject["discounttype"] = dt.Rows[0]["discounttype"];
                    hashObject["ifbirthday"] = dt.Rows[0]["ifbirthday"];
                    hashObject["birthdaymultiple"] = dt.Rows[0]["birthdaymultiple"];
                    hashObject["ifdate"] = dt.Rows[0]["ifdate"];
                    hashObject["enddate"] = dt.Rows[0]["enddate"];
                    hashObject["datemultiple"] = dt.Rows[0]["datemultiple"];
                    hashObject["startdate"] = dt.Rows[0]["startdate"];
                    hashObject["ifsalesintegral"] = dt.Rows[0]["ifsalesintegral"];
                    hashObject["pointrules"] = dt.Rows[0]["pointrules"];
                    hashObject["cardtypediscount"] = dt.Rows[0]["cardtypediscount"];
                    hashObject["givecent"] = dt.Rows[0]["givecent"];
                    hashObject["comment"] = dt.Rows[0]["Comment"];
                    hashObject["typelevel"] = dt.Rows[0]["typelevel"];
                    hashObject["standardcent"] = dt.Rows[0]["standardcent"];
                    hashObject["deductcent"] = dt.Rows[0]["deductcent"];
                }
                hashObject["centtomoneyset"] = centtomoneyset;
            }
            else
            {
                // A new type gets ID -1 and default values. jfgz 9999 matches the "9999=不积分"
                // option in returnString. ValidDate 1 with ValidType 0 is one year in the list
                // page's labels.
                hashObject["vipcardtypeid"] = -1;
                hashObject["discounttype"] = 0;
                hashObject["cardtypediscount"] = null;
                hashObject["validdate"] = 1;
                hashObject["validtype"] = 0;
                hashObject["jfgz"] = 9999;
                hashObject["givecent"] = 0;
                hashObject["typelevel"] = 0;
                hashObject["standardcent"] = 0;
                hashObject["deductcent"] = 0;
                hashObject["ifdate"] = false;
                hashObject["ifbirthday"] = false;
                hashObject["ifsalesintegral"] = false;
            }
            Context["data"] = hashObject;
            Context["IsUpgradePoint"] = UserConfigSetting.UpgradePoint;
        }
        /// <summary>
        /// 积分规则
        /// </summary>
        /// <param name="tid"></param>
        /// <returns></returns>
        private object[] GetVipCardYhLx(string tid)
        {
            // Returned as index 0 when the table is empty; otherwise it is replaced by the first
            // row's ID.
            var id = 1;
            var xvalue = "";
            var value = "";
            var strSql = "SELECT * FROM Bas_VipPointRuleSet " +
                "ORDER BY id";
            using (var cnn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dt = cnn.QueryDataTable(strSql);
                foreach (DataRow row in dt.Rows)
                {
                    if (value == "")//如果是第一条记录
                    {
                        //记录第一条记录的ID为选中积分规则
                        id = Convert.ToInt32(row["id"]);
                    }
                    // Each row appends "id=title,"; for example, rows (3, A) and (5, B) give
                    // "3=A,5=B,".
                    value = value + row["id"] + "=" + row["title"] + ",";
                }
                if (value != "")
                {
                    // Keeping Length - 1 characters drops the trailing comma, giving "3=A,5=B".
                    xvalue = value.Left(value.Length - 1);
                }
                // Initialize reads only index 1 of this array.
                return new object[] { id, xvalue };
            }
        }

        /// <summary>
        /// 积分规则提示
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetJfComment(int id)
        {
            var query = string.Empty;
            // id is an int, so formatting it into the SQL can only insert a number.
            query = string.Format("select total,Point from Bas_VipPointRuleSet where ID={0}", id);
            using (var cnn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dt = cnn.QueryDataTable(query);
                if (dt.Rows.Count <= 0)
                {
                    // An unknown ID yields an empty string rather than an error.
                    return "";
                }

                // Both numbers use the Total digit setting. For example, total 100 and point 1
                // read as "每消费100元积1分" (spend 100, earn 1), with decimals as that setting formats
                // them.
                var total = DigitConfigSetting.FormattingData(Convert.ToDecimal(dt.Rows[0]["total"]), DigitType.Total);
                var jf = DigitConfigSetting.FormattingData(Convert.ToDecimal(dt.Rows[0]["point"]), DigitType.Total);
                return string.Format("每消费{0}元积{1}分", total, jf);
            }
        }

        /// <summary>
        /// 判断新添加的积分等级是否比原来的要高
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public bool GetIfLower(int index)
        {
            using (var cnn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameter = new SqlDbParameters();
                // In edit mode this excludes the type's own row, so keeping its current level does
                // not count as taken; in new mode the value is -1.
                parameter.Add("@vipcardtypeid", _vipcardtypeid);
                // max(1) over no rows is NULL, which the CASE maps to 'false', and the aggregate
                // always yields exactly one row. The result is true when another type already
                // holds this level.
                var dt = cnn.QueryDataTable(string.Format("select case a when 1 then 'true' else 'false' end as result from( select max(1) as a from Bas_VipCardType where typelevel={0} and VipCardTypeID<>@vipcardtypeid) b", index), parameter);
                if (dt.Rows.Count <= 0)
                {
                    return false;
                }
                return dt.Rows[0]["result"].ToString() == "true";
            }
        }
        /// <summary>
        /// 判断新添加的标准金额是否合理
        /// </summary>
        /// <param name="index"></param>
        /// <param name="cent"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IfAppropriate(int index, string cent)
        {
            var strSql = string.Empty;
            // 页面参数给出 -1 或所编辑的ID，所以用的是第二个查询
            if (_vipcardtypeid == string.Empty)
            {
                // Lower levels (TypeLevel <= index - 1) must all have standardcent below cent, and
                // upper levels (>= index + 1) must all be above it. An empty side counts as true,
                // and so does a max or min of exactly 1, because of isnull(...,1)=1.
                strSql = string.Format(@"SELECT case when isnull(MAX(standardcent),1)=1 then 'true' when MAX(standardcent)<@cent then 'true' else 'false' end AS a FROM bas_vipcardtype WHERE TypeLevel<={0}
                union all
                select case when isnull(min(standardcent),1)=1 then 'true' when MIN(standardcent)>@cent then 'true' else 'false' end AS a FROM bas_vipcardtype WHERE TypeLevel>={1}
                                                            ", index - 1, index + 1);
            }
            else
            {
                // Runs the same two checks, skipping the edited type's own row.
                strSql = string.Format(@"SELECT case when isnull(MAX(standardcent),1)=1 then 'true' when MAX(standardcent)<@cent then 'true' else 'false' end AS a FROM bas_vipcardtype WHERE TypeLevel<={0} and VipCardTypeID<>@vipcardtypeid
                union all
                select case when isnull(min(standardcent),1)=1 then 'true' when MIN(standardcent)>@cent then 'true' else 'false' end AS a FROM bas_vipcardtype WHERE TypeLevel>={1} and VipCardTypeID<>@vipcardtypeid
                                                            ", index - 1, index + 1);
            }
            using (var cnn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameter = new SqlDbParameters();
                // cent arrives as a string and is bound as a parameter; the comparison with
                // standardcent happens in SQL.
                parameter.Add("@cent", cent);
                parameter.Add("@vipcardtypeid", _vipcardtypeid);
                var dt = cnn.QueryDataTable(strSql, parameter);
                // Row 0 is the lower-level check and row 1 the upper one, and both must be true.
                // For example, with index 3, levels up to 2 having max 500 and levels from 4
                // having min 2000, cent 1000 gives true, while cent 2500 fails the upper check.
                return dt.Rows[0]["a"].ToString().Equals("true") && dt.Rows[1]["a"].ToString().Equals("true");
            }
        }
        /// <summary>
        /// 添加会员类型
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DealLxSet(VipCardTypeSetDto dto)
        {
            // Saving is delegated entirely to the service, which receives the DTO as the client
            // sent it.
            var vipCardTypeSetAppService = Manger.Resolve<VipCardTypeSetAppService>();
            return vipCardTypeSetAppService.DealLxSet(dto);
        }
    }
}
