using System;
using System.IO;
using LorroTix;
using LorroTix.Filters;
using LorroTix.Utilities;
using Xunit;

namespace Security.Tests.LorroTix
{
    public class FiltersAndMathsTests
    {
        private class WordsFilter : ExtendedTextFilter
        {
            protected override string[] GetItemStrings(object item)
            {
                return new[] { (string)item };
            }
        }

        [Fact]
        public void ExtendedFilterOfSpacesAloneLetsItemsThroughAndWordsMatchInAnyOrder()
        {
            var filter = new WordsFilter { FilterText = "   " };
            // A text of only spaces holds no words, so every item passes.
            Assert.True(filter.PassesFilter("red car"));

            filter.FilterText = "car red";
            // Unlike SeparatedWordsTextFilter, these words match in any order.
            Assert.True(filter.PassesFilter("a red sports car"));
            Assert.False(filter.PassesFilter("blue bike"));
        }

        [Fact]
        public void ImageInfosKeepTheMirroringTheyAreGiven()
        {
            // Every constructor form passes the mirroring flag through.
            Assert.True(new StreamImageInfo(new MemoryStream(), true).AllowMirroring);
            Assert.True(new UriImageInfo(new Uri("http://example.com/a.png"), true).AllowMirroring);
            Assert.True(new UriImageInfo("http://example.com/a.png", true).AllowMirroring);
        }

        [Fact]
        public void BinomialCoefficientIsRightPastTwentyOne()
        {
            // 21! is above the ulong limit: 20! is about 2.4e18 and 21! about 5.1e19, against
            // about 1.8e19. A factorial-based result past 20 would wrap, and 23 and 30 check
            // values past that point.
            Assert.Equal(10UL, MathEx.BinomialCoefficient(5, 2));
            Assert.Equal(253UL, MathEx.BinomialCoefficient(23, 2));
            Assert.Equal(155117520UL, MathEx.BinomialCoefficient(30, 15));
        }
    }
}
