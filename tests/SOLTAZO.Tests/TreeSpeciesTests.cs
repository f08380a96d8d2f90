/*
 * TreeSpecies built from a name and a PlantCodes value derives its code, genus, group and hardwood
 * flags and its wood and shade traits from the code. The checks cover one softwood, one hardwood,
 * a genus group and an unknown code. Several PlantCodes names compare equal to the same code, and
 * ToString shows the variant's name followed by the code in brackets.
 */
using SOLTAZO.CommonModels;
using Xunit;

namespace SOLTAZO.Tests
{
    public class TreeSpeciesTests
    {
        [Fact]
        public void InitializeSetsGenusFlagsAndTraitsFromTheCode()
        {
            var fir = new TreeSpecies("FIR", PlantCodes.BalsamFir);
            // The code passed in is compared with another PlantCodes name, so the two names must
            // share a value.
            Assert.Equal(PlantCodes.ABBA, fir.Code);
            Assert.Equal(Genera.Abies, fir.Genus);
            Assert.True(fir.IsGymnosperm);
            Assert.False(fir.IsGenusGroup);
            Assert.InRange(fir.Wood_SG_Dry, 0.3F, 0.4F);
            Assert.InRange(fir.ShadeTolerance, 4F, 5.5F);

            var maple = new TreeSpecies("STMAPLE", PlantCodes.StripedMaple);
            Assert.False(maple.IsGymnosperm);
            Assert.True(maple.IsNonCommHW);

            var spruce = new TreeSpecies("SPRUCES", PlantCodes.PICEA);
            // A code for a whole genus gives a species marked as a genus group.
            Assert.True(spruce.IsGenusGroup);
            Assert.True(new TreeSpecies("UNK", PlantCodes._TREE).IsUnknown);
        }

        [Fact]
        public void NamesTheVariantsUseStandForTheUsdaCodeAndReadAsIt()
        {
            // Names of one species from different code sets are aliases with the same value.
            Assert.Equal(PlantCodes.PIMA, PlantCodes.PICMAR);
            Assert.Equal(PlantCodes.PIMA, PlantCodes.PiceaMariana);
            Assert.Equal("BS[PIMA]", new TreeSpecies("BS", PlantCodes.BlackSpruce).ToString());
        }
    }
}
