/*
 * A plain settable holder for the company, connection and product values that are read through
 * IAccountConfiguration and IMasterConfiguration.
 */
using Newtonsoft.Json;
using JalviTec.Standard;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient
{
    internal class DogArgsInfo : IAccountConfiguration, IMasterConfiguration
    {
        /// <summary>
        /// DogActive rejects a blank value here before doing any work.
        /// </summary>
        public string MasterConnectionString { get; set; }
        public string AccountConnectionString { get; set; }
        /// <summary>
        /// 账套id
        /// </summary>
        public long CompanyID { get; set; }
        public object Data { get; set; }
        public int IsSaas { get; set; }
        public string ProductTag { get; set; }
        public bool IsLoginOpManage { get; set; }
        public bool IsSys { get; set; }
        public int UserID { get; set; }
        /// <summary>
        /// Version and ReleaseDate are sent joined as "Version-ReleaseDate".
        /// </summary>
        public string Version { get; set; }
        public string ReleaseDate { get; set; }
    }
}
