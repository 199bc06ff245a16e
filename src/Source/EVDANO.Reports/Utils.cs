/*
 * Builds report template file names, and repSerName plays no part in the result.
 */
namespace EVDANO.Reports
{
    using EVDANO.Common;

    internal class Utils
    {
        private static char FileNameSplitChar
        {
            get { return '#'; }
        }

        /// <summary>
        /// 生成文件名
        /// </summary>
        public static string GenerateReportFileName(string repName, string repSerName, int version)
        {
            string extension = "repx";
            // Version 0 adds nothing, so Orders gives Orders.repx, while version 3 gives
            // Orders#3.repx.
            string versionPart = version == 0 ? string.Empty : FileNameSplitChar.ToString() + version.ToString();
            return repName + versionPart + "." + extension;
        }
    }
}
