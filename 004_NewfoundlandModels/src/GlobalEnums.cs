/*
 * Management actions for a stand, with integer codes 0–4.
 */
namespace SOLTAZO.NewfoundlandModels
{
	public enum NewfoundlandManagement
	{
		None = 0,
		Clearcut = 1,
		Plant = 2,
		PCT = 3,
		PartialCut = 4
	}
}
