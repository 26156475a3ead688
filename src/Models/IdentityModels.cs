using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;

namespace AutomationStudioAPI.Models
{
    public class ApplicationUser : IUser
    {
        public string Id { get; } = Guid.NewGuid().ToString();

        public string UserName { get; set; }

        public async Task<ClaimsIdentity> GenerateUserIdentityAsync(UserManager<ApplicationUser> manager, string authenticationType)
        {
            // The authenticationType must match the one the identity is signed in or issued with.
            ClaimsIdentity userIdentity = await manager.CreateIdentityAsync(this, authenticationType);
            return userIdentity;
        }
    }
}
