/*
 * Checks the query helpers that filter, search, sort and pad IQueryable sources. Three in-memory
 * rows with nested, nullable and numeric members drive WhereDynamic, LikeQueryable,
 * OrderByQueryable and ToListAndAddEmpty. A last test runs the string filters through the
 * management database's entity set. Each assertion compares the IDs of the surviving rows in
 * order, so the helpers must keep the source order whenever they don't sort.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ELLARIO.Domain.Entities;
using Xunit;

namespace ELLARIO.Tests
{
    public class LinqExtensionsTests
    {
        public class Inner
        {
            public string Name { get; set; }
        }

        public class Row
        {
            public int Id { get; set; }
            public short S { get; set; }
            public long L { get; set; }
            public string Name { get; set; }
            public DateTime Date { get; set; }
            public int? N { get; set; }
            public DateTime? D { get; set; }
            public Inner Sub { get; set; }
        }

        /// <summary>
        /// Row 3 has null N and D, so nullable comparisons have to leave it out. Its nested name
        /// equals row 1's name, which the nested searches below rely on.
        /// </summary>
        private static readonly List<Row> Rows = new List<Row>
        {
            new Row { Id = 1, S = 1, L = 1, Name = "bob", Date = new DateTime(2026, 1, 1, 10, 0, 0), N = 1, D = new DateTime(2026, 1, 1, 10, 0, 0), Sub = new Inner { Name = "x1" } },
            new Row { Id = 2, S = 2, L = 2, Name = "robert", Date = new DateTime(2026, 1, 2, 10, 0, 0), N = 2, D = new DateTime(2026, 1, 2, 10, 0, 0), Sub = new Inner { Name = "y2" } },
            new Row { Id = 3, S = 3, L = 3, Name = "alice", Date = new DateTime(2026, 1, 3, 10, 0, 0), N = null, D = null, Sub = new Inner { Name = "bob" } },
        };

        /// <summary>
        /// Takes alternating key and value strings, so an odd count reads past the end of the
        /// array. The collection is built fresh for each call.
        /// </summary>
        private static int[] Where(params string[] pairs)
        {
            var values = new NameValueCollection();
            for (int i = 0; i < pairs.Length; i += 2)
                values.Add(pairs[i], pairs[i + 1]);
            return Rows.AsQueryable().WhereDynamic(values).Select(r => r.Id).ToArray();
        }

        [Fact]
        public void WhereDynamicBuildsEachKeyForm()
        {
            // With no keys there is no condition, so every row passes.
            Assert.Equal(new[] { 1, 2, 3 }, Where());
            Assert.Equal(new[] { 2 }, Where("Id", "2"));
            Assert.Equal(new[] { 2, 3 }, Where("Id>", "1"));
            Assert.Equal(new[] { 2, 3 }, Where("Id>=", "2"));
            Assert.Equal(new[] { 1, 2 }, Where("Id<", "3"));
            Assert.Equal(new[] { 1, 2 }, Where("Id<=", "2"));
            // A date bound reaches past the time of day on the named day. Row 2, at ten o'clock,
            // passes <= its own day, and row 1 even passes < its own day.
            Assert.Equal(new[] { 1, 2 }, Where("Date<=", "2026/01/02"));
            Assert.Equal(new[] { 1 }, Where("Date<", "2026/01/01"));
            // The percent signs place the wildcards. With both ends it matches anywhere, a
            // trailing one matches a prefix, a leading one a suffix, and with none it asks for
            // equality, so "%ob" keeps only row 1.
            Assert.Equal(new[] { 1, 2 }, Where("Name", "%ob%"));
            Assert.Equal(new[] { 2 }, Where("Name", "ro%"));
            Assert.Equal(new[] { 1 }, Where("Name", "%ob"));
            Assert.Equal(new[] { 3 }, Where("Name", "alice"));
            // A comparison suffix on a string key compares strings, so every name sorts after the
            // single letter.
            Assert.Equal(new[] { 1, 2, 3 }, Where("Name>", "a"));
            // A comma list becomes a membership test. The entry that is not a number is skipped
            // instead of failing, and short and long members accept the same form.
            Assert.Equal(new[] { 1, 3 }, Where("Id", "1,3,x"));
            Assert.Equal(new[] { 1, 3 }, Where("S", "1,3"));
            Assert.Equal(new[] { 2, 3 }, Where("L", "2,3"));
            // Nullable members compare on their value, and the row holding nulls matches no bound.
            Assert.Equal(new[] { 2 }, Where("N>", "1"));
            Assert.Equal(new[] { 2 }, Where("N", "2"));
            Assert.Equal(new[] { 1, 2 }, Where("D<=", "2026/01/02"));
            // Conditions join with AND, and a key that names no member adds nothing.
            Assert.Equal(new[] { 2 }, Where("Id>", "1", "Name", "%ob%", "Unknown", "1"));
        }

        [Fact]
        public void LikeOrderAndAddEmpty()
        {
            var rows = Rows.AsQueryable();
            // Selectors join with OR: row 1 matches on its own name and row 3 on its nested name.
            Assert.Equal(new[] { 1, 3 }, rows.LikeQueryable("%bob%", x => x.Name, x => x.Sub.Name).Select(r => r.Id));
            Assert.Equal(new[] { 2 }, rows.LikeQueryable("%2", x => x.Sub.Name).Select(r => r.Id));
            // A pattern aimed at an int member, or at a member name that does not exist, leaves
            // the rows unfiltered.
            Assert.Equal(new[] { 1, 2, 3 }, rows.LikeQueryable("1", x => x.Id).Select(r => r.Id));
            Assert.Equal(new[] { 1, 3 }, rows.LikeQueryable("bob", "Name", "Sub.Name").Select(r => r.Id));
            Assert.Equal(new[] { 1, 2, 3 }, rows.LikeQueryable("bob", "Missing").Select(r => r.Id));
            // The member name is read under the member the selector picks, so only row 2, whose
            // nested name starts with y, matches.
            Assert.Equal(new[] { 2 }, rows.LikeQueryable("y%", "Name", x => x.Sub).Select(r => r.Id));

            // Mode 0 keeps the source order, 1 sorts ascending and 2 descending. An unknown member
            // also keeps the order, and the list overload gives the same result as the queryable
            // one.
            Assert.Equal(new[] { 1, 2, 3 }, rows.OrderByQueryable("Name", 0).Select(r => r.Id));
            Assert.Equal(new[] { 3, 1, 2 }, rows.OrderByQueryable("Name", 1).Select(r => r.Id));
            Assert.Equal(new[] { 2, 1, 3 }, rows.OrderByQueryable("Sub.Name", 2).Select(r => r.Id));
            Assert.Equal(new[] { 1, 2, 3 }, rows.OrderByQueryable("Missing", 1).Select(r => r.Id));
            Assert.Equal(new[] { 3, 1, 2 }, Rows.OrderByQueryable("Name", 1).Select(r => r.Id));
            Assert.Equal(new[] { 3, 2, 1 }, Rows.OrderByQueryable("Id", 2).Select(r => r.Id));

            // One default row is appended after the matches, so a single match gives two items and
            // the added item has ID 0.
            var padded = rows.Where(r => r.Id == 1).ToListAndAddEmpty();
            Assert.Equal((2, 0), (padded.Count, padded[1].Id));
            Assert.Equal(4, Rows.ToListAndAddEmpty().Count);
        }

        [Fact]
        public void StringFiltersRunOnTheManagementDatabase()
        {
            Support.Reset();
            foreach (var name in new[] { "inspector", "spectator", "operator" })
                Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_User (UserName, Password, IsValid, IsAdmin, CreateTime) VALUES (@0, 'x', 1, 0, NOW())", name);
            var users = new Uts_ManageEntities().TBL_UTS_Manage_User;

            Assert.Equal(new[] { "inspector", "spectator" }, users.WhereDynamic(new NameValueCollection { { "UserName", "%spec%" } }).Select(u => u.UserName).ToArray());
            Assert.Equal(new[] { "inspector" }, users.WhereDynamic(new NameValueCollection { { "UserName", "%ector" } }).Select(u => u.UserName).ToArray());
            Assert.Equal(new[] { "inspector" }, users.LikeQueryable("insp%", "UserName").Select(u => u.UserName).ToArray());
        }
    }
}
