/*
 * Five dialog kinds, numbered implicitly from zero, so ProFeatures is the default.
 */
namespace DriverEasyWPF.Models
{
	public enum DialogWindowType
	{
		ProFeatures,
		RegisterNow,
		RestorePoint,
		SmartInstall,
		Renew
	}
}
