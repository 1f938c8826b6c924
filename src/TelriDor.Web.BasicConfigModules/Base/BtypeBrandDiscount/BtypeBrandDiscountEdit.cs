/*
 * Drives the form for one shop's default brand discount. Initialize copies the page parameters
 * into a HashObject under lower-case keys and exposes it to the view as bbs. SaveBrandDiscount
 * sends the edited values to a stored procedure and turns its two output parameters into a
 * ResultInfo for the client.
 */
using System;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Base.Btype;
using TelriDor;
using Galbenia.Web.Script;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Config;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount
{
    /// <summary>
    /// 网店业务品牌默认折扣率设置/编辑
    /// </summary>
    public class BtypeBrandDiscountEdit : ParamsPagerController<BtypeBrandDiscountDto>
    {
        /// <summary>
        /// 解析参数
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            var Item = new HashObject();
            // Null strings become empty so the view always gets text; the decimal discount needs
            // no such check.
            Item["bid"] = pageParams.BID==null?"":pageParams.BID;
            Item["brandfullname"] = pageParams.BrandFullName== null ? "" : pageParams.BrandFullName;
            Item["brandusercode"] = pageParams.BrandUserCode == null ? "" : pageParams.BrandUserCode;
            Item["bfullname"] = pageParams.BFullName == null ? "" : pageParams.BFullName;
            Item["busercode"] = pageParams.BUserCode == null ? "" : pageParams.BUserCode;
            Item["brandsalediscount"] = pageParams.BrandSaleDiscount;
            Context["bbs"] = Item;
         }

        /// <summary>
        /// 保存品牌默认折扣率
        /// </summary>
        [WebMethod]
        public ResultInfo SaveBrandDiscount(BtypeBrandDiscountDto dto)

        {
            ResultInfo objResult = new ResultInfo();

            string strResult = "";

            using (var conn = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {

                SqlDbParameters sqlParams = new SqlDbParameters();
                // Unlike Initialize, the dto values are sent here without replacing nulls.
                sqlParams.Add("@brandusercode", dto.BrandUserCode);
                sqlParams.Add("@bfullname", dto.BFullName);
                sqlParams.Add("@bid", dto.BID);
                sqlParams.Add("@brandsalediscount", dto.BrandSaleDiscount);
                // Both outputs are declared as strings with an empty start value, and they can
                // only be read after Execute has run.
                sqlParams.Add("@rvalue", "", DbType.String, ParameterDirection.Output);
                sqlParams.Add("@intrvalue", "", DbType.String, ParameterDirection.Output);

                conn.Execute("Gp_DealStypeBrandDiscount", sqlParams, null, null, CommandType.StoredProcedure);
                strResult = sqlParams.Get<string>("@rvalue");
                // Code is the text of the procedure's @intrvalue and Msg is the text of its
                // @rvalue; no other success check is made here.
                objResult.Code = sqlParams.Get<string>("@intrvalue").ToString();
                objResult.Msg = strResult;
            }

            return objResult;
        }
    }
}
