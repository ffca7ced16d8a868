/*
 * Exposes a read-only user id and user key.
 */
namespace LanvoRix
{
    public interface IWebService
    
    {
        long UserId {get;}
        string UserKey {get;}
    }

}
