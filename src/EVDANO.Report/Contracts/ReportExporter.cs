using System.Collections.Generic;
using System.Drawing.Imaging;

namespace EVDANO.Reports
{
    /// <summary>
    /// 用于导出报表准备好的报表数据
    /// </summary>
    public abstract class ReportExporter
    {
        #region 保存文件
        /// <summary>
        /// 导出为图片
        /// </summary>
        /// <param name="filePath"></param>
        public abstract void SaveAsImage(string filePath, ImageFormat format);
        /// <summary>
        /// 导出为Pdf
        /// </summary>
        /// <param name="filePath"></param>
        public abstract void SaveAsPDF(string filePath);
        /// <summary>
        /// 导出为Word
        /// </summary>
        /// <param name="filePath"></param>
        public abstract void SaveAsWord(string filePath);
        /// <summary>
        /// 导出为Rtf
        /// </summary>
        /// <param name="filePath"></param>
        public abstract void SaveAsRtf(string filePath);
        /// <summary>
        /// 导出为excel
        /// </summary>
        /// <param name="filePath"></param>
        public abstract void SaveAsExcel(string filePath);

        /// <summary>
        /// 本方法仅仅用于将报表数据空出到EXCEL，不使用报表模板格式
        /// </summary>
        /// <param name="filePath"></param>
        public abstract void SaveOriginDataAsExcel(string filePath);

        /// <summary>
        /// 导出为Html
        /// </summary>
        /// <param name="filePath"></param>
        public abstract void SaveAsHtml(string filePath);

        #endregion
        #region 导出到网页浏览器
        /// <summary>
        /// 导出报表为图片并且返回图片数据
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public abstract List<byte[]> ExportToImage(ImageFormat format);
        /// <summary>
        /// 导出报表为图片并且返回图片数据
        /// </summary>
        /// <param name="format"></param>
        /// <param name="mode"> 1：标准模式（4-1）；2：IE6兼容模式（2-1）；3：IE6不支持文件引用模式，但是稳健；4：IE6不兼容图片模式，但是稳健</param>
        /// <returns></returns>
        public abstract List<byte[]> ExportToImage(ImageFormat format, int mode, int resolution);
        /// <summary>
        /// 将报表转换为Pdf
        /// </summary>
        /// <returns>返回pdf转换后的流数据</returns>
        public abstract byte[] ExportToPDF();
        /// <summary>
        /// 导出到html
        /// </summary>
        /// <returns></returns>
        public abstract byte[] ExportToHtml();
        #endregion
    }
}
