/*
 * Checks start-up navigation on one phone from the shared server fixture: the home page opens with
 * the map, the menu reaches the vehicle list, and back returns to the map with the list title
 * gone.
 */
using Xunit;

namespace myvehicles.Tests
{
    [Collection("app")]
    public class StartTests
    {
        readonly ServerFixture server;
        public StartTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void AppStartsOnHome_VehicleListOpensFromMenu_BackReturnsHome()
        {
            var phone = server.StartPhone();
            Assert.IsType<MainPage>(phone.Page);
            // Finding the map is the check that the home screen is showing, both here and after
            // going back.
            phone.Find("map");
            phone.Tap(phone.Find("btn1"));
            phone.Tap(phone.Find("lbPhuongTien_menu"));
            Assert.Contains("Danh sách phương tiện", phone.Show());
            phone.Tap(phone.Find("btnBack_Clicked"));
            phone.Find("map");
            Assert.DoesNotContain("Danh sách phương tiện", phone.Show());
        }
    }
}
