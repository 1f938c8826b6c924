/*
 * Loads a partner's brand discount table for the session's operator. It calls the
 * Web_QueryBtypeBrandDiscount procedure with the partner id and brand filters from the query DTO.
 * The base provider gets the session connection string, and SetQueryParams sets the DTO that the
 * next Query reads.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.DataSources
{
    [Serializable]
    public class BtypeBrandDiscountDataSource : MemoryDataProviderBase<BtypeBrandDiscountDto>
    {
        public BtypeBrandDiscountDataSource(BtypeBrandDiscountDto queryParams)
            : base(ConnectionUtils.GetSessionConnectionString,queryParams,true)
        {

        }
        protected override DataTable Query()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pit = new SqlDbParameters();
                pit.Add("@OperatorID", SessionManager.EID);
                pit.Add("@BId", this.queryParams.BID);
                pit.Add("@BrandtypeId", string.IsNullOrEmpty( this.queryParams.BrandTypeID)?"": this.queryParams.BrandTypeID);
                // A comma counts only after the first character. For BrandTypeID "001,002",
                // IndexOf returns 3, so the fixed "0000" parent is sent. For ",001" it returns 0,
                // so the else branch sends BrandParID, or "00000" when that is empty.
                if (!string.IsNullOrEmpty(this.queryParams.BrandTypeID) && this.queryParams.BrandTypeID.IndexOf(',')>0)
                {
                    pit.Add("@BrandParId", "0000");
                }
                else
                {
                    pit.Add("@BrandParId", string.IsNullOrEmpty(this.queryParams.BrandParID) ? "00000" : this.queryParams.BrandParID);
                }
                var dt = dbContext.QueryDataTable("Web_QueryBtypeBrandDiscount", pit);

                return dt;
            }
        }

        public override void SetQueryParams(BtypeBrandDiscountDto argument)
        {
            // Replaces the whole DTO, partner id included, unlike the line source, which keeps its
            // own partner.
            this.queryParams = argument;
        }
    }
}
