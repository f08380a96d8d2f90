using System.Linq;

namespace SOLTAZO.CommonModels
{
    public enum TreeOriginCodes : byte
    {
        Unknown = 0,

        /// <summary>
        /// The tree originated from seed.
        /// </summary>
        Seed = 1,

        /// <summary>
        /// The tree originated from sprout or coppice.
        /// </summary>
        Coppice = 2,

        /// <summary>
        /// The tree was planted.
        /// </summary>
        Plant = 3,

        /// <summary>
        /// Alias of Seed, so Ingrowth and Seed are the same value and compare equal.
        /// </summary>
        Ingrowth = Seed
    }

    public enum TreeListTypeCodes : byte
    {
        Unknown = 0,

        LiveSeedling = 1,

        LiveTree = 2,

        DeadSnag = 3,

        /// <summary>
        /// Alias of DeadSnag, so Created and DeadSnag are the same value.
        /// </summary>
        Created = DeadSnag
    }

    public enum TreeStateCodes : byte
    {
        Live = 0,

        Snag = 1
    }
}
