// Stand-in for RestSharp.Portable and RestSharp.Portable.HttpClient, which NuGet does not serve
// here: real HTTP over System.Net.Http.HttpClient, JSON through Newtonsoft.Json. With the setting
// BACKEND_URL, every request goes to that scheme, host and port, keeping the endpoint's path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RestSharp.Portable
{
    /// <summary>
    /// This stub's Method has only GET and POST, whereas RestSharp.Portable's Method also has PUT,
    /// DELETE and other verbs.
    /// </summary>
    public enum Method
    {
        GET,
        POST
    }

    /// <summary>
    /// Only two kinds exist here, whereas RestSharp.Portable's ParameterType also has URL segment,
    /// HTTP header and request body kinds.
    /// </summary>
    public enum ParameterType
    {
        GetOrPost,
        QueryString
    }

    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public ParameterType Type { get; set; }
        public string ContentType { get; set; }

        /// <summary>
        /// The value as it goes on the wire; a byte[] goes as its UTF-8 text, a date in ISO 8601.
        /// </summary>
        internal string Text
        {
            get
            {
                if (Value is byte[] bytes)
                    return Encoding.UTF8.GetString(bytes);
                return Value is DateTime date ? date.ToString("o") : Convert.ToString(Value, CultureInfo.InvariantCulture);
            }
        }
    }

    public class RestRequest
    {
        public RestRequest(Method method)
        {
            Method = method;
        }

        public Method Method { get; private set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public void AddHeader(string name, string value)
        {
            Headers.Add(name, value);
        }

        public void AddOrUpdateHeader(string name, string value)
        {
            Headers[name] = value;
        }

        public void AddParameter(Parameter parameter)
        {
            Parameters.Add(parameter);
        }

        public void AddParameter(string name, object value)
        {
            Parameters.Add(new Parameter { Name = name, Value = value, Type = ParameterType.GetOrPost });
        }
    }

    /// <summary>
    /// A reply of any status: a non-success status does not throw.
    /// </summary>
    public class RestResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public bool IsSuccess { get; set; }
        public byte[] RawBytes { get; set; }

        public string ReadString()
        {
            return RawBytes == null ? null : Encoding.UTF8.GetString(RawBytes);
        }
    }

    public class RestResponse<T> : RestResponse
    {
        public T Data { get; set; }
    }
}

namespace RestSharp.Portable.HttpClient
{
    public class RestClient : IDisposable
    {
        private readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();
        private readonly string _url;

        public RestClient(string url)
        {
            _url = url;
        }

        public TimeSpan Timeout
        {
            get { return _client.Timeout; }
            set { _client.Timeout = value; }
        }

        public async Task<RestResponse> Execute(RestRequest request)
        {
            var message = new HttpRequestMessage(request.Method == Method.GET ? HttpMethod.Get : HttpMethod.Post, Address(request));
            foreach (var header in request.Headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value ?? string.Empty);
            }
            if (request.Method == Method.POST)
            {
                message.Content = new FormUrlEncodedContent(request.Parameters.Where(p => p.Type == ParameterType.GetOrPost)
                    .Select(p => new KeyValuePair<string, string>(p.Name, p.Text)));
            }
            using (var reply = await _client.SendAsync(message))
            {
                return new RestResponse
                {
                    StatusCode = reply.StatusCode,
                    StatusDescription = reply.ReasonPhrase,
                    IsSuccess = reply.IsSuccessStatusCode,
                    RawBytes = await reply.Content.ReadAsByteArrayAsync()
                };
            }
        }

        public async Task<RestResponse<T>> Execute<T>(RestRequest request)
        {
            var response = await Execute(request);
            return new RestResponse<T>
            {
                StatusCode = response.StatusCode,
                StatusDescription = response.StatusDescription,
                IsSuccess = response.IsSuccess,
                RawBytes = response.RawBytes,
                Data = JsonConvert.DeserializeObject<T>(response.ReadString())
            };
        }

        /// <summary>
        /// The endpoint, moved to BACKEND_URL when set, with the query string parameters: all of a
        /// GET's, and a POST's QueryString ones.
        /// </summary>
        private Uri Address(RestRequest request)
        {
            var address = new UriBuilder(_url);
            var backend = Environment.GetEnvironmentVariable("BACKEND_URL");
            if (!string.IsNullOrEmpty(backend))
            {
                var target = new Uri(backend);
                address.Scheme = target.Scheme;
                address.Host = target.Host;
                address.Port = target.Port;
            }
            address.Query = string.Join("&", request.Parameters
                .Where(p => request.Method == Method.GET || p.Type == ParameterType.QueryString)
                .Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(p.Text ?? string.Empty)));
            return address.Uri;
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}

namespace RestSharp.Portable.Serializers
{
    public class JsonSerializer
    {
        public byte[] Serialize(object value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }
    }
}
