/*
 * Abstract base for single-table data-access objects keyed by an entity type T. Subclasses supply
 * ReadAll and their own queries, while Create, Update and Delete pass the entity to the
 * EntityHelper from ReportDAOBase, log any failure with a message and rethrow it.
 */
using EVDANO.DAC;
using System;
using System.Collections.Generic;

namespace EVDANO.Reports.DAO
{
    /// <summary>
    /// 对单个表的基本的增删该查的抽象操作对象基类
    /// </summary>
    abstract class ReportDAOSimpleCRUD<T> : ReportDAOBase where T : class
    {
        /// <summary>
        /// 查询出所有对象
        /// </summary>
        public abstract List<T> ReadAll();

        protected string TableName
        {
            // The table name is derived from T's entity mapping on each access, so subclasses can
            // place it into hand-written SQL.
            get { return EntityHelper.GetTableName(typeof(T)); }
        }
      
        /// <summary>
        /// 创建一个新的对象
        /// </summary>
        public virtual void Create(T obj)
        {
            EntityHelper helper = GetEntityHelper();
            try
            {
                helper.Insert(obj);
            }
            catch (Exception exc)
            {
                EVDANO.Common.Logger.LogException("插入数据失败", exc);
                // throw; rethrows the original exception with its stack trace after logging, so
                // callers still see the failure.
                throw;
            }
        }

        /// <summary>
        /// 更新一个对象
        /// </summary>
        public virtual void Update(T obj)
        {
            EntityHelper helper = GetEntityHelper();
            try
            {
                helper.Update(obj);
            }
            catch (Exception exc)
            {
                EVDANO.Common.Logger.LogException("更新数据失败", exc);
                throw;
            }
        }
        /// <summary>
        /// 删除一个对象
        /// </summary>
        public virtual void Delete(T obj)
        {
            EntityHelper helper = GetEntityHelper();
            try
            {
                helper.Delete(obj);
            }
            catch (Exception exc)
            {
                EVDANO.Common.Logger.LogException("删除数据失败", exc);
                throw;
            }
        }
    }
}
