/*
 * HTTP calls with callbacks: Post sends a byte body and headers, while Get sends neither. Both
 * handlers take an int and a string.
 */
using System.Collections.Generic;

namespace LanvoRix.QuanoTro
{
    public interface IHttpController
    {
        void Post(string call, byte[] body, Dictionary<string,string> headers,
                  System.Action<int, string> responseHandler, System.Action<int, string> errorHandler);

        void Get (string call, System.Action<int, string> responseHandler, System.Action<int, string> errorHandler);
    }
}
