using LorroTix.Utilities;
using Xunit;

namespace Security.Tests.LorroTix
{
    public class FiltersAndMathsTests
    {
        [Fact]
        public void BinomialCoefficientIsRightPastTwentyOne()
        {
            Assert.Equal(10UL, MathEx.BinomialCoefficient(5, 2));
            Assert.Equal(253UL, MathEx.BinomialCoefficient(23, 2));
            Assert.Equal(155117520UL, MathEx.BinomialCoefficient(30, 15));
        }
    }
}
