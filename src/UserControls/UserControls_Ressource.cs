/*
 * Holds one shared instance, built by the static constructor, and getStringValue forwards each
 * name to the inherited getString lookup.
 */
using QuabeLix.Utils;

namespace QuabeLix.UserControls
{
    public class UserControls_Ressource : RessourceMng
    {
        static UserControls_Ressource instance;

        public UserControls_Ressource(): base()
        {
        }

        static UserControls_Ressource()
        {
            instance = new UserControls_Ressource();
        }

        public static string getStringValue(string name)
        {
            return instance.getString(name);
        }
    }
}
