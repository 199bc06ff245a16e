/*
 * Base class for the report DAOs. Each derived class states which database it targets. Helper
 * objects are created per call, either on the connection from ReportDAOConfig or on a transaction
 * the caller has assigned.
 */
using EVDANO.DAC;

namespace EVDANO.Reports.DAO
{
    /// <summary>
    /// 操作数据库的抽象基类
    /// </summary>
    abstract class ReportDAOBase
    {
        /// <summary>
        /// 获取当前对象支持的数据库类型
        /// </summary>
        public abstract ReportDBVersion DBVersion { get; }

        /// <summary>
        /// 获取和设置访问数据库所使用的数据访问对象事务，
        /// 该值设置为null则不使用事务
        /// </summary>
        public DbTransactionEx Transaction { get; set; }

        /// <summary>
        /// 获取SQL实用类
        /// </summary>
        public SqlHelper GetSqlHelper()
        {
            // With no transaction, a new helper is built from ReportDAOConfig on every call, so
            // separate calls are independent. Once Transaction is set, later helpers all use it.
            if (this.Transaction == null)
            {
                return new SqlHelper(ReportDAOConfig.ConnectionString, ReportDAOConfig.Driver, ReportDAOConfig.DataBase);
            }
            else
            {
                return new SqlHelper(this.Transaction);
            }
        }
        /// <summary>
        /// 获取实体辅助类
        /// </summary>
        public EntityHelper GetEntityHelper()
        {
            // Follows the same rule as GetSqlHelper, so SQL and entity operations on one DAO join
            // the same transaction when one is set.
            if (this.Transaction == null)
            {
                return new EntityHelper(ReportDAOConfig.ConnectionString, ReportDAOConfig.Driver, ReportDAOConfig.DataBase);
            }
            else
            {
                return new EntityHelper(this.Transaction);
            }
        }
    }
}
