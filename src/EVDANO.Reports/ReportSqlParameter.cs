/*
 * Holds one named value for a report query; a name alone gives a null value, and every constructor
 * leaves ReplaceString false because the other two chain to the full one.
 */
namespace EVDANO.Reports
{
    using System;

    [Serializable]
    public class ReportSqlParameter
    {
        public ReportSqlParameter()
            : this(string.Empty)
        {
        }

        public ReportSqlParameter(string name)
            : this(name, null)
        {
        }

        public ReportSqlParameter(string name, object value)
        {
            Name = name;
            Value = value;
            ReplaceString = false;
        }

        public string Name { get; set; }

        public object Value { get; set; }

        public Boolean ReplaceString { get; set; }
    }
}
