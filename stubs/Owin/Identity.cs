// Stand-in for ASP.NET Identity (Microsoft.AspNet.Identity and .Owin), which is not served here,
// and for its user database: users live in memory for the life of the process, added only by
// CreateAsync. Only the members the program's sign-in calls are here. It is not the real library.
using System;
using System.Collections.Concurrent;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Microsoft.AspNet.Identity
{
    public interface IUser
    {
        string Id { get; }
        string UserName { get; set; }
    }

    /// <summary>An in-memory user store: one list of users per user type, kept by the process.</summary>
    public class UserStore<TUser> where TUser : class, IUser
    {
        internal static readonly ConcurrentDictionary<string, Tuple<TUser, byte[], byte[]>> Users =
            new ConcurrentDictionary<string, Tuple<TUser, byte[], byte[]>>(StringComparer.OrdinalIgnoreCase);
    }

    public class UserManager<TUser> where TUser : class, IUser
    {
        public UserManager(UserStore<TUser> store)
        {
        }

        public Task<bool> CreateAsync(TUser user, string password)
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return Task.FromResult(UserStore<TUser>.Users.TryAdd(user.UserName, Tuple.Create(user, salt, Hash(password, salt))));
        }

        /// <summary>The user whose name and password match, else null.</summary>
        public Task<TUser> FindAsync(string userName, string password)
        {
            Tuple<TUser, byte[], byte[]> entry;
            if (userName == null || password == null || !UserStore<TUser>.Users.TryGetValue(userName, out entry)
                || Convert.ToBase64String(Hash(password, entry.Item2)) != Convert.ToBase64String(entry.Item3))
            {
                return Task.FromResult<TUser>(null);
            }
            return Task.FromResult(entry.Item1);
        }

        public Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            ClaimsIdentity identity = new ClaimsIdentity(authenticationType);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.Id));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            return Task.FromResult(identity);
        }

        private static byte[] Hash(string password, byte[] salt)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                return derive.GetBytes(32);
            }
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public static class OwinContextExtensions
    {
        public static TManager GetUserManager<TManager>(this OwinContext context) where TManager : class
        {
            return context.Get<TManager>();
        }
    }
}
