namespace welsaRio
{
	using pelritoDesktopCoordSys;

	public static class ExportHelper
	{
		/// <summary>
		/// A JFL's first line, in the feature lines' own form, naming the job, its type and its user.
		/// </summary>
		public static string mkJobHeader(string sJobName, string sJobType, string sUser)
		{
			return "{" + pelritoUtils.mkJSONpair("_JOBID", sJobName) + "," + pelritoUtils.mkJSONpair("_JOBTYPE", sJobType) + "," + pelritoUtils.mkJSONpair("_USER", sUser) + "},";
		}
	}
}
