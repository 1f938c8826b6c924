/*
 * Maps bill-type codes and custom-field keys to the values the audit-reason feature needs: SQL
 * text for a custom column's display name, the detail section (0, 1 or 2) a key belongs to, a
 * label and basic-data table for each billdiy_udN key, and the name and caption shown beside a
 * flagged row. GetDefineIsDisplay relies on GetDetailPart. GetFullname chooses between values
 * already on the request data and lookups through GetPFullName and GetAFullName, and AlertFullname
 * supplies the matching caption. Every member is static and keeps no state, and lookups run on the
 * IDbContext passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Common.Dto.AuditDefine
{
    /// <summary>
    /// 原因自定义配置设置工具类
    /// </summary>
    public class BillDefineSetUtils:ITransientDependency
    {

        /// <summary>
        /// Only builds and returns the query text; the caller runs it. Each single quote in the
        /// column name is doubled before it goes inside the quoted literal, while billtype and the
        /// section number are integers formatted as they are. The query selects DisplayName of
        /// user-defined columns marked IsDisplay = 1 for that bill type and section.
        /// </summary>
        public static string GetDefineIsDisplay(int billtype,string numberColumnName,string key)
        {
            int detailPart = GetDetailPart(key, billtype);
            string sql = string.Format(@"select b.DisplayName from Sys_Column_ConfigMoudle a inner join
            Sys_Column_UserDefine b on a.ConfigModuleID = b.ConfigModuleID
            where a. billtype ={0} and IsDisplay = 1 and DefaultName = '{1}'  and a.detailPart ={2}", billtype, numberColumnName?.Replace("'", "''"), detailPart);
            return sql;
        }

        /// <summary>
        /// Header keys give 0, body keys 1 and down-body keys 2, except on the buy-goods exchange
        /// bill, where body gives 2 and down-body gives 1; any other key gives 0. Keys are compared
        /// case-sensitively in this mixed-case form. Example: key "BodyNumberDefine" gives 2 with
        /// BUYGOODS_EXCHANGE_VCHTYPE and 1 with any other bill type.
        /// </summary>
        public static int GetDetailPart(string key,int billtype)
        {
            int detailPart = 0;
            //记录自定义数字
            if (key == "HeadTextDefine" || key == "HeadNumberDefine" || key == "HeadBasDefine")
            {
                detailPart = 0;
                //调出调拨单
            }
            else if (billtype == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && (key == "BodyTextDefine" || key == "BodyNumberDefine" || key == "BodyBasDefine"))
            {
                detailPart = 2;
            }
            else if ((billtype == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE) && (key == "DownBodyTextDefine" || key == "DownBodyNumberDefine" || key == "DownBodyBasDefine"))
            {
                detailPart = 1;
            }
            else if (key == "BodyTextDefine" || key == "BodyNumberDefine" || key == "BodyBasDefine")
            {
                detailPart = 1;
            }
            else if (key == "DownBodyTextDefine" || key == "DownBodyNumberDefine" || key == "DownBodyBasDefine")
            {
                detailPart = 2;
            }

            return detailPart;
        }

        /// <summary>
        /// Keys ud1 to ud15 give text labels 1 to 15, ud16 to ud25 give number labels 1 to 10 (ud18
        /// gives 3, that is 18 − 15), and ud26 to ud30 give the five basic-data labels. Any other
        /// key, null included, falls to the default and yields an empty string.
        /// </summary>
        public static string GetDefineName(string key)
        {
            switch (key)
            {
                case "billdiy_ud1":
                    return "文本自定义1"; ;
                case "billdiy_ud2":
                    return "文本自定义2"; ;
                case "billdiy_ud3":
                    return "文本自定义3"; ;
                case "billdiy_ud4":
                    return "文本自定义4"; ;
                case "billdiy_ud5":
                    return "文本自定义5"; ;
                case "billdiy_ud6":
                    return "文本自定义6"; ;
                case "billdiy_ud7":
                    return "文本自定义7"; ;
                case "billdiy_ud8":
                    return "文本自定义8"; ;
                case "billdiy_ud9":
                    return "文本自定义9"; ;
                case "billdiy_ud10":
                    return "文本自定义10"; ;
                case "billdiy_ud11":
                    return "文本自定义11"; ;
                case "billdiy_ud12":
                    return "文本自定义12"; ;
                case "billdiy_ud13":
                    return "文本自定义13"; ;
                case "billdiy_ud14":
                    return "文本自定义14"; ;
                case "billdiy_ud15":
                    return "文本自定义15"; ;
                case "billdiy_ud16":
                    return "数字自定义1"; ;
                case "billdiy_ud17":
                    return "数字自定义2"; ;
                case "billdiy_ud18":
                    return "数字自定义3"; ;
                case "billdiy_ud19":
                    return "数字自定义4"; ;
                case "billdiy_ud20":
                    return "数字自定义5"; ;
                case "billdiy_ud21":
                    return "数字自定义6"; ;
                case "billdiy_ud22":
                    return "数字自定义7"; ;
                case "billdiy_ud23":
                    return "数字自定义8"; ;
                case "billdiy_ud24":
                    return "数字自定义9"; ;
                case "billdiy_ud25":
                    return "数字自定义10"; ;
                case "billdiy_ud26":
                    return "职员自定义";
                case "billdiy_ud27":
                    return "商品自定义";
                case "billdiy_ud28":
                    return "往来自定义";
                case "billdiy_ud29":
                    return "部门自定义";
                case "billdiy_ud30":
                    return "仓库自定义";
                default:
                    return string.Empty; ;
            }
        }

        /// <summary>
        /// Covers the same five basic-data keys as the last cases of GetDefineName, giving each
        /// one's table and id column. Any other key returns a BasTable whose table and Filed are
        /// both null, so callers must check before building SQL from it.
        /// </summary>
        public static BasTable GetBasTable(string key)
        {
            switch (key)
            {
                case "billdiy_ud26":
                    return new BasTable() { table = "Bas_Employee", Filed = "eid" };
                case "billdiy_ud27":
                    return new BasTable() { table = "bas_ptype", Filed = "pid" };
                case "billdiy_ud28":
                    return new BasTable() { table = "bas_btype", Filed = "bid" };
                case "billdiy_ud29":
                    return new BasTable() { table = "Bas_Department", Filed = "did" };
                case "billdiy_ud30":
                    return new BasTable() { table = "Bas_Stock", Filed = "kid" };
                default:
                    return new BasTable();
            }
        }


        /// <summary>
        /// Pairs a basic-data table name with the id column used to join it.
        /// </summary>
        public class BasTable
        {
            public string table { get; set; }

            public string Filed { get; set; }

        }

        /// <summary>
        /// The detail table is chosen from the bill type and written into the query text, while the
        /// bill number id, row id and bill type go in as parameters. If no row matches, or the name
        /// is null, an empty string is returned.
        /// </summary>
        public static string GetPFullName(IDbContext db, long billNumberID, long id, int billType)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            var tableName = BillTypeOfTable.GetDetailTable(billType.ToBillType());
            dbParameters.Add("@billNumberID", billNumberID);
            dbParameters.Add("@id", id);
            dbParameters.Add("@billtype", billType);
            var sql = string.Format(@"select b.fullname from {0} a inner join bas_ptype b on a.pid = b.pid 
                            where billtype = @billtype and billnumberid = @billNumberID and id = @id", tableName);
            var pfullname = db.Query<string>(sql, dbParameters).FirstOrDefault();
            return pfullname ?? "";
        }
        /// <summary>
        /// Looks up an accounting item's full name by its aid and returns an empty string when none
        /// is found.
        /// </summary>
        public static string GetAFullName(IDbContext db, int feeId)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@feeId", feeId);
            var bsql = $@"SELECT fullname FROM AC_ITEMS WHERE aid = @feeId";
            var afullname = db.Query<string>(bsql, dbParameters).FirstOrDefault();
            return afullname ?? "";
        }

        /// <summary>
        /// Returns the caption, starting with a newline, that precedes the row name in an alert.
        /// The default is the product caption. Body-section keys on the four share-fee bill types
        /// switch to the fee-name caption; otherwise the bill type alone selects a caption. Keys
        /// are compared in lower case here, so "BodyTextDefine" would not match.
        /// </summary>
        public static string AlertFullname(int billtype, string ReasonKey)
        {
            string FullnameKey = "\n商品：";
            if ((ReasonKey == "bodytextdefine" || ReasonKey == "bodynumberdefine" || ReasonKey == "bodybasdefine")
                && (billtype == (int)BillType.BUYSHAREFEEBILL_VCHTYPE || billtype == (int)BillType.SALESHAREFEEBILL_VCHTYPE || billtype == (int)BillType.SELFMADE_SHAREFEEBILL_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE))
            {
                FullnameKey = "\n费用名称：";
            }
            else
            {
                if (billtype == (int)BillType.EXPENSE_VCHTYPE || billtype == (int)BillType.EXPENSE_CASH_VCHTYPE || billtype == (int)BillType.SUBCONTRACT_FEEBILL_VCHTYPE)
                {
                    FullnameKey = "\n费用项目名称：";
                }
                else if (billtype == (int)BillType.OTHER_INCOME_VCHTYPE)
                {
                    FullnameKey = "\n收入项目名称：";
                }
                else if (billtype == (int)BillType.ACCOUNT_CREDENCE_VCHTYPE)
                {
                    FullnameKey = "\n业务项目名称：";
                }
                else if (billtype == (int)BillType.GETMONEY_ADD_VCHTYPE || billtype == (int)BillType.GETMONEY_REDUCE_VCHTYPE || billtype == (int)BillType.PUTMONEY_ADD_VCHTYPE || billtype == (int)BillType.PUTMONEY_REDUCE_VCHTYPE)
                {
                    FullnameKey = "\n单位名称：";
                }
                else if (billtype == (int)BillType.GATHERING_VCHTYPE || billtype == (int)BillType.PAYMENT_VCHTYPE)
                {
                    FullnameKey = "\n账户名称：";
                }
                else if (billtype == (int)BillType.PREGATHER_VCHTYPE)
                {
                    FullnameKey = "\n收款账户名称：";
                }
                else if (billtype == (int)BillType.PREPAY_VCHTYPE)
                {
                    FullnameKey = "\n付款账户名称：";
                }
                else if (billtype == (int)BillType.QP_VIP_PLADDMONEY_VCHTYPE)
                {
                    FullnameKey = "\n会员卡号：";
                }
                else if (billtype == (int)BillType.MONEY_CHANGE_VCHTYPE)
                {
                    FullnameKey = "\n项目：";
                }
            }
            return FullnameKey;
        }

        /// <summary>
        /// 获取 单据是否是需要 验证下表的数据的单据类型
        /// </summary>
        /// <param name="BillType"></param>
        /// <param name="ReasonKey"></param>
        /// <returns></returns>
        public static string GetFullname(IDbContext db, int BillType, string ReasonKey, Web.BillPublicService.Auditing.AuditingReasonDetailsParams data)
        {
            // Starts from data.Fullname. For the four fee codes, a down-body key keeps that name
            // on 706 and 807, but on 205 and 206 it looks up the product of the source bill's row;
            // any other key looks up the fee item by data.FeeAID. Example: BillType 206 with
            // "bodytextdefine" returns GetAFullName(db, data.FeeAID). Codes 806, 159 and 312 take
            // AFullname, CFullname and VipCardCode from data without a query.
            List<int> listCost = new List<int>() { 205, 206, 706, 807 };//费用
            string FullnameKey = data.Fullname;
            if (listCost.Contains(BillType))
            {
                if (ReasonKey == "downbodytextdefine" || ReasonKey == "downbodynumberdefine" || ReasonKey == "downbodybasdefine")
                {
                    if (BillType == 706 || BillType == 807)
                        return FullnameKey;
                    FullnameKey = GetPFullName(db, data.FromBillNumberId, data.FromBillId, data.FromBillType);
                }
                else
                {
                    FullnameKey = GetAFullName(db, data.FeeAID);
                }
            }
            else if (BillType == 806)
            {
                FullnameKey = data.AFullname;
            }
            else if (BillType == 159)
            {
                FullnameKey = data.CFullname;
            }
            else if (BillType == 312)
            {
                FullnameKey = data.VipCardCode;
            }
            return FullnameKey;
        }

        /// <summary>
        /// 获取 (单据是否需要审核原因单表显示自定义当是表头自定义的时候，需要重复显示3 次，当是其他的时候 只显示一次)
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public static bool GetSingleBodyBillType(int billtype)
        {
            // The list is rebuilt on each call; a code not listed gives false.
            List<int> listSingleBody = new List<int>() { 300, 202, 183, 305, 11, 9, 16, 161, 6 };//只有单个表体显示，并且以单据头自定义显示
            return listSingleBody.Contains(billtype);
        }

        /// <summary>
        /// 是否显示调出自定义-调出仓库调出职员自定义(显示下表) 调拨调入仓库调拨调出职员字段和表头一样
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public static bool GetDoubleDownBodyBillType(int billtype)
        {
            // True only for 16 and 161, both of which also pass GetSingleBodyBillType.
            List<int> listSingleBody = new List<int>() { 16, 161 };
            return listSingleBody.Contains(billtype);
        }

        /// <summary>
        /// True only for the thirteen codes listed; every other bill type gives false.
        /// </summary>
        public static bool GetAlertMessageBillType(int billtype)
        {
            List<int> listCost = new List<int>() { 161, 205, 206, 16, 703, 704, 705, 706, 807, 802, 803, 804, 805 };
            return listCost.Contains(billtype);
        }
    }
}
