/*
 * Runs keyed create, read, update and delete operations on LiteDB BsonDocument collections; each
 * lookup builds an EQ or In query on a named field with a string or Guid value, and the keyed
 * methods wrap caught failures in DatabaseException with a fixed message. Inserts go through one
 * private path that converts elements to documents and writes them in batches of BatchSize. When
 * LiteDB reports a duplicate unique key, that batch becomes an upsert: each clashing document
 * takes the stored document's _id. Partial updates copy an object's properties into a document by
 * reflection, with nested objects becoming dotted paths that Update sets and Field reads.
 * TryCreateTable reads existing indexes through GetIndexes, which reaches into the collection's
 * private engine field.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Quanotra.Banking.Storage.Database
{
    public static class LiteDbExtensions
    {
        /// <summary>
        /// Parses LiteDB's duplicate key message. Group 1 is the index name and group 2 is the
        /// duplicate value, without the JSON quotes and Guid wrapper LiteDB 5 puts around it. If
        /// LiteDB changes the message text, the upsert fallback stops matching and the insert
        /// fails.
        /// </summary>
        private static Regex DuplicateKeyErrorPattern
            = new Regex("^Cannot insert duplicate key in unique index '(.+?)'. The duplicate value is '(?:\\{\"\\$guid\":)?\"?(.+?)\"?\\}?'\\.$");

        /// <summary>
        /// Number of documents per Insert call; the duplicate-key fallback re-checks at most this
        /// many documents at once.
        /// </summary>
        private const int BatchSize = 100;

        /// <summary>
        /// Calls AddShrinkOperation on roughly one call in ten: Next(0, 10) returns 0 through 9,
        /// and only 1 triggers it.
        /// </summary>
        public static void TryShrink(this ILiteDatabase db)
        {
            var random = new Random();
            var randomShrink = random.Next(0, 10) == 1;
            if (randomShrink)
            {
                db.AddShrinkOperation();
            }
        }

        /// <summary>
        /// Makes indexName a unique index, then drops every other index except _id, indexName,
        /// those whose field is in additionalIndexes and any whose field contains ".Value", and
        /// finally ensures each additional index as non-unique. Example: with indexes on Id, Name
        /// and Date.Value, indexName "Id" and additionalIndexes { "Date" }, the Name index is
        /// dropped, Date.Value is kept and Date is created.
        /// </summary>
        public static void TryCreateTable(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, params string[] additionalIndexes)
        {
            try
            {
                col.EnsureIndex(indexName, unique: true);

                var existingIndexes = col.GetIndexes()
                    .Where(index => !additionalIndexes.Contains(index.Value))
                    .ToList();
                foreach (var index in existingIndexes)
                {
                    // Index values are field expressions in the trimmed form GetIndexes returns,
                    // but DropIndex takes the index name, which is the key.
                    if (index.Value != "_id" && index.Value != indexName && !index.Value.Contains(".Value"))
                    {
                        col.DropIndex(index.Key);
                    }
                }

                foreach (var index in additionalIndexes)
                {
                    col.EnsureIndex(index);
                }
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not create table"), ex);
            }
        }

        private static int InsertElements<T>(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, Func<T, LiteDB.BsonDocument> toBsonFunc, params T[] elements)
        {
            try
            {
                // All elements are converted before any write, so a failing toBsonFunc aborts the
                // call before anything is inserted.
                var docs = elements.Select(toBsonFunc).ToList();
                var inserted = 0;
                // The count adds up plain inserts, fallback inserts and fallback updates across
                // all batches.
                foreach (var batch in docs.Chunkify(BatchSize))
                {
                    var batchList = batch.ToList();
                    try
                    {
                        inserted += col.Insert(batchList);
                    }
                    catch (LiteDB.LiteException lex)
                    {
                        // Only LiteDB's duplicate unique key message leads into the upsert
                        // fallback; any other LiteException reaches the rethrow below.
                        var match = DuplicateKeyErrorPattern.Match(lex.Message);
                        if (match.Success && match.Groups.Count == 3)
                        { // batch contains one or more duplicates
                            // If the duplicate value parses as a Guid and every key in the batch is
                            // stored as a Guid, the key is read as a Guid; otherwise as a string.
                            var indexName = match.Groups[1].Value;
                            // Each element whose key is already stored gets that document's _id
                            // written onto it in place (ElementExists, then PluckElement), so
                            // Update overwrites the stored document instead of adding a second
                            // one.
                            var elementsToUpdate = Guid.TryParse(match.Groups[2].Value, out Guid indexGuidValue) && batchList.All(element => element[indexName].IsGuid)
                                ? batchList
                                    .Where(element => ElementExists(col, indexName, element[indexName].AsGuid))
                                    .Select(element => Update(element, "_id", PluckElement(col, indexName, element[indexName].AsGuid, "_id")))
                                    .ToList()
                                : batchList
                                    .Where(element => ElementExists(col, indexName, element[indexName].AsString))
                                    .Select(element => Update(element, "_id", PluckElement(col, indexName, element[indexName].AsString, "_id")))
                                    .ToList();
                            var elementsToUpdateIndexes = elementsToUpdate
                                .Select(element => element[indexName]).ToList();
                            // There could be duplicates in the supplied list as well
                            var elementsToInsert = batchList.Where(element => !elementsToUpdateIndexes.Contains(element[indexName])).ToList();
                            // Example: a batch of 100 in which 3 keys are already stored inserts
                            // the other 97 and updates the 3, adding 100 when every update
                            // matches. An exception from this Insert is not caught here; it
                            // reaches the outer catch and is wrapped.
                            inserted += col.Insert(elementsToInsert);
                            // And, of course, we update the other ones
                            inserted += col.Update(elementsToUpdate);
                        }
                        else
                        { // This batch contains documents not following unique index constraint -> cannnot handle it
                            // Rethrows the original LiteException, so the outer catch wraps it
                            // with its stack trace intact.
                            throw;
                        }
                    }
                }

                return inserted;
            }
            catch (Exception ex)
            {
                // Every failure, including the rethrow above, surfaces as DatabaseException with
                // the cause as inner exception; the count for batches already written is not
                // returned.
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not insert elements"), ex);
            }
        }

        /// <summary>
        /// Maps each element with the global BsonMapper, so field names and mapping rules follow
        /// its configuration.
        /// </summary>
        public static int InsertElements<T>(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, params T[] elements)
        {
            return col.InsertElements(
                elem => LiteDB.BsonMapper.Global.ToDocument<T>(elem),
                elements);
        }

        /// <summary>
        /// Passes documents through unchanged; the duplicate fallback may set _id on the caller's
        /// own document instances.
        /// </summary>
        public static int InsertDocuments(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, params LiteDB.BsonDocument[] documents)
        {
            return col.InsertElements(
                elem => elem,
                documents);
        }

        /// <summary>
        /// Applies the properties of changes through Update(object); UpdateDocValue decides how
        /// each property becomes a field.
        /// </summary>
        public static bool UpdateElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string indexValue, object changes)
        {
            return col.UpdateElement(indexName, indexValue, doc => doc.Update(changes));
        }

        public static bool UpdateElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid indexValue, object changes)
        {
            return col.UpdateElement(indexName, indexValue, doc => doc.Update(changes));
        }

        /// <summary>
        /// Finds the first document whose indexName field equals indexValue, lets updateFunc change
        /// or replace it, and writes the result back. Update matches by _id, so the returned
        /// document must keep the found _id. A missing document throws here and is reported as
        /// DatabaseException, not as false.
        /// </summary>
        public static bool UpdateElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid indexValue, Func<LiteDB.BsonDocument, LiteDB.BsonDocument> updateFunc)
        {
            try
            {
                var element = col.FindOne(LiteDB.Query.EQ(indexName, indexValue));
                if (element == null)
                {
                    throw new Exception("Cannot find element");
                }

                return col.Update(updateFunc(element));
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not update element"), ex);
            }
        }

        /// <summary>
        /// Same flow as the Guid overload but with a string key; false comes only from Update
        /// finding no document with the returned _id.
        /// </summary>
        public static bool UpdateElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string indexValue, Func<LiteDB.BsonDocument, LiteDB.BsonDocument> updateFunc)
        {
            try
            {
                var element = col.FindOne(LiteDB.Query.EQ(indexName, indexValue));
                if (element == null)
                {
                    throw new Exception("Cannot find element");
                }

                return col.Update(updateFunc(element));
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not update element"), ex);
            }
        }

        /// <summary>
        /// The first ToList reads every match before updateFunc runs, so all query results are
        /// collected before any write. The method returns the count Update reports.
        /// </summary>
        public static int UpdateElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, LiteDB.BsonExpression filterFunc, Func<LiteDB.BsonDocument, LiteDB.BsonDocument> updateFunc)
        {
            try
            {
                var updatedElements = col
                    .Find(filterFunc)
                    .ToList()
                    .Select(doc => updateFunc(doc))
                    .ToList();

                var updated = col.Update(updatedElements);
                return updated;
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not update elements"), ex);
            }
        }

        /// <summary>
        /// Matches documents whose indexName field equals any of indexValues, built as an In query
        /// over a BsonArray.
        /// </summary>
        public static int UpdateElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string[] indexValues, Func<LiteDB.BsonDocument, LiteDB.BsonDocument> updateFunc)
        {
            return col.UpdateElements(
                LiteDB.Query.In(indexName, new LiteDB.BsonArray(indexValues.Select(index => new LiteDB.BsonValue(index)))),
                updateFunc);
        }

        public static int UpdateElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid[] indexValues, Func<LiteDB.BsonDocument, LiteDB.BsonDocument> updateFunc)
        {
            return col.UpdateElements(
                LiteDB.Query.In(indexName, new LiteDB.BsonArray(indexValues.Select(index => new LiteDB.BsonValue(index)))),
                updateFunc);
        }

        /// <summary>
        /// Every matched document receives the same changes, merged field by field.
        /// </summary>
        public static int UpdateElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, LiteDB.BsonExpression filterFunc, object changes)
        {
            return col.UpdateElements(
                filterFunc,
                doc => doc.Update(changes));
        }

        public static int UpdateElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string[] indexValues, object changes)
        {
            return col.UpdateElements(
                indexName,
                indexValues,
                doc => doc.Update(changes));
        }

        public static int UpdateElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid[] indexValues, object changes)
        {
            return col.UpdateElements(
                indexName,
                indexValues,
                doc => doc.Update(changes));
        }

        /// <summary>
        /// Replaces stored documents whole: each element is mapped afresh and takes the _id of the
        /// stored document with the same key value. Fields the mapper does not produce are gone
        /// afterwards, unlike the merge done by Update(object).
        /// </summary>
        public static int ReplaceElements<T>(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, T[] elements)
        {
            try
            {
                var updatedElements = elements
                    .Select(element =>
                    {
                        // indexName must be both a property on the element's runtime type and the
                        // stored field name; GetProperty gives null for a missing property, and
                        // GetValue then throws.
                        var value = element.GetType().GetTypeInfo().GetProperty(indexName).GetValue(element);
                        var innerElement = col.FindOne(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(value)));
                        var newDoc = LiteDB.BsonMapper.Global.ToDocument<T>(element);
                        // Every element must already have a stored match; otherwise innerElement
                        // is null and this indexer throws.
                        newDoc["_id"] = innerElement["_id"];
                        return newDoc;
                    })
                    .ToList();

                // Update runs only after every element has been resolved, so a missing match fails
                // the call before anything is written.
                var numberUpdated = col.Update(updatedElements);
                return numberUpdated;
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not replace elements"), ex);
            }
        }

        /// <summary>
        /// Deletes every document matching the value, not just one, and reports whether at least
        /// one was removed.
        /// </summary>
        public static bool DeleteElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string indexValue)
        {
            try
            {
                var deleted = col.DeleteMany(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)));
                return deleted > 0;
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not delete element"), ex);
            }
        }

        public static bool DeleteElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid indexValue)
        {
            try
            {
                var deleted = col.DeleteMany(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)));
                return deleted > 0;
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not delete element"), ex);
            }
        }

        /// <summary>
        /// Returns how many documents matched any of the values; values with no match add nothing.
        /// </summary>
        public static int DeleteElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string[] indexValues)
        {
            try
            {
                return col.DeleteMany(LiteDB.Query.In(indexName, new LiteDB.BsonArray(indexValues.Select(index => new LiteDB.BsonValue(index)))));
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not delete elements"), ex);
            }
        }

        public static int DeleteElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid[] indexValues)
        {
            try
            {
                return col.DeleteMany(LiteDB.Query.In(indexName, new LiteDB.BsonArray(indexValues.Select(index => new LiteDB.BsonValue(index)))));
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not delete elements"), ex);
            }
        }

        /// <summary>
        /// The insert fallback uses this to pick which batch documents already exist.
        /// </summary>
        public static bool ElementExists(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string indexValue)
        {
            try
            {
                return col.Exists(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)));
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not check if element exists"), ex);
            }
        }

        public static bool ElementExists(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid indexValue)
        {
            try
            {
                return col.Exists(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)));
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not check if element exists"), ex);
            }

        }

        public static bool FilteredElementsExist(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, LiteDB.BsonExpression filterQuery)
        {
            try
            {
                return col.Exists(filterQuery);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not check if filtered elements exists"), ex);
            }
        }

        /// <summary>
        /// True only when a single document both has the key value and satisfies filterQuery.
        /// </summary>
        public static bool FilteredElementExists(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string indexValue, LiteDB.BsonExpression filterQuery)
        {
            try
            {
                return col.Exists(
                    LiteDB.Query.And(
                        LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)),
                        filterQuery));
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not check if filtered element exists"), ex);
            }
        }

        public static bool FilteredElementExists(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid indexValue, LiteDB.BsonExpression filterQuery)
        {
            try
            {
                return col.Exists(
                        LiteDB.Query.And(
                            LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)),
                            filterQuery));
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not check if filtered element exists"), ex);
            }
        }

        /// <summary>
        /// Returns the found document's ToString text, or null when nothing matches;
        /// ToList&lt;T&gt; below parses the same text form.
        /// </summary>
        public static string GetElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string indexValue)
        {
            try
            {
                var element = col.FindOne(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)));
                return element?.ToString();
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not get element"), ex);
            }
        }

        public static string GetElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid indexValue)
        {
            try
            {
                var element = col.FindOne(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)));
                return element?.ToString();
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not get element"), ex);
            }
        }

        /// <summary>
        /// Values with no match are simply absent. The list is built inside the try, so query
        /// errors are wrapped here rather than at the caller's enumeration.
        /// </summary>
        public static IEnumerable<LiteDB.BsonDocument> GetElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string[] indexValues)
        {
            try
            {
                var documents = col
                    .Find(LiteDB.Query.In(indexName, new LiteDB.BsonArray(indexValues.Select(index => new LiteDB.BsonValue(index)))))
                    .ToList();
                return documents;
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not get elements"), ex);
            }
        }

        public static IEnumerable<LiteDB.BsonDocument> GetElements(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid[] indexValues)
        {
            try
            {
                var documents = col
                    .Find(LiteDB.Query.In(indexName, new LiteDB.BsonArray(indexValues.Select(index => new LiteDB.BsonValue(index)))))
                    .ToList();
                return documents;
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not get elements"), ex);
            }

        }

        /// <summary>
        /// Returns C# null when no document matches but BsonValue.Null when the document lacks the
        /// path, so callers that need to tell these apart must check both.
        /// </summary>
        public static LiteDB.BsonValue PluckElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, string indexValue, string elementPath)
        {
            try
            {
                var doc = col.FindOne(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)));
                return doc?.Field(elementPath);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not get element"), ex);
            }
        }

        public static LiteDB.BsonValue PluckElement(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col, string indexName, Guid indexValue, string elementPath)
        {
            try
            {
                var doc = col.FindOne(LiteDB.Query.EQ(indexName, new LiteDB.BsonValue(indexValue)));
                return doc?.Field(elementPath);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(string.Format(CultureInfo.InvariantCulture, "Could not get element"), ex);
            }

        }

        /// <summary>
        /// path is a field path resolved by BsonDocument.Get.
        /// </summary>
        /// <summary>
        /// Reads a dotted path such as "Info.Name"; a missing step gives BsonValue.Null.
        /// </summary>
        public static LiteDB.BsonValue Field(this LiteDB.BsonDocument doc, string path)
        {
            // Example: on { Info: { Name: "A" } }, "Info.Name" gives "A", "Info.Name.First" gives
            // Null because "A" is not a document, and "Age" gives Null because the key is missing.
            LiteDB.BsonValue value = doc;
            foreach (var name in path.Split('.'))
            {
                if (!value.IsDocument || !value.AsDocument.TryGetValue(name, out value))
                {
                    return LiteDB.BsonValue.Null;
                }
            }
            return value;
        }

        /// <summary>
        /// Index names by the field each one indexes. LiteDB 5 lists them in its "$indexes"
        /// system collection, which only the collection's engine reaches.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetIndexes(this LiteDB.ILiteCollection<LiteDB.BsonDocument> col)
        {
            // GetField returns null when the collection type has no _engine field, and GetValue
            // then throws.
            var engine = (LiteDB.Engine.ILiteEngine)col.GetType().GetField("_engine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(col);
            var query = new LiteDB.Query();
            // Restricts the system collection's rows to those for this collection's name.
            query.Where.Add(LiteDB.Query.EQ("collection", col.Name));
            var indexes = new List<KeyValuePair<string, string>>();
            using (var reader = engine.Query("$indexes", query))
            {
                while (reader.Read())
                {
                    // The key is the index name, and the value is the stored expression with its
                    // first two characters removed, so "$.Name" becomes "Name", the form
                    // TryCreateTable compares against.
                    indexes.Add(new KeyValuePair<string, string>(reader.Current["name"].AsString, reader.Current["expression"].AsString.Substring(2)));
                }
            }
            return indexes;
        }

        public static IEnumerable<T> ToList<T>(this IEnumerable<LiteDB.BsonDocument> docs, Func<string, T> parseFunc)
        {
            // Hands each document's ToString text to parseFunc and returns a materialized list.
            return docs.Select(doc => parseFunc(doc.ToString())).ToList();
        }

        /// <summary>
        /// Sets a dotted path such as "Info.Name", creating the documents on the way.
        /// </summary>
        public static LiteDB.BsonDocument Update(this LiteDB.BsonDocument doc, string path, LiteDB.BsonValue value)
        {
            // Example: on { Info: 5 }, path "Info.Name" replaces 5 with a new document, giving {
            // Info: { Name: value } }. A one-part path such as "_id" skips the loop and sets the
            // field directly.
            var names = path.Split('.');
            var parent = doc;
            foreach (var name in names.Take(names.Length - 1))
            {
                if (!parent.TryGetValue(name, out var child) || !child.IsDocument)
                {
                    child = new LiteDB.BsonDocument();
                    parent[name] = child;
                }
                parent = child.AsDocument;
            }
            parent[names.Last()] = value;
            // The same document instance is changed in place and returned for chaining.
            return doc;
        }

        /// <summary>
        /// Merges changes into doc in place: only fields named by its properties change, and nested
        /// objects touch only their own subfields.
        /// </summary>
        public static LiteDB.BsonDocument Update(this LiteDB.BsonDocument doc, object changes)
        {
            UpdateDocValue("", doc, changes);
            return doc;
        }

        private static void UpdateDocValue(string parentFieldName, LiteDB.BsonDocument doc, object updateObj)
        {
            // Reads public and non-public instance properties, so anonymous objects and ordinary
            // classes both serve as change sets.
            var props = updateObj.GetType().GetTypeInfo().GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (var prop in props)
            {
                // parentFieldName already ends with a dot when recursing, which gives paths like
                // "Info.Name".
                var fieldName = parentFieldName + prop.Name;
                var propValue = prop.GetValue(updateObj);
                var propType = prop.PropertyType;
                // A null property writes a BSON null at that path; it does not remove the field.
                if (propValue == null)
                {
                    doc.Update(fieldName, new LiteDB.BsonValue());
                    continue;
                }

                // A boxed Nullable<T> holding a value is a plain T, so its runtime type picks the
                // branch below; an int? of 5 is handled as Int32.
                if (propType.Name.StartsWith("Nullable"))
                {
                    propType = propValue.GetType();
                }

                // Types are matched by Name, and generic names such as "List`1", "IEnumerable`1"
                // and "Dictionary`2" are caught by the StartsWith checks below.
                if (propType.IsPrimitive || propType.Name == "String" || propType.Name == "DateTime" || propType.Name == "Guid" || propType.Name == "Decimal")
                {
                    doc.Update(fieldName, new LiteDB.BsonValue(propValue));
                }
                else if (propType.Name.StartsWith("IEnumerable") || propType.Name.StartsWith("List"))
                {
                    doc.Update(fieldName, propValue.ToBsonEnumerable());
                }
                else if (propType.Name.StartsWith("Dictionary"))
                {
                    doc.Update(fieldName, propValue.ToBsonDictionary());
                }
                else if (propType.IsArray)
                {
                    // Byte arrays stay binary; other arrays become BSON arrays item by item.
                    if (propType.Name == "Byte[]")
                    {
                        doc.Update(fieldName, new LiteDB.BsonValue(propValue));
                    }
                    else
                    {
                        doc.Update(fieldName, propValue.ToBsonEnumerable());
                    }
                }
                else if (propType.IsEnum)
                {
                    // Enums are stored by member name, not by number.
                    doc.Update(fieldName, new LiteDB.BsonValue(propValue.ToString()));
                }
                else
                {
                    // Other objects are not mapped whole: each of their properties recurses with
                    // the prefix, so new { Info = new { Name = "x" } } sets only Info.Name and
                    // keeps Info's other fields.
                    UpdateDocValue(fieldName + ".", doc, propValue);
                }
            }
        }

        private static LiteDB.BsonValue ToBsonEnumerable(this object list)
        {
            // Each item goes through ToBsonValue, so nested lists and dictionaries convert
            // recursively.
            var elements = ((IEnumerable)list).Cast<object>()
                .Select(item => item.ToBsonValue());
            return new LiteDB.BsonArray(elements);
        }

        private static LiteDB.BsonValue ToBsonDictionary(this object dict)
        {
            var generalDict = (IDictionary)dict;
            // Keys become their ToString text; two keys with the same text make ToDictionary throw
            // ArgumentException.
            var elements = ((IEnumerable)generalDict.Keys).Cast<object>()
                .ToDictionary(
                    key => key.ToString(),
                    key => generalDict[key].ToBsonValue());
            return new LiteDB.BsonDocument(elements);
        }

        /// <summary>
        /// Converts one value inside an array or dictionary, checking its runtime type in the same
        /// order as UpdateDocValue. Unlike UpdateDocValue, a class instance here is mapped whole by
        /// the global BsonMapper rather than merged field by field.
        /// </summary>
        private static LiteDB.BsonValue ToBsonValue(this object value)
        {
            if (value == null)
            {
                return new LiteDB.BsonValue();
            }

            var t = value.GetType();
            if (t.IsPrimitive || t.Name == "String" || t.Name == "DateTime" || t.Name == "Guid" || t.Name == "Decimal")
            {
                return new LiteDB.BsonValue(value);
            }
            else if (t.Name.StartsWith("IEnumerable") || t.Name.StartsWith("List"))
            {
                return value.ToBsonEnumerable();
            }
            else if (t.Name.StartsWith("Dictionary"))
            {
                return value.ToBsonDictionary();
            }
            else if (t.IsArray)
            {
                if (t.Name == "Byte[]")
                {
                    return new LiteDB.BsonValue(value);
                }
                return value.ToBsonEnumerable();
            }
            else if (t.IsEnum)
            {
                return new LiteDB.BsonValue(value.ToString());
            }
            else if (value.GetType().GetTypeInfo().IsClass)
            {
                return LiteDB.BsonMapper.Global.ToDocument(value.GetType(), value);
            }

            // Remaining value types that are not listed above, such as TimeSpan, are stored as
            // their ToString text.
            return new LiteDB.BsonValue(value.ToString());
        }
    }
}
