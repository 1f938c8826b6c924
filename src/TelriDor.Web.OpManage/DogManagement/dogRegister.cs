/*
 * Page, marked IsLogin for AdminWeb, for registering a dog number against a company and managing
 * it through the GartaDor series-security SDK. Initialize loads the session company's id, name and
 * phone from fmd_company, plus its stored dog number, and puts them with the SaaS flag into the
 * page context. Each of the four web methods checks its input and builds a
 * SeriesSecurityConfiguation. It applies that through ISeriesSecurityManager to get an
 * ISeriesSecurity, fills one request object and returns the SDK result unchanged. Local input
 * errors use code -1 for null data and -100 for a missing dog number or, in SaaS mode, a missing
 * company.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.FrameWorks;
using GartaDor.SDK.Validation;
using static TelriDor.Web.Core.VersionInfo;
using GartaDor.SDK;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.NetFrameWork.Configurations;

namespace TelriDor.Web.OpManage.DogManagement
{
    [IsLogin(WebSysType.AdminWeb)]
    public class dogRegister : ParamsPagerController<DogRegisterParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["issaas"] = TelriDor.Web.Config.MasterConfigSettings.IsSaas;

            // The company query runs first because its id keys the dog-number lookup that follows.
            // The name and phone come from the same row.
            IHashObject objtemp = getCompanyInfo();

            long companyid = objtemp.GetValue<long>("companyid");

            Context["companyid"] = companyid;

            Context["companyname"] = objtemp.GetValue<string>("companyname");

            Context["tel"] = objtemp.GetValue<string>("tel");

            Context["dognumber"] = getRegisterDogInfo(companyid); 
        }

        /// <summary>
        /// The company comes from the session, not from pageParams.
        /// </summary>
        private long getCompanyID()
        {
            return SessionManager.CompanyID;
        }

        private IHashObject getCompanyInfo()
        {
            IHashObject TheResult = new HashObject();

            // With no page params, or with a session company id that is not positive, an empty
            // object is returned and no query runs.
            if (pageParams == null)
            {
                return TheResult;
            }

            long companyID = getCompanyID();
            if (companyID <= 0)
            {
                return TheResult;
            }
            using (var db = Resolve<IDbContextFactory>().CreateFxMaster())
            {
                var sql = @"SELECT TOP 1 id as  companyid, fullname as companyname,tel FROM fmd_company where id=@companyid"; 

                SqlDbParameters paramters = new SqlDbParameters();

                paramters.Add("@companyid", companyID);

                // At most one row is read; FirstOrDefault yields null when the id has no company
                // row.
                return db.Select(sql, paramters).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取狗的信息
        /// </summary>
        /// <returns></returns>
        private string getRegisterDogInfo(long companyID)
        {
            // The lookup runs on the master context and reads only the first matching dognumber.
            // An empty string is returned for a company with no registered number.
            var sql = "select top 1  dognumber  from dbo.FMD_RENSATRASysadmin WHERE companyid=@companyid";

            SqlDbParameters paramters = new SqlDbParameters();

            paramters.Add("@companyid", companyID);

            using (var db = Resolve<IDbContextFactory>().CreateFxMaster())
            { 

                var result = db.SelectFirstRow(sql, paramters);

                if (result == null)
                {
                    return string.Empty;
                }

                return result.GetValue<string>("dognumber");
            }
        }

        #region 激活 解绑 更新接口

        /// <summary>
        /// 当前对象的描述
        /// </summary>
        public string wsd = "D753C1D5-7DF5-411D-AF65-F096630C25E9";

        /// <summary>
        /// 激活狗
        /// </summary>
        /// <param name="data">狗对象</param>
        /// <returns>返回狗值</returns>
        [WebMethod]
        public SeriesSecurityResult activateDogInformation(IHashObject data)
        {

            // Null data returns -1, while a blank or missing dogNumber returns -100 below. Both
            // cases carry the same message but different codes.
            if (data == null)
            {
                return new SeriesSecurityResult() { Code = -1, Msg = "狗号不能为空！" };
            }
            string dogID = data.GetValue<string>("dogNumber", "");    //获取输入的狗号
            string dogCode = data.GetValue<string>("registerCode", "");     // 随机码

            if (string.IsNullOrWhiteSpace(dogID))
            {
                return new SeriesSecurityResult() { Code = -100, Msg = "狗号不能为空！" };
            }

            // A company id is required only in SaaS mode; otherwise a 0 from a missing key is
            // passed on to the SDK.
            long CompanyID = data.GetValue<long>("companyid", 0);
            if (TelriDor.Web.Config.MasterConfigSettings.IsSaas && CompanyID <= 0)
            {
                return new SeriesSecurityResult() { Code = -100, Msg = "注册公司不能为空！" };
            }

            // The configuration uses the session EID as its company id and the default SaaS value
            // 0. The manager applies it and returns the ISeriesSecurity object that performs the
            // call.
            ISeriesSecurityConfiguation seriesSecurity = new SeriesSecurityConfiguation(SessionManager.EID);

            ISeriesSecurity result = Resolve<ISeriesSecurityManager>().Apply(seriesSecurity);
            DogInfoEntity_ActiveDto activeDog = new DogInfoEntity_ActiveDto();

            activeDog.Version = "2.0";   //激活 
            activeDog.ProductTag = TelriDor.Web.Core.VersionInfo.ProductTag.ToString();
            activeDog.DogNumber = dogID;  //狗号
            activeDog.RegisteCode = dogCode;  //随机码
            // ProductInfo is a leading space, the version, a dash and the release time.
            activeDog.ProductInfo = string.Format(" {0}-{1}", TelriDor.Web.Core.VersionInfo.GetVersion, TelriDor.Web.Core.VersionInfo.GetReleaseTime); //产品信息
            activeDog.CompanyID = CompanyID;
            // This takes MasterConfigSettings.SaasType, not the boolean IsSaas flag used in the
            // check above.
            activeDog.IsSaas = TelriDor.Web.Config.MasterConfigSettings.SaasType;

            var resultOK = result.ActiveDog(activeDog);

            return resultOK;

        }

        /// <summary>
        /// 解绑定机器
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public SeriesSecurityResult unbundlingUuid(IHashObject data)
        {
            // Same checks and codes as activation: -1 for null data, and -100 for a blank dog
            // number or, in SaaS mode, a missing company.
            if (data == null)
            {
                return new SeriesSecurityResult() { Code = -1, Msg = "狗号不能为空！" };
            }

            string dogID = data.GetValue<string>("dogNumber", "");    //获取输入的狗号
            string dogCode = data.GetValue<string>("registerCode", "");     // 随机码
            string productTag = TelriDor.Web.Core.VersionInfo.ProductTag.ToString();

            if (string.IsNullOrWhiteSpace(dogID))
            {
                return new SeriesSecurityResult() { Code = -100, Msg = "狗号不能为空！" };
            }

            long CompanyID = data.GetValue<long>("companyid", 0);
            if (TelriDor.Web.Config.MasterConfigSettings.IsSaas && CompanyID <= 0)
            {
                return new SeriesSecurityResult() { Code = -100, Msg = "注册公司不能为空！" };
            }

            // As in activation, the configuration uses the session EID and the default SaaS value.
            ISeriesSecurityConfiguation seriesSecurity = new SeriesSecurityConfiguation(SessionManager.EID);
            ISeriesSecurity result = Resolve<ISeriesSecurityManager>().Apply(seriesSecurity);

            ClearDogIdentity_Dto client = new ClearDogIdentity_Dto();

            client.DogNo = dogID; //狗号
            client.RegisteCode = dogCode; //随机码   
            client.ProductTag = productTag;  //产品tag
            client.CompanyID = CompanyID;

            var resultOK = result.ClearDogIdentity(client);

            return resultOK;



        }

        /// <summary>
        /// 更新狗信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public SeriesSecurityResult updateDogInf(IHashObject data)
        {
            // Unlike activation and unbinding, a blank dog number is not rejected here. Only null
            // data and, in SaaS mode, a missing company stop the call.
            if (data == null)
            {
                return new SeriesSecurityResult() { Code = -1, Msg = "狗号不能为空！" };
            }

            string dogID = data.GetValue<string>("dogNumber", "");    //获取输入的狗号
            string dogCode = data.GetValue<string>("registerCode", "");     // 随机码

            long CompanyID = data.GetValue<long>("companyid", 0);
            if (TelriDor.Web.Config.MasterConfigSettings.IsSaas && CompanyID <= 0)
            {
                return new SeriesSecurityResult() { Code = -100, Msg = "注册公司不能为空！" };
            }

            string productTag = TelriDor.Web.Core.VersionInfo.ProductTag.ToString();

            ISeriesSecurityConfiguation seriesSecurity = new SeriesSecurityConfiguation(SessionManager.EID);
            ISeriesSecurity result = Resolve<ISeriesSecurityManager>().Apply(seriesSecurity);
            UpdateDogInfo_Dto client = new UpdateDogInfo_Dto();

            client.DogNumber = dogID;     //狗号
            client.RegisterCode = dogCode;    //随机码
            client.ProductTag = productTag;   //产品tag
            // The version string and product tag are the same values activation sends.
            client.Version = "2.0";
            client.CompanyID = CompanyID;

            var resultOK = result.UpdateDogInfo(client);

            return resultOK;


        }

        /// <summary>
        /// 校验狗状态
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public SeriesSecurityResult checkDogStatus(IHashObject data)
        {
            // Only null data is rejected; the dog number and code go to the SDK as given, empty
            // when missing.
            if (data == null)
            {
                return new SeriesSecurityResult() { Code = -1, Msg = "狗号不能为空！" };
            }
            string dogID = data.GetValue<string>("dogNumber", "");    //获取输入的狗号
            string dogCode = data.GetValue<string>("registerCode", "");     // 随机码
            // Unlike the other three methods, the configuration takes the company id from the
            // request, read as int, together with SaasType, instead of the session EID. No SaaS
            // check is made on that company id.
            SeriesSecurityConfiguation seriesSecurity = new SeriesSecurityConfiguation(data.GetValue<int>("companyid", 0),TelriDor.Web.Config.MasterConfigSettings.SaasType);
            
            ISeriesSecurity result = Resolve<ISeriesSecurityManager>().Apply(seriesSecurity);

            DogInfoStatus_Dto client = new DogInfoStatus_Dto();

            client.DogNumber = dogID;
            client.RegisterCode = dogCode;

            // The status request carries only the dog number and code; the company travels in the
            // configuration.
            var resultOK = result.DogInfoStatus(client);

            return resultOK;
            

        }


        #endregion

         


    }

    /// <seealso cref="GartaDor.SDK.NetFrameWork.Configurations.DefaultSeriesSecurityConfiguation" />
    public class SeriesSecurityConfiguation : DefaultSeriesSecurityConfiguation
    {
        /// <summary>
        /// 初始化 <see cref="SeriesSecurityConfiguation" /> class.
        /// </summary>
        /// <param name="companyID">The company identifier.</param>
        /// <param name="isSaas">是否Saas</param>
        public SeriesSecurityConfiguation(int companyID = 0,int isSaas = 0) : base(ConnectionUtils.GetFxMasterDBConnection(),"", TelriDor.Web.Core.VersionInfo.ProductTag.ToString(), TelriDor.Web.Core.VersionInfo.GetVersion, TelriDor.Web.Core.VersionInfo.GetReleaseTime, "3.0", companyID, true, isSaas, 2, true)
        {

        }




    }


    /// <summary>
    /// Page parameters for dogRegister. Initialize only checks that an instance exists and takes
    /// the company from the session rather than from these properties.
    /// </summary>
    [Serializable]
    public class DogRegisterParams : PageBaseParams
    {
        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        /// <value>
        /// The company identifier.
        /// </value>
        public long CompanyID { get; set; } 

        /// <summary>
        /// Gets or sets the company name.
        /// </summary>
        /// <value>
        /// The company name.
        /// </value>
        public string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets the telephone number.
        /// </summary>
        /// <value>
        /// The telephone number.
        /// </value>
        public string Tel { get; set; } 
    }



}
