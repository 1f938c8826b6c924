/*
 * A login-gated dialog for copying multi-codes between branches. Initialize copies the source
 * branch name, id and user code from the main page's parameters into a new HashObject, leaves the
 * target fields empty, and publishes it as "pds" with the source id also stored on its own.
 * SaveCopyData sends the operator, obj["btypeidx"] and obj["bid"] to GP_PtypeMultiCodeCopy and
 * returns the procedure's return value.
 */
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
    public class PTypeDbmSetCopy : ParamsPagerController<PTypeDbmSetDto>
    {
        #region 覆盖方法
        public override void Initialize()
        {
            base.Initialize();
            // This local HashObject shadows base.pageParams; only the keys set here reach the page
            // through "pds".
            IHashObject pageParams = new HashObject();
            pageParams["bfullnamex"] = base.pageParams.BFullName;//从哪个分公司来复制
            pageParams["btypeidx"] = base.pageParams.BId;//从哪个分公司来复制
            // The target fields start empty, and SaveCopyData later expects the chosen target ids
            // in obj["bid"].
            pageParams["bid"] = "";//到哪个分公司去
            pageParams["bfullname"] = "";//到哪个分公司去
            pageParams["busercodex"] = base.pageParams.UserCode;//复制哪个编码的多条码


            this.Context["pds"] = pageParams;//主页面带过来的商品部分数据
            Context["btypeidx"] = pageParams["btypeidx"];

        }

        /// <summary>
        /// 方法：保存复制分公司数据
        /// </summary>
        /// <param name="obj"></param>
        [WebMethod]
        public int SaveCopyData(HashObject obj)
        {
            int result = 0;
            using (IDbContext dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pdRequest = new SqlDbParameters();
                pdRequest.Add("@OperatorID", SessionManager.EID);//登陆
                pdRequest.Add("@BtypeId", obj["btypeidx"].ToString());//要复制的分公司ID
                pdRequest.Add("@ABtypeID", obj["bid"].ToString());//从哪个分公司来复制的分公司ID，多个逗号隔开
                                                                 
                // ExecuteReturnValueProcedure yields the procedure's return value, which is passed
                // back unchanged with no other check.
                result = dataContext.ExecuteReturnValueProcedure("GP_PtypeMultiCodeCopy", pdRequest); ;
            }
            return result;

        }
        #endregion
    }
}
