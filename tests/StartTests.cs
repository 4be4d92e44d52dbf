/*
 * Checks how a provider starts: a fresh database gets its default name, description and
 * application path, and a recorded schema version equal to the assembly build number. A later
 * provider on the same database is expected to rewrite that version only when the recorded value
 * is not the same number. Variables are kept apart per application unless the global flag is
 * passed. Each test works on the database named by the field below.
 */
using System.Collections.Specialized;
using Telerik.Forums;
using Telerik.Forums.Data;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// The build part of the provider assembly's version, as text. The tests expect it as the
        /// recorded global schema version after a start.
        /// </summary>
        private static readonly string Build = typeof(DefaultProvider).Assembly.GetName().Version.Build.ToString();
        private readonly string database = Host.Database("Start");

        [Fact]
        public void InitializeUpgradesAFreshDatabaseWithDefaultNameAndDescription()
        {
            NameValueCollection config = Host.Config(this.database, "/start");
            DefaultProvider provider = new DefaultProvider();
            // No name is passed, so the assert below expects the default provider name.
            provider.Initialize(null, config);
            ForumManager.Providers.Add(provider);

            Assert.Equal("DefaultForumsProvider", provider.Name);
            Assert.Equal(Host.Message("DefaultProviderDescription"), provider.Description);
            Assert.Equal("/start", provider.Application);
            // The true flag reads the global variable shared by all applications, not the one for
            // "/start".
            Assert.Equal(Build, provider.GetVariable("SchemaVersion", true));
            provider.SaveCategory(provider.CreateCategory("Works"));
            Assert.Single(provider.GetCategories());
        }

        [Fact]
        public void ASecondProviderUpgradesOnlyWhenTheRecordedVersionDiffers()
        {
            DefaultProvider first = Host.Start(this.database);
            first.SaveCategory(first.CreateCategory("Kept"));
            // The same number spelt otherwise: only an upgrade would write it anew.
            string sameVersion = "00" + Build;
            first.SetVariable("SchemaVersion", sameVersion, true);

            // The distinct third argument makes this a separate provider on the same database. Its
            // start must leave "00" plus the build untouched and keep the saved category.
            DefaultProvider second = Host.Start(this.database, "/app", "second" + this.database);
            Assert.Equal(sameVersion, second.GetVariable("SchemaVersion", true));
            Assert.Single(second.GetCategories());

            // Text that is not a number counts as a different version.
            first.SetVariable("SchemaVersion", "not a number", true);
            Host.Start(this.database, "/app", "third" + this.database);
            // The third start rewrote the global value, so the first provider also reads the build
            // number.
            Assert.Equal(Build, first.GetVariable("SchemaVersion", true));
        }

        [Fact]
        public void VariablesAreKeptPerApplicationOrGlobally()
        {
            DefaultProvider provider = Host.Start(this.database, "/a");
            DefaultProvider other = Host.Start(this.database, "/b");
            // A variable that was never set reads as an empty string.
            Assert.Equal("", provider.GetVariable("Theme"));

            provider.SetVariable("Theme", "dark");
            provider.SetVariable("Theme", "light");
            // Writing globally leaves the per-application value "light" in place.
            provider.SetVariable("Theme", "shared", true);

            Assert.Equal("light", provider.GetVariable("Theme"));
            // The "/b" provider sees nothing of "/a"'s own value, only the global one.
            Assert.Equal("", other.GetVariable("Theme"));
            Assert.Equal("shared", other.GetVariable("Theme", true));
        }

        [Fact]
        public void TheDesignerEntryNamesTheQueryType()
        {
            Assert.Equal(typeof(Categories_static), new Categories_static_TB().ActualType());
        }
    }
}
