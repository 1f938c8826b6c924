/*
 * Drives the price base data entry page for retail bills. Initialize publishes currencies, the
 * bill type, option strings, user setting flags and permission flags into Context, then fills
 * "pricedata" with a loaded bill, a passed-in source or the system base currency. The web methods
 * save bills through PriceBaseDataAppSevice after removing deleted detail rows, and they also load
 * bills, run stored procedures that delete or void whole bills, and return the base currency or
 * raw bill data. AddPriceBaseData may delete an emptied bill header instead of saving it.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.ComponentModel.DataAnnotations.Schema;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Action;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.DataValidate;
using TelriDor.Web.DataValidate.Common;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    /// <summary>
    /// 优惠政策基础数据录入 PriceInfoPage
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(PriceBaseDataPageLimit), PriceBaseDataPagePowerItem.SaveDraft)]
    public class PriceBaseData : PriceInfoPage<PriceBaseDataPageAction, PriceBaseDataPageParams>
    {
        /// <summary>
        /// Stays -1 unless Initialize receives a Billindexid other than -1, in which case it holds
        /// that id for the bill load.
        /// </summary>
        int _promoruleid = -1;
        public override void Initialize()
        {
            base.Initialize();
            Context["moneytype"] = GetAccountCurrency();              ///币种
            Context["billtype"] = GetPriceBaseDataBillType();
            Context["canusefree"] = UserConfigSetting.IsFreeItem;              ///允许使用赠品
            Context["canusedoubleunit"] = UserConfigSetting.DoubleUnit;              ///允许使用双单位
            // These "id=text" strings use the same ids and texts as PriceControl and PriceType in
            // BillStateHelper.
            Context["xianjia"] = "0=否,1=是";
            Context["baojia"] = "0=单价,1=折后单价,2=含税单价";
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;              ///使用赠品
            // A Gridtype of 4 turns on both the discount and tax flags, 2 gives discount only and
            // 1 gives tax only.
            Context["canusediscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["canusetax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["canLoad"] = LimitSetting.LIMIT_PRICE_BASEINFO_SEARCH;
            Context["canSave"] = LimitSetting.LIMIT_PRICE_BASEINFO_SET;
            Context["canEdit"] = LimitSetting.LIMIT_PRICE_BASEINFO_SET;
            // Auditing needs both the audit and the set permission, not the audit permission
            // alone.
            Context["canCheck"] = LimitSetting.LIMIT_PRICE_BASEINFO_AUDIT && LimitSetting.LIMIT_PRICE_BASEINFO_SET;
            Context["canInvalid"] = LimitSetting.LIMIT_PRICE_BASEINFO_STOPUSED;
            Context["canImport"] = LimitSetting.LIMIT_PRICE_BASEINFO_IMPORT;
            Context["canDelete"] = true;
            Context["canPrint"] = LimitSetting.LIMIT_PRICE_BASEINFO_PRINT;
            Context["isuse"] = true;
            // pricedata is set in layers. The raw page parameters come first and are replaced by
            // the loaded bill when Billindexid is not -1. When Billindexid is -1 or there are no
            // parameters, it becomes Source if given, and otherwise the system base currency.
            if (pageParams != null)
            {
                Context["pricedata"] = pageParams;
            }
            if (pageParams != null && pageParams.Billindexid != -1)
            {
                _promoruleid = pageParams.Billindexid;
                Context["pricedata"] = LoadBill(new LoadBillInput()
                {
                    Oper = pageParams.Oper,
                    Promoruleid = _promoruleid,
                    PriceDetailid = pageParams.PriceDetailid
                });
                Context["noedit"] = string.IsNullOrEmpty(pageParams.Flag);
            }
            else
            {
                if (pageParams?.Source != null)
                {
                    Context["pricedata"] = pageParams.Source;
                }
                else
                {
                    Context["pricedata"] = GetSysBaseAccountCurrency();
                }
            }
        }

        /// <summary>
        /// Lists non-deleted currencies, highest CID first, with fullname renamed to Cfullname.
        /// </summary>
        private IHashObjectList GetAccountCurrency()
        {
            using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                return conn.Select("SELECT cid,usercode,fullname as Cfullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc");
            }
        }

        /// <summary>
        /// Offers only one target bill type, "305", so this list always has a single entry.
        /// </summary>
        public IHashObjectList GetPriceBaseDataBillType()
        {
            IHashObjectList list = new HashObjectList();
            IHashObject dr = new HashObject();
            dr["forbilltype"] = "305";
            dr["fullname"] = "零售单";
            list.Add(dr);
            return list;
        }

        [WebMethod]
        public BillResult AddPriceBaseData(Application.Dto.PriceInfo.PriceBillDto dto, string list)
        {
            try
            {
                dto.BillType = (int)BillType.PriceBaseData_VCHTYPE;
                if (!string.IsNullOrEmpty(list))
                {
                    string[] table = list.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string key in table)
                    {
                        using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
                        {
                            var parameters = new TelriDor.DbConnection.SqlDbParameters();
                            parameters.Add("@id", key);
                            conn.Execute("DELETE Bas_PriceDetail WHERE ID=@id AND state<>2", parameters);
                        }
                    }
                    var dc = dto.Details;
                    // This header cleanup runs only when list is non-empty, Id is set and
                    // non-zero, and the dto carries no details. For example, with list "5,8", Id
                    // 12 and no details, rows 5 and 8 are deleted first; if Bas_PriceDetail then
                    // holds no rows for 12, header 12 is deleted and the method returns without
                    // calling Save. If rows remain, such as state 2 rows that were kept, the bill
                    // is saved as usual.
                    if (dto.Id != null && dto.Id != 0)
                    {
                        if (dc.Count == 0)
                        {
                            IHashObject dr = new HashObject();
                            using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
                            {
                                dr = conn.SelectFirstRow($"select count(*) as count from Bas_PriceDetail where PriceBillIndexID={dto.Id.ToString()}");
                                // count(*) always yields one row, so a value of 0 means every
                                // detail row of the bill is gone.
                                if (dr.GetValue("count", 0) == 0 || dr.GetValue<int?>("count", 0) == null)
                                {
                                    conn.Execute($"DELETE Bas_PriceBillIndex WHERE ID={dto.Id.ToString()} ");
                                    return new BillResult(new ModelErrorCollection());
                                }
                            }
                        }
                    }
                }
                PriceBaseDataAppSevice.Save(dto);
            }
            catch (Exception e)
            {
                throw e;
            }
            return null;
        }

        [WebMethod]
        public Application.Dto.PriceInfo.PriceBillDto LoadBill(LoadBillInput dto)
        {
            return PriceBaseDataAppSevice.LoadBill(dto);
        }

        [WebMethod]
        public int DeleteAllPriceBaseData(string pricebillindexid, string dets)
        {
            using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                var Parameters = new TelriDor.DbConnection.SqlDbParameters();
                Parameters.Add("@pricebillindexid", pricebillindexid);
                Parameters.Add("@dets", dets);
                return conn.ExecuteNonQueryProcedure("DeleteAllPriceBaseDataById", Parameters);
            }
        }

        [WebMethod]
        public int InvalidAllPriceBaseData(string PriceBillIndexID)
        {
            using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                var Parameters = new TelriDor.DbConnection.SqlDbParameters();
                Parameters.Add("@pricebillindexid", PriceBillIndexID);
                Parameters.Add("@deletedr", UserInfoSetting.UserTypeID);
                return conn.ExecuteNonQueryProcedure("InvalidAllPriceBaseDataById", Parameters);
            }
        }

        [WebMethod]
        [NeedSyncProxy]
        public IHashObject GetSysBaseAccountCurrency()
        {
            using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                var dt = conn.Select("SELECT distinct cid,usercode,fullname,basistype,Sysrow,dbo.F_RoundExchangeRate(rate) as rate FROM ac_currency where Sysrow=1");
                var result = dt.FirstOrDefault();
                if (result == null)
                    return new HashObject();
                return result;
            }
        }

        [WebMethod]
        public DataTable GetPriceBaseBillData(string pricebillindexid, string oper, string pricedetailid)
        {
            var Parameters = new TelriDor.DbConnection.SqlDbParameters();
            Parameters.Add("@pricebillindexid", pricebillindexid);
            Parameters.Add("@oper", oper);
            Parameters.Add("@pricedetailid", pricedetailid);
            using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                return conn.QueryDataTable("Web_SearchPriceBaseBillData", Parameters, null, null, CommandType.StoredProcedure);
            }
        }
    }
}
