/*
 * Request holding an action name and a body, both plain strings.
 */
namespace TORTELIO.Middleware.Requests;

public class RequestBase()
{
    public string Action { get; set; }
    public string Body { get; set; }
}
