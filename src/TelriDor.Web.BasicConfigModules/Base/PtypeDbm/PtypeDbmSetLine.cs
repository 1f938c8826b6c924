/*
 * Login-only controller for the barcode detail page. Initialize publishes the permission flags, a
 * line data source over pageParams, and a "souce" hash of the current filter values with nulls
 * turned into "". Each web method opens its own DbContext and does one thing: DelData,
 * SaveUserCode, SaveMultyPtypeUsercode and SavePtypeBtypeCode each call one stored procedure to
 * delete, save or copy barcodes. SaveOtherinfo runs one direct UPDATE on a single named column of
 * one Bas_PType_PBUsercode row.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeDbm.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeDbm.Dtos;
using TelriDor.Web.Core.Pages;
using System;
using System.Text;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm
{
    using Galbenia.Web.Script;
    using TelriDor.Web.Config;
    using Galbenia.Web.Ajax;
    using TelriDor.Web.FrameWorks;
    using System.Data;
    using JalviTec.ORM;

    /// <summary>
    /// 商品条码设置-明细页面管理器
    /// </summary>
    [NeedLogin]
    public class PTypeDbmSetLine : ParamsPagerController<PTypeDbmSetDto>
    {
        public override void Initialize()
        {
            base.Initialize();

            FxHashBaseParams souce = new FxHashBaseParams();
            souce["bid"] = pageParams.BId == null ? "" : pageParams.BId;
            // "bid" and "mbid" both take BId.
            souce["mbid"] = pageParams.BId == null ? "" : pageParams.BId;
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_MULTICODE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_MULTICODE_PRINT;
            souce["bfullname"] = pageParams.BFullName == null ? "" : pageParams.BFullName;

            souce["ptypeid"] = pageParams.PTypeID == null ? "" : pageParams.PTypeID;           
            souce["usercode"] = pageParams.UserCode == null ? "" : pageParams.UserCode;
            souce["fullname"] = pageParams.FullName == null ? "" : pageParams.FullName;
            // The modify flag is published both inside souce and as a separate Context entry.
            souce["modify"] = LimitSetting.LIMIT_PTYPEDBMSET_BASE_MODIFY;
            // The data source keeps the same pageParams object that filled souce, so both see the
            // same filters.
            Context["PTypeDbmSetDataSource"] = new PTypeDbmSetLinePagerDataSource(pageParams);
            Context["delete"] = LimitSetting.LIMIT_PTYPEDBMSET_BASE_DELETE;
            Context["add"] = LimitSetting.LIMIT_PTYPEDBMSET_BASE_ADD;
            Context["modify"] = LimitSetting.LIMIT_PTYPEDBMSET_BASE_MODIFY;

            Context["mqx"] = LimitSetting.LIMIT_PTYPE_MULTCODE_SET;
            Context["souce"] = souce;
            Context["Import"] = LimitSetting.LIMIT_PTYPE_MULTICODE_SEARCH_IMPORT;
            // "mulcode" comes from the user configuration, not from a permission setting.
            Context["mulcode"] = UserConfigSetting.sameptypebtypesupportmulbarcode;

        }

        [WebMethod]
        public bool DelData(HashObject obj)
        {

            using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // Convert.ToInt32 turns a null bid into 0 and throws on text that is not numeric.
                param.Add("@Bid", Convert.ToInt32(obj["bid"]));
                // ptypeids and ids each go as a single string, and the procedure defines how it is
                // split.
                param.Add("@Ptypeids", obj["ptypeids"].ToString());
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@IsPar", Convert.ToInt32(obj["isPar"]));
                param.Add("@ids", obj["ids"].ToString());
                dct.Execute("GP_PtypeBtypeMultiCodeDel", param, null, null, System.Data.CommandType.StoredProcedure);
            }
            // It always returns true. A failure can reach the caller only as an exception.
            return true;
        }

        [WebMethod]
        public object[] SaveUserCode(HashObject obj)
        {
            int ret = 0;
            string datarows = "";
            using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@pcode",obj["pusercode"].ToString());
                param.Add("@bname", obj["bfullname"].ToString());
                param.Add("@btypeid", obj["bid"].ToString());                
                param.Add("@code", obj["usercode"].ToString());
                // Unlike the edit page, this call passes the row id, so it works on an existing
                // line.
                param.Add("@id", Convert.ToInt32(obj["id"]));
                param.Add("@rvalue", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                 param.Add("@returnN", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                ret = dct.Execute("Gp_DealPTypeMultiCode", param, null, null, System.Data.CommandType.StoredProcedure);
                datarows = param.Get<string>("@rvalue");
                // ret is overwritten by the @returnN output, so the caller gets the number the
                // procedure reports, not Execute's count.
                ret = param.Get<int>("@returnN");
            }

            return new object[] { ret, datarows };
        }

        [WebMethod]
        public string SaveMultyPtypeUsercode(HashObject obj)
        {
            using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@pid", Convert.ToInt32(obj["pid"]));
                param.Add("@bid", Convert.ToInt32(obj["bid"]));
                // Convert.ToString turns a missing value into "", not null.
                param.Add("@pusercodes", Convert.ToString(obj["usercodes"]));
                param.Add("@ucuserds", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                dct.Execute("GP_MultyPtypeusercode", param, null, null, System.Data.CommandType.StoredProcedure);
                 // The output is read inside the using block, before the context is disposed.
                 return param.Get<string>("@ucuserds");
            }
        }

        [WebMethod]
        public bool SavePtypeBtypeCode(HashObject obj)
        {

            using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Bid", Convert.ToInt32(obj["bid"]));
                param.Add("@ids", obj["ids"].ToString());
                param.Add("@Bids", obj["bids"].ToString());
                param.Add("@OperatorID", SessionManager.EID);
                // Copies the barcodes for the given ids from Bid to each of the Bids.
                dct.Execute("GP_PtypeBtypeMultiCodeCopy", param, null, null, System.Data.CommandType.StoredProcedure);
            }
            return true;
        }


        [WebMethod]
        public int SaveOtherinfo(HashObject obj)
        {  
           string field = obj["field"].ToString();
           // Only identifier-like names pass. For example, "Remark" passes, while "Remark]" or "a
           // b" returns -1 before any SQL is built.
           if (!System.Text.RegularExpressions.Regex.IsMatch(field, "^[A-Za-z_][A-Za-z0-9_]*$"))
           {
               return -1;
           }
           // The column name is added as text because a parameter cannot name a column. The value
           // and the id stay as parameters.
           string sql= "update Bas_PType_PBUsercode set ["+field+"]=@value where _id=@id";

           SqlDbParameters param1 = new SqlDbParameters();
           string value = obj["value"].ToString();
           // Characters are removed one at a time until the Encoding.Default byte count is 400 or
           // less. For example, a 250-character string encoding to 2 bytes per character (500
           // bytes) is cut to 200 characters.
           while (System.Text.Encoding.Default.GetBytes(value).Length > 400)
           {
               value = value.Substring(0,value.Length-1);
           }
           param1.Add("@value",value);
           param1.Add("@id", Convert.ToInt32(obj["id"]));
           try
           {
               using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
               {
                   // Returns the rows affected, which is 0 when no row has that _id.
                   return dct.Execute(sql, param1, dct.Transaction);

               }
           }
           catch (Exception ex)
           {
               // Any failure is logged at Fatal level and returns -1, the same value as a rejected
               // field name.
               Log.Log(TelriDor.LogLevel.Fatal, ex.Message, ex);
               return -1;
           }
        }
    }
}
