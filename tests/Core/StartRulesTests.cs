using AndroidHost;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.simple_ioc;
using PritaRen.Tests.App;

namespace PritaRen.Tests.Core
{
    /// <summary>
    /// The rules the app's start rests on: how the container hands out services, and what a
    /// restart finds of the settings and models stored before.
    /// </summary>
    public class StartRulesTests
    {
        [Fact]
        public void ContainerMakesSingletonsOnceTransientsEachTimeAndKeepsTheFirstUnlessReplaced()
        {
            var ioc = new SimpleIoC();
            // A singleton's factory runs once; a transient's runs on every Resolve.
            ioc.Register<object, object>(() => new object(), LifecycleScope.Singleton);
            ioc.Register<List<int>, List<int>>(() => new List<int>(), LifecycleScope.Transient);
            ioc.Register<string, string>("first");
            // A second registration of the same type without the replace flag is ignored.
            ioc.Register<string, string>("second");

            Assert.Same(ioc.Resolve<object>(), ioc.Resolve<object>());
            Assert.NotSame(ioc.Resolve<List<int>>(), ioc.Resolve<List<int>>());
            Assert.Equal("first", ioc.Resolve<string>());
            ioc.Register<string, string>("second", LifecycleScope.Singleton, true);
            Assert.Equal("second", ioc.Resolve<string>());
            Assert.False(ioc.IsRegistered(typeof(Uri)));
            // An unregistered type resolves to null instead of throwing.
            Assert.Null(ioc.Resolve<Uri>());
        }

        [Fact]
        public void SettingsAndModelStoredWhenAScreenStopsAreThereAfterARestart()
        {
            string home;
            using (var app = new AppSession())
            {
                home = app.Host.HomeDirectory;
                var settings = Globals.IoC.Resolve<SystemSettings>();
                settings.UnitsMode = Units.Metric;
                settings.CurrentModel.Name = "Buggy";
                app.Open(Globals.ServiceActivityType);
                // Leaving the service screen is what stores the settings and the current model.
                app.Host.Tap("btnExit");
            }

            // A new host on the same home directory is the restart; Start registers the services
            // again, so the settings below are read from storage.
            using var host = new Host(home);
            host.Start();
            var restored = Globals.IoC.Resolve<SystemSettings>();
            Assert.Equal(Units.Metric, restored.UnitsMode);
            Assert.Equal("Buggy", restored.CurrentModel.Name);
        }
    }
}
