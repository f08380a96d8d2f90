/*
 * Contract: tree volume from diameter, height, stump height and minimum top diameter.
 */
namespace SOLTAZO.NewfoundlandModels.Volume
{
	interface IVolumeModel
	{
		double GetVolume(double dbh, double height, double stumpHeight, double minTopDib);
	}
}
