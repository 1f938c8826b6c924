// Stand-in for the licence service SDK: posts each request as JSON to the licence service named by
// APIConfiguration.HostUrl and reads its ApiModel answer. A service that can't be reached, or that answers
// with something else, gives an ApiModel with Code "REQUEST_ERROR", never a granted one.
using JalviTec.DogSdk.Dtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;

namespace JalviTec.DogSdk.Providers
{
    public class DogsProvider
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly APIConfiguration configuration;

        public DogsProvider(APIConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public ApiModel<DogResponse> Verify(VerifyDto dto) => Post<DogResponse>("Verify", dto);
        public ApiModel<DogResponse> Active(ActiveDto dto) => Post<DogResponse>("Active", dto);
        public ApiModel<DogResponse> Update(UpdateDogDto dto) => Post<DogResponse>("Update", dto);
        public ApiModel<DogResponse> AutoUpdate(AutoUpdateDto dto) => Post<DogResponse>("AutoUpdate", dto);
        public ApiModel<string> Clear(ClearDto dto) => Post<string>("Clear", dto);
        public ApiModel<string> Status(DogBaseDto dto) => Post<string>("Status", dto);

        private ApiModel<T> Post<T>(string action, object dto)
        {
            var body = new
            {
                configuration.AppID,
                Version = ApiRequestModel.Version,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                Data = JsonConvert.SerializeObject(dto)
            };
            try
            {
                string url = configuration.HostUrl.TrimEnd('/') + "/api/dog/" + action;
                using (var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))
                using (var response = http.PostAsync(url, content).GetAwaiter().GetResult())
                {
                    string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    var answer = JObject.Parse(text);
                    var model = answer.ToObject<ApiModel<T>>();
                    model.Content = ReadContent<T>(model);
                    return model;
                }
            }
            catch (Exception ex)
            {
                return new ApiModel<T> { Code = "REQUEST_ERROR", Msg = ex.Message };
            }
        }

        /// <summary>
        /// The payload of a granted answer, read as T; of a refusal, its message when T is a string.
        /// </summary>
        private static T ReadContent<T>(ApiModel<T> model)
        {
            if (string.IsNullOrEmpty(model.Data))
                return typeof(T) == typeof(string) ? (T)(object)model.Msg : default;
            if (typeof(T) == typeof(string))
                return (T)(object)model.Data;
            return model.IsSuccess() ? JsonConvert.DeserializeObject<T>(model.Data) : default;
        }
    }
}
