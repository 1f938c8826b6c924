/*
 * Base content model for the dog calls: dog number, register code, product tag, product info and
 * account count, each as a lower-case XML element. The activate and verify entities add their own
 * fields on top of these.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    [Serializable]
    public class DogInfoEntity : AopObject
    {
        [XmlElement("dognumber")]
        public string DogNumber { get; set; }

        [XmlElement("registercode")]
        public string RegisteCode { get; set; }

        /// <summary>
        /// 包含版本号的整个应用的名称
        /// </summary>
        [XmlElement("producttag")]
        public string ProductTag { get; set; }

        [XmlElement("productinfo")]
        public string ProductInfo { get; set; }

        [XmlElement("accountnumber")]
        public int AccountNumber { get; set; }

    }
}
