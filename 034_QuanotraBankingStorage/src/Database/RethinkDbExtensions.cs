/*
 * Extension methods that build ReQL queries and run them through IRethinkDatabase.Run to set up a
 * database, its tables and secondary indexes, and to insert, update, replace, delete, test and
 * read documents. Each public method except ToList catches any failure and rethrows it as a
 * DatabaseException with the original as the inner exception. TryCreateTable brings a table's
 * secondary indexes in line with the requested list, using GetFullIndexName so that names compare
 * equal to those returned by IndexList. Single reads come back as strings through StringifyObject,
 * and ToList turns a GetElements cursor into parsed values.
 */
using Quanotra.Banking.Storage.Exceptions;

using Newtonsoft.Json.Linq;

using RethinkDb.Driver;
using RethinkDb.Driver.Ast;
using RethinkDb.Driver.Net;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Storage.Database
{
    public static partial class RethinkDbExtensions
    {
        /// <summary>
        /// Creates the database only when DbList does not already contain the name, so repeated
        /// calls leave an existing database untouched.
        /// </summary>
        public static void CreateDb(this IRethinkDatabase db, string dbName)
        {
            try
            {
                // The server returns a boolean, held as dynamic so it can be negated directly
                // below.
                dynamic dbExists = db.Run(db.R.DbList().Contains(dbName));
                if ( !dbExists )
                {
                    db.Run(db.R.DbCreate(dbName));
                }
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not create database"), ex);
            }
        }

        /// <summary>
        /// Blocks until the named table, or every table in the database when tableName is null,
        /// reports ready_for_reads.
        /// </summary>
        public static void Wait(this IRethinkDatabase db, string dbName, string tableName = null)
        {
            try
            {
                if ( tableName != null )
                {
                    db.Run(db.R.Db(dbName).Table(tableName).Wait_().OptArg("wait_for", "ready_for_reads"));
                }
                else
                {
                    db.Run(db.R.Db(dbName).Wait_().OptArg("wait_for", "ready_for_reads"));
                }
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not wait for database to be ready"), ex);
            }
        }

        /// <summary>
        /// For a new table, creates it with indexName as primary key and then adds every entry of
        /// additionalIndexes. For an existing table the primary key is left alone and the secondary
        /// indexes are synced: names not requested are dropped and requested names that are missing
        /// are created. Each entry is a field name string or a string array naming a nested path.
        /// Example: current indexes ["iban","old"] and requested {"iban", ["owner","id"]} drop
        /// "old" and create "owner/id".
        /// </summary>
        public static void TryCreateTable(this IRethinkDatabase db, string dbName, string tableName, string indexName, params object[] additionalIndexes)
        {
            try
            {
                dynamic tableExists = db.Run(db.R.Db(dbName).TableList().Contains(tableName));
                if ( !tableExists )
                {
                    // The indexer with an anonymous object passes primary_key as an optional
                    // argument to TableCreate.
                    db.Run(db.R.Db(dbName).TableCreate(tableName)[new { primary_key = indexName }]);
                    foreach ( var index in additionalIndexes )
                    {
                        CreateSecondaryIndex(db, dbName, tableName, index);
                    }
                }
                else
                {
                    // IndexList answers with a JArray of index names, flattened here to plain
                    // strings for comparison.
                    var currIndexes = ((JArray) db.Run(db.R.Db(dbName).Table(tableName).IndexList())).Select(token => token.ToString()).ToList();
                    // Indexes are matched by name only, so an existing index whose definition
                    // differs but whose name matches is kept as is.
                    DropIndexes(db, dbName, tableName, currIndexes, additionalIndexes);
                    // Only requested indexes whose joined name is absent are created; "iban" in
                    // the example above is skipped.
                    foreach ( var index in additionalIndexes.Where(index => !currIndexes.Contains(GetFullIndexName(index))).ToList() )
                    {
                        CreateSecondaryIndex(db, dbName, tableName, index);
                    }
                }
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not create table"), ex);
            }
        }

        /// <summary>
        /// All elements are sent in a single Insert query.
        /// </summary>
        public static void InsertElements<T>(this IRethinkDatabase db, string dbName, string tableName, params T[] elements)
        {
            try
            {
                db.Run(db.R.Db(dbName).Table(tableName).Insert(elements));
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not insert element"), ex);
            }
        }

        /// <summary>
        /// Looks the document up by primary key value and merges the fields of element into it
        /// rather than replacing it.
        /// </summary>
        public static void UpdateElement<T>(this IRethinkDatabase db, string dbName, string tableName, T element, object indexValue)
        {
            try
            {
                db.Run(db.R.Db(dbName).Table(tableName).Get(indexValue).Update(element));
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not update element"), ex);
            }

        }

        /// <summary>
        /// GetAll without an index option matches on the primary key, so the same partial update is
        /// applied to each listed document.
        /// </summary>
        public static void UpdateElements<T>(this IRethinkDatabase db, string dbName, string tableName, T element, object[] indexValues)
        {
            try
            {
                db.Run(db.R.Db(dbName).Table(tableName).GetAll(indexValues).Update(element));
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not update elements"), ex);
            }
        }

        /// <summary>
        /// Runs as one server-side query: for each element, the value of its field named indexName
        /// is used as a primary key lookup and that document is replaced wholesale by the element.
        /// indexName therefore has to name the table's primary key field.
        /// </summary>
        public static void ReplaceElements<T>(this IRethinkDatabase db, string dbName, string tableName, T[] elements, object indexName)
        {
            try
            {
                db.Run(db.R.Expr(elements).ForEach(elem => db.R.Db(dbName).Table(tableName).Get(elem.GetField(indexName)).Replace(elem)));
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not replace elements"), ex);
            }
        }

        public static void DeleteElement(this IRethinkDatabase db, string dbName, string tableName, object indexValue)
        {
            try
            {
                db.Run(db.R.Db(dbName).Table(tableName).Get(indexValue).Delete());
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not delete element"), ex);
            }
        }

        /// <summary>
        /// Removes every document whose primary key is among indexValues.
        /// </summary>
        public static void DeleteElements(this IRethinkDatabase db, string dbName, string tableName, params object[] indexValues)
        {
            try
            {
                db.Run(db.R.Db(dbName).Table(tableName).GetAll(indexValues).Delete());
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not delete elements"), ex);
            }
        }

        /// <summary>
        /// Get yields null for a missing key, so comparing with null and negating gives true
        /// exactly when the document is present.
        /// </summary>
        public static bool ElementExists(this IRethinkDatabase db, string dbName, string tableName, object indexValue)
        {
            try
            {
                dynamic element = db.Run(db.R.Db(dbName).Table(tableName).Get(indexValue).Eq(null));
                return !element;
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not check if element exists"), ex);
            }
        }

        /// <summary>
        /// Filters the whole table and counts the matches; any count of one or more yields true.
        /// </summary>
        public static bool FilteredElementsExist<T>(this IRethinkDatabase db, string dbName, string tableName, T filter)
        {
            try
            {
                dynamic count = db.Run(db.R.Db(dbName).Table(tableName).Filter(filter).Count());
                return count >= 1;
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not check if filtered elements exists"), ex);
            }
        }

        /// <summary>
        /// Restricts to documents with the given primary key value before filtering, so the count
        /// can only be 0 or 1.
        /// </summary>
        public static bool FilteredElementExists<T>(this IRethinkDatabase db, string dbName, string tableName, object indexValue, T filter)
        {
            try
            {
                dynamic count = db.Run(db.R.Db(dbName).Table(tableName).GetAll(indexValue).Filter(filter).Count());
                return count >= 1;
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not check if filtered element exists"), ex);
            }
        }

        /// <summary>
        /// Fetches one document by primary key and hands the driver's result to StringifyObject for
        /// the returned text.
        /// </summary>
        public static string GetElement(this IRethinkDatabase db, string dbName, string tableName, object indexValue)
        {
            try
            {
                dynamic element = db.Run(db.R.Db(dbName).Table(tableName).Get(indexValue));
                return RethinkDbExtensions.StringifyObject(element);
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not get element"), ex);
            }
        }

        /// <summary>
        /// Returns the open cursor unconsumed; the caller iterates it, for example through ToList
        /// below.
        /// </summary>
        public static Cursor<object> GetElements(this IRethinkDatabase db, string dbName, string tableName, params object[] indexValues)
        {
            try
            {
                dynamic cursor = db.Run(db.R.Db(dbName).Table(tableName).GetAll(indexValues));
                return cursor;
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not get elements"), ex);
            }
        }

        /// <summary>
        /// Returns only the fields named in selectors from the single document, as the driver's raw
        /// response.
        /// </summary>
        public static object PluckElement(this IRethinkDatabase db, string dbName, string tableName, object indexValue, params object[] selectors)
        {
            try
            {
                dynamic response = db.Run(db.R.Db(dbName).Table(tableName).Get(indexValue).Pluck(selectors));
                return response;
            }
            catch ( Exception ex )
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not pluck element"), ex);
            }
        }

        /// <summary>
        /// Lazy iterator: rows are read from the cursor only while the result is enumerated, and
        /// any error raised then is not wrapped in DatabaseException. Rows that StringifyObject
        /// turns into null are skipped instead of being passed to parseFunc.
        /// </summary>
        public static IEnumerable<T> ToList<T>(this Cursor<object> cursor, System.Func<string, T> parseFunc)
        {
            while ( cursor.MoveNext() )
            {
                var row = RethinkDbExtensions.StringifyObject((dynamic) cursor.Current);
                if ( row != null )
                {
                    yield return parseFunc(row);
                }
            }
        }

        /// <summary>
        /// Gives the name an index entry is stored under: a string is its own name, a one-element
        /// array uses its single field, and a longer array joins its path with a slash, so
        /// ["owner","id"] becomes "owner/id".
        /// </summary>
        private static string GetFullIndexName(this object index)
        {
            if ( index is string )
            {
                return index as string;
            }

            var nestedIndexArray = index as string[];
            if ( nestedIndexArray.Length == 1 )
            {
                return nestedIndexArray[0];
            }
            else if ( nestedIndexArray.Length > 1 )
            {
                return string.Join("/", nestedIndexArray);
            }
            else
            {
                // An empty path has neither a field nor a name, so it is rejected.
                throw new ArgumentException("Array cannot have length 0");
            }
        }

        /// <summary>
        /// Computes the current index names minus the requested ones and drops each of them, one
        /// query per index.
        /// </summary>
        private static void DropIndexes(this IRethinkDatabase db, string dbName, string tableName, IEnumerable<string> currIndexes, object[] additionalIndexes)
        {
            var newIndexNames = additionalIndexes.Select(index => GetFullIndexName(index)).ToList();
            var indexesToDrop = currIndexes.Except(newIndexNames).ToList();
            foreach ( var indexName in indexesToDrop )
            {
                db.Run(db.R.Db(dbName).Table(tableName).IndexDrop(indexName));
            }
        }

        /// <summary>
        /// Builds the index under the same name GetFullIndexName gives, so later TryCreateTable
        /// calls recognise it as already present.
        /// </summary>
        private static void CreateSecondaryIndex(this IRethinkDatabase db, string dbName, string tableName, object index)
        {
            var indexName = GetFullIndexName(index);

            if ( index is string )
            {
                db.Run(db.R.Db(dbName).Table(tableName).IndexCreate(indexName));
                return;
            }

            var indexArray = index as string[];

            // A one-element path is a top-level field, so it gets the same simple index as a plain
            // string.
            if ( indexArray.Length == 1 )
            {
                db.Run(db.R.Db(dbName).Table(tableName).IndexCreate(indexName));
            }
            else if ( indexArray.Length > 1 )
            {
                // The index function walks the nested path field by field; for ["owner","id"] it
                // indexes row("owner")("id") under the name "owner/id".
                db.Run(db.R.Db(dbName).Table(tableName).IndexCreate(indexName, row => {
                    GetField field = row.GetField(indexArray[0]);
                    for ( var i = 1 ; i < indexArray.Length ; ++i )
                    {
                        field = field.GetField(indexArray[i]);
                    }
                    return field;
                }));
            }
            else
            {
                throw new ArgumentException("Array cannot have length 0");
            }
        }
    }
}
