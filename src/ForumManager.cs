using System;
using System.Configuration.Provider;

namespace Telerik.Forums
{
    /// <summary>
    /// The forum providers of the forum module. The host adds each provider it creates, and the
    /// persistent objects find theirs under the name of their data provider.
    /// </summary>
    public static class ForumManager
    {
        private static readonly ForumProviderCollection providers = new ForumProviderCollection();

        public static ForumProviderCollection Providers
        {
            get { return providers; }
        }
    }

    /// <summary>
    /// A collection of forum providers that answers a provider by its name.
    /// </summary>
    public class ForumProviderCollection : ProviderCollection
    {
        public new ForumProvider this[string name]
        {
            get { return (ForumProvider)base[name]; }
        }
    }
}
