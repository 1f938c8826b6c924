/*
 * Holds a record's id, codes, names, contact, tax and bank fields and a deleted flag. CreateMapTo
 * registers it for mapping into AccountSettingDto, which has same-named properties for all of
 * these except BID and deleted.
 */
using Galbenia.AutoMappers;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto
{
    [CreateMapTo(typeof(AccountSettingDto))]
    public class Bas_BtypeDto
    {
        public string BID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public bool deleted { get; set; }
        public string TelAndAddress { get; set; }
        public string Tel1 { get; set; }
        public string PostCode { get; set; }
        public string TaxNumber { get; set; }
        public string Bank { get; set; }
        public string BankAndAcount { get; set; }
        public string Comment { get; set; }
    }
}
