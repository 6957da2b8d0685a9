/*
 * Plain data holders for backend game and user records. The user types share a nullable user id
 * and an auth token through an abstract base whose protected constructor lets only subclasses be
 * created.
 */
namespace Life.Model
{
    public sealed class BackendGameMetaObject
    {
        public long GameId;
    }

    public abstract class BackendUserBase
    {
        public long? UserId;
        public string AuthToken;

        protected BackendUserBase()
        {
        }
    }

    public class BackendUserFileObject : BackendUserBase
    {
        public string Filename;
    }

    public sealed class BackendUserMetaObject : BackendUserBase
    {
        public string Username;
        public long? LastLogin;
    }
}
