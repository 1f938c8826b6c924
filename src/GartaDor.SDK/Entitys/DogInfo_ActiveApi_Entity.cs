/*
 * Activation content model: the DogInfoEntity fields plus the dbguid, uuid and issaas XML
 * elements.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    [Serializable]
    public class DogInfo_ActiveApi_Entity : DogInfoEntity
    {

        [XmlElement("dbguid")]
        public string DBGuid { get; set; }

		[XmlElement("uuid")]
		public string UUID { get; set; }

		[XmlElement("issaas")]
		public int IsSaas { get; set; }

	}
}
