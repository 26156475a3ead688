/*
 * Data-annotated request models for adding an external login by access token and for removing a
 * login by provider and key, plus the view models that describe a user's local provider, email,
 * linked logins and available external providers.
 */
using System.Collections.Generic;

namespace AutomationStudioAPI.Models
{
    public class AddExternalLoginBindingModel
    {
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "External access token")]
        public string ExternalAccessToken { get; set; }
    }

    public class RemoveLoginBindingModel
    {
        /// <summary>
        /// Both properties are marked Required, so model validation rejects a request that leaves
        /// out either the provider or its key.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Login provider")]
        public string LoginProvider { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Provider key")]
        public string ProviderKey { get; set; }
    }

    public class ManageInfoViewModel
    {
        public string LocalLoginProvider { get; set; }

        public string Email { get; set; }

        public IEnumerable<UserLoginInfoViewModel> Logins { get; set; }

        public IEnumerable<ExternalLoginViewModel> ExternalLoginProviders { get; set; }
    }

    public class UserLoginInfoViewModel
    {
        public string LoginProvider { get; set; }

        public string ProviderKey { get; set; }
    }
}
