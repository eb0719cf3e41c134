using Common.Resources;
using Xunit;

namespace Security.Tests.Resources
{
    public class ResourceServiceTests
    {
        [Fact]
        public void KeyInResxGivesItsTextAndMissingKeyGivesItselfUnformatted()
        {
            Assert.Equal("Cancel", ResourceService.GetString("Cancel"));
            Assert.Equal("3 selected items", ResourceService.GetString("XSelectedItems_F0", 3));
            Assert.Equal("Missing_{0}", ResourceService.GetString("Missing_{0}", 3));
            Assert.Equal("\u2022", ResourceService.GetSymbol("Bullet"));
            Assert.Equal("NoSuchSymbol", ResourceService.GetSymbol("NoSuchSymbol"));
        }
    }
}
