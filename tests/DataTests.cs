/*
 * Exercises the database procedures and the Common_Datas write helpers directly, without driving
 * any screen. Rows runs a CALL through Common_Datas.ExeSQL and turns each row into a dictionary
 * from column name to text, so assertions can check both the column list and the values. Item
 * reads one column of an order_items row back through Db.Scalar. Each test first inserts its own
 * users, products or orders under fresh ids from Db.NewId, so its rows cannot collide with rows
 * left by other tests. It then calls the code under test and checks what was stored or returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Xunit;

namespace TelneRex.Tests
{
    /// <summary>The procedures, called through Common_Datas with the SQL the pages send.</summary>
    public class DataTests
    {
        /// <summary>
        /// Reads every row into a list, adding each column in result order with its value turned
        /// into text by ToString, so numbers and NULLs are compared as strings; the column-list
        /// assertions compare the Keys against this order. The reader is disposed when the method
        /// returns.
        /// </summary>
        static async Task<List<Dictionary<string, string>>> Rows(string sql)
        {
            using var reader = await Common_Datas.ExeSQL("test", sql, 3);
            // ExeSQL gives null when the server cannot be reached, as the last test shows, so this
            // stops early instead of failing on a null reader.
            Assert.NotNull(reader);
            var rows = new List<Dictionary<string, string>>();
            while (reader.Read())
            {
                var row = new Dictionary<string, string>();
                for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader[i].ToString();
                rows.Add(row);
            }
            return rows;
        }

        static object Item(string order, string prodcode, string column) =>
            Db.Scalar($"SELECT {column} FROM order_items WHERE order_code = @p0 AND prodcode = @p1", order, prodcode);

        [Fact]
        public async Task App_Login_logs_in_changes_the_password_and_lists_the_stores()
        {
            // mustChange stores check_pw as TRUE, which Login reports back and ChangePW is
            // expected to reset to FALSE.
            var user = Db.User("4321", mustChange: true);
            var store = Db.NewId("점");
            Db.Scalar("INSERT INTO stores VALUES (@p0)", store);

            // App_Login takes an action name and four text arguments whose order depends on the
            // action: Login takes user then password, while ChangePW takes the new password then
            // the user.
            var login = await Rows($"CALL `App_Login`('Login', '{user}', '4321', '', '')");
            Assert.Equal(new[] { "user", "phone", "pw", "check_pw", "cgroup", "department", "gb" }, login[0].Keys);
            Assert.Equal("TRUE", login[0]["check_pw"]);
            // A wrong password gives an empty result rather than an error.
            Assert.Empty(await Rows($"CALL `App_Login`('Login', '{user}', '0000', '', '')"));

            // ExeNonQuery returns -1 on failure, so any count of zero or more means the call ran.
            Assert.True(await Common_Datas.ExeNonQuery("test", $"CALL `App_Login`('ChangePW', '9999', '{user}', '', '') ", 5) >= 0);
            Assert.Equal("FALSE", (await Rows($"CALL `App_Login`('Login', '{user}', '9999', '', '')"))[0]["check_pw"]);

            // Store names come back in an sname column, and rows from earlier runs may be there
            // too, so only containment is checked.
            Assert.Contains(await Rows("CALL `App_Login`('Get_GNames', '', '', '', '')"), r => r["sname"] == store);
        }

        [Fact]
        public async Task Product_search_matches_the_text_and_appends_the_brand_and_category_clauses()
        {
            // Both products share a fresh brand, and each category starts with it, so the brand
            // and category clauses below can match only these two rows.
            var brand = Db.NewId("b");
            Db.Product(brand + "1", brand, brand + " 신발", "O'Neil 운동화", 10, 2);
            Db.Product(brand + "2", brand, brand + " 의류", "O'Neil 티셔츠", 0, 5);

            // Procedure 1 takes the search text with its quote doubled, because the value sits
            // inside a SQL string literal, and a brand clause that is appended as written, its own
            // quotes doubled as well.
            var all = await Rows("CALL `JuNi_Cal`('1', 'O''Neil', ' AND a.brand = ''" + brand + "''', '', '', '', '', '', '', '')");
            Assert.Equal(2, all.Count);
            Assert.Equal(new[] { "prodcode", "brand", "maincategory", "prodname", "barcode", "speccode", "shape", "companyname", "total_q",
                                 "main_q", "online_q", "location", "rackni_loc", "rackni_q" }, all[1].Keys);
            // 12 is the first product's main 10 plus online 2; the second product would give 0 + 5
            // = 5.
            Assert.Equal("12", all[0]["total_q"]);

            // The category clause goes in the next argument and narrows the same brand to the
            // single shoe row.
            var shoes = await Rows("CALL `JuNi_Cal`('1', '', ' AND a.brand = ''" + brand + "''', ' AND a.maincategory = ''" + brand + " 신발''', '', '', '', '', '', '')");
            Assert.Equal(brand + "1", Assert.Single(shoes)["prodcode"]);

            // Procedure 18 takes no filters and lists brand and category pairs across all
            // products.
            var pairs = await Rows("CALL `JuNi_Cal`('18', '', '', '', '', '', '', '', '', '')");
            Assert.Contains(pairs, r => r["brand"] == brand && r["maincategory"] == brand + " 의류");
        }

        [Fact]
        public async Task Order_lists_filter_by_text_store_and_status_clause()
        {
            var p = Db.NewId("p");
            Db.Product(p, "b", "b c", "name " + p, 3);
            // Db.Order orders two of the product and stores the order under "store-" plus its
            // code, which is how the store is known here.
            var order = Db.Order("수집중", p);
            var store = "store-" + order;

            // Procedure 2 takes the search text, the store and, in the fifth argument, a status
            // clause appended as written.
            var orders = await Rows("CALL `JuNi_Cal`('2', '" + order + "', '" + store + "', '', ' AND (strgb = ''시작전'' OR strgb = ''수집중'') ', '', '', '', '', '')");
            var row = Assert.Single(orders);
            Assert.Equal((order, store, "2", "1", "수집중"), (row["Str0"], row["Str1"], row["Str3"], row["Str4"], row["Str9"]));
            // A status clause or a store that does not match leaves no row, so every filter is
            // applied together with the text.
            Assert.Empty(await Rows("CALL `JuNi_Cal`('2', '" + order + "', '', '', ' AND strgb = ''포장중'' ', '', '', '', '', '')"));
            Assert.Empty(await Rows("CALL `JuNi_Cal`('2', '" + order + "', 'other store', '', '', '', '', '', '', '')"));

            // Procedure 3 lists items filtered by product name text, store, order code, a date and
            // a status clause.
            var items = await Rows("CALL `JuNi_Cal`('3', 'name " + p + "', '" + store + "', '" + order + "', '2026-01-01', ' AND strgb = ''수집중'' ', '', '', '', '')");
            var item = Assert.Single(items);
            // The expected fields follow Db.Product's naming: location L-, shape SH- and spec S-
            // plus the product code.
            Assert.Equal((p, "2", "수집중", "0", "name " + p, "L-" + p, "SH-" + p, "S-" + p), (item["Str1"], item["Str4"], item["Str11"], item["Str13"], item["Str15"], item["Str17"], item["Str20"], item["Str22"]));
        }

        [Fact]
        public void Set_JuniQ_adds_picked_packed_and_print_counts()
        {
            var p = Db.NewId("p");
            Db.Product(p, "b", "b c", "n", 3);
            var order = Db.Order("수집중", p);

            // Mode 1 adds to picked, so 3 then 2 give 5, and mode 3 adds 1 to packed. Mode 4 needs
            // no product and adds one to the order's print_count.
            Common_Datas.Set_JuniQ(order, p, 3, "1");
            Common_Datas.Set_JuniQ(order, p, 2, "1");
            Common_Datas.Set_JuniQ(order, p, 1, "3");
            Common_Datas.Set_JuniQ(order, "", 0, "4");

            Assert.Equal((5, 1), (Convert.ToInt32(Item(order, p, "picked")), Convert.ToInt32(Item(order, p, "packed"))));
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT print_count FROM orders WHERE code = @p0", order)));
        }

        /// <summary>
        /// Six codes, each paired with the status text it should write.
        /// </summary>
        [Theory]
        [InlineData("0", "시작전")]
        [InlineData("1", "수집중")]
        [InlineData("2", "수집완료")]
        [InlineData("25", "포장대기")]
        [InlineData("3", "포장중")]
        [InlineData("4", "완료")]
        public void Set_JuniGB_names_each_status_code(string code, string status)
        {
            var p1 = Db.NewId("p");
            var p2 = Db.NewId("p");
            Db.Product(p1, "b", "b c", "n", 3);
            Db.Product(p2, "b", "b c", "n", 3);
            var order = Db.Order("수집중", p1, p2);
            // Uid is static state on Common_Datas and is written as the worker when a status is
            // set.
            Common_Datas.Uid = "worker";

            // With a product code, only that item changes; the other item stays at its collecting
            // status.
            Common_Datas.Set_JuniGB(order, code, p1);
            Assert.Equal((status, "수집중", "worker"), (Item(order, p1, "strgb"), Item(order, p2, "strgb"), Item(order, p1, "worker")));

            // Without a product code, the order and every item take the new status.
            Common_Datas.Set_JuniGB(order, code);
            Assert.Equal((status, status), (Db.Scalar("SELECT strgb FROM orders WHERE code = @p0", order), Item(order, p2, "strgb")));
        }

        [Fact]
        public void Set_AutoValQ_fills_availability_and_completes_items_with_none()
        {
            var inStock = Db.NewId("p");
            var empty = Db.NewId("p");
            Db.Product(inStock, "b", "b c", "n", 7);
            Db.Product(empty, "b", "b c", "n", 0);
            var order = Db.Order("수집중", inStock, empty);

            // The stocked item gets available 7 and keeps its status, while the item with no stock
            // gets available 0 and is set to 수집완료.
            Common_Datas.Set_AutoValQ(order, "1");

            Assert.Equal((7, "수집중"), (Convert.ToInt32(Item(order, inStock, "available")), Item(order, inStock, "strgb")));
            Assert.Equal((0, "수집완료"), (Convert.ToInt32(Item(order, empty, "available")), Item(order, empty, "strgb")));
        }

        [Fact]
        public async Task An_unreachable_server_gives_null_and_minus_one()
        {
            // The using declarations dispose in reverse order, so the saved port is put back
            // before the phone is closed.
            using var phone = new Phone();
            using var offline = Db.Unreachable();
            // Failures are reported as values, not thrown: null from ExeSQL, -1 from ExeNonQuery
            // and false from Network_Check.
            Assert.Null(await Common_Datas.ExeSQL("test", "SELECT 1", 1));
            Assert.Equal(-1, await Common_Datas.ExeNonQuery("test", "SELECT 1", 1));
            Assert.False(await Common_Datas.Network_Check(1));
        }
    }
}
