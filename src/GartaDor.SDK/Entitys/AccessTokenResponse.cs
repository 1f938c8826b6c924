/*
 * Carries the token string that the Dogs.AccessToken call returns, read from the accesstoken XML
 * element.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    [Serializable()]
    internal class AccessTokenResponse : AopResponse
    {
        /// <summary>
        /// accesstoken
        /// </summary>
        [XmlElement("accesstoken")]
        public string AccessToken { get; set; }

    }
}
