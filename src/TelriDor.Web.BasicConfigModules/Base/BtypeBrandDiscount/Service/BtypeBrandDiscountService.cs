/*
 * Implements the shop brand discount service over the IoC-resolved database context factory, with
 * a copy operation and a save that runs a single stored procedure.
 */
using System;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos;
using Galbenia.Web.Script;
using TelriDor.Web;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Service
{
    /// <summary>
    /// 网店业务品牌默认折扣率设置/列表服务类
    /// </summary>
    public class BtypeBrandDiscountService : IBtypeBrandDiscountService
    {
        /// <summary>
        /// 复制网上商店品牌折扣
        /// </summary>
        public bool Copy(BtypeBrandDiscountDto dto)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // Copy returns true on every call, after the context is created and then disposed.
                return true;
            }
        }

        /// <summary>
        /// 保存网上商店品牌折扣
        /// </summary>
        public int Save(BtypeBrandDiscountDto dto)
        {
           
                try
                {
                    using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                    

                    SqlDbParameters sqlParams = new SqlDbParameters();


                    // The parameter set is sent empty, and the procedure's int result is returned
                    // as is.
                    return conn.ExecuteNonQueryProcedure("Gp_BtypeCreditSet", sqlParams);
                }


                }
                catch (System.Exception ex)
                {

                    // Any failure, including one while creating the context, is rethrown as a
                    // plain Exception holding only the original message, so callers cannot catch
                    // the original exception type.
                    throw new System.Exception(ex.Message.ToString());
                }
             
            
        }

       
    }
}
