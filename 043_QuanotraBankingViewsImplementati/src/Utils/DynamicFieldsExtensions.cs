/*
 * Turns dynamic field definitions into LiteDB BSON documents, normalizing each value to its
 * declared value type and keeping a lowercased copy in Value_lower for indexed lookups. Integrate
 * also makes sure the collection has an index on Value_lower for every field marked Indexed.
 * MergeHeaders builds header documents that describe fields by path, and AreEqualTo compares two
 * header lists by those paths in order.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.Exceptions;

using LiteDB;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Banking.Views.Implementation.Utils
{
  internal static class DynamicFieldsExtensions
  {

    /// <summary>
    /// Returns one BSON document per field key, or an empty dictionary when fields is null. For
    /// example, with dictFieldName "Fields" and an indexed key "iban", the index path is
    /// "Fields.iban.Value_lower".
    /// </summary>
    public static Dictionary<string, BsonValue> Integrate(this Dictionary<string, IDynamicField> fields,
                                                          ILiteCollection<BsonDocument> col,
                                                          string dictFieldName,
                                                          IEnumerable<string> defaultIndexes)
    {
      Dictionary<string, BsonValue> result = new Dictionary<string, BsonValue>();

      if (fields != null)
      {
        // Only indexed fields get a path here, so only their lookups below succeed.
        var desiredIndexes = fields.Where(field => field.Value.Indexed)
                                  .ToDictionary(field => field.Key, field => dictFieldName + "." + field.Key + ".Value_lower");

        foreach (var field in fields)
        {
          result[field.Key] = BsonMapper.Global.ToDocument(new
          {
            field.Value.Labels,
            field.Value.FieldType,
            field.Value.ValueType,
            Value = IntegrateAsValue(field.Value.Value, field.Value.ValueType),
            Value_lower = IntegrateAsLowerValue(field.Value.Value, field.Value.ValueType),
            Options = field.Value.Options?.Select(option => option.WithValue(IntegrateAsValue(option.Value, field.Value.ValueType))),
            field.Value.Position,
            field.Value.Verbosity,
            field.Value.Indexed
          });

          if (field.Value.Indexed)
          {
            try
            {
              col.EnsureIndex(desiredIndexes[field.Key]);
            }
            catch (Exception)
            {
              // If creating the index fails, every index that is neither a default nor a desired
              // path is dropped, and creation is tried once more.
              var obsoleteIndexes = col.GetIndexes()
                                       .Where(index => !defaultIndexes.Contains(index.Value) && !desiredIndexes.ContainsValue(index.Value))
                                       .ToList();

              foreach (var indexToDrop in obsoleteIndexes)
              {
                // The primary key index is never dropped, even when it is not listed in
                // defaultIndexes.
                if (indexToDrop.Value != "_id")
                {
                  col.DropIndex(indexToDrop.Key);
                }
              }

              try
              {
                col.EnsureIndex(desiredIndexes[field.Key]);
              }
              catch (Exception e2)
              {
                // A second failure is wrapped with the target path, the collection name and the
                // indexes still present, to make the conflict visible.
                throw new DatabaseException($"Could not ensure index {desiredIndexes[field.Key]} in table {col.Name}." +
                                            $" Current indexes are {string.Join(", ", col.GetIndexes().Select(index => index.Value))}",
                                            e2);
              }
            }
          }
        }
      }

      return result;

    }

    public static IEnumerable<BsonDocument> MergeHeaders(this IEnumerable<BsonDocument> headers,
                                                         IEnumerable<Dictionary<string, BsonDocument>> fields,
                                                         string fieldsName)
    {
      // With nothing to merge, the original sequence is returned as is, not a new list.
      if (fields == null || !fields.Any())
      {
        return headers;
      }

      // When headers already has entries, only the last fields dictionary is converted; otherwise
      // every dictionary is. Each header's Field is the key prefixed with fieldsName, e.g.
      // "Fields.iban".
      var _headers = (headers.Any() ? new List<Dictionary<string, BsonDocument>>() { fields.Last() } : fields)
                      .SelectMany(_fields => _fields.Select(field => BsonMapper.Global.ToDocument(new
                      {
                        Field = fieldsName + "." + field.Key,
                        Labels = field.Value.Field("Labels"),
                        FieldType = field.Value.Field("FieldType"),
                        ValueType = field.Value.Field("ValueType"),
                        Options = field.Value.Field("Options"),
                        Position = field.Value.Field("Position"),
                        Verbosity = field.Value.Field("Verbosity"),
                        Indexed = field.Value.Field("Indexed")
                      }))

                      );

      // Existing headers come first in the concatenation, so GroupBy keeps them over new headers
      // with the same Field; the result is then sorted by Position.
      return headers.Concat(_headers)
                    .GroupBy(header => header.Field("Field").AsString)
                    .Select(group => group.First())
                    .OrderBy(header => header.Field("Position").AsInt32).ToList();

    }

    /// <summary>
    /// Only the Field paths are compared, position by position, so equal paths in a different order
    /// count as unequal, and labels or types are ignored.
    /// </summary>
    public static bool AreEqualTo(this IEnumerable<BsonDocument> source,
                                  IEnumerable<BsonDocument> headers)
    {
      if (source.Count() != headers.Count())
      {
        return false;
      }

      var _source = source.ToArray();
      var _headers = headers.ToArray();

      for (int i = 0; i < _source.Length; i++)
      {
        if (_source[i].Field("Field") != _headers[i].Field("Field"))
        {
          return false;
        }
      }

      return true;


    }

    /// <summary>
    /// A null value stays null for every type.
    /// </summary>
    private static object IntegrateAsValue(this object value, DynamicValueType type)
    {
      if (value == null)
      {
        return null;
      }

      switch (type)
      {
        case DynamicValueType.String:
          return value == null ? null : value.ToString();
        case DynamicValueType.Boolean:
          // A value whose runtime type name contains "bool" is cast directly; anything else is
          // parsed from its text, e.g. "True" gives true.
          return value.GetType().Name.ToLowerInvariant().Contains("bool") ? (bool?)value : bool.Parse(value.ToString());
        case DynamicValueType.Date:
          if (value.GetType().Name.ToLowerInvariant().Contains("datetime"))
          {
            var _value = (DateTime?)value;
            return _value == null ? null : _value.Value.Print();
          }
          else
          {
            try
            {
              // Parsing tries the current culture first and then falls back to the invariant
              // culture; if both fail, the second exception propagates.
              return DateTime.Parse(value.ToString()).Print();
            }
            catch (Exception)
            {
              return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture).Print();
            }
          }

        case DynamicValueType.Number:
          if (value.GetType().Name.ToLowerInvariant().Contains("double"))
          {
            return (double?)value;
          }
          else
          {
            try
            {
              // Text such as "1.5" is parsed with NumberStyles.Float under the current culture
              // first, and with the invariant culture only if that throws.
              return double.Parse(value.ToString(), NumberStyles.Float);
            }
            catch (Exception)
            {
              return double.Parse(value.ToString(), CultureInfo.InvariantCulture);
            }
          }

        case DynamicValueType.Object:
          return value;
        default:
          // A value type with no case here is rejected instead of being stored unconverted.
          throw new ArgumentException(type.ToString(), "DynamicValueType");
      }
    }

    /// <summary>
    /// Only strings are lowercased (e.g. "ABC" gives "abc"), using the current culture. For any
    /// other type, Value_lower holds the same converted value as Value.
    /// </summary>
    private static object IntegrateAsLowerValue(this object value, DynamicValueType type)
    {
      if (type == DynamicValueType.String)
      {
        if (value == null)
        {
          return null;
        }

        return value.ToString().ToLower();
      }

      return value.IntegrateAsValue(type);
    }

  }
}
