// Stand-in for SQLiteNetExtensions and SQLiteNetExtensions.Async, which NuGet does not serve here:
// the relationship attributes that the models (002) carry and the extension methods that
// Repository (004) calls. Reading fills the first level of relationship properties; writing writes
// the object and its first-level children, each child's foreign key set to the parent's key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4
    }

    /// <summary>
    /// Derives from IgnoreAttribute so that sqlite-net keeps relationship properties out of the table.
    /// </summary>
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    public class OneToManyAttribute : RelationshipAttribute
    {
    }

    public class ManyToOneAttribute : RelationshipAttribute
    {
    }

    public class OneToOneAttribute : RelationshipAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; private set; }
    }
}

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// recursive is ignored here and in GetWithChildrenAsync, so only the first level is ever
        /// filled, whereas SQLiteNetExtensions follows relationships further down when it is true.
        /// </summary>
        public static async Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection connection, Expression<Func<T, bool>> filter, bool recursive = false)
            where T : new()
        {
            List<T> result = null;
            await connection.RunInTransactionAsync(c =>
            {
                result = c.Table<T>().Where(filter).ToList();
                foreach (var item in result)
                {
                    Relations.Read(c, item);
                }
            });
            return result;
        }

        public static async Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection connection, object pk, bool recursive = false)
            where T : new()
        {
            var result = default(T);
            await connection.RunInTransactionAsync(c =>
            {
                result = c.Get<T>(pk);
                Relations.Read(c, result);
            });
            return result;
        }
    }

    /// <summary>
    /// Each call's writes run at once, in one transaction under the connection's lock, so that any
    /// read queued after the call sees them.
    /// </summary>
    public static class WriteOperations
    {
        /// <summary>
        /// recursive and CascadeOperations are ignored, so children are always written with
        /// InsertOrReplace, whereas SQLiteNetExtensions inserts children only when recursive is
        /// true and the relationship carries CascadeInsert.
        /// </summary>
        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection connection, object element, bool recursive = false)
        {
            return Run(connection, c => Relations.Write(c, element, c.Insert));
        }

        public static Task InsertOrReplaceWithChildrenAsync(this SQLiteAsyncConnection connection, object element, bool recursive = false)
        {
            return Run(connection, c => Relations.Write(c, element, c.InsertOrReplace));
        }

        public static Task InsertOrReplaceAllWithChildrenAsync(this SQLiteAsyncConnection connection, IEnumerable elements, bool recursive = false)
        {
            return Run(connection, c =>
            {
                foreach (var element in elements)
                {
                    Relations.Write(c, element, c.InsertOrReplace);
                }
            });
        }

        /// <summary>
        /// This stub also inserts or replaces every child, whereas SQLiteNetExtensions'
        /// UpdateWithChildren updates the element and its relationship keys without inserting
        /// children.
        /// </summary>
        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection connection, object element)
        {
            return Run(connection, c => Relations.Write(c, element, c.Update));
        }

        static Task Run(SQLiteAsyncConnection connection, Action<SQLiteConnection> write)
        {
            var c = connection.GetConnection();
            using (c.Lock())
            {
                c.RunInTransaction(() => write(c));
            }
            return Task.CompletedTask;
        }
    }

    static class Relations
    {
        public static void Read(SQLiteConnection connection, object item)
        {
            foreach (var property in RelationshipProperties(item.GetType()))
            {
                var related = RelatedType(property);
                var map = connection.GetMapping(related);
                var ownKey = ForeignKey(item.GetType(), related);
                if (ownKey != null)
                {
                    property.SetValue(item, connection.Find(ownKey.GetValue(item), map));
                    continue;
                }
                var column = map.FindColumnWithPropertyName(ForeignKey(related, item.GetType()).Name).Name;
                var rows = connection.Query(map, $"SELECT * FROM \"{map.TableName}\" WHERE \"{column}\" = ?", PrimaryKey(connection, item));
                if (property.GetCustomAttribute<OneToManyAttribute>() == null)
                {
                    property.SetValue(item, rows.FirstOrDefault());
                    continue;
                }
                var list = (IList)Activator.CreateInstance(property.PropertyType);
                foreach (var row in rows)
                {
                    list.Add(row);
                }
                property.SetValue(item, list);
            }
        }

        public static void Write(SQLiteConnection connection, object item, Func<object, int> writeItem)
        {
            writeItem(item);
            foreach (var property in RelationshipProperties(item.GetType()))
            {
                var value = property.GetValue(item);
                if (value == null || property.GetCustomAttribute<ManyToOneAttribute>() != null)
                {
                    continue;
                }
                var related = RelatedType(property);
                var childKey = ForeignKey(item.GetType(), related) == null ? ForeignKey(related, item.GetType()) : null;
                foreach (var child in value as IList ?? new[] { value })
                {
                    childKey?.SetValue(child, PrimaryKey(connection, item));
                    connection.InsertOrReplace(child);
                }
            }
        }

        static IEnumerable<PropertyInfo> RelationshipProperties(Type type)
        {
            return type.GetProperties().Where(p => p.GetCustomAttribute<RelationshipAttribute>() != null);
        }

        static Type RelatedType(PropertyInfo property)
        {
            return property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType;
        }

        /// <summary>
        /// The property of <paramref name="owner"/> whose foreign key names <paramref name="target"/>,
        /// its base type or a type derived from it; null when there is none.
        /// </summary>
        static PropertyInfo ForeignKey(Type owner, Type target)
        {
            return owner.GetProperties().FirstOrDefault(p =>
            {
                var key = p.GetCustomAttribute<ForeignKeyAttribute>();
                return key != null && (key.ForeignType.IsAssignableFrom(target) || target.IsAssignableFrom(key.ForeignType));
            });
        }

        static object PrimaryKey(SQLiteConnection connection, object item)
        {
            return connection.GetMapping(item.GetType()).PK.GetValue(item);
        }
    }
}
