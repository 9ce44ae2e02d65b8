/*
 * Contract for per-entity data access over SQLite, covering reads, inserts, updates, deletes and
 * raw queries; the WithChildren members also carry related objects, while the rest touch only T's
 * own table.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace MobileFramework.DataAccess.Interfaces
{
    /// <summary>
    /// The class, new() constraint lets sqlite-net create T instances when it materializes rows.
    /// </summary>
    public interface IRepository<T> where T : class, new()
    {
        #region GetAll

        Task<List<T>> GetWithChildren(Expression<System.Func<T, bool>> predicate);
        Task<T> FindWithChildren(object pk);
        /// <summary>
        /// Returns an unexecuted query that callers can refine before running it asynchronously.
        /// </summary>
        AsyncTableQuery<T> AsQueryable();

        #endregion

        #region Insert
        Task<int> Insert(T entity);

        Task<int> InsertOrReplace(T entity);

        #endregion

        #region Update

        Task<int> Update(T entity);

        #endregion

        #region InsertWithChildren

        Task InsertWithChildren(T entity);

        Task InsertOrReplaceWithChildren(T entity);

        Task InsertOrReplaceAllWithChildren(List<T> entity);

        #endregion

        #region UpdateWithChildren

        Task UpdateWithChildren(T entity);   

        #endregion

        #region Delete

        Task<int> Delete(T entity);

        #endregion

        #region Queries

        Task<List<T>> Query(string query, params object[] args);

        #endregion
    }
}
