/*
 * Asks the remote API for a dog's status by dog number and register code. The response Content
 * becomes the message of a success or error ResultInfo.
 */
using System;
using JalviTec.DogClient.Constants;
using JalviTec.DogClient.Dtos;
using JalviTec.DogClient.Utils;
using JalviTec.DogSdk;
using JalviTec.DogSdk.Dtos;
using JalviTec.Standard;
using JalviTec.Standard.Extensions;

namespace JalviTec.DogClient
{
    public class DogQuery
    {
        public static ResultInfo Execute(DogModel dogModel, Func<APIConfiguration, APIConfiguration>? apiConfiguration = null)
        {
            var dogApi = new DogRequestApi(apiConfiguration?.Invoke(DogClientConstants.DefaultApiConfig) ?? DogClientConstants.DefaultApiConfig);
            var rqData = dogApi.Status(new DogBaseDto { DogNo = dogModel.DogNo, RegisterCode = dogModel.RegisterCode });
            // The signature is checked before the success flag, so even error responses go through
            // verification.
            rqData.Data.VerifyData(rqData.Sign);
            ResultInfo resultInfo = new ResultInfo();
            var message = rqData?.Content;
            if (!rqData.IsSuccess())
            {
                return resultInfo.ToError(message);
            }
            return resultInfo.ToSuccess(message);
        }
    }
}
