/*
 * Tests Domain helpers on an in-memory SQLite database that a single connection keeps alive,
 * seeded with five room-structure rows named A to E. ToPageAsync is checked for ordering and for
 * clamping the page index, UpdateFromAsync for copying values onto the stored row,
 * OrderByNumberSegments for comparing numbers by value, and JsonTextSerializer for reading numbers
 * sent as strings and writing local dates.
 */
using Domain;
using Domain.Models;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Domain.Tests
{
    public class DomainRulesTests : IDisposable
    {
        /// <summary>
        /// An in-memory SQLite database exists only while its connection is open, so the connection
        /// is opened in the constructor and held until Dispose; each test instance therefore starts
        /// from a new database.
        /// </summary>
        private readonly SqliteConnection connection = new("Data Source=:memory:");
        private readonly SqlDbContext db;

        public DomainRulesTests()
        {
            this.connection.Open();
            this.db = new SqlDbContext(new DbContextOptionsBuilder<SqlDbContext>().UseSqlite(this.connection).Options);
            this.db.Database.EnsureCreated();
            foreach (var name in new[] { "A", "B", "C", "D", "E" })
            {
                // Only A is not a room; B to E are rooms.
                this.db.RoomStruct!.Add(new RoomStruct { Id = "id" + name, Name = name, FullName = name, IsRoom = name != "A" });
            }
            this.db.SaveChanges();
        }

        [Fact]
        public async Task ToPageAsync_OrdersAndClampsPageIndexToLastPage()
        {
            // Five rows at a page size of 2 make pages 0 to 2; index 9 is clamped to 2, the last
            // page, which in descending name order holds only the fifth row, A.
            var page = await this.db.RoomStruct!.ToPageAsync("Name desc", 9, 2);
            Assert.Equal(2, page.PageIndex);
            Assert.Equal(5, page.TotalCount);
            Assert.Equal(new[] { "A" }, page.DataArray.Select(item => item.Name));

            // A negative page index is clamped to 0, so the first two names in ascending order
            // come back.
            var first = await this.db.RoomStruct!.ToPageAsync("Name", -1, 2, item => item.Id);
            Assert.Equal(0, first.PageIndex);
            Assert.Equal(new[] { "A", "B" }, first.DataArray.Select(item => item.Name));

            // A page size of 0 is rejected rather than treated as an empty page.
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => this.db.RoomStruct!.ToPageAsync("Name", 0, 0));
        }

        [Fact]
        public async Task UpdateFromAsync_CopiesValuesOntoTheStoredEntity()
        {
            // The entity passed in is a new, untracked object carrying only an id and names; the
            // stored row changes in the database only after SaveChangesAsync, which the
            // AsNoTracking read confirms.
            var updated = await this.db.RoomStruct!.UpdateFromAsync(new RoomStruct { Id = "idB", Name = "B2", FullName = "B2" });
            await this.db.SaveChangesAsync();
            Assert.Equal("B2", updated!.Name);
            Assert.Equal("B2", this.db.RoomStruct!.AsNoTracking().Single(item => item.Id == "idB").Name);
        }

        [Fact]
        public void OrderByNumberSegments_ComparesNumbersByValue()
        {
            // Names with two numeric segments come before names with three, and within the same
            // count the numbers compare by value, so 2栋 precedes 10栋 and 1栋9单元101 precedes
            // 1栋9单元102.
            var names = new[] { "10栋1单元", "2栋3单元", "2栋1单元", "1栋9单元", "1栋9单元102", "1栋9单元101" };
            Assert.Equal(new[] { "1栋9单元", "2栋1单元", "2栋3单元", "10栋1单元", "1栋9单元101", "1栋9单元102" }, names.OrderByNumberSegments(item => item).ToArray());
        }

        [Fact]
        public void JsonTextSerializer_ReadsNumbersSentAsStringsAndWritesLocalDates()
        {
            // pageIndex arrives as the string "3", TotalCount in a different case from the
            // camelCase names used elsewhere, and the array mixes "1" with 2; each of these reads
            // into the int properties.
            var page = JsonTextSerializer.Deserialize<Core.Page<int>>("{\"pageIndex\":\"3\",\"TotalCount\":7,\"dataArray\":[\"1\",2]}");
            Assert.Equal(3, page.PageIndex);
            Assert.Equal(7, page.TotalCount);
            Assert.Equal(new[] { 1, 2 }, page.DataArray);

            // A local DateTime is written as yyyy-MM-dd HH:mm:ss with no offset, property names
            // are camelCase, and Chinese text is written without escaping.
            var json = JsonTextSerializer.Serialize(new RoomStruct { Name = "楼", CreateTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local) });
            Assert.Contains("\"createTime\":\"2024-05-06 07:08:09\"", json);
            Assert.Contains("\"name\":\"楼\"", json);
            // Reading that text back gives the same wall-clock time.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), JsonTextSerializer.Deserialize<RoomStruct>("{\"createTime\":\"2024-05-06 07:08:09\"}").CreateTime);
        }

        public void Dispose()
        {
            // The context is disposed before the connection that holds the in-memory database.
            this.db.Dispose();
            this.connection.Dispose();
        }
    }
}
