using SOLTAZO.CommonModels;

namespace SOLTAZO.NewfoundlandModels
{
	/// <summary>A simulation of dynamics for the NewfoundlandModel variant, representing one or more stands
	/// that may be bounded spatially (at a point) and/or taxonomically (by species).</summary>
	public sealed class NewfoundlandSimulation : Simulation<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree>
	{
		/// <summary>
		/// Runs only the shared Simulation test for this seed; no Newfoundland-specific checks are
		/// added.
		/// </summary>
		protected override void Test(int seed)
		{
			base.Test(seed);
		}
	}
}
