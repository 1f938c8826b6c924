// Stand-in for the licence service SDK: the licence service's answer. Data is the signed payload as sent,
// Content the payload read as T; Code "SUCCESS" is the only answer that counts as granted.
namespace JalviTec.DogSdk
{
    public class ApiModel<T>
    {
        public string Code { get; set; }
        public string Msg { get; set; }
        public string Data { get; set; }
        public string Sign { get; set; }
        public string Version { get; set; }
        public T Content { get; set; }

        public bool IsSuccess()
        {
            return Code == "SUCCESS";
        }
    }
}
