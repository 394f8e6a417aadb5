using Quanotra.Banking.Storage.Database;
using LiteDB;
using System;
using System.Linq;

namespace Quanotra.Banking.Engine.Implementation.Utils
{
    /// <summary>
    /// Generic extension methods to perform common database operations
    /// </summary>
    internal static class EngineDbExtensions
    {
        /// <summary>
        /// Throws when the engine has no table name, because Collection is then null.
        /// </summary>
        public static void TryCreateTable(this Engine engine, string indexName)
        {
            engine.Collection.TryCreateTable(indexName);
        }

        /// <summary>
        /// Stores elements into a database table
        /// </summary>
        public static void InsertElements<T>(this Engine engine, params T[] elements)
        {
            engine.Collection.InsertElements(elements);
        }

        /// <summary>
        /// Replaces some element in database table
        /// </summary>
        public static void UpdateElement(this Engine engine, object element, string indexValue)
        {
            engine.Collection.UpdateElement(engine.IndexName, indexValue, element);
        }

        public static void UpdateElement(this Engine engine, object element, Guid indexValue)
        {
            engine.Collection.UpdateElement(engine.IndexName, indexValue, element);
        }

        /// <summary>
        /// Replaces some element in database table, using a filter function
        /// </summary>
        public static void UpdateElements(this Engine engine, object element, BsonExpression filterFunc)
        {
            engine.Collection.UpdateElements(filterFunc, element);
        }

        /// <summary>
        /// Replaces a bunch of elements
        /// </summary>
        public static void UpdateElements(this Engine engine, object element, string[] indexValues)
        {
            engine.Collection.UpdateElements(engine.IndexName, indexValues, element);
        }

        public static void UpdateElements(this Engine engine, object element, Guid[] indexValues)
        {
            engine.Collection.UpdateElements(engine.IndexName, indexValues, element);
        }

        /// <summary>
        /// Replaces a bunch of elements
        /// </summary>
        public static void ReplaceElements(this Engine engine, object[] elements)
        {
            engine.Collection.ReplaceElements(engine.IndexName, elements);
        }

        /// <summary>
        /// Deletes an element form engines respective database, based on a given property (index)
        /// </summary>
        public static void DeleteElement(this Engine engine, string indexValue)
        {
            engine.Collection.DeleteElement(engine.IndexName, indexValue);
        }

        public static void DeleteElement(this Engine engine, Guid indexValue)
        {
            engine.Collection.DeleteElement(engine.IndexName, indexValue);
        }

        /// <summary>
        /// Deletes a bunch of elements
        /// </summary>
        public static void DeleteElements(this Engine engine, string[] indexValues)
        {
            engine.Collection.DeleteElements(engine.IndexName, indexValues);
        }

        public static void DeleteElements(this Engine engine, Guid[] indexValues)
        {
            engine.Collection.DeleteElements(engine.IndexName, indexValues);
        }

        /// <summary>
        /// Checks whether an element exists
        /// </summary>
        public static bool ElementExists(this Engine engine, string indexValue)
        {
            return engine.Collection.ElementExists(engine.IndexName, indexValue);
        }

        public static bool ElementExists(this Engine engine, Guid indexValue)
        {
            return engine.Collection.ElementExists(engine.IndexName, indexValue);
        }

        /// <summary>
        /// Checks whether an element exists, applying a filter onto it
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="indexValue"></param>
        /// <param name="filterQuery"></param>
        /// <returns></returns>
        public static bool FilteredElementExists(this Engine engine, string indexValue, BsonExpression filterQuery)
        {
            return engine.Collection.FilteredElementExists(engine.IndexName, indexValue, filterQuery);
        }

        public static bool FilteredElementExists(this Engine engine, Guid indexValue, BsonExpression filterQuery)
        {
            return engine.Collection.FilteredElementExists(engine.IndexName, indexValue, filterQuery);
        }

        /// <summary>
        /// Checks whether a filtered element exists
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="filterQuery"></param>
        /// <returns></returns>
        public static bool FilteredElementsExist(this Engine engine, BsonExpression filterQuery)
        {
            return engine.Collection.FilteredElementsExist(filterQuery);
        }

        /// <summary>
        /// Deletes the elements whose field value passes the predicate
        /// </summary>
        public static void DeleteWhere(this Engine engine, string field, Func<BsonValue, bool> predicate)
        {
            foreach (var id in engine.Collection.FindAll().Where(doc => predicate(doc[field])).Select(doc => doc["_id"]).ToList())
            {
                engine.Collection.Delete(id);
            }
        }

        /// <summary>
        /// Gets a stored element, given an index and an index value
        /// </summary>
        public static string? GetElement(this Engine engine, string indexValue)
        {
            return engine.Collection.GetElement(engine.IndexName, indexValue);
        }

        public static string? GetElement(this Engine engine, Guid indexValue)
        {
            return engine.Collection.GetElement(engine.IndexName, indexValue);
        }

        /// <summary>
        /// Plucks one attribute out of an element
        /// </summary>
        public static BsonValue? ExtractElement(this Engine engine, string indexValue, string elementPath)
        {
            return engine.Collection.PluckElement(engine.IndexName, indexValue, elementPath);
        }

        public static BsonValue? ExtractElement(this Engine engine, Guid indexValue, string elementPath)
        {
            return engine.Collection.PluckElement(engine.IndexName, indexValue, elementPath);
        }
    }
}
