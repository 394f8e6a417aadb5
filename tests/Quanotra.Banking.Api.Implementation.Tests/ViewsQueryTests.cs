/*
 * Seeds 25 payment documents into a LiteDB views store on a temporary folder, then parses Views
 * queries from JSON with QueryFactory and runs them with CompileAndRun. The tests cover combined
 * filters with sorting and paging, OR filters with the no-content marker, paged counts, and
 * malformed queries that must raise ArgumentException.
 */
using System.Linq;
using LiteDB;
using Quanotra.Banking.Api.Implementation.Proxy;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Implementation;
using Xunit;
using ILiteDatabase = Quanotra.Banking.Storage.Database.ILiteDatabase;

namespace Quanotra.Banking.Api.Implementation.Tests
{
    /// <summary>
    /// Views queries as the query factory reads them from JSON, run against a views store.
    /// </summary>
    public sealed class ViewsQueryTests : IDisposable
    {
        private readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        private readonly ILiteDatabase Db;

        public ViewsQueryTests()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            var config = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: DataPath);
            Db = InterfaceProvider.Provide<IStorageFactory>().CreateLiteDb(config, "Views", null);
            Db.Load(false);
            var payments = Db.Db.GetCollection("Payments");
            for (var i = 1; i <= 25; i++)
            {
                // Amount equals the index, and every fifth record has an empty Reference, so P5,
                // P10, P15, P20 and P25 are the empty ones.
                payments.Insert(new BsonDocument { ["Name"] = "P" + i, ["Amount"] = (double)i, ["Reference"] = i % 5 == 0 ? "" : "R" + i });
            }
        }

        public void Dispose()
        {
            // The database is disposed before its temporary folder is removed recursively.
            Db.Dispose();
            Directory.Delete(DataPath, true);
        }

        private static ViewsQuery Read(string fields)
            => (ViewsQuery)new QueryFactory().CreateFromJson("{\"Type\":\"Views\",\"QueryId\":\"" + Guid.NewGuid() + "\",\"Issuer\":\"Acme\",\"Table\":\"Payments\"," + fields + "}");

        /// <summary>
        /// Returns the Name of each result document in the order the query yields them.
        /// </summary>
        private List<string> Names(string fields)
            => Read(fields).CompileAndRun(Db).Cast<BsonDocument>().Select(doc => doc["Name"].AsString).ToList();

        [Fact]
        public void FilterSortAndPageSelectTheRightRecords()
        {
            var names = Names("\"SortKey\":\"Amount\",\"SortDir\":\"Desc\",\"Page\":2,\"ItemsPerPage\":3,"
                + "\"Filtering\":{\"Aggregate\":\"And\",\"Filters\":[{\"Field\":\"Amount\",\"Value\":10,\"Predicate\":\"Greater\"},{\"Field\":\"Amount\",\"Value\":20,\"Predicate\":\"LessOrEqual\"}]}");

            // Amount over 10 and at most 20 leaves P11 to P20. Sorted descending, page 1 is P20,
            // P19, P18 and page 2 (pages count from 1) is P17, P16, P15.
            Assert.Equal(new[] { "P17", "P16", "P15" }, names);
        }

        [Fact]
        public void OrFiltersAndTheNoContentMarkerMatchEmptyValues()
        {
            var names = Names("\"Filtering\":{\"Aggregate\":\"Or\",\"Filters\":[{\"Field\":\"Reference\",\"Value\":\"<NO-CONTENT>\",\"Predicate\":\"Equal\"},{\"Field\":\"Name\",\"Value\":\"P1\",\"Predicate\":\"Equal\"}]}");

            // The marker matches the five empty References and the OR adds P1. Names are sorted by
            // number because the query's own order is not part of the check.
            Assert.Equal(new[] { "P1", "P5", "P10", "P15", "P20", "P25" }, names.OrderBy(name => int.Parse(name.Substring(1))));
        }

        [Theory]
        [InlineData(3, 5)]
        [InlineData(4, 0)]
        public void PagedCountIsWhatRemainsOnThatPage(int page, int expected)
        {
            var result = Read($"\"Count\":true,\"Page\":{page},\"ItemsPerPage\":10").CompileAndRun(Db).Single();

            // With 10 per page over 25 records, page 3 holds records 21 to 25, so the count is 5;
            // page 4 lies past the end, so the count is 0.
            Assert.Equal(expected, result);
        }

        [Theory]
        [InlineData("\"Page\":1")]
        [InlineData("\"SortKey\":\"Amount\"")]
        [InlineData("\"Changes\":true,\"Count\":true")]
        [InlineData("\"Table\":\" \"")]
        public void MalformedQueriesAreRefused(string fields)
        {
            // The cases are Page without ItemsPerPage, SortKey without SortDir, Changes together
            // with Count, and a blank Table. The lambda covers both parsing and compiling, so
            // either step may throw.
            Assert.Throws<ArgumentException>(() => Read(fields).CompileAndRun(Db));
        }
    }
}
