/*
 * Prepares an electronic waybill page for one bill and answers the page's later client calls.
 * Initialize fills the shared Context and a data hash. If Bill_SES already holds records for the
 * bill, the values come from the first stored record and all records are listed as a tree.
 * Otherwise they come from the page parameters, the warehouse sender row, the dealer's first
 * contact and the dealer's default courier. WebMethods then handle lookups, the record tree,
 * saving and deleting through the injected service, and ExpressPrint, which builds a courier
 * order, masks phone digits when settings ask for it and sends it through ExpressBirdHelper. Each
 * method that queries the database opens its own context from the container inside a using block
 * and disposes it before returning.
 */
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    public partial class BillElectronics : ParamsPagerController<BillElectronicsPageParams>
    {
        #region   Fields

        private readonly IDbContextFactory dbFactory;

        #endregion

        #region constructors
        /// <summary>
        /// Resolves both dependencies from the container when the page object is created, so they
        /// are ready before Initialize or any WebMethod runs.
        /// </summary>
        public BillElectronics()
        {
            billelectronicsService = Resolve<IBillElectronicsService>();
            this.dbFactory = Resolve<IDbContextFactory>();
        }
        #endregion

        #region   Properties

        /// <summary>
        /// Service behind the persistence calls Save, del and GetBillSes; it is read-only and set
        /// once in the constructor.
        /// </summary>
        private IBillElectronicsService billelectronicsService { get; }

        #endregion

        #region action

        /// <summary>
        /// Runs once per page load and fills everything the view template reads from Context. The
        /// Initialize fields set in the new-bill branch are the dealer/product defaults, while the
        /// existing-bill branch replaces them with the stored waybill values.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            IHashObject data = null;
            DataTable dataInfo = new DataTable();

            data = new HashObject();
            Context["format"] = "快递鸟不支持的符号：# & + % \\ < > /";
            // The default time window starts now and ends five hours later, both as
            // DateTime.ToString text in the server culture.
            Context["startdate"] = DateTime.Now.ToString(); //开始时间
            Context["enddate"] = DateTime.Now.AddHours(5).ToString(); //结束时间
            // The two lists are loaded before the branch so the dropdowns are filled whether or
            // not a waybill already exists.
            ReceiverList();
            ExpressList();
            // A count above zero means at least one Bill_SES row matches this bill, so the page
            // switches to edit mode on saved data.
            if (checkBill() > 0) //是否已有运单记录
            {
                // Copies the first matching stored waybill into data and also sets expressId,
                // printmode, paytype and isnotice in Context from that row.
                OriginalSesInfo(data);
                data["isbillses"] = true;
                // Loads every stored record for the bill (id and receiver name) so the tree on the
                // page can show one node per saved waybill.
                dataInfo = SesInfo(pageParams.BillType, pageParams.BillnumberId, pageParams.Billguid);
            }
            else
            {
                // New-bill branch: product, quantity, total and pack values are taken straight
                // from the page parameters, and the dealer name doubles as receiver company.
                data["isbillses"] = false;
                data["pusercode"] = pageParams.UserCode;
                data["pfullname"] = pageParams.FullName;
                data["mqty"] = pageParams.MQty;
                data["ntaxtotal"] = pageParams.NTaxtotal;
                data["totalpacks"] = pageParams.totalpacks;
                data["receivercompany"] = pageParams.dealbidName;
                data["logisticcode"] = pageParams.BillCode;
                // Default pay type, notice and print mode flags for a new waybill; in the other
                // branch these come from the stored row instead.
                Context["paytype"] = 1;
                Context["isnotice"] = 1;
                Context["printmode"] = 1;

                // Order matters only in that each call adds its own keys; SenderInfo, ReceiverInfo
                // and Express write disjoint keys into data.
                SenderInfo(data);
                ReceiverInfo(data);
                Express(data);
            }
            Context["Data"] = data;
            DataTable dt = new DataTable();
            // Builds a tree from the records using receivername as text, id as key and parid as
            // parent; with parid always 0 from the query, every record is a top-level node.
            Context["Categories"] = new DbTreeDataSource(dataInfo, "receivername", "id", "parid", 0);

            // 说明：成本不显示由‘INI’控制
            Context["BillSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE == true ? "" : "****";
        }

        /// <summary>
        /// 发件人
        /// </summary>
        /// <param name="data"></param>
        protected void SenderInfo(IHashObject data)
        {
            // Reads the sender address from the warehouse row whose kid is the page's KoutID, then
            // the company name for the sender company field.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                #region 发件人
                SqlDbParameters pars1 = new SqlDbParameters();
                pars1.Add("@kid", pageParams.KoutID);
                // SelectFirstRow returns null when no warehouse matches, in which case the sender
                // fields are simply left unset in data.
                var dataSender = db.SelectFirstRow(@"select LinkMan,PostCode,ProvinceName,CityName,ExpAreaName,Address,Mobile,Tel from Bas_Stock where kid=@kid", pars1);

                if (dataSender != null)
                {
                    data["sendername"] = dataSender.GetValue<string>("linkman");
                    data["senderpostcode"] = dataSender.GetValue<string>("postcode");
                    data["senderprovincename"] = dataSender.GetValue<string>("provincename");
                    data["sendercityname"] = dataSender.GetValue<string>("cityname");
                    data["senderexpareaname"] = dataSender.GetValue<string>("expareaname");
                    data["senderaddress"] = dataSender.GetValue<string>("address");
                    data["sendermobile"] = dataSender.GetValue<string>("mobile");
                    data["sendertel"] = dataSender.GetValue<string>("tel");
                }

                //公司信息
                var dataSenderComp = db.SelectFirstRow(@"select fullname from bas_BType  WHERE TypeID ='00000'");
                // The company name comes from the bas_BType row with TypeID '00000', independent
                // of the warehouse; this lookup has no null check, unlike the one above.
                data["sendercompany"] = dataSenderComp.GetValue<string>("fullname");
                #endregion
            }
        }

        /// <summary>
        /// 收件人
        /// </summary>
        /// <param name="data"></param>
        protected void ReceiverInfo(IHashObject data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                #region 组织收件人信息
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@BID", pageParams.DealbID);
                // Takes the first contact of the dealer (top 1 with no ORDER BY), so with several
                // contacts the chosen one depends on the database's row order.
                var dataReceiver = db.SelectFirstRow(@"select top 1 id, LinkMan, LinkPost, ProvinceName, CityName, ExpAreaName, LinkAddress, LinkMobile, LinkTel from Bas_BType_LinkMan where BID=@BID", pars);
                if (dataReceiver != null)
                {
                    data["sjfullname"] = dataReceiver.GetValue<string>("linkman");

                    data["sjid"] = dataReceiver.GetValue<int>("id");
                    data["receiverpostcode"] = dataReceiver.GetValue<string>("linkpost");
                    data["receiverprovincename"] = dataReceiver.GetValue<string>("provincename");
                    data["receivercityname"] = dataReceiver.GetValue<string>("cityname");
                    data["receiverexpareaname"] = dataReceiver.GetValue<string>("expareaname");
                    data["receiveraddress"] = dataReceiver.GetValue<string>("linkaddress");
                    data["receivermobile"] = dataReceiver.GetValue<string>("linkmobile");
                    data["receivertel"] = dataReceiver.GetValue<string>("linktel");
                }
                else
                {
                    // With no contact, the receiver name is emptied and the id set to 0 so the
                    // page still finds both keys.
                    data["sjfullname"] = "";
                    data["sjid"] = 0;
                }
                #endregion
            }
        }

        /// <summary>
        /// 收件人列表
        /// </summary>
        protected void ReceiverList()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                #region 组织收件人信息
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@BID", pageParams.DealbID);
                // Every contact of the dealer becomes an option, aliased to receivername and id so
                // the page can fill the receiver dropdown.
                var dataReceiver = db.QueryDataTable(@"select  LinkMan as receivername,id from Bas_BType_LinkMan where BID = @BID", pars);
                Context["receivernamelist"] = dataReceiver;

                #endregion
            }
        }

        /// <summary>
        /// 快递公司配置
        /// </summary>
        /// <param name="data"></param>
        protected void Express(IHashObject data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@BID", pageParams.DealbID);
                // The left join keeps the dealer row even when it has no courier, in which case
                // templateid and expressman come back empty.
                var dataBType = db.SelectFirstRow(
                    @"select expressid,templateid,expressman from Bas_bType 
                    a left join Bas_ExpressCompany b on a.ExpressID = b.ID where a.BID =@BID",
                    pars);
                if (dataBType != null)
                {
                    // expressId is set whenever the dealer row exists; template size and courier
                    // contact are only filled when the id is positive, i.e. a courier is actually
                    // assigned.
                    Context["expressId"] = dataBType.GetValue<int>("expressid");
                    if (dataBType.GetValue<int>("expressid") > 0)
                    {
                        data["templatesize"] = dataBType.GetValue<string>("templateid");
                        data["expressman"] = dataBType.GetValue<string>("expressman");
                    }
                }

            }

        }
        /// <summary>
        /// 快递公司列表
        /// </summary>
        protected void ExpressList()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@BID", pageParams.DealbID);
                // Lists only couriers not flagged deleted; the query has no parameter, so the
                // dealer id added above plays no part in it.
                var dataBType = db.QueryDataTable(
                    @"select FullName as expressname, ID from dbo.Bas_ExpressCompany where deleted = 0 ");
                Context["expresslist"] = dataBType;
            }
        }
        //判断是否有运单信息
        protected int checkBill()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();

                pars.Add("@BillnumberID", pageParams.BillnumberId);
                pars.Add("@billtype", pageParams.BillType);
                pars.Add("@Billguid", pageParams.Billguid);
                // Counts waybill rows for this bill type and number, aliasing the result column to
                // count so it can be read by name below.
                var sql = "select count(1) count from bill_ses where billtype = @billtype  and BillnumberId=@BillnumberId";
                // A bill without a positive number is identified by its guid instead; e.g.
                // BillnumberId 0 adds "and billguid = @Billguid", so only that bill's rows with
                // number 0 are counted.
                if (pageParams.BillnumberId <= 0)
                {
                    sql = sql + " and  billguid = @Billguid";
                }
                return db.SelectFirstRow(sql, pars).GetValue<int>("count");
            }
        }
        //原电子面单信息
        protected void OriginalSesInfo(IHashObject data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                #region 组织原始电子面单信息
                SqlDbParameters pars1 = new SqlDbParameters();
                pars1.Add("@BillnumberID", pageParams.BillnumberId);
                pars1.Add("@BillType", pageParams.BillType);
                pars1.Add("@Billguid", pageParams.Billguid);
                // Uses the same bill-matching rule as checkBill, so it reads a row whenever
                // checkBill counted one.
                var sql = "select top 1 * from Bill_SES where BillnumberID=@BillnumberID and BillType = @BillType";
                if (pageParams.BillnumberId <= 0)
                {
                    sql = sql + " and Billguid=@Billguid";
                }
                var dataSender = db.SelectFirstRow(sql, pars1);

                // Field names in data match those written by SenderInfo, ReceiverInfo and the
                // new-bill branch, so the page template reads either source the same way.
                if (dataSender != null)
                {
                    data["sendername"] = dataSender.GetValue<string>("sendername");
                    data["senderpostcode"] = dataSender.GetValue<string>("senderpostcode");
                    data["sendercompany"] = dataSender.GetValue<string>("sendercompany");
                    data["senderprovincename"] = dataSender.GetValue<string>("senderprovincename");
                    data["sendercityname"] = dataSender.GetValue<string>("sendercityname");
                    data["senderexpareaname"] = dataSender.GetValue<string>("senderexpareaname");
                    data["senderaddress"] = dataSender.GetValue<string>("senderaddress");
                    data["sendermobile"] = dataSender.GetValue<string>("sendermobile");
                    data["sendertel"] = dataSender.GetValue<string>("sendertel");

                    // Stored receivername and receiverid map back onto the sjfullname and sjid
                    // keys that ReceiverInfo uses for the dropdown selection.
                    data["sjfullname"] = dataSender.GetValue<string>("receivername");
                    data["sjid"] = dataSender.GetValue<int>("receiverid");
                     
                    data["receiverpostcode"] = dataSender.GetValue<string>("receiverpostcode");
                    data["receivercompany"] = dataSender.GetValue<string>("receivercompany");
                    data["receiverprovincename"] = dataSender.GetValue<string>("receiverprovincename");
                    data["receivercityname"] = dataSender.GetValue<string>("receivercityname");
                    data["receiverexpareaname"] = dataSender.GetValue<string>("receiverexpareaname");
                    data["receiveraddress"] = dataSender.GetValue<string>("receiveraddress");
                    data["receivermobile"] = dataSender.GetValue<string>("receivermobile");
                    data["receivertel"] = dataSender.GetValue<string>("receivertel");

                    data["pfullname"] = dataSender.GetValue<string>("pfullname");
                    data["pusercode"] = dataSender.GetValue<string>("pusercode");
                    // The stored qty and price columns feed the mqty and ntaxtotal keys that a new
                    // bill fills from page parameters.
                    data["mqty"] = dataSender.GetValue<decimal>("qty");
                    data["ntaxtotal"] = dataSender.GetValue<decimal>("price");
                    
                    data["pweight"] = dataSender.GetValue<decimal>("pweight");
                    data["pvolume"] = dataSender.GetValue<decimal>("pvolume");
                    data["pdescription"] = dataSender.GetValue<string>("pdescription");
                    
                    data["remark"] = dataSender.GetValue<string>("remark");
                    data["totalweight"] = dataSender.GetValue<decimal>("totalweight");
                    data["totalpacks"] = dataSender.GetValue<decimal>("totalpacks");
                    data["totalvolume"] = dataSender.GetValue<decimal>("totalvolume");
                    // These four choices go to Context rather than data, replacing the defaults
                    // that the new-bill branch would have set.
                    Context["expressId"] = dataSender.GetValue<int>("expressid");
                    Context["printmode"] = dataSender.GetValue<int>("printmode");
                    Context["paytype"] = dataSender.GetValue<int>("paytype");
                    Context["isnotice"] = dataSender.GetValue<int>("isnotice");
                    data["logisticcode"] = dataSender.GetValue<string>("logisticcode");
                    data["expressfee"] = dataSender.GetValue<decimal>("expressfee");
                    data["otherfee"] = dataSender.GetValue<decimal>("otherfee");
                    data["thrordercode"] = dataSender.GetValue<string >("thrordercode");
                     
                    data["templatesize"] = dataSender.GetValue<string>("templatesize");
                    data["expressman"] = dataSender.GetValue<string>("expressman");
                    // The stored row id lets later saves and deletes refer to this waybill.
                    data["Id"] = dataSender.GetValue<int>("id");
                }
                #endregion
            }
        }


        /// <summary>
        /// 取得运单地区店铺
        /// </summary>
        /// <param name="BillType"></param>
        /// <param name="BillnumberId"></param>
        /// <param name="Billguid"></param>
        /// <returns>Datatable</returns>
        [WebMethod]
        public DataTable SesInfo(int BillType, long BillnumberId, string Billguid)
        {
            using (var DbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@BillnumberID", BillnumberId);
                pars.Add("@BillType", BillType);
                pars.Add("@Billguid", Billguid);
                // The constant typeid and parid columns of 0 shape the rows for DbTreeDataSource,
                // making each record a root node.
                var sql = @"select ID,ReceiverName,0 as typeid,0 as parid from Bill_SES where BillnumberID=@BillnumberID  and BillType = @BillType ";
                // The guid filter here is decided by the page's BillnumberId, not by the
                // BillnumberId argument passed in.
                if (pageParams.BillnumberId <= 0)
                {
                    sql = sql + " and  billguid = @Billguid";
                }
                // Ordering by id keeps the tree in the order the records were inserted by id.
                sql = sql + " order by id";
                var data = DbContext.QueryDataTable(sql, pars);
                return data;
            }
        }

        /// <summary>
        /// 取得运单地区店铺树
        /// </summary>
        /// <param name="BillnumberId"></param>
        /// <param name="BillType"></param>
        /// <param name="Billguid"></param>
        /// <returns>json</returns>
        [WebMethod]
        public object GetSeriverList(long BillnumberId, int BillType, string Billguid)
        {
            using (var DbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@BillnumberID", BillnumberId);
                pars.Add("@BillType", BillType);
                pars.Add("@Billguid", Billguid);
                var sql = @"select ID,ReceiverName,0 as typeid,0 as parid from Bill_SES where BillnumberID=@BillnumberID and BillType = @BillType";
                // Same query as SesInfo, but the guid rule follows the argument, so a client can
                // refresh the tree for any bill after saving or deleting.
                if (BillnumberId <= 0)
                {
                    sql = sql + " and  billguid = @Billguid";
                }
                sql = sql + " order by id";
                var data = DbContext.QueryDataTable(sql, pars);
                // Converts the tree into the script data format the client-side tree control
                // consumes.
                return TreeView.GetNodeScriptData(new DbTreeDataSource(data, "receivername", "id", "parid", 0));

            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public int Save(BillElectronicsInput data, int type)
        {
            #region 校验快递公司ID是否为空
            // CheckExpress returns true when the courier id does not match a non-deleted company,
            // so -1 tells the client the courier is invalid and nothing is saved.
            if (CheckExpress(data.ExpressID))
            {
                return -1;
            }
            #endregion
            // The formatted time is 14 characters; the last 6 are the hour, minute and second
            // digits.
            string time = DateTime.Now.ToString("yyyyMMddhhmmss");
            // Example: LogisticCode "A100" with time ending "093015" gives OrderCode
            // "A100-093015".
            data.OrderCode = data.LogisticCode + "-" + time.Substring(time.Length - 6);
            // Whatever the service returns is passed to the client as is; type is forwarded
            // unchanged.
            return billelectronicsService.Save(data, type);
        }

        /// <summary>
        /// 判断快递公司ID是否为空
        /// </summary>
        /// <param name="ExpressId"></param>
        /// <returns></returns>
        protected bool CheckExpress(string ExpressId)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@ID", ExpressId);
                // Only the existence of a row matters; the selected ID value is not used.
                var data = db.QueryFirstOrDefault(@"select ID from dbo.Bas_ExpressCompany where deleted = 0 and id = @ID", pars);
                //如果没有返回值
                if (data == null)
                {
                    // True here means the courier is missing or deleted, the opposite of what a
                    // reader might expect from a check method.
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 查找收货信息
        /// </summary>
        /// <param name="Bid"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryReceiverInfo(int Bid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@BID", Bid);
                // The right join returns the dealer row even without any contact, giving null
                // contact columns but still the dealer's ExpressID; top 1 with order by ID picks
                // the lowest contact id.
                var data = db.QueryDataTable(@"select top 1 id,LinkMan, LinkPost, ProvinceName, CityName, ExpAreaName, LinkAddress, LinkMobile, LinkTel,ExpressID 
                    from Bas_BType_LinkMan a right join Bas_BType b on a.BID=b.BID where b.BID = @BID order by ID", pars);
                return data;
            }
        }

        /// <summary>
        /// 查找快递配置
        /// </summary>
        /// <param name="Kid"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QuerySenderInfo(int Kid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@kid", Kid);
                // Returns every matching warehouse row as a table, unlike SenderInfo which only
                // takes the first.
                var dataSender = db.QueryDataTable(@"select LinkMan,PostCode,ProvinceName,CityName,ExpAreaName,Address,Mobile,Tel from Bas_Stock where kid=@kid", pars);
                return dataSender;
            }
        }

        /// <summary>
        /// Builds a courier order from the client input and sends it; the returned result carries
        /// Succes and Reason, and on success whatever ConverPic produces from the courier reply.
        /// </summary>
        [WebMethod]
        public ExpressBirdHelper.ExpressResultInfo ExpressPrint(BillElectronicsInput experssInput)
        {
            ExperssInfo experssInfo = new ExperssInfo();
            ExpressBirdHelper.ExpressResultInfo expressResult = new ExpressBirdHelper.ExpressResultInfo();
            var helper = new ExpressBirdHelper();
            ExpressBirdHelper.ExpressSting expressSetting = new ExpressBirdHelper.ExpressSting();          
            bool IsReceiver = false; //是否对收件人手机号进行打码
            bool IsSender = false; //是否对寄件人手机号进行打码
            int StartNumber = 0; // 开始打拍数
            int endnumber = 0; //结束打拍数
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The global settings supply the masking flags, the masking digit positions, and
                // the EBusinessID and ApiKey used for the request at the end.
                expressSetting = helper.ExpressSettings(db);

                // When settings cannot be loaded, their reason is returned and no courier request
                // is made.
                if (!expressSetting.Succes)
                {
                    expressResult.Succes = expressSetting.Succes;
                    expressResult.Reason = expressSetting.Reason;
                    return expressResult;
                }
                IsReceiver = expressSetting.IsReceiver;
                IsSender = expressSetting.IsSender;
                StartNumber = expressSetting.StartNumber;
                endnumber = expressSetting.EndNumber;
                #region 电子面单信息
                SqlDbParameters pars2 = new SqlDbParameters();
                pars2.Add("@id", experssInput.ExpressID);
                // Looks up the chosen courier's account, password, monthly code, type and site,
                // and the shipper code through the inner join, so a courier without a shipper
                // yields no row.
                var dataValue = db.SelectFirstRow(@"select datatype,SESAccount, SESPassWord, MonthCode,InBoundArea, b.ShipperCode 
                                from Bas_ExpressCompany a inner join Bas_Shipper b
                                on a.ShipperID = b.ID where a.ID =@id", pars2);
                if (dataValue != null)
                {
                    experssInfo.ShipperCode = dataValue.GetValue<string>("shippercode");
                    experssInfo.CustomerName = dataValue.GetValue<string>("sesaccount");
                    experssInfo.CustomerPwd = dataValue.GetValue<string>("sespassword");
                    experssInfo.MonthCode = dataValue.GetValue<string>("monthcode");
                    experssInfo.ExpType = dataValue.GetValue<int>("datatype",1);
                    experssInfo.SendSite = dataValue.GetValue<string>("inboundarea");

                }
                else
                {
                    // Missing courier data stops the print with a failure reason before any
                    // request is built.
                    expressResult.Succes = false;
                    expressResult.Reason = "快递所属为空!";
                    return expressResult;
                }
                #endregion
            }


            experssInfo.LogisticCode = experssInput.LogisticCode;

            // Same order code rule as Save: logistic code, a hyphen, then the last 6 characters of
            // the formatted time.
            string time = DateTime.Now.ToString("yyyyMMddhhmmss");
            time = experssInput.LogisticCode + "-" + time.Substring(time.Length - 6);
            experssInfo.OrderCode = time;
            experssInfo.PayType = experssInput.PayType;
            experssInfo.IsNotice = experssInput.IsNotice;
            experssInfo.Quantity = experssInput.TotalPacks;
            experssInfo.Weight = experssInput.TotalWeight;
            experssInfo.Volume = experssInput.TotalVolume;
            experssInfo.Cost = experssInput.ExpressFee;
            experssInfo.OtherCost = experssInput.OtherFee;
            experssInfo.Remark = experssInput.Remark;
            experssInfo.TemplateSize = experssInput.TemplateSize;
            #region 收件人
            var receiver = new ExperssInfo.ReceiverInfo();
            receiver.Name = experssInput.ReceiverName;
            receiver.PostCode = experssInput.ReceiverPostCode;
            receiver.Company = experssInput.ReceiverCompany;
            receiver.ProvinceName = experssInput.ReceiverProvinceName;
            receiver.CityName = experssInput.ReceiverCityName;
            receiver.ExpAreaName = experssInput.ReceiverExpAreaName;
            receiver.Address = experssInput.ReceiverAddress;
            // Masking keeps the first StartNumber-1 characters and the characters from index
            // EndNumber on, with four asterisks between, and only applies when the value has at
            // least StartNumber characters.
            var ReceiverMobile = experssInput.ReceiverMobile;
            //对手机号进行打码
            if (IsReceiver && ReceiverMobile.Length >= StartNumber)
            {
                //对电话进行截取
                string One = "";
                string Two = "";
                // Example: StartNumber 4, EndNumber 7, "13812345678" keeps "138" and "5678",
                // giving "138****5678"; a 5-character "12345" is shorter than 7, so only "123" is
                // kept and the result is "123****".
                if (ReceiverMobile.Length >= endnumber)
                {
                    One = ReceiverMobile.Substring(0, StartNumber - 1);
                    Two = ReceiverMobile.Substring(endnumber);
                }
                else
                {
                    One = ReceiverMobile.Substring(0, StartNumber - 1);
                }
                string ThirdPartyMobileNo = One + "****" + Two;
                receiver.Mobile = ThirdPartyMobileNo;
            }
            else
            {
                receiver.Mobile = ReceiverMobile;
            }

            // The receiver landline goes through the same masking rule and settings as the
            // receiver mobile.
            var ReceiverTel = experssInput.ReceiverTel;
            if (IsReceiver && ReceiverTel.Length >= StartNumber)
            {
                //对电话进行截取
                string One = "";
                string Two = "";
                if (ReceiverTel.Length >= endnumber)
                {
                    One = ReceiverTel.Substring(0, StartNumber - 1);
                    Two = ReceiverTel.Substring(endnumber);
                }
                else
                {
                    One = ReceiverTel.Substring(0, StartNumber - 1);
                }
                string ThirdPartyMobileNo = One + "****" + Two;
                receiver.Tel = ThirdPartyMobileNo;
            }
            else
            {
                receiver.Tel = ReceiverTel;
            }
            experssInfo.Receiver = receiver;
            #endregion
            #region 发货人
            var Sender = new ExperssInfo.SenderInfo();
            Sender.Name = experssInput.SenderName;
            Sender.PostCode = experssInput.SenderPostCode;
            Sender.Company = experssInput.SenderCompany;
            Sender.ProvinceName = experssInput.SenderProvinceName;
            Sender.CityName = experssInput.SenderCityName;
            Sender.ExpAreaName = experssInput.SenderExpAreaName;
            Sender.Address = experssInput.SenderAddress;
            // Sender phones use the same masking rule but are controlled by the separate IsSender
            // flag.
            var SenderMobile = experssInput.SenderMobile;
            if (IsSender && SenderMobile.Length >= StartNumber)
            {
                //对电话进行截取
                string One = "";
                string Two = "";
                if (SenderMobile.Length >= endnumber)
                {
                    One = SenderMobile.Substring(0, StartNumber - 1);
                    Two = SenderMobile.Substring(endnumber);
                }
                else
                {
                    One = SenderMobile.Substring(0, StartNumber - 1);
                }
                string ThirdPartyMobileNo = One + "****" + Two;
                Sender.Mobile = ThirdPartyMobileNo;
            }
            else
            {
                Sender.Mobile = SenderMobile;
            }
            // The sender landline follows the sender mobile rule with the same StartNumber and
            // EndNumber.
            var SenderTel = experssInput.SenderTel;
            if (IsSender && SenderTel.Length >= StartNumber)
            {
                //对电话进行截取
                string One = "";
                string Two = "";
                if (SenderTel.Length >= endnumber)
                {
                    One = SenderTel.Substring(0, StartNumber - 1);
                    Two = SenderTel.Substring(endnumber);
                }
                else
                {
                    One = SenderTel.Substring(0, StartNumber - 1);
                }
                string ThirdPartyMobileNo = One + "****" + Two;
                Sender.Tel = ThirdPartyMobileNo;
            }
            else
            {
                Sender.Tel = SenderTel;
            }
            experssInfo.Sender = Sender;
            #endregion
            #region 商品信息
            // The order always carries exactly one goods entry, built from the product fields of
            // the input.
            var Commodity = new List<ExperssInfo.CommodityInfo>();
            Commodity.Add(new ExperssInfo.CommodityInfo
            {
                GoodsName = experssInput.PFullName,
                GoodsCode = experssInput.PUserCode,
                Goodsquantity = experssInput.Qty,
                GoodsPrice = experssInput.Price,
                GoodsWeight = experssInput.PWeight,
                GoodsDesc = experssInput.PDescription,
                GoodsVol = experssInput.PVolume
            });
            experssInfo.Commodity = Commodity;
            #endregion
            // The business id and key from the settings authenticate the request; the masked phone
            // values are what the courier receives.
            var result = helper.ExpressPrint(experssInfo, expressSetting.EBusinessID, expressSetting.ApiKey);
            // The raw reply is converted into the result object returned to the client.
            expressResult = helper.ConverPic(result);
            return expressResult;

        }


        #region 删除电子面单
        /// <summary>
        /// 删除电子面单
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [WebMethod]
        public int del(int Id)
        {
            // Deletion by record id is fully delegated to the service, and its integer result goes
            // straight back to the client.
            return billelectronicsService.Delete(Id);
        }
        #endregion

        #region 获取电子面单
        /// <summary>
        /// 获取电子面单
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetBillSes(int Id)
        {
            // Fetches one stored waybill by id through the service for the client to reload.
            return billelectronicsService.GetBillSes(Id);
        }
        #endregion


        /// <summary>
        /// 查询快件运营信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetExpressInfo(int id)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@ID", id);
                // Lets the client fill template size and courier contact when the courier is
                // changed; a deleted or unknown id gives an empty table.
                var data = db.QueryDataTable(@"select templateid,expressman from dbo.Bas_ExpressCompany where deleted = 0 and id = @id ", pars);
                return data;
            }
        }
        #endregion
    }
}
