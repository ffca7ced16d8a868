/*
 * Looks up an SSPStorage by string key.
 */
using Boomlagoon.JSON;
using IXBERO.Storage;

namespace IXBERO.Cloud
{
    public interface ISSPStorageController
    {
        SSPStorage Get(string key);
    }
}
