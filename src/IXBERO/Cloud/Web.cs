/*
 * Web error and response shapes: message with exception, data with code.
 */
using System;

namespace IXBERO.Cloud
{
    public interface IWebError
    {
        Exception InnerException { get; }
        string ErrorMessage { get; }
    }

    public interface IWebResponse
    {
        string Data { get; }
        int Code { get; }
    }
}
