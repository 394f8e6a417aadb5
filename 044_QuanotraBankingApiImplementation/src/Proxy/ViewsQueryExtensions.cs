/*
 * Validates a ViewsQuery and runs it against the LiteDB views database, returning either records
 * or a single count. CompileAndRun checks the parameters first. Run then picks a mode. Change mode
 * returns, at most, every record of the table as the initial set. Static mode uses a plain
 * collection count or FindAll, or builds a LiteDB query. A built query applies a filter expression
 * assembled recursively from the cleaned filter list, then an optional sort, then a skip and limit
 * derived from page and page size. Enumerate hands the caller a uniform sequence whatever the
 * result type.
 */
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Storage.Database;
using LiteDB;
using ILiteDatabase = Quanotra.Banking.Storage.Database.ILiteDatabase;
using Query = LiteDB.Query;
using System.Collections.Generic;
using System.Linq;
using System;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
  internal static class ViewsQueryExtensions
  {
    #region Compilation and run

    /// <summary>
    /// All checks run before any database access, so an invalid combination throws
    /// ArgumentException without touching the collection. The returned sequence is null when change
    /// mode is asked for without initial records.
    /// </summary>
    internal static IEnumerable<object> CompileAndRun(this ViewsQuery query, ILiteDatabase db)
    {
      query.CheckTable();
      query.CheckChangesRestrictions();
      query.CheckPagination();
      query.CheckSorting();

      return Enumerate(query.Run(db));
    }
    static object Run(this ViewsQuery query, ILiteDatabase db)
      => query.Changes.ToValue() ? query.RunAsChanges(db) : query.RunAsStatic(db);

    static object RunAsChanges(this ViewsQuery query, ILiteDatabase db)
      => query.IncludeInitials.ToValue() ? db.Db.GetCollection(query.Table).FindAll() : null;

    /// <summary>
    /// Shortcuts avoid building a query. A count with no page and no filter uses the collection
    /// count directly, since a sort does not change it. A listing with no page, filter or sort
    /// returns FindAll. Every other case goes through Compile.
    /// </summary>
    static object RunAsStatic(this ViewsQuery query, ILiteDatabase db) =>
        query.Count.ToValue() ? (!query.Page.HasValue && query.Filtering == null ? db.Db.GetCollection(query.Table).Count() : query.ComputeComplexCount(db))
      : (!query.Page.HasValue && query.Filtering == null && !query.SortDir.HasValue) ? db.Db.GetCollection(query.Table).FindAll() 
      : query.RunAsComplex(db);

    static int ComputeComplexCount(this ViewsQuery query, ILiteDatabase db)
    {
      var compiled = query.Compile(db);
      var entriesToSkip = query.ComputeEntriesToSkip();

      // With pagination the count is the number of records on the requested page, not the total.
      // Example: Page 3 with ItemsPerPage 10 skips 20; 25 matches give min(5, 10) = 5, and 15
      // matches give max(0, -5) = 0.
      return entriesToSkip.HasValue
        ? Math.Max(0, Math.Min(compiled.Count() - entriesToSkip.Value, query.ItemsPerPage.Value))
        : compiled.Count();
    }

    static IEnumerable<BsonDocument> RunAsComplex(this ViewsQuery query, ILiteDatabase db)
    {
      var compiled = query.Compile(db);
      var entriesToSkip = query.ComputeEntriesToSkip();

      // ItemsPerPage has a value whenever Page does, as CheckPagination enforces, so reading
      // .Value does not throw here.
      return entriesToSkip.HasValue
        ? compiled.Skip(entriesToSkip.Value).Limit(query.ItemsPerPage.Value).ToEnumerable()
        : compiled.ToEnumerable();
    }

    /// <summary>
    /// Nullable arithmetic yields null when Page is null, which means no paging. Page 1 gives 0,
    /// and Page 4 with 25 items per page gives 75.
    /// </summary>
    static int? ComputeEntriesToSkip(this ViewsQuery query)
    => (query.Page - 1) * query.ItemsPerPage;

    #endregion

    #region Compile

    static ILiteQueryable<BsonDocument> Compile(this ViewsQuery query, ILiteDatabase db)
    {
      var filtering = query.Filtering.Compile();
      var compiled = db.Db.GetCollection(query.Table).Query();

      // The filter selects the records and the sort key orders them; with neither, all records
      // match in their stored order.
      compiled = filtering != null ? compiled.Where(filtering) : compiled;
      // SortKey is set whenever SortDir is, as CheckSorting enforces.
      return query.SortDir.HasValue ? compiled.OrderBy(query.SortKey, query.SortDir.Value.Compile()) : compiled;
    }

    /// <summary>
    /// Maps the direction to LiteDB's numeric order argument: 1 for ascending and -1 for
    /// descending. Any other enum value throws.
    /// </summary>
    static int Compile(this SortDir sortDir)
    {
      switch (sortDir)
      {
        case SortDir.Asc: return 1;
        case SortDir.Desc: return -1;
        default: throw new ArgumentException("SortDir value is not supported: " + sortDir, "SortDir");
      }
    }

    static BsonExpression Compile(this QueryFiltering filtering)
    {
      if (filtering == null || filtering.Filters == null)
      {
        return null;
      }

      // If cleaning drops every filter, the list is empty and the compiled expression is null, so
      // Compile applies no Where.
      filtering = filtering.CleanFilters();

      return filtering.Filters.Compile(filtering.Aggregate);
    }

    static QueryFiltering CleanFilters(this QueryFiltering filtering)
    => new QueryFiltering(filtering.Aggregate,
        filtering.Filters?.Where(pair => !string.IsNullOrWhiteSpace(pair.Field) && pair.Value != null && !string.IsNullOrEmpty(pair.Value.ToString())).ToList());

    /// <summary>
    /// Builds a right-nested expression: filters A, B, C with Or yield Or(A, Or(B, C)). A null or
    /// unrecognised aggregate combines with And. Each level passes the same aggregate on, so one
    /// filtering mixes only one kind of combination.
    /// </summary>
    static BsonExpression Compile(this IEnumerable<Filter> filters, FilterAggregate? aggregate)
      => filters.Count() == 0 ? null : filters.Count() == 1 ? filters.First().Compile(): aggregate switch {
        FilterAggregate.And => Query.And(filters.First().Compile(), filters.Skip(1).Compile(aggregate)),
        FilterAggregate.Or => Query.Or(filters.First().Compile(), filters.Skip(1).Compile(aggregate)),
                          _ => Query.And(filters.First().Compile(), filters.Skip(1).Compile(aggregate))
      };
                                                                        
    /// <summary>
    /// Unrecognised predicates fall back to Contains using the raw value, without the empty-content
    /// marker conversion.
    /// </summary>
    static BsonExpression Compile(this Filter filter)
     => filter.Predicate switch
     {
       FilterPredicate.Contains => Query.Contains(filter.Field, (string)filter.Value.CompileAsValue()),
       FilterPredicate.Equal => Query.EQ(filter.Field, filter.Value.CompileAsValue()),
       FilterPredicate.Different => Query.Not(filter.Field, filter.Value.CompileAsValue()),
       FilterPredicate.Greater => Query.GT(filter.Field, filter.Value.CompileAsValue()),
       FilterPredicate.GreaterOrEqual => Query.GTE(filter.Field, filter.Value.CompileAsValue()),
       FilterPredicate.Less => Query.LT(filter.Field, filter.Value.CompileAsValue()),
       FilterPredicate.LessOrEqual => Query.LTE(filter.Field, filter.Value.CompileAsValue()),
       FilterPredicate.Between => Query.Between(filter.Field, filter.Value.CompileAsValue(), filter.Value2.CompileAsValue()),
       _ => Query.Contains(filter.Field, (string)filter.Value.ToBsonValue())
     };

    /// <summary>
    /// Because CleanFilters drops filters with empty values, this marker string is how a caller
    /// compares a field against an empty string.
    /// </summary>
    static BsonValue CompileAsValue(this object obj)
     => obj is string str && str == "<NO-CONTENT>" ? "".ToBsonValue() : obj.ToBsonValue();

    static BsonValue ToBsonValue(this object obj)
    {
      if (obj == null) return new BsonValue("");

      try
      {
        var type = obj.GetType().FullName.ToLower();
        // The type is matched by substring of its lower-cased full name, and every matching
        // numeric type becomes a BSON double parsed from its text. A parse failure is swallowed,
        // and the value falls through to its string form.
        if (type.Contains("double") || type.Contains("float") || type.Contains("decimal") || type.Contains("int") || type.Contains("long")) return new BsonValue(double.Parse(obj.ToString()));
        if (type.Contains("bool")) return new BsonValue(bool.Parse(obj.ToString()));
      }
      catch (Exception) { }

      return new BsonValue(obj.ToString());
    }

    #endregion

    #region Query parameters check

    static void CheckTable(this ViewsQuery query)
    {
      if (string.IsNullOrWhiteSpace(query.Table)) throw new ArgumentException("Table should not be null in views query", "Table");
    }

    static void CheckPagination(this ViewsQuery query)
    {
      // The XOR throws exactly when one of the two is set and the other is not.
      if (query.Page.HasValue ^ query.ItemsPerPage.HasValue) throw new ArgumentException("Page and ItemsPerPage should either both or none of them exist", "Page, ItemsPerPage");
    }

    static void CheckSorting(this ViewsQuery query)
    {
      // A blank SortKey counts as absent, so whitespace with a SortDir is rejected.
      if (!string.IsNullOrWhiteSpace(query.SortKey) ^ query.SortDir.HasValue) throw new ArgumentException("SortKey and SortDir should either both or none of them exist", "SortKey, SortDir");
    }

    static void CheckChangesRestrictions(this ViewsQuery query)
    {
      if (query.Changes.ToValue())
      {
        // HasValue is tested rather than the value, so even an explicit Count of false is rejected
        // in change mode.
        if (query.Count.HasValue) throw new ArgumentException("Query engine does not support complex Changes queries. Count should be null", "Count");
        if (query.Page.HasValue) throw new ArgumentException("Query engine does not support complex Changes queries. Page should be null", "Page");
        if (query.ItemsPerPage.HasValue) throw new ArgumentException("Query engine does not support complex Changes queries. ItemsPerPage should be null", "ItemsPerPage");
        if (!string.IsNullOrWhiteSpace(query.SortKey)) throw new ArgumentException("Query engine does not support complex Changes queries. SortKey should be null", "SortKey");
        if (query.SortDir.HasValue) throw new ArgumentException("Query engine does not support complex Changes queries. SortDir should be null", "SortDir");
        if (query.Filtering != null) throw new ArgumentException("Query engine does not support complex Changes queries. Filtering should be null", "Filtering");
      }
    }

    /// <summary>
    /// Only a LiteDB result of documents is passed through as records; any other non-null result,
    /// such as a count, is wrapped as a single item.
    /// </summary>
    static IEnumerable<object> Enumerate(this object results)
      => results == null ? null : (results is IEnumerable<BsonDocument> records ? records : new List<object>() { results });

    #endregion
  }
}
