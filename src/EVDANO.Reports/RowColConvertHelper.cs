/*
 * Pivots a flat table so that the distinct values of one column become columns and another
 * column's values fill the cells. TraceRowColConvert reads the three column names from a report's
 * XML parameter text. It calls RowColConvert only when all three names are present and exist in
 * the data; otherwise the source table comes back unchanged. RowColConvert builds the new schema
 * first, then fills it row by row, merging rows that share a group value.
 */
namespace EVDANO.Reports
{
    using EVDANO.Common;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class RowColConvertHelper
    {
        /// <summary>
        /// Any failure while parsing rep_param or pivoting is swallowed, and the unpivoted table is
        /// returned.
        /// </summary>
        public static DataTable TraceRowColConvert(EntityReport rep, DataTable source)
        {
            // A cheap substring check avoids XML parsing for reports whose parameters cannot name
            // all three columns.
            if (!string.IsNullOrEmpty(rep.rep_param) && rep.rep_param.Contains("ColumnGroup") && rep.rep_param.Contains("ColumnItem") && rep.rep_param.Contains("ColumnValue"))
            {
                try
                {
                    List<ReportSqlParameter> pars = ObjectXMLConverter.XmlStringToObject<List<ReportSqlParameter>>(rep.rep_param);
                    ReportSqlParameter groupPar = pars.Find(p => p.Name == "ColumnGroup");
                    ReportSqlParameter itemPar = pars.Find(p => p.Name == "ColumnItem");
                    ReportSqlParameter valuePar = pars.Find(p => p.Name == "ColumnValue");

                    if (groupPar != null && !UtilConvert.IsNullOrEmpty(groupPar.Value)
                        && itemPar != null && !UtilConvert.IsNullOrEmpty(itemPar.Value)
                        && valuePar != null && !UtilConvert.IsNullOrEmpty(valuePar.Value)
                        && source.Columns.Contains(UtilConvert.ObjToString(groupPar.Value))
                        && source.Columns.Contains(UtilConvert.ObjToString(itemPar.Value))
                        && source.Columns.Contains(UtilConvert.ObjToString(valuePar.Value)))
                    {
                        return RowColConvert(source, UtilConvert.ObjToString(groupPar.Value), UtilConvert.ObjToString(itemPar.Value), UtilConvert.ObjToString(valuePar.Value));
                    }
                    return source;
                }
                catch
                {
                }
                return source;
            }
            else
            {
                return source;
            }
        }

        /// <summary>
        /// Example: rows (A, x, 1), (A, y, 2) and (B, x, 3) over the group, item and value columns
        /// give columns group, x and y. Row A gets 1 and 2, and row B gets 3 with an empty y.
        /// </summary>
        public static DataTable RowColConvert(DataTable table, string croupCol, string convertCol, string valueCol)
        {
            DataTable result = new DataTable(table.TableName);
            string convertName = convertCol.Trim();
            string valueName = valueCol.Trim();
            string groupName = croupCol.Trim();

            result.Columns.Add(groupName, table.Columns[groupName].DataType);
            // All source columns except the item and value columns carry over with their types,
            // and the group column stays first.
            foreach (DataColumn col in table.Columns)
            {
                if (col.ColumnName != convertName && col.ColumnName != valueName && !result.Columns.Contains(col.ColumnName))
                {
                    result.Columns.Add(col.ColumnName, table.Columns[col.ColumnName].DataType);
                }
            }

            // Pivot columns are added in first-seen order and hold strings; an empty item value
            // creates no column.
            foreach (DataRow row in table.Rows)
            {
                string newColName = GetStrValue(row, convertName);
                if (!string.IsNullOrEmpty(newColName) && !result.Columns.Contains(newColName))
                {
                    result.Columns.Add(newColName);
                }
            }

            foreach (DataRow row in table.Rows)
            {
                string groupValue = GetStrValue(row, groupName);
                // Single quotes in the group value are doubled so the filter expression stays a
                // valid string literal.
                DataRow[] found = result.Select(string.Format("{0}='{1}'", groupName, groupValue.Replace("'", "''")));
                DataRow target = null;
                if (found.Length == 0)
                {
                    target = result.NewRow();
                    target[groupName] = groupValue;
                    result.Rows.Add(target);
                }
                else
                {
                    target = found[0];
                }

                string itemName = GetStrValue(row, convertName);
                string itemValue = GetStrValue(row, valueName);
                // Rows with an empty item value are skipped here because no column of that name
                // exists.
                if (result.Columns.Contains(itemName))
                {
                    target[itemName] = itemValue;
                }

                // Plain columns are copied from every source row, so for each group the values of
                // its last row remain.
                foreach (DataColumn col in table.Columns)
                {
                    if (col.ColumnName != convertName && col.ColumnName != valueName && col.ColumnName != groupName && result.Columns.Contains(col.ColumnName))
                    {
                        target[col.ColumnName] = row[col.ColumnName];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A missing column and DBNull both read as an empty string; other values are trimmed.
        /// </summary>
        private static string GetStrValue(DataRow row, string colName)
        {
            if (row.Table.Columns.Contains(colName) && row[colName] != null && row[colName] != DBNull.Value)
            {
                return row[colName].ToString().Trim();
            }
            return "";
        }
    }
}
