// Stand-in for the licence service SDK: a licence key as the service knows it.
namespace JalviTec.DogSdk.Dtos
{
    public class DogBaseDto
    {
        public string DogNo { get; set; }
        public string RegisterCode { get; set; }
    }
}
