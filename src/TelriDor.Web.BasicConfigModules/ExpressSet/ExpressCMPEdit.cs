/*
 * Backs the edit page for one express company record and its AJAX calls. Initialize loads the
 * record by Id, or sets defaults for a new one. It then asks the list page's ExpressDataProvider,
 * found through PageId, for the current result set, and uses it to fill previous, next, first and
 * last ids plus the navigation button states. GetEntity repeats the lookup for moving between
 * records after the page is open. Save checks that FullName is unique, inserts or updates
 * Bas_ExpressCompany depending on whether id is zero, and reports failure as a message string
 * instead of throwing.
 */
#region

using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using Galbenia.Web;
using System.Data;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.DbConnection;

#endregion

namespace TelriDor.Web.BasicConfigModules.ExpressSet {
    [NeedLogin]
    [AuthorityProvider(typeof (ExpCmpLimitValidator), ExpCmpLimit.SeePage)]
    public class ExpressCMPEdit : ParamsPagerController<ExpressEditParam> {
        public override void Initialize() {
            IHashObject express = new HashObject();
            // -1 means there is no such neighbour. The values stay -1 for a new record or when the
            // record is absent from the list's current result set.
            var preId = -1;       
            var nextId = -1;      
            var firstId = -1;     
            var lastId = -1;      
            if (pageParams.Id > 0) {
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@id", pageParams.Id);
                    express = conn.SelectFirstRow(@"select * from Bas_ExpressCompany where id=@id ", parameters);
                    // Type 2 copies an existing company. Clearing id makes Save take its insert
                    // branch, and clearing isdefault keeps the copy from showing as the default.
                    if (pageParams.Type == 2) {
                        express["id"] = 0;
                        express["isdefault"] = 0;
                    }
                    // The list page's provider is found by its PageId. If it is not an
                    // ExpressDataProvider, the as cast yields null and the next line throws.
                    var provider = this.GetPagerDataSource(pageParams.PageId) as ExpressDataProvider;
                    // GetQuery(false) followed by DefaultView.ToTable() gives the rows in the
                    // default view's order, so neighbours follow that order.
                    var rs = provider.GetQuery(false).DefaultView.ToTable();
                    var rows = rs.Select("id='" + pageParams.Id + "'");
                    if (rows.Length > 0) {
                        // Example: with ids 5, 8 and 12 in view and Id 8, now is 1. That gives
                        // preId 5, nextId 12, firstId 5 and lastId 12.
                        int now = rs.Rows.IndexOf(rows[0]);
                        preId = provider.GetPreID(rs.Rows, now);
                        nextId = provider.GetNextID(rs.Rows, now);
                        firstId = provider.GetFirstID(rs.Rows);
                        lastId = provider.GetLastID(rs.Rows);
                    }
                }
            } else {
                // Defaults for a new company. datatype 1 matches the default Save uses when the
                // field is missing.
                express["isqueryservice"] = 0;
                express["printmode"] = 0;
                express["isexpress"] = 0;
                express["datatype"] = 1;//默认按箱匹配
                express["id"] = 0;
            }
            //上一条下一条首尾指针
            express["preid"] = preId;
            express["nextid"] = nextId;
            express["firstid"] = firstId;
            express["lastid"] = lastId;
            // An empty class enables a button and gobtn-disabled disables it. Pre and First are
            // disabled on the first row, and Next and Last on the last row; in the example above,
            // Id 12 disables Next and Last.
            Context["CanGoPre"] = preId > 0 && pageParams.Id != firstId ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextId > 0 && pageParams.Id != lastId ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstId > 0 && pageParams.Id != firstId ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastId > 0 && pageParams.Id != lastId ? "" : "gobtn-disabled";
            // Copies and new records both have id 0 at this point, so only real edits get the
            // modify suffix.
            Context["modifytitle"] = Convert.ToInt32(express["id"]) == 0 ? "" : "--修改";   //显示页面标题
            Context["data"] = express;
            Context["shipper"] = GetShipper();
            // Editing needs both the modify permission and a record that is not stopped (Deleted
            // 0).
            Context["modify"] = LimitSetting.LIMIT_EXPRESSCMP_BASE_MODIFY && pageParams.Deleted == 0;
            base.Initialize();
        }

        [WebMethod]
        public IHashObject GetEntity(int id, string page) {
            var provider = this.GetPagerDataSource(page) as ExpressDataProvider;
            var rs = provider.GetQuery(false).DefaultView.ToTable();
            var rows = rs.Select("id='" + id + "'");
            var preId = -1;       //上一条
            var nextId = -1;      //下一条
            var firstId = -1;      //首下标
            var lastId = -1;       //尾下标
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parameters = new SqlDbParameters();
                parameters.Add("@id", id);
                var express = conn.SelectFirstRow(
                    @"select * from Bas_ExpressCompany where id=@id ", parameters);
                if (rows.Length > 0) {
                    int now = rs.Rows.IndexOf(rows[0]);
                    preId = provider.GetPreID(rs.Rows, now);
                    nextId = provider.GetNextID(rs.Rows, now);
                    firstId = provider.GetFirstID(rs.Rows);
                    lastId = provider.GetLastID(rs.Rows);
                }

                //上一条下一条首尾指针
                express["preid"] = preId;
                express["nextid"] = nextId;
                express["firstid"] = firstId;
                express["lastid"] = lastId;
                express["CanGoPre"] = preId > 0 && id != preId ? true : false;
                express["CanGoNext"] = nextId > 0 && id != nextId ? true : false;
                express["CanGoFirst"] = firstId > 0 && id != firstId ? true : false;
                express["CanGoLast"] = lastId > 0 && id != lastId ? true : false;
                return express;
            }
        }

        /// <summary>
        /// Loads every shipper row for the page's shipper choice. The connection is disposed once
        /// the list has been returned.
        /// </summary>
        public IHashObjectList GetShipper() {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) { 
                return conn.Select( @"select * from Bas_Shipper");
            }
        }
         

        [WebMethod]
        public string Save(IHashObject obj) {
            try {
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                    var parameters = new SqlDbParameters();
                    // A missing id is sent as 0. That makes the duplicate check compare against
                    // every row with a nonzero ID and selects the insert branch below.
                    parameters.Add("@id", obj.Keys.Contains("id") ? obj["id"].ToString() : "0");
                    parameters.Add("@fullname", obj.GetValue<string>("fullname",""));
                    parameters.Add("@dealrange", obj.GetValue<string>("dealrange",""));
                    parameters.Add("@usercode", obj.GetValue<string>("usercode",""));
                    parameters.Add("@lar", obj.GetValue<string>("lar",""));
                    parameters.Add("@bpn", obj.GetValue<string>("bpn",""));
                    parameters.Add("@tel", obj.GetValue<string>("tel",""));
                    parameters.Add("@mobile", obj.GetValue<string>("mobile",""));
                    parameters.Add("@postcode", obj.GetValue<string>("postcode",""));
                    parameters.Add("@registrationcode", obj.GetValue<string>("registrationcode",""));
                    parameters.Add("@sesaccount", obj.GetValue<string>("sesaccount",""));
                    parameters.Add("@sespassword", obj.GetValue<string>("sespassword",""));
                    parameters.Add("@monthcode", obj.GetValue<string>("monthcode",""));
                    parameters.Add("@inboundarea", obj.GetValue<string>("inboundarea",""));
                    // Missing flags default to 0 and datatype to 1, matching the defaults
                    // Initialize sets for a new record.
                    parameters.Add("@isqueryservice", obj.GetValue<int>("isqueryservice",0));
                    parameters.Add("@printmode", obj.GetValue<int>("printmode",0));
                    parameters.Add("@isexpress", obj.GetValue<int>("isexpress",0));
                    parameters.Add("@shipperid", obj.GetValue<int>("shipperid",0));
                    parameters.Add("@templateid", obj.GetValue<int>("templateid",0));
                    parameters.Add("@expressman", obj.GetValue<string>("expressman",""));
                    parameters.Add("@datatype", obj.GetValue<int>("datatype",1)); 

                    // Name uniqueness excludes the row being edited by its own id, so saving an
                    // unchanged name passes.
                    var count = conn.QueryFirstOrDefault<int>(
                        @"select COUNT(*) from Bas_ExpressCompany where FullName=@fullname and ID!=@id",
                        parameters);
                    if (count > 0) {
                        return "公司名称不允许重复";
                    }
                    if (!obj.Keys.Contains("id") || Convert.ToInt32(obj["id"]) == 0) {
                        // The new company becomes the default only when the table is empty. Its
                        // showorder is one more than that of the row with the highest ID. The
                        // unioned (0,0) row means an empty table yields showorder 1.
                        var sql =
                            @"declare @isdefault int=0;
if not exists(select * from Bas_ExpressCompany)
	set @isdefault=1
insert into Bas_ExpressCompany(FullName,DealRange,UserCode,LAR,BPN,Tel,Mobile,PostCode,RegistrationCode,SESAccount,SESPassWord,MonthCode,InBoundArea,IsQueryService,PrintMode,IsExpress,ShipperID,TemplateId,ExpressMan,IsDefault,datatype,showorder)
select top 1 @fullname,@dealrange,@usercode,@lar,@bpn,@tel,@mobile,@postcode,@registrationcode,@sesaccount,@sespassword,@monthcode,@inboundarea,@isqueryservice,@printmode,@isexpress,@shipperid,@templateid,@expressman,@isdefault,@datatype,isnull(showorder,0)+1 from (select ID,ShowOrder from Bas_ExpressCompany union all (select 0,0))t order by id desc";
                        conn.Execute(sql, parameters,conn.Transaction);
                    } else {
                        // This update leaves IsDefault and showorder as they are.
                        var sql =
                            @"update Bas_ExpressCompany set FullName=@fullname,DealRange=@dealrange,UserCode=@usercode,LAR=@lar,BPN=@bpn,Tel=@tel,Mobile=@mobile,PostCode=@postcode,RegistrationCode=@registrationcode,
SESAccount=@sesaccount,SESPassWord=@sespassword,MonthCode=@monthcode,InBoundArea=@inboundarea,IsQueryService=@isqueryservice,PrintMode=@printmode,IsExpress=@isexpress,ShipperID=@shipperid,TemplateId=@templateid,ExpressMan=@expressman,datatype=@datatype
where id=@id";
                        conn.Execute(sql, parameters,conn.Transaction);
                    }
                    // An empty string signals success. Otherwise the duplicate-name text or the
                    // exception message is returned.
                    return "";
                }
            } catch (Exception e) {
                return e.Message;
            }
        }
 
    }
}
