/*
 * Operations page for the customer-service contact settings, open only to logged-in users.
 * CustomerMsgConfig returns the stored phone numbers and website addresses from
 * CustomerServiceMsgConfigService. CustomerMsg takes the edited form values, writes them back and
 * returns the service's status text.
 */
using System.Collections.Generic;
using System.Web;
using TelriDor.Web.OpManage.SystemRelated.CustomerServiceMsgConfig.Service;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Attributes;
using Galbenia.Dependency;
using Galbenia.Web.Script;

namespace TelriDor.Web.OpManage.SystemRelated.CustomerServiceMsgConfig
{
    [IsLogin(WebSysType.OpManage)]
    public class CustomerServiceMsgConfig : ParamsPagerController
    {
        /// <summary>
        /// 客服服务器配置服务对象
        /// </summary>
        public CustomerServiceMsgConfigService msgservice { get; }
        public CustomerServiceMsgConfig()
        {
            msgservice = Resolve<CustomerServiceMsgConfigService>();
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// 消息提示配置的返回值
        /// </summary>
        [WebMethod()]
        public List<string> CustomerMsgConfig()
        {
            return msgservice.MsgConfig();
        }

        /// <summary>
        /// 修改保存信息
        /// </summary>
        [WebMethod()]
        public string CustomerMsg(IHashObject data)
        {
            // Reads six keys, three phone numbers and three website addresses, in the order
            // UpdataMsg takes its parameters; each value is turned into a string with ToString
            // before being passed on.
            var tel1 = data["contactnumber1"].ToString();
            var tel2 = data["contactnumber2"].ToString();
            var tel3 = data["contactnumber3"].ToString();
            var web1 = data["websiteaddress1"].ToString();
            var web2 = data["websiteaddress2"].ToString();
            var web3 = data["websiteaddress3"].ToString();
            return msgservice.UpdataMsg(tel1, tel2, tel3, web1, web2, web3);
        }
    }

    public class CustomerServiceMsgConfigDataProvider
    {
    }

    public class CustomerServiceMsgConfigPageParam
    {
    }
}
