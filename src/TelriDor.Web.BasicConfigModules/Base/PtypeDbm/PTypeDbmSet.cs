/*
 * A login-gated page controller for per-supplier product codes, meaning barcodes and multi-codes,
 * with a paged list built from the page's PTypeDbmSetDto parameters. Initialize hands permission
 * values and a user setting to the page through Context. Each [WebMethod] turns the client's
 * HashObject into SQL parameters and runs one stored procedure or one update statement. Every web
 * method opens its own IDbContext from the IoC-resolved factory and disposes it before returning,
 * so no connection or transaction is shared between calls. The operator id always comes from
 * SessionManager.EID, never from the client data.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using JalviTec.Standard;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.PtypeDbm.DataSources;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Base.PtypeDbm.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm
{
    [NeedLogin]
    public class PTypeDbmSet : ParamsPagerController<PTypeDbmSetDto>
    {
        #region 覆盖方法
        public override void Initialize()
        {
            base.Initialize();

            // Permission values from LimitSetting reach the page through Context; the key strings
            // such as isExport and delete are what the page looks up, not the constant names.
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_MULTICODE_EXPORT;//导出权限
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_MULTICODE_PRINT;//打印权限
            Context["delete"] = LimitSetting.LIMIT_PTYPEDBMSET_BASE_DELETE;//删除
            Context["add"] = LimitSetting.LIMIT_PTYPEDBMSET_BASE_ADD;//新增
            Context["modify"] = LimitSetting.LIMIT_PTYPEDBMSET_BASE_MODIFY;//修改
          

            // The paged list is built from base.pageParams, the page's bound PTypeDbmSetDto filter
            // values.
            this.Context["list"] = new PTypeDbmSetPagerDataSource(base.pageParams);
            this.Context["Import"] = LimitSetting.LIMIT_PTYPE_MULTICODE_SEARCH_IMPORT;
            // mulcode passes the user setting sameptypebtypesupportmulbarcode through unchanged.
            this.Context["mulcode"] = UserConfigSetting.sameptypebtypesupportmulbarcode;
        }

        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            var hash = base.InitConfigId(entity);
            // The base result is overwritten, so whatever the entity holds, the id is always the
            // constant "PTypeDbmSet_0"; base.InitConfigId is still called first.
            hash = "PTypeDbmSet";
            return string.Format("{0}_0", hash);
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DelData(HashObject obj)
        {
            // Each call gets a fresh context from the factory resolved through IocInstance, and
            // the using block disposes it even when the procedure throws.
            using (IDbContext dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pdRequest = new SqlDbParameters();
                // Convert.ToInt32 accepts numbers or numeric strings and throws FormatException on
                // text such as "abc"; ToString() on a null entry throws NullReferenceException, so
                // the client must send every key.
                pdRequest.Add("@Bid", Convert.ToInt32(obj["bid"]));//供应商Id
                pdRequest.Add("@Ptypeids", obj["ptypeids"].ToString());//商品名称或供应商名称
                pdRequest.Add("@OperatorID", SessionManager.EID);//登录Id
                pdRequest.Add("@IsPar", Convert.ToInt32(obj["isPar"]));//供应商或商品
                pdRequest.Add("@ids", obj["ids"].ToString());//条码Id
                dataContext.Execute("GP_PtypeBtypeMultiCodeDel", pdRequest, commandType: CommandType.StoredProcedure);
            }
            // True comes back whenever Execute completes; a failing procedure reaches the caller
            // only as an exception, never as false.
            return true;
        }


        /// <summary>
        ///  方法：复制多条码
        /// </summary>
        /// <param name="obj"></param>
        [WebMethod]
        public bool SavePtypeBtypeCode(HashObject obj)
        {

            using (IDbContext dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pdRequest = new SqlDbParameters();
                pdRequest.Add("@Bid", Convert.ToInt32(obj["bid"]));//供应商ID 可不传
                // ids and bids go through as raw strings; any splitting of them is left to
                // GP_PtypeBtypeMultiCodeCopy.
                pdRequest.Add("@ids", obj["ids"].ToString());//条码Id
                pdRequest.Add("@Bids", obj["bids"].ToString());//供应商Id
                pdRequest.Add("@OperatorID", SessionManager.EID);//登录Id
                dataContext.Execute("GP_PtypeBtypeMultiCodeCopy", pdRequest, commandType: CommandType.StoredProcedure);
            }
            return true;
        }

        /// <summary>
        /// 商品模糊查询传一个bid,自动根据商品查出对应供应商下所有商品多编码
        /// </summary>
        /// <param name="obj"></param>
        [WebMethod]
        public string SaveMultyPtypeUsercode(HashObject obj)
        {
            using (IDbContext dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pdRequest = new SqlDbParameters();
                pdRequest.Add("@pid", Convert.ToInt32(obj["pid"]));//商品Id
                pdRequest.Add("@bid", Convert.ToInt32(obj["bid"]));//供应商Id 可不传
                // Convert.ToString turns a null entry into an empty string, so a missing code list
                // reaches the procedure as "" instead of throwing, unlike the ToString() calls
                // elsewhere in this class.
                pdRequest.Add("@pusercodes", Convert.ToString(obj["usercodes"]));//拼接多编码，每个用逗號隔開
                // The output parameter is seeded with ""; whatever the procedure writes into it is
                // read after Execute and returned to the client.
                pdRequest.Add("@ucuserds", "", DbType.String, direction: ParameterDirection.Output);
                dataContext.Execute("GP_MultyPtypeusercode", pdRequest, commandType: CommandType.StoredProcedure);
                return pdRequest.Get<string>("@ucuserds");
            }
        }

        /// <summary>
        /// 增加修改多编码
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public object[] SaveUserCode(HashObject obj)
        {
            int fnValue = 0;
            string lvMessage = "";

            using (IDbContext dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pdRequest = new SqlDbParameters();
                pdRequest.Add("@pcode", obj["pusercode"].ToString());
                pdRequest.Add("@bname", obj["bfullname"].ToString());
                pdRequest.Add("@btypeid", obj["bid"].ToString());
                // Only the code is trimmed; pusercode, bfullname and bid are sent exactly as
                // received, and bid goes to @btypeid as a string.
                pdRequest.Add("@code", obj["usercode"].ToString().Trim());
                pdRequest.Add("@id", Convert.ToInt32(obj["id"]));
                pdRequest.Add("@rvalue", "", DbType.String, direction: ParameterDirection.Output);
                // Two output parameters carry the procedure's answer, an int in @returnN and text
                // in @rvalue; both are read only after Execute has run.
                pdRequest.Add("@returnN", 0, DbType.Int32, direction: ParameterDirection.Output);
                dataContext.Execute("Gp_DealPTypeMultiCode", pdRequest, commandType: CommandType.StoredProcedure);
                lvMessage = pdRequest.Get<string>("@rvalue");
                fnValue = pdRequest.Get<int>("@returnN");
            }
            // The client receives a two-element array: index 0 is the int from @returnN and index
            // 1 is the text from @rvalue.
            return new object[] { fnValue, lvMessage };
        }
        /// <summary>
        ///  方法：保存其他信息
        /// </summary>
        /// <param name="obj"></param>
        [WebMethod]
        public int SaveOtherinfo(HashObject obj)
        {
            string field = obj["field"].ToString();
            // A column name cannot be a SQL parameter and is concatenated below, so it must be a
            // letter or underscore followed by letters, digits or underscores. "remark1" passes,
            // while "1x", "a b" or "a]b" return -1 without touching the database.
            if (!Regex.IsMatch(field, @"^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                return -1;
            }
            // The brackets quote the checked name, and @value and @id stay parameters; only the
            // row whose _id equals id is updated.
            string strSql = @"update Bas_PType_PBUsercode set [" + field + "]=@value where _id=@id";
            SqlDbParameters pdRequest = new SqlDbParameters();
            string value = obj["value"].ToString();
            // Drops one trailing character at a time until the byte length under Encoding.Default
            // is at most 400. With 3 bytes per character, 150 characters (450 bytes) end at 133
            // characters (399 bytes); an ASCII string of 400 characters or fewer is left as it is.
            while (Encoding.Default.GetBytes(value).Length > 400)
            {
                value = value.Substring(0, value.Length - 1);
            }
            pdRequest.Add("@value", value);
            pdRequest.Add("@id", Convert.ToInt32(obj["id"]));
            // Only the database call is inside try; a bad id in Convert.ToInt32 or a null value
            // throws earlier and reaches the caller instead of returning -1.
            try
            {
                using (IDbContext dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Returns the int that Execute reports; -1 also signals a rejected field name
                    // or a caught failure, so the caller cannot tell those cases apart.
                    return dataContext.Execute(strSql, pdRequest, dataContext.Transaction);

                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the exception and mapped to -1.
                Log.Log(LogLevel.Error, ex.Message, ex);
                return -1;
            }
        }

        #endregion
    }
}
