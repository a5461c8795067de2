/*
 * Wraps an API result with a status code and an optional message.
 */
using System;

namespace _torveRen.Common.Data.Api
{
    public enum EnumJsonResultApi
    {
        WELCOME,
        ERROR,
        DATA_NOT_FOUND,
        SUCCESS,
        RATE_LIMIT
    }


    public class JsonResultApi
    {
        private string _message;
        public EnumJsonResultApi Code { get; set; }
        /// <summary>
        /// When no message is set, or it is set back to null, this returns the code's enum name,
        /// such as SUCCESS.
        /// </summary>
        public string Message { get => _message ?? Enum.GetName(typeof(EnumJsonResultApi), Code); set => _message = value; }
        public object Result { get; set; }
    }
}
