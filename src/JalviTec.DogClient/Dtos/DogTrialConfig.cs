/*
 * Trial settings that default to 5 users, 5 accounts, 3 active accounts and license type 1; Limit
 * starts as null.
 */
namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 试用配置
    /// </summary>
    public class DogTrialConfig
    {


        public DogTrialConfig()
        {

        }

        public int UserCount { get; set; } = 5;


        public int MaxAccountNum { get; set; } = 5;


        public int ActiveNum { get; set; } = 3;


        public int LicenseType { get; set; } = 1;

        public DogLimit Limit { get; set; }
    }
}
