/*
 * Runs a report's SQL text with a list of named parameters and returns one DataTable named
 * "report". First it resolves optional "{...}" blocks. It then writes parameters marked
 * ReplaceString directly into the text and binds the rest as command parameters. GetTable uses the
 * "@" name prefix and hands the Oracle dialect to GetTableWithOracle, which repeats the same steps
 * with ":". Failures are logged with the final SQL and rethrown.
 */
using System.Collections.Generic;
using System.Data;
using EVDANO.DAC;

namespace EVDANO.Reports.Implement
{
    internal class ReportSqlExecuter
    {
        public static DataTable GetTable(string connString, EnumDbDriver connDriver, EnumDialect connDialect, string sql, List<ReportSqlParameter> pars)
        {
            if (connDialect == EnumDialect.Oracle)
                return GetTableWithOracle(connString, connDriver, connDialect, sql, pars);

            SqlHelper sqlHelper = new SqlHelper(connString, connDriver, connDialect);          
            //如果有动态SQL的话
            string[] sqlstrs = sql.Split(new string[]{"{","}"},System.StringSplitOptions.RemoveEmptyEntries);
            if (sqlstrs.Length > 1)
            {
                //动态SQL的参数查找算法：
                //对于每一对"{}",其中的参数以及左右"{}"为局部SQL，
                //对于每一个参数，查找是否存在对应的一对"{}"，存在则该对"{}"必须保留，否则该对"{}"必须删除
                List<ReportSqlParameter> mergedpara = new List<ReportSqlParameter>();
                // For each parameter whose "@name" occurs in the SQL, the first piece containing
                // it is found. Parameters not named in the SQL are left out of the merged list, so
                // they are neither bound nor substituted.
                foreach (ReportSqlParameter pa in pars)
                {
                    string name = "@" + pa.Name;
                    if (sql.Contains(name))
                    {
                        int i=0;
                        foreach (string str in sqlstrs)
                        {                            
                            if (str.Contains(name))
                            {
                                //如果是首个参数则默认不删除SQL中的{}??，否则则需要判断参数值是否为空
                                if(i!=0)
                                {
                                    if (pa.Value == null || pa.Value==System.DBNull.Value || string.IsNullOrEmpty(pa.Value.ToString()))
                                    {
                                        // String.Replace removes each occurrence of the piece's
                                        // text; the emptied braces stay until the strip step.
                                        sql = sql.Replace(str, "");
                                        break;
                                    }
                                }

                                mergedpara.Add(pa);
                                break;
                            }

                            i++;
                        }                    
                    }
                }

                //sql中普通的{}直接去掉大括号
                sql = sql.Replace("{", "").Replace("}", "");

                // From here on, only parameters kept by the block handling are substituted or
                // bound.
                pars = mergedpara;
            }

            //先进行替换字符串操作，再执行sql参数化
            foreach (ReportSqlParameter par in pars)
            {
                if (par.ReplaceString)
                {
                    string parval = string.Empty;
                    if (par.Value is System.DateTime)
                        parval = ((System.DateTime)par.Value).ToString("yyyy-MM-dd HH:mm:ss");
                    else if (par.Value != null)
                        parval = par.Value.ToString();

                    sql = sql.Replace("@" + par.Name, parval);
                }
            }

            try
            {
                DbCommandEx cmdX = sqlHelper.CreateCommandEx();
                #region 过滤掉被替换的参数
                // Each parameter not marked ReplaceString is bound as an AnsiString of its text
                // form. DateTime values use the same format as substitution, and null becomes an
                // empty string.
                foreach (ReportSqlParameter par in pars)
                {
                    if (!par.ReplaceString)
                    {
                        string parval = string.Empty;
                        if (par.Value is System.DateTime)
                            parval = ((System.DateTime)par.Value).ToString("yyyy-MM-dd HH:mm:ss");
                        else if (par.Value != null)
                            parval = par.Value.ToString();

                        cmdX.AddParameterValue(par.Name, parval, System.Data.DbType.AnsiString);
                    }
                }
                #endregion
                cmdX.NotTractSql = true;
                cmdX.CommandText = sql;

                sqlHelper.CommandTimeout = 600;
                DataTable dt = sqlHelper.GetTable(cmdX);
                // Every result is named "report". Callers that need another name, such as
                // LocalReportDataAccess and svcReportService, rename it.
                dt.TableName = "report";
                return dt;
            }
            catch (System.Exception exp)
            {
                // The logged SQL is the final text, after braces are removed and values
                // substituted.
                EVDANO.Common.Logger.LogInfo("报表执行sql", exp.Message+"\r\n"+sql);
                throw exp;
            }
        }

        #region 针对Oracle的取数
        /// <summary>
        /// Identical to the non-Oracle path except that names are searched and substituted with the
        /// ":" prefix, as in ":dept". The bound parameters use the same plain names.
        /// </summary>
        private static DataTable GetTableWithOracle(string connString, EnumDbDriver connDriver, EnumDialect connDialect, string sql, List<ReportSqlParameter> pars)
        {
            SqlHelper sqlHelper = new SqlHelper(connString, connDriver, connDialect);
            //如果有动态SQL的话
            string[] sqlstrs = sql.Split(new string[] { "{", "}" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (sqlstrs.Length > 1)
            {
                //动态SQL的参数查找算法：
                //对于每一对"{}",其中的参数以及左右"{}"为局部SQL，
                //对于每一个参数，查找是否存在对应的一对"{}"，存在则该对"{}"必须保留，否则该对"{}"必须删除
                List<ReportSqlParameter> mergedpara = new List<ReportSqlParameter>();
                foreach (ReportSqlParameter pa in pars)
                {
                    // With ":" as the prefix, a block such as "{and b=:b}" is kept or removed by
                    // the same rule as in GetTable.
                    string name = ":" + pa.Name;
                    if (sql.Contains(name))
                    {
                        int i = 0;
                        foreach (string str in sqlstrs)
                        {
                            if (str.Contains(name))
                            {
                                //如果是首个参数则默认不删除SQL中的{}??，否则则需要判断参数值是否为空
                                if (i != 0)
                                {
                                    if (pa.Value == null || pa.Value == System.DBNull.Value || string.IsNullOrEmpty(pa.Value.ToString()))
                                    {
                                        sql = sql.Replace(str, "");
                                        break;
                                    }
                                }

                                mergedpara.Add(pa);
                                break;
                            }

                            i++;
                        }
                    }
                }

                //sql中普通的{}直接去掉大括号
                sql = sql.Replace("{", "").Replace("}", "");

                pars = mergedpara;
            }

            //先进行替换字符串操作，再执行sql参数化
            foreach (ReportSqlParameter par in pars)
            {
                if (par.ReplaceString)
                {
                    string parval = string.Empty;
                    if (par.Value is System.DateTime)
                        parval = ((System.DateTime)par.Value).ToString("yyyy-MM-dd HH:mm:ss");
                    else if (par.Value != null)
                        parval = par.Value.ToString();

                    sql = sql.Replace(":" + par.Name, parval);
                }
            }

            try
            {
                DbCommandEx cmdX = sqlHelper.CreateCommandEx();
                #region 过滤掉被替换的参数
                foreach (ReportSqlParameter par in pars)
                {
                    if (!par.ReplaceString)
                    {
                        string parval = string.Empty;
                        if (par.Value is System.DateTime)
                            parval = ((System.DateTime)par.Value).ToString("yyyy-MM-dd HH:mm:ss");
                        else if (par.Value != null)
                            parval = par.Value.ToString();

                        cmdX.AddParameterValue(par.Name, parval, System.Data.DbType.AnsiString);
                    }
                }
                #endregion
                cmdX.NotTractSql = true;
                cmdX.CommandText = sql;

                sqlHelper.CommandTimeout = 600;
                DataTable dt = sqlHelper.GetTable(cmdX);
                dt.TableName = "report";
                return dt;
            }
            catch (System.Exception exp)
            {
                EVDANO.Common.Logger.LogInfo("报表执行sql", exp.Message + "\r\n" + sql);
                throw exp;
            }
        }        
        #endregion
    }
}
