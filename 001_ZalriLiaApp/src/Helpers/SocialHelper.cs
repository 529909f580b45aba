/*
 * Empty helper with only a default constructor and no members.
 */
namespace ZalriLia.App.Helpers
{
    public class SocialHelper
    {
        public SocialHelper()
        {
        }
    }
}
