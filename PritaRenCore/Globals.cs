using PritaRen.Core.simple_ioc;

namespace PritaRen.Core
{
    /// <summary>
    /// App-wide state: the IoC container, the model's feature switches, paths and flags that the
    /// application sets at start.
    /// </summary>
    public static class Globals
    {
        public static readonly SimpleIoC IoC = new SimpleIoC();

        public static IAppFeatures Features { get; set; }
    }
}
