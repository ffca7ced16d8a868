/*
 * Access token with scope, expiry time and an expired flag.
 */
using System;

namespace IXBERO.Cloud
{
    public interface IAccessToken
    {
        string Scope { get; }
        DateTime Expires { get; }
        string Token { get; }
        bool HasExpired { get; }
    }
}
