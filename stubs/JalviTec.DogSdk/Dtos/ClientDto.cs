// Stand-in for the licence service SDK: a licence key with the install that asks for it.
namespace JalviTec.DogSdk.Dtos
{
    public class ClientDto : DogBaseDto
    {
        public string UUID { get; set; }
        public string DBGuid { get; set; }
        public int IsSaas { get; set; }
        public string ProductInfo { get; set; }
        public string ProductTag { get; set; }
        public string EncryptRegisterCode { get; set; }
        public int AccountNum { get; set; }
        public int ActiveNum { get; set; }
    }
}
