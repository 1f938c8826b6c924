/*
 * Content model for the access-token call, pairing a dog number with its register code.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    [Serializable]
    public class AccessToken_Entity:AopObject
    {

        [XmlElement("dognumber")]
        public string DogNumber { get; set; }

        [XmlElement("registercode")]
        public string RegisterCode { get; set; }

    }
}
