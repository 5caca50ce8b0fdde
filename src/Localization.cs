/*
 * Looks up the ObjectDataProvider stored under the "RODP" key in the running WPF application's
 * resources, caching it in a static field.
 */
using System.Windows.Data;

namespace PDCViewer
{
    public class Localization
    {
        private static ObjectDataProvider provider;

        internal Properties.Resources SelectedResources()
        {
            return new Properties.Resources();
        }

        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                // With no running Application this returns null and retries on the next call, and
                // FindResource throws if the key is missing.
                if (provider == null && System.Windows.Application.Current != null)
                    provider = (ObjectDataProvider)System.Windows.Application.Current.FindResource("RODP");
                return provider;
            }
        }
    }
}
