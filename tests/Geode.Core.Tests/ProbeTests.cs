using Geode.Core.Tests.Helpers;
using Xunit;

namespace Geode.Core.Tests
{
    [Collection(AppCollection.Name)]
    public class ProbeTests
    {
        private readonly AppFixture _app;
        public ProbeTests(AppFixture app) { _app = app; _app.Connect(); }

        [Fact]
        public void ReconnectOnly()
        {
            _app.Connect();

            System.Console.WriteLine("DBG probe end");
        }
    }
}
