using Sumo.Support.DataManipulation;
using Xunit;

namespace Sumo.Tests.Gui
{
    public class ResourcesTests
    {
        [Fact]
        public void ImagesIconAndIconFontLoadFromTheProgramResources()
        {
            // the static initialisers decode every image entry; one that fails throws here
            Assert.NotNull(ImageCache.SumoIcon);
            Assert.NotNull(ImageCache.ManualMark);
            Assert.NotNull(Properties.Resources.Sumo_logo1);
            Assert.NotNull(Constants.FontFamilies.FontAwesome);
            Assert.Equal("en", Properties.Resources.DefaultLanguage);
        }
    }
}
