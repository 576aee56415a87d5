/*
 * Checks three rules of the cutter model. Each cut on a stock piece takes the rod's length plus
 * the cut loss from the free length. A rod may be cut only once from a piece. The group key joins
 * nominal diameter, type and material.
 */
using belmevex.Cutter.Model;
using Xunit;

namespace Belmevex.Suite.Tests
{
    public class CutterModelTests
    {
        [Fact]
        public void FreeLengthChargesCutLossOncePerCut()
        {
            var slug = new Slug { Length = 6000, CutLoss = 3 };
            Assert.Equal(6000, slug.FreeLength);
            slug.Cut(new Rod(), 2500);
            slug.Cut(new Rod(), 1500);
            // No loss is charged before the first cut, since FreeLength is 6000 at that point.
            // After two cuts, 6000 − 2500 − 1500 leaves 2000, and two losses of 3 take 6 more,
            // giving 1994.
            Assert.Equal(1994, slug.FreeLength);
        }

        [Fact]
        public void CuttingTheSameRodTwiceThrows()
        {
            var slug = new Slug { Length = 6000 };
            var rod = new Rod();
            slug.Cut(rod, 100);
            Assert.Throws<System.ArgumentException>(() => slug.Cut(rod, 100));
        }

        [Fact]
        public void GroupKeyJoinsDiameterTypeAndMaterial()
        {
            Assert.Equal("DN 50 _ P _ Steel", new StockItem { NominalDiameter = 50, Typ = "P", Material = "Steel" }.GetGroupKey());
        }
    }
}
