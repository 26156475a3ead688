namespace AutomationStudioAPI.Models
{
    // Named by ManageInfoViewModel.ExternalLoginProviders.
    public class ExternalLoginViewModel
    {
    }
}
