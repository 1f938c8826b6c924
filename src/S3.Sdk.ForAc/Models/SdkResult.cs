/*
 * Generic envelope returned by every method of both service interfaces: a status Code, a Message
 * and the typed MetaData.
 */
using System;

namespace S3.Sdk.ForAc.Models
{
    [Serializable]
    public class SdkResult<T>
    {
        /// <summary>
        /// Starts at 200 and Message starts empty, so an untouched result reports 200 with no
        /// message.
        /// </summary>
        public int Code { get; set; } = 200;

        public string Message { get; set; } = "";

        public T MetaData { get; set; }
    }
}
