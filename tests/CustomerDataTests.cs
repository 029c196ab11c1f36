/*
 * Tests the generic table helper DALHelperCustom on a table created in the customer database. It
 * also tests CacheHelp's lists of customers, projects, lines, orders, internal orders, stations
 * and serial rules. Kind mixes the column types the helper must map, including a nullable int and
 * a bool column later changed to BIT. The second test shows those lists are cached: rows added
 * after a read stay hidden until the matching Clear call runs.
 */
using System;
using System.Linq;
using ELLARIO.Domain.Entities;
using ELLARIO.Services.Cache;
using ELLARIO.Services.DBUtility.Custom;
using Xunit;

namespace ELLARIO.Tests
{
    /// <summary>
    /// Row shape for TBL_Kind. Property names match the columns created in the first test.
    /// </summary>
    public class Kind
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public float Ratio { get; set; }
        public double Weight { get; set; }
        public DateTime Made { get; set; }
        public bool Active { get; set; }
        public int? Spare { get; set; }
    }

    public class CustomerDataTests
    {
        [Fact]
        public void GenericTableAccessOnTheSelectedDatabase()
        {
            Support.LoginWithCustomerDatabase();
            Support.Scalar(Support.Customer, "CREATE TABLE TBL_Kind (ID INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(20), Price DECIMAL(10,2), Ratio FLOAT, Weight DOUBLE, Made DATETIME, Active TINYINT(1), Spare INT NULL)");
            var dal = new DALHelperCustom<Kind>("TBL_Kind");
            var made = new DateTime(2026, 3, 4, 5, 6, 7);
            // An empty table makes GetList return null, not an empty list, and GetMaxId return 0.
            Assert.Null(dal.GetList());
            Assert.Equal(0, dal.GetMaxId(null, "ID"));

            Assert.True(dal.Add(new Kind { Name = "a", Price = 1.25m, Ratio = 0.5f, Weight = 2.5, Made = made, Active = true, Spare = 3 }));
            // Fields left unset are stored as defaults, and Spare stays null.
            Assert.True(dal.Add(new Kind { Name = "b", Made = made }));
            // GetModel takes a first argument (null here), a column and a value, and returns null
            // when no row matches, as for ID 9.
            var a = dal.GetModel(null, "ID", 1);
            Assert.Equal(("a", 1.25m, 0.5f, 2.5, made, true, (int?)3), (a.Name, a.Price, a.Ratio, a.Weight, a.Made, a.Active, a.Spare));
            Assert.Null(dal.GetModel(null, "ID", 9));
            Assert.Null(dal.GetModel(null, "ID", 2).Spare);
            Assert.True(dal.Exists(null, "Name", "b"));
            Assert.False(dal.Exists(null, "Name", "c"));
            Assert.Equal(2, dal.GetMaxId(null, "ID"));

            a.Name = "a2";
            Assert.True(dal.Update(a, "ID", 1));
            var b = dal.GetModel(null, "Name", "b");
            b.Weight = 9;
            Assert.True(dal.Update(b, "Name", "b"));
            // Update returns false when the where value matches no row.
            Assert.False(dal.Update(b, "Name", "zz"));
            // UpdateField takes a raw where clause and returns the number of affected rows, here
            // 1.
            Assert.Equal(1, dal.UpdateField(null, "Price", 4.5m, "ID=2"));

            Assert.Equal(new[] { "a2", "b" }, dal.GetList().Select(k => k.Name));
            Assert.Equal(4.5m, dal.GetList("ID>1").Single().Price);
            // When only ID,Name are selected, the other properties keep their defaults, so Weight
            // reads 0.
            var names = dal.GetList("ID,Name", "ID=2").Single();
            Assert.Equal(("b", 0d), (names.Name, names.Weight));
            Assert.Equal(9, dal.SqlQueryGetList("SELECT * FROM TBL_Kind WHERE Weight > 5").Single().Weight);
            // A filter matching nothing gives null again.
            Assert.Null(dal.GetList("ID>5"));

            // After Active becomes BIT(1), it must still map to bool, both in lists and in single
            // models.
            Support.Scalar(Support.Customer, "ALTER TABLE TBL_Kind MODIFY Active BIT(1)");
            Assert.Equal(new[] { true, false }, dal.GetList().Select(k => k.Active));
            Assert.True(dal.GetModel(null, "ID", 1).Active);

            Assert.True(dal.Delete(null, "ID", 1));
            // Deleting a row that is already gone returns false.
            Assert.False(dal.Delete(null, "ID", 1));
            Assert.Single(dal.GetList());
        }

        [Fact]
        public void TheUsersListsAreCachedPerDatabase()
        {
            // With select: false, every list getter returns null, including both station-list
            // overloads.
            int db = Support.LoginWithCustomerDatabase(select: false);
            Assert.Null(CacheHelp.GetUserDBCustomerList());
            Assert.Null(CacheHelp.GetUserDBProjectList());
            Assert.Null(CacheHelp.GetUserDBPLineList());
            Assert.Null(CacheHelp.GetUserDBOrderList("big"));
            Assert.Null(CacheHelp.GetUserDBOrderInternalList());
            Assert.Null(CacheHelp.GetUserDBStationList());
            Assert.Null(CacheHelp.GetUserDBStationList(System.Web.HttpContext.Current));
            Assert.Null(CacheHelp.GetUserDBSnRulesList());
            // GetUserOperation for this database still leaves the station list null.
            CacheHelp.GetUserOperation("operator", db);
            Assert.Null(CacheHelp.GetUserDBStationList());
            // Stations go in with ArtworkOrder 2 before 1, and both overloads return them as 1, 2.
            Support.Scalar(Support.Customer, @"INSERT INTO TBL_Customer VALUES (1, 'ACME');
                INSERT INTO TBL_Project VALUES (10, 'P10');
                INSERT INTO TBL_ProductionLine () VALUES ();
                INSERT INTO TBL_Orders VALUES (100, 'O-100', 10, 1, 50, 5, '2026-01-01', '2026-02-01');
                INSERT INTO TBL_OrderInternal VALUES (1000, 100, 'I-1');
                INSERT INTO TBL_StationList VALUES (2, 10, 'S2', 'Test', '', 2), (1, 10, 'S1', 'Assem', '', 1);
                INSERT INTO TBL_SnRules () VALUES ();");
            Assert.Equal("ACME", CacheHelp.GetUserDBCustomerList().Single().CustomerAbbr);
            Assert.Equal("P10", CacheHelp.GetUserDBProjectList().Single().ProjectName);
            Assert.Single(CacheHelp.GetUserDBPLineList());
            Assert.Equal("O-100", CacheHelp.GetUserDBOrderList().Single().OrderNo);
            Assert.Equal("I-1", CacheHelp.GetUserDBOrderInternalList().Single().InternalNo);
            Assert.Equal(new[] { 1, 2 }, CacheHelp.GetUserDBStationList().Select(s => s.ArtworkOrder));
            Assert.Equal(new[] { 1, 2 }, CacheHelp.GetUserDBStationList(System.Web.HttpContext.Current).Select(s => s.ArtworkOrder));
            Assert.Single(CacheHelp.GetUserDBSnRulesList());

            Support.Scalar(Support.Customer, @"INSERT INTO TBL_Customer VALUES (2, 'B');
                INSERT INTO TBL_Project VALUES (11, 'P11');
                INSERT INTO TBL_ProductionLine () VALUES ();
                INSERT INTO TBL_Orders VALUES (101, 'O-101', 10, 1, 5, 5, '2026-01-01', '2026-02-01');
                INSERT INTO TBL_OrderInternal VALUES (1001, 101, 'I-2');
                INSERT INTO TBL_StationList VALUES (3, 10, 'S3', 'QA', '', 0);
                INSERT INTO TBL_SnRules () VALUES ();");
            // The earlier reads were cached, so the new customer and order stay hidden. The "big"
            // order list, however, returns both orders.
            Assert.Single(CacheHelp.GetUserDBCustomerList());
            Assert.Single(CacheHelp.GetUserDBOrderList());
            Assert.Equal(2, CacheHelp.GetUserDBOrderList("big").Count);
            CacheHelp.ClearUserDBCustomerList();
            CacheHelp.ClearUserDBProjectList();
            CacheHelp.ClearUserDBPLineList();
            CacheHelp.ClearUserDBOrderList();
            CacheHelp.ClearUserDBOrderInternalList();
            CacheHelp.ClearUserDBSnRulesList();
            Assert.Equal(2, CacheHelp.GetUserDBCustomerList().Count);
            Assert.Equal(2, CacheHelp.GetUserDBProjectList().Count);
            Assert.Equal(2, CacheHelp.GetUserDBPLineList().Count);
            Assert.Equal(2, CacheHelp.GetUserDBOrderList().Count);
            Assert.Equal(2, CacheHelp.GetUserDBOrderInternalList().Count);
            Assert.Equal(2, CacheHelp.GetUserDBSnRulesList().Count);
            // Stations still show the two cached rows, because ClearUserDBStationList has not run
            // yet.
            Assert.Equal(2, CacheHelp.GetUserDBStationList().Count);
            CacheHelp.ClearUserDBStationList();
            // After the clear, the new station with ArtworkOrder 0 sorts first, even though its ID
            // is the highest. This shows the ordering is by ArtworkOrder.
            Assert.Equal(new[] { 0, 1, 2 }, CacheHelp.GetUserDBStationList(System.Web.HttpContext.Current).Select(s => s.ArtworkOrder));
            Assert.Equal(new[] { 0, 1, 2 }, CacheHelp.GetUserDBStationList().Select(s => s.ArtworkOrder));
        }
    }
}
