/*
 * Plain data carriers with no behaviour. AllChannelDto holds one channel's record: ids, interface
 * title and address, AES settings, app credentials, server and client key pairs, a database name
 * and an operation type. AllIdDto carries only a list of integer ids.
 */
using System.Collections.Generic;
using System.Web;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;


namespace TelriDor.Web.BasicConfigModules.AllChannelSet
{
    public class AllChannelDto
    {
        public int ID { get; set; }

        public int ApiUseid { get; set; }

        /// <summary>
        /// AesIV and AesKey start out as fixed non-empty text; every other string property stays
        /// null until it is set.
        /// </summary>
        public string AesIV { get; set; } = "YOUR_AES_IV";

        public string AesKey { get; set; } = "YOUR_AES_KEY";
        public string AppID { get; set; }
        public string AppSecret { get; set; }
        public string InterfaceTitle { get; set; }

        public string InterfaceAddress { get; set; }

        public string ServerPublicKey { get; set; }

        public string ServerPrivateKey { get; set; }

        public string ClientPublicKey { get; set; }

        public string ClientPrivateKey { get; set; }

        public string DbName { get; set; }

        public string OpType { get; set; }
    }

    public class AllIdDto
    {
        public List<int> ids
        {
            get;
            set;
        }
    }
}
