/*
 * Creates image report controllers. Both the typed Load and New return a fresh
 * ImageReportController, and the protected overrides route the base class's Load and New to them.
 */
using System;

namespace EVDANO.Reports
{
    /// <summary>
    /// 图片报表生成对象工厂
    /// </summary>
    public class ImageReportControllerFactory : ReportControllerFactory
    {
        /// <summary>
        /// 加载一个图片报表
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public ImageReportController Load(String filePath, string reportName)
        {
            return new ImageReportController();
        }

        protected override ReportController _load(string filePath, string reportName)
        {
            return Load(filePath, reportName);
        }

        /// <summary>
        /// 新建一个图片报表
        /// </summary>
        /// <returns></returns>
        public ImageReportController New()
        {
            return new ImageReportController();
        }

        protected override ReportController _new()
        {
            return New();
        }
    }
}
