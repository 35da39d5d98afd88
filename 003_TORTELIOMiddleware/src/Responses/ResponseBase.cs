namespace TORTELIO.Middleware.Responses;

// "If IsSuccess is True, Data has a valid result.
// If IsSuccess is False, Data is the Default (Empty) Value. (Usually null),
// Action has an error message"

public class ResponseBase<T>
{
    /// <summary>
    /// When false, Data holds the default of T and Action carries the error text.
    /// </summary>
    public bool IsSuccess { get; set; }
    public string Action { get; set; }
    public T Data { get; set; }
}
