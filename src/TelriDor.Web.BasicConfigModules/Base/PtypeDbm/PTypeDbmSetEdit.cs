/*
 * Login-only controller for the barcode edit page. Initialize copies the names, codes and bid from
 * pageParams into a hash under lowercase keys, turning nulls into "", and exposes it as "pds".
 * SaveUserCode reads those same keys back from the posted hash and calls Gp_DealPTypeMultiCode. It
 * returns the Execute result together with the @rvalue output.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeDbm.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm
{
    /// <summary>
    /// 商品条码设置-编辑页面管理器
    /// </summary>
    [NeedLogin]
    public class PTypeDbmSetEdit : ParamsPagerController<PTypeDbmSetDto>
    {
        public override void Initialize()
        {
            base.Initialize();

            IHashObject obj = new HashObject();
            // These lowercase keys are the ones SaveUserCode later reads from the posted hash, so
            // the two must stay in step.
            obj["bfullname"] = pageParams.BFullName == null ? "" : pageParams.BFullName;           
            obj["pfullname"] = pageParams.FullName == null ? "" : pageParams.FullName;
            obj["pusercode"] = pageParams.PUserCode == null ? "" : pageParams.PUserCode;
            obj["usercode"] = pageParams.UserCode == null ? "" : pageParams.UserCode;
            obj["bid"]= pageParams.BId == null ? "" : pageParams.BId;
            Context["pds"] = obj;
        }


        [WebMethod]
        public object[] SaveUserCode(HashObject obj)
        {
            int ret = 0;
            string datarows = "";
            using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                // The value of every key is converted with ToString, so each key must be present
                // and non-null in the posted hash.
                param.Add("@pcode", obj["pusercode"].ToString());
                param.Add("@bname", obj["bfullname"].ToString());
                param.Add("@btypeid", obj["bid"].ToString());
                param.Add("@code", obj["usercode"].ToString());
                param.Add("@rvalue", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                // ret is Execute's own return value. The line page's version replaces it with the
                // @returnN output instead.
                ret = dct.Execute("Gp_DealPTypeMultiCode", param, null, null, System.Data.CommandType.StoredProcedure);
                // The output parameter is read only after Execute, while the context is still
                // open.
                datarows = param.Get<string>("@rvalue");
            }

            return new object[] { ret, datarows };
         }




    }
}
