// Stand-in for the licence service SDK: the client version every request carries.
namespace JalviTec.DogSdk
{
    public static class ApiRequestModel
    {
        public static string Version { get; set; }
    }
}
