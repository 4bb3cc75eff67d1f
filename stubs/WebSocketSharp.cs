// Stand-in for websocket-sharp's HttpUtility: the served package WebSocketSharp-netstandard 1.0.1
// keeps that class internal, so RegisterManager.sendSMS gets its UrlEncode here.
namespace WebSocketSharp.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }
}
