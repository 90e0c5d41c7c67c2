using System.Globalization;
using System.Resources;

namespace QuabeLix.Utils
{
    /// <summary>
    /// Reads the strings of the class that derives from it from that class's embedded resources.
    /// </summary>
    public class RessourceMng
    {
        private ResourceManager resourceManager;

        public RessourceMng()
        {
            resourceManager = new ResourceManager(GetType().FullName, GetType().Assembly);
        }

        public string getString(string name)
        {
            return resourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }
    }
}
