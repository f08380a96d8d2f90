using SOLTAZO.CommonModels;

namespace SOLTAZO.NewfoundlandModels
{
	/// <summary>A tree with traits and statistics associated with a NewfoundlandStand.</summary>
	public class NewfoundlandTree : Tree<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree> { }
}
