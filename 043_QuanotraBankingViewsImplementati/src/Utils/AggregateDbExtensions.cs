/*
 * Gives aggregates short helpers to reach LiteDB collections by name and to unpack nested BSON
 * values into dictionaries and document lists.
 */
using Quanotra.Banking.Storage.Database;
using LiteDB;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Views.Implementation.Utils
{
    static internal class AggregateDbExtensions
    {
        public static ILiteCollection<BsonDocument> Table(this Aggregate aggregate, string tableName)
        {
            return aggregate.Db.GetCollection(tableName);
        }

        public static void TryCreateTable(this Aggregate aggregate, string tableName, string indexName, params string[] additionalIndexes)
        {
            aggregate.Table(tableName).TryCreateTable(indexName, additionalIndexes);
        }

        /// <summary>
        /// Turns a document of sub-documents into a dictionary keyed by field name. For example, {
        /// a: {...}, b: {...} } yields keys a and b, each mapped to its inner document.
        /// </summary>
        public static Dictionary<string, BsonDocument> AsDictionary(this BsonValue doc)
        {
            return doc
                .AsDocument
                .AsEnumerable()
                .ToDictionary(pair => pair.Key, pair => pair.Value.AsDocument);
        }

        /// <summary>
        /// ToList materialises the array at call time, so later changes to the source array do not
        /// show in the result.
        /// </summary>
        public static IEnumerable<BsonDocument> AsDocuments(this BsonValue value)
        {
            return value
                .AsArray
                .Select(doc => doc.AsDocument)
                .ToList();
        }
    }
}
