/*
 * Runs the order collection screen and its per-item quantity entry from end to end. Each test
 * seeds orders and items through Db, drives a Phone with text commands such as tap, type, scan and
 * answer, then checks both the rendered Screen and the stored rows. Item reads one column of an
 * order_items row. AtItem reaches an item's quantity entry by searching for its name from the
 * order screen. Navigation and product creation come from OrderTests helpers.
 */
using System;
using Xunit;

namespace TelneRex.Tests
{
    /// <summary>An order's items (PPList_Orders) and the quantity entry (Act_Product).</summary>
    public class WorkTests
    {
        static object Item(string order, string prodcode, string column) =>
            Db.Scalar($"SELECT {column} FROM order_items WHERE order_code = @p0 AND prodcode = @p1", order, prodcode);

        [Fact]
        public void The_view_toggles_between_collecting_and_collected_and_all_done_sends_it_to_packing()
        {
            var collecting = OrderTests.Product(1);
            var collected = OrderTests.Product(1);
            var order = Db.Order("수집중", collecting, collected);
            // Only the second item is marked collected, so the default view lists the first item
            // and hides the second.
            Db.Scalar("UPDATE order_items SET strgb = '수집완료' WHERE prodcode = @p0", collected);
            using var phone = OrderTests.AtOrder("수집 주문서", order, out _);
            Assert.Contains($"name-{collecting}", phone.Screen);
            Assert.DoesNotContain($"name-{collected}", phone.Screen);
            phone.Do("tap 완료보기");
            Assert.Contains($"name-{collected}", phone.Screen);
            // After the toggle, button B_1 offers the way back to the other view.
            Assert.Contains("Button B_1: 수집보기", phone.Screen);
            // Confirming moves both the order and its items to "포장대기" and returns to List_Orders.
            Assert.Contains("전체 리스트를 포장 대기로 처리 합니다.", phone.Do("tap 전체완료"));
            phone.Do("answer 확인");
            Assert.IsType<List_Orders>(phone.Shown);
            Assert.Equal(("포장대기", "포장대기"), (Db.Scalar("SELECT strgb FROM orders WHERE code = @p0", order), Item(order, collecting, "strgb")));
        }

        [Fact]
        public void Printing_counts_and_the_info_button_hides_the_order_details()
        {
            var order = Db.Order("수집중", OrderTests.Product(1));
            using var phone = OrderTests.AtOrder("수집 주문서", order, out _);
            Assert.Contains("Button B_Print: 1 번 출력", phone.Screen);
            // Each tap of B_Print raises print_count in orders by one, so the button label moves
            // from 1 to 2.
            phone.Do("tap B_Print");
            Assert.Contains("~ 1 번 출력 입력", phone.Screen);
            Assert.Contains("Button B_Print: 2 번 출력", phone.Screen);
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT print_count FROM orders WHERE code = @p0", order)));
            Assert.Contains("주문일자", phone.Screen);
            // The toggle hides "주문일자", and its caption flips to the button that shows it again.
            phone.Do("tap 숨기기▲");
            Assert.DoesNotContain("주문일자", phone.Screen);
            phone.Do("tap 보이기▼");
            Assert.Contains("주문일자", phone.Screen);
        }

        [Fact]
        public void A_search_or_a_scan_with_one_item_opens_its_quantity_entry_and_columns_sort()
        {
            var first = OrderTests.Product(1);
            var second = OrderTests.Product(1);
            var order = Db.Order("수집중", first, second);
            using var phone = OrderTests.AtOrder("수집 주문서", order, out _);
            // Tapping 위치 is expected to list first the item whose prodcode compares larger by
            // ordinal order, shown as L- plus that prodcode.
            var later = string.CompareOrdinal(first, second) > 0 ? first : second;
            Assert.Contains($"1) L-{later}", phone.Do("tap 위치"));
            // A search that matches one item opens Act_Product directly, with no list to choose
            // from.
            phone.Run("type E_Search name-" + first, "tap 검색");
            Assert.IsType<Act_Product>(phone.Shown);
            Assert.Contains("Label L_Prodcode: " + first, phone.Screen);
            // "back" returns to the list, and scanning "{prodcode}-bc" finds the second product.
            phone.Run("back", "tap 스캔", $"scan {second}-bc");
            Assert.IsType<Act_Product>(phone.Shown);
            Assert.Contains("Label L_Prodcode: " + second, phone.Screen);
        }

        /// <summary>
        /// The returned phone is already on Act_Product, and the caller must dispose it.
        /// </summary>
        static Phone AtItem(string order, string prodcode) =>
            OrderTests.AtOrder("수집 주문서", order, out _).Run("type E_Search name-" + prodcode, "tap 검색");

        [Fact]
        public void The_quantity_follows_its_rules_and_completing_records_it()
        {
            var p = OrderTests.Product(3);
            var order = Db.Order("수집중", p);
            using var phone = AtItem(order, p);
            Assert.Contains("Label L_PickedQ: 2", phone.Screen);
            // Completing with nothing entered is refused.
            Assert.Contains("~ 수량을 입력해주세요.", phone.Do("tap 완료"));
            // E_Box and E_BoxBulk each require the other, and each missing half gives its own
            // message.
            Assert.Contains("~ 박스 입수량을 입력해주세요.", phone.Run("type E_Box 2", "tap 완료").Screen);
            Assert.Contains("~ 박스 수량을 입력해주세요.", phone.Run("type E_Box", "type E_BoxBulk 3", "tap 완료").Screen);
            // Non-numeric text in E_Bulk is rejected as soon as it is typed.
            Assert.Contains("~ 올바른 숫자를 입력해주세요.", phone.Do("type E_Bulk x"));
            phone.Run("type E_Box 2", "type E_Bulk 1");
            // The total is E_Box times E_BoxBulk plus E_Bulk: 2 × 3 + 1 = 7.
            Assert.Contains("Label L_Q: 7", phone.Screen);
            phone.Do("tap 완료");
            Assert.Contains("~ 7 입력", phone.Screen);
            Assert.IsType<PPList_Orders>(phone.Shown);
            // Completing stores the total in picked, sets "수집완료" and returns to PPList_Orders.
            Assert.Equal((7, "수집완료"), (Convert.ToInt32(Item(order, p, "picked")), Item(order, p, "strgb")));
        }

        [Fact]
        public void Not_done_adds_the_quantity_but_not_on_a_completed_item()
        {
            var p = OrderTests.Product(3);
            var order = Db.Order("수집중", p);
            using var phone = AtItem(order, p);
            // 미완료 stores the entered quantity but leaves the status at "수집중".
            phone.Run("type E_Bulk 1", "tap 미완료");
            Assert.IsType<PPList_Orders>(phone.Shown);
            Assert.Equal((1, "수집중"), (Convert.ToInt32(Item(order, p, "picked")), Item(order, p, "strgb")));

            Db.Scalar("UPDATE order_items SET strgb = '수집완료' WHERE order_code = @p0", order);
            // The item is now collected, so the list must switch to the completed view before the
            // search can find it.
            phone.Run("tap 완료보기", "type E_Search name-" + p, "tap 검색", "type E_Bulk 1", "tap 미완료");
            Assert.Contains("수집완료 <= 상태에서는 미완료를 할 수 없어요~", phone.Screen);
            phone.Do("answer 네! 알겠어요.");
            // The refused 미완료 leaves picked at the earlier 1 and does not add the second 1.
            Assert.Equal(1, Convert.ToInt32(Item(order, p, "picked")));
        }

        [Fact]
        public void Done_on_a_finished_item_records_a_packed_quantity()
        {
            var p = OrderTests.Product(3);
            // The order has not been started, so opening it asks first, and "시작없이 진행" answers that
            // prompt.
            var order = Db.Order("시작전", p);
            Db.Scalar("UPDATE order_items SET strgb = '완료' WHERE order_code = @p0", order);
            using var phone = OrderTests.AtOrder("수집 주문서", order, out _);
            phone.Run("answer 시작없이 진행", "type E_Search name-" + p, "tap 검색", "type E_Bulk 1", "tap 완료");
            Assert.Contains("~ 1 입력", phone.Screen);
            // On an item already in "완료", 완료 writes the quantity to packed rather than picked, and
            // the status stays the same.
            Assert.Equal((1, 0, "완료"), (Convert.ToInt32(Item(order, p, "packed")), Convert.ToInt32(Item(order, p, "picked")), Item(order, p, "strgb")));
        }
    }
}
