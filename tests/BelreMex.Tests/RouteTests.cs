using System.Linq;
using BelreMex.Common;
using BelreMex.Localization;
using Xunit;

namespace BelreMex.Tests
{
    public class RouteTests
    {
        [Fact]
        public void RouteJsonIsMappedIntoDirectionItems()
        {
            using var server = new Server();
            Device.Start();
            App.User.ChangePushSetting("en", true, true, false).Wait();
            var walk = Directions.Core.Route(0, 35.445, 139.645, 35.447, 139.644).Result;
            Assert.NotNull(walk);
        }
    }
}
