// 代用品（stand-in）：EVDANO 框架的公共库 EVDANO.Common.*，原框架在此无法获得；只有本项目调用到的成员。
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace EVDANO.Common
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class Logger
    {
        public static void LogException(string message, Exception ex)
        {
            Trace.TraceError("{0}\r\n{1}", message, ex);
        }

        public static void LogInfo(string title, string message)
        {
            Trace.TraceInformation("{0}: {1}", title, message);
        }
    }

    /// <summary>
    /// 路径辅助
    /// </summary>
    public static class FilePathHelper
    {
        public static string GetBasePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    /// <summary>
    /// 对象与 XML 互转（XmlSerializer）
    /// </summary>
    public static class ObjectXMLConverter
    {
        public static T XmlStringToObject<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }

    /// <summary>
    /// 转换辅助
    /// </summary>
    public static class UtilConvert
    {
        public static bool IsNullOrEmpty(object value)
        {
            return value == null || value is DBNull || value.ToString().Length == 0;
        }

        public static string ObjToString(object value)
        {
            return value == null || value is DBNull ? string.Empty : value.ToString();
        }
    }

    /// <summary>
    /// 名称与值
    /// </summary>
    public class NameValueItem
    {
        public NameValueItem(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}

namespace EVDANO.Common.Cache
{
    /// <summary>
    /// 单对象列表缓存：首次读取时 RetriveAll，Clear 后下次读取重新加载
    /// </summary>
    public abstract class SingleObjectSingletonCache<T>
    {
        private readonly object syncObj = new object();
        private List<T> items;

        protected abstract List<T> RetriveAll();

        public List<T> GetAllWithoutClone()
        {
            lock (this.syncObj)
            {
                if (this.items == null)
                {
                    this.items = this.RetriveAll();
                }
                return this.items;
            }
        }

        public void Clear()
        {
            lock (this.syncObj)
            {
                this.items = null;
            }
        }
    }
}

namespace EVDANO.Common.SpellCode
{
    /// <summary>
    /// 拼音、五笔简码。拼音首字母按 GB2312 一级汉字的拼音顺序求得；
    /// 五笔码是代用品：这里得不到五笔字表，只保留字母与数字。
    /// </summary>
    public class SpellAndWbCodeTookit
    {
        private static readonly int[] Bounds = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public string GetSpellCode(string text)
        {
            StringBuilder result = new StringBuilder();
            Encoding gb = Encoding.GetEncoding(936);
            foreach (char c in text ?? string.Empty)
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        result.Append(char.ToUpperInvariant(c));
                    }
                    continue;
                }
                byte[] bytes = gb.GetBytes(c.ToString());
                int code = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                for (int i = 0; i < Letters.Length; i++)
                {
                    if (code >= Bounds[i] && code < Bounds[i + 1])
                    {
                        result.Append(Letters[i]);
                        break;
                    }
                }
            }
            return result.ToString();
        }

        public string GetWBCode(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                if (c < 128 && char.IsLetterOrDigit(c))
                {
                    result.Append(char.ToUpperInvariant(c));
                }
            }
            return result.ToString();
        }
    }
}

namespace EVDANO.Common.MEF
{
    /// <summary>
    /// 导出标记（MEF）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ExportAttribute : System.ComponentModel.Composition.ExportAttribute
    {
        public ExportAttribute(Type contractType)
            : base(contractType)
        {
        }
    }
}

namespace EVDANO.Common.RMI
{
    /// <summary>
    /// 远程调用管理。这里没有远程报表服务器，默认 DllMode（进程内）
    /// </summary>
    public static class RMIManager
    {
        private static string proxyMode = "DllMode";

        public static string ProxyMode
        {
            get { return proxyMode; }
            set { proxyMode = value; }
        }
    }
}

namespace EVDANO.Common.Misc
{
    /// <summary>
    /// DataTable 导出为 Excel（.xls，NPOI）
    /// </summary>
    public static class DataTableToExcel
    {
        public static void Export(DataTable table, string filePath)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet(string.IsNullOrEmpty(table.TableName) ? "Sheet1" : table.TableName);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < table.Columns.Count; c++)
            {
                header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    row.CreateCell(c).SetCellValue(UtilConvert.ObjToString(table.Rows[r][c]));
                }
            }
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                book.Write(stream);
            }
        }
    }
}
