// Stand-in for the licence ("dog") service SDK that 055_JalviTecDogClient is built on, which no package
// registry serves: the settings of the licence service a DogsProvider talks to.
namespace JalviTec.DogSdk
{
    public class APIConfiguration
    {
        /// <summary>
        /// Base address of the licence service; requests go to {HostUrl}api/dog/{action}.
        /// </summary>
        public string HostUrl { get; set; }
        public string PrivateKey_Client { get; set; }
        public string PublicKey_Client { get; set; }
        public string PublicKey_Server { get; set; }
        public string AppID { get; set; }
        public string AppSecret { get; set; }
        public string AesIV { get; set; }
        public string AesKey { get; set; }
    }
}
