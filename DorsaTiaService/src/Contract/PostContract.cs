/*
 * Plain data shapes: a request pairing an action name with a typed payload, and a reply carrying
 * result, code and message.
 */
namespace DorsaTia.Service.Contract
{
    public class PostContract<T>
    {
        public PostContract() { }
        public string action { get; set; }
        public T data { get; set; }
    }
    public class PostResult
    {
        public PostResult() { }
        public int result { get; set; }
        public int code { get; set; }
        public string message { get; set; }
    }
}
