// Stand-in for the KGFUtils.Settings namespace of the KGF utilities, which the scripts import but
// do not use; it holds only this marker type so that the namespace exists.
namespace KGFUtils.Settings
{
	public static class KGFSettings
	{
	}
}
