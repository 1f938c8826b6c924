/*
 * Reads and writes the customer-service contact values stored in FMD_SysConfig. Each method opens
 * its own database context from the injected factory, keeps it in the IDbContext property for the
 * query helper, and disposes it in finally, so the context is released even when the query throws.
 * MsgConfig returns the values as a flat list of six, and UpdataMsg writes six values back by
 * ConfigKey.
 */
using TelriDor.DbConnection;
using JalviTec.ORM;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Data;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using System.IO;
using TelriDor.Web.OpManage.SystemRelated.CustomerServiceMsgConfig;

namespace TelriDor.Web.OpManage.SystemRelated.CustomerServiceMsgConfig.Service
{
    public class CustomerServiceMsgConfigService : ITransientDependency
    {
        /// <summary>
        /// 数据库操作上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// 数据库操作上下文资源，用不用前先尝试加载或创建，否则为NULL
        /// </summary>
        protected IDbContext IDbContext { get; set; }


        public CustomerServiceMsgConfigService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 消息流程配置内容
        /// </summary>
        public List<string> MsgConfig()
        {
            List<string> configResult = new List<string>();
            // The same new context goes into both the local variable and the IDbContext property.
            // The queries use the property, while finally disposes through the local.
            var Context = this.IDbContext = this.DbContextFacotry.Create();
            try
            {
                var str = "select ConfigValue from FMD_SysConfig where Comment = @Tel or Comment = @Web";
                var param = new { Tel = "联系电话", Web = "网址" };

                IHashObjectList resultData = CustomDapperExtensions.Select(IDbContext, str, param);
                // The loop takes exactly six rows matched by the two Comment labels and reads each
                // through the lowercase key configvalue, so it expects at least six matching rows.
                for (int i = 0; i < 6; i++)
                {
                    var configValue = resultData[i]["configvalue"].ToString();
                    configResult.Add(configValue);
                }
                return configResult;
            }
            finally
            {
                if (Context != null)
                {
                    Context.Dispose();
                }
            }
        }
        /// <summary>
        /// 修改保存
        /// </summary>
        public string UpdataMsg(string tel1, string tel2, string tel3, string web1, string web2, string web3)
        {
            var msg = "失败";
            var Context = this.IDbContext = this.DbContextFacotry.Create();
            try
            {
                // All six updates run as one batch. Each one targets a fixed ConfigKey (Tel1 to
                // Tel3, WebUrl1 to WebUrl3) through its own parameter.
                var str = @"update FMD_SysConfig set ConfigValue = @tel1 where ConfigKey='Tel1' 
                                    update FMD_SysConfig set ConfigValue = @tel2 where ConfigKey='Tel2' 
                                    update FMD_SysConfig set ConfigValue = @tel3 where ConfigKey='Tel3' 
                                    update FMD_SysConfig set ConfigValue = @web1 where ConfigKey='WebUrl1' 
                                    update FMD_SysConfig set ConfigValue = @web2 where ConfigKey='WebUrl2' 
                                    update FMD_SysConfig set ConfigValue = @web3 where ConfigKey='WebUrl3'";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@tel1", tel1);
                parameters.Add("@tel2", tel2);
                parameters.Add("@tel3", tel3);
                parameters.Add("@web1", web1);
                parameters.Add("@web2", web2);
                parameters.Add("@web3", web3);
                var resultData = CustomDapperExtensions.Execute(IDbContext, str, parameters);
                // Any positive affected-row count counts as success, so even one matching key
                // gives 成功; zero rows leaves 失败.
                if (resultData > 0)
                {
                    msg = "成功";
                }
                return msg;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (Context != null)
                {
                    Context.Dispose();
                }
            }
        }
    }
}
