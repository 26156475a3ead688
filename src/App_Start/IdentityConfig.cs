/*
 * ApplicationUserManager is a UserManager over a new UserStore, and Create is the factory that
 * ConfigureAuth registers so a manager can be made for each OWIN context.
 */
using AutomationStudioAPI.Models;
using Microsoft.AspNet.Identity;

namespace AutomationStudioAPI
{
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(UserStore<ApplicationUser> store)
            : base(store)
        {
        }

        public static ApplicationUserManager Create()
        {
            return new ApplicationUserManager(new UserStore<ApplicationUser>());
        }
    }
}
