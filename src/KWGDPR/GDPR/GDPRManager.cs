/*
 * An empty class; AdsCheckCanShow stores an instance when one is set.
 */
namespace KWGDPR.GDPR
{
	public class GDPRManager
	{
	}
}
