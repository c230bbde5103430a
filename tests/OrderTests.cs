/*
 * Walks orders through the collecting and packing lists on screen and checks the statuses written
 * to the orders and order_items rows. Product creates a product with a chosen main stock, named
 * name- plus its code, which is how rows are recognised on screen. AtOrder logs in, opens a list,
 * searches for one order code and picks the first row. Db.Order builds each order in a chosen
 * status, so every test starts the flow from that status.
 */
using System;
using Xunit;

namespace TelneRex.Tests
{
    /// <summary>The collecting and packing order lists and the status flow into PPList_Orders.</summary>
    public class OrderTests
    {
        static string Status(string order) => (string)Db.Scalar("SELECT strgb FROM orders WHERE code = @p0", order);
        static string ItemStatus(string order, string prodcode) =>
            (string)Db.Scalar("SELECT strgb FROM order_items WHERE order_code = @p0 AND prodcode = @p1", order, prodcode);

        internal static string Product(int mainQ)
        {
            var p = Db.NewId("p");
            Db.Product(p, "b", "b c", "name-" + p, mainQ);
            return p;
        }

        internal static Phone AtOrder(string list, string order, out string user)
        {
            var phone = Phone.LoggedIn(out user);
            // Picking row 1 works because the unique order code leaves only that order in the
            // list.
            return phone.Run("tap " + list, "type E_Search " + order, "tap 검색", "pick 1");
        }

        [Fact]
        public void Starting_an_unstarted_order_sets_it_collecting_and_fills_availability()
        {
            var stocked = Product(5);
            var empty = Product(0);
            // One stocked and one unstocked product let the start show how each is treated.
            var order = Db.Order("시작전", stocked, empty);
            using var phone = AtOrder("수집 주문서", order, out var user);
            Assert.Contains("시작전입니다. 수집 시작합니다.", phone.Screen);
            phone.Do("answer 확인");
            Assert.IsType<PPList_Orders>(phone.Shown);
            Assert.Contains("Label L_Head: 주문서(수집중)", phone.Screen);
            // The stocked item's row carries its ordered 2 and its stock 5. The unstocked item is
            // hidden because starting already marked it collected.
            Assert.Contains($"name-{stocked} | 2 | 0 | 5 |", phone.Screen);
            Assert.DoesNotContain($"name-{empty}", phone.Screen);
            Assert.Equal(("수집중", "수집중", "수집완료"), (Status(order), ItemStatus(order, stocked), ItemStatus(order, empty)));
            // Starting also counts one print and records the logged-in user as worker.
            Assert.Equal((1, user), (Convert.ToInt32(Db.Scalar("SELECT print_count FROM orders WHERE code = @p0", order)), Db.Scalar("SELECT worker FROM orders WHERE code = @p0", order)));
        }

        [Fact]
        public void Going_on_without_starting_shows_every_item_but_allows_no_work()
        {
            var p1 = Product(1);
            var p2 = Product(1);
            var order = Db.Order("시작전", p1, p2);
            using var phone = AtOrder("수집 주문서", order, out _);
            // Going on without starting shows every item but leaves the order at 시작전. The
            // completed view then refuses and sends the user back to the list.
            phone.Do("answer 시작없이 진행");
            Assert.Contains($"name-{p1}", phone.Screen);
            Assert.Contains($"name-{p2}", phone.Screen);
            Assert.Equal("시작전", Status(order));
            Assert.Contains("시작전입니다. 시작하려면 주문서를 다시 선택하세요.", phone.Do("tap 완료보기"));
            phone.Do("answer 확인");
            Assert.IsType<List_Orders>(phone.Shown);
        }

        [Fact]
        public void A_waiting_for_packing_order_goes_back_to_collected_from_the_status_popup()
        {
            var p = Product(1);
            var order = Db.Order("포장대기", p);
            using var phone = Phone.LoggedIn(out _);
            phone.Run("tap 수집 주문서", "tap 진행상태");
            Assert.Contains("[popup Pop_Common]", phone.Screen);
            // The filter picked in the status popup is shown in L_GB and applies to the search
            // that follows.
            phone.Run("pick 포장대기", "type E_Search " + order, "tap 검색");
            Assert.Contains("Label L_GB: 포장대기", phone.Screen);
            // Picking a 포장대기 order asks to move it back. Agreeing sets the order and its item to
            // 수집완료 and shows the items on the collected view.
            Assert.Contains("포장대기입니다. 수정을 위해 수집완료로 수정 합니다.", phone.Do("pick 1"));
            phone.Do("answer 네! 수정할께요.");
            Assert.Equal(("수집완료", "수집완료"), (Status(order), ItemStatus(order, p)));
            Assert.Contains("Button B_1: 수집보기", phone.Screen);
            Assert.Contains($"name-{p}", phone.Screen);
        }

        [Fact]
        public void The_packing_list_sends_packing_to_Excel()
        {
            var order = Db.Order("포장중", Product(1));
            using var phone = AtOrder("포장 주문서", order, out _);
            Assert.IsType<List_Orders>(phone.Shown);
            // Picking from the packing list only shows a notice and stays on the list, for both
            // packing statuses.
            Assert.Contains("~ 포장 진행은 Excel을 사용해 주세요.", phone.Screen);
            phone.Run("type E_Search " + Db.Order("포장대기", Product(1)), "tap 검색", "pick 1");
            Assert.Contains("~ 포장 진행은 Excel을 사용해 주세요.", phone.Screen);
            // Rows begin with their status.
            Assert.Contains("1) 포장대기 | ", phone.Screen);
        }

        [Fact]
        public void The_store_popup_narrows_the_list_and_a_column_sorts_it()
        {
            var store = Db.NewId("store");
            var first = Db.Order("시작전", Product(1));
            var second = Db.Order("수집중", Product(1), Product(1));
            // Both orders are moved into one fresh store, so the store filter leaves exactly these
            // two.
            Db.Scalar("UPDATE orders SET store = @p0 WHERE code IN (@p1, @p2)", store, first, second);
            using var phone = Phone.LoggedIn(out _);
            phone.Run("tap 수집 주문서", "tap 매장(주문처)");
            Assert.Contains("[popup Pop_Common]", phone.Screen);
            phone.Do("pick " + store);
            Assert.Contains("Label L_WH: " + store, phone.Screen);
            Assert.Contains("2) ", phone.Screen);
            Assert.DoesNotContain("3) ", phone.Screen);
            // The two orders swap places between the plain header tap and the ▼ tap.
            Assert.Contains($"1) 수집중 | {store} | {second}", phone.Do("tap 제품"));
            Assert.Contains($"1) 시작전 | {store} | {first}", phone.Do("tap 제품▼"));
            // Text that matches nothing shows a notice and clears the rows while the store filter
            // stays set.
            phone.Run("type E_Search none-" + store, "tap 검색");
            Assert.Contains("~ 검색된 데이터가 없습니다.", phone.Screen);
            Assert.DoesNotContain("1) ", phone.Screen);
        }
    }
}
