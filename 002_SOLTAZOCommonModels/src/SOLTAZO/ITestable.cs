namespace SOLTAZO
{
    /// <summary>
    /// Interface that normalizes the way classes can be tested
    /// </summary>
    public interface ITestable
    {
        /// <summary>
        /// The seed is passed in so a test run can be repeated.
        /// </summary>
        void Test(int seed);
    }
}
