/*
 * Callbacks for collecting output per process, reporting steps, and reporting the result.
 */
namespace sqldbmon
{
	public delegate string SupportBundleCollectOutputDelegate(int pid);
	public delegate void SupportBundleProgressDelegate(int step);
	public delegate void SupportBundleFinishedDelegate(int result);
}
