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
