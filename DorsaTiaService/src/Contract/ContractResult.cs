using Newtonsoft.Json;
using RestSharp.Portable;

namespace DorsaTia.Service.Contract
{
    /// <summary>
    /// Reply envelope: AuthService treats a non-null Error as failure and throws its message;
    /// otherwise Result is returned.
    /// </summary>
    public class ContractResult<T>
    {
        public ContractResult()
        {

        }

        /// <summary>
        /// On a success status Result is the body read as T; otherwise Error is the body read as an
        /// ErrorResult or, where the body is not one, the status code with the body or reason phrase.
        /// </summary>
        public ContractResult(RestResponse response)
        {
            var body = response.ReadString();
            if (response.IsSuccess)
            {
                Result = JsonConvert.DeserializeObject<T>(body);
                return;
            }
            try
            {
                Error = JsonConvert.DeserializeObject<ErrorResult>(body);
            }
            catch (JsonException)
            {
            }
            if (Error == null || Error.message == null)
            {
                Error = new ErrorResult { code = (int)response.StatusCode, message = string.IsNullOrEmpty(body) ? response.StatusDescription : body };
            }
        }

        public T Result { get; set; }
        public ErrorResult Error { get; set; }
    }

    public class ErrorResult
    {
        public ErrorResult() { }
        public int? code { get; set; }
        public string message { get; set; }
    }
}
