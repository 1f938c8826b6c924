/*
 * Builds display text about the installation. GetUserNumInfo combines the product text, an offline
 * marker and the user count from the Gp_Validate procedure. GetBtypeFullName reads the full name
 * of one fixed record from bas_btype. Both resolve a context factory from IocInstance and dispose
 * the context before returning.
 */
using System;
using System.Data;
using TelriDor.Versions;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Core.Versions
{
    /// <summary>
    /// 版本操作
    /// </summary>
    public class VersionUtils
    {
        /// <summary>
        /// 版本信息
        /// </summary>
        static VersionInfoModel _versionInfo = new VersionInfoModel();

        //构造方法
        static VersionUtils()
        {
            _versionInfo = new VersionInfoModel();
            _versionInfo.CruVer = "7.0.0.0";
        }

        /// <summary>
        /// 获取登陆用户数量 包含 产品类型 账户类型名称
        /// </summary>
        public static string GetUserNumInfo()
        {
            string protType = TelriDorConditional.VersionTagText();          // 获取产品信息
            string cAreaName = "";
            string cDogNo = "";
            using (var fxMasterDB = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //读取 OffLine、DogNo
                const string sql = @"select subname, subvalue from sys_sysdata where subname IN( 'OffLine','DogNo')";
                // ToDictionary throws if Sys_SysData holds two rows whose subnames match after
                // lower-casing and trimming.
                var dr = fxMasterDB.Select(sql).ToDictionary(keyselector => keyselector.GetValue<string>("subname").ToLower().Trim(), elementSelecotr => elementSelecotr.GetValue<string>("subvalue"));
                // A missing DogNo row leaves cDogNo null, which sends the code into the trial
                // branch below.
                dr.TryGetValue("dogno", out cDogNo);

                var offLine = "0";
                if (dr.TryGetValue("offline", out offLine))
                {
                    // Only the value "1" adds the offline label; a missing row or any other value
                    // leaves cAreaName empty.
                    cAreaName = offLine == "1" ? "离线" : "";
                }

                //调用存储过程获取账户类型 cFlag 账号类型 ( 1 单用户) 
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@subNo", 1006);
                pars.Add("@flag", 0, DbType.Int32, ParameterDirection.Output);
                fxMasterDB.Execute("Gp_Validate", pars, commandType: CommandType.StoredProcedure);
                var cFlag = pars.Get<int>("@flag");
                // A flag of 0 is read as one user.
                cFlag = cFlag == 0 ? 1 : cFlag;

                if (string.IsNullOrWhiteSpace(cDogNo))
                {
                    //体验版
                    protType = "试用版";
                    // With no DogNo, the product text is replaced and the count is forced to 5,
                    // whatever the procedure returned.
                    cFlag = 5;
                }

                if (cFlag == 1)
                {
                    return string.Format("单用户({0}{1}) ", cAreaName, protType);
                }

                // Example: cFlag 3, OffLine "1" and product text P give "3用户(离线P) ", and the
                // trailing space is part of the result.
                return string.Format("{0}用户({1}{2}) ", cFlag, cAreaName, protType);
            }

        }

        /// <summary>
        /// 获取 bas_btype 中编号为 00000 的全名
        /// </summary>
        public static string GetBtypeFullName()
        {
            using (var fxMasterDB = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@typeid", "00000");
                var sqlStr = "SELECT fullname FROM bas_btype WHERE typeId = @typeid";
                // Takes the fullname column of the first row for typeId 00000 and casts it to
                // string.
                var fullname = fxMasterDB.SelectFirstRow(sqlStr, pars)["fullname"];
                return (string)fullname;
            }
        }

   
   
    }

    /// <summary>
    /// 数据模型
    /// </summary>
    public class VersionInfoModel
    {
        /// <summary>
        /// 当前版本
        /// </summary>
        public string CruVer = string.Empty;

        /// <summary>
        /// 当前版本
        /// </summary>
        public string CruText = string.Empty;

    }
}
