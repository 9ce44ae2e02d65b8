/*
 * Generic data access over one shared SQLite connection: each method forwards to the async
 * connection held by the DataAccessContext given at construction, using sqlite-net for
 * single-table work and SQLiteNetExtensions for reading and writing objects together with their
 * related rows. Apart from the context it keeps no state, so repositories for different entity
 * types can share one context and its connection.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

using MobileFramework.DataAccess.Interfaces;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;

namespace MobileFramework.DataAccess
{
    public class Repository<T> : IDisposable, IRepository<T>
        where T : class, new()
    {
        private DataAccessContext _dbContext;

        public Repository(DataAccessContext dbContext)
        {
            this._dbContext = dbContext;
        }

        public DataAccessContext DbContext
        {
            get { return _dbContext; }
        }

        public void Dispose()
        {
            DbContext.Dispose();
        }

        #region GetAll

        /// <summary>
        /// The false argument turns off recursive loading, so only the relationships declared on T
        /// are filled in, not those of the loaded children.
        /// </summary>
        public async Task<List<T>> GetWithChildren(Expression<Func<T, bool>> predicate)
        {
            return await DbContext.Connection.GetAllWithChildrenAsync(predicate, false);
        }

        public async Task<T> FindWithChildren(object pk)
        {
            return await DbContext.Connection.GetWithChildrenAsync<T>(pk, false);
        }

        public AsyncTableQuery<T> AsQueryable()
        {
            return DbContext.Connection.Table<T>();
        }

        #endregion

        #region Insert

        /// <summary>
        /// Completes with the number of rows added, as sqlite-net reports it.
        /// </summary>
        public async Task<int> Insert(T entity)
        {
            return await DbContext.Connection.InsertAsync(entity);
        }

        public async Task<int> InsertOrReplace(T entity)
        {
            return await DbContext.Connection.InsertOrReplaceAsync(entity);
        }

        #endregion

        #region Update

        public async Task<int> Update(T entity)
        {
            return await DbContext.Connection.UpdateAsync(entity);
        }

        #endregion

        #region InsertWithChildren

        public async Task InsertWithChildren(T entity)
        {
            // As in the other WithChildren writes here, false disables recursive handling of
            // related objects.
            await DbContext.Connection.InsertWithChildrenAsync(entity, false);
        }

        public async Task InsertOrReplaceWithChildren(T entity)
        {
            await DbContext.Connection.InsertOrReplaceWithChildrenAsync(entity, false);
        }

        public async Task InsertOrReplaceAllWithChildren(List<T> entity)
        {
            await DbContext.Connection.InsertOrReplaceAllWithChildrenAsync(entity, false);
        }

        #endregion

        #region UpdateWithChildren

        public async Task UpdateWithChildren(T entity)
        {
            await DbContext.Connection.UpdateWithChildrenAsync(entity);
        }

        #endregion

        #region Delete

        public async Task<int> Delete(T entity)
        {
            // The row is matched by T's primary key; the count is 0 when no row matched.
            return await DbContext.Connection.DeleteAsync(entity);
        }

        #endregion

        #region Query

        public async Task<List<T>> Query(string query, params object[] args)
        {
            // Arguments bind to the ? placeholders in order, and each result row is mapped onto a
            // new T by column name.
            return await DbContext.Connection.QueryAsync<T>(query, args);
        }

        #endregion
    }
}
