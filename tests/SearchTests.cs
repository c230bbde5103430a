/*
 * Checks the product search page through the screen: typed search, the brand and category popups,
 * column sorting, barcode scanning and the single-product page. AtSearch inserts two products
 * under a fresh brand, one with an apostrophe in its name. It then logs in and opens the search
 * page, so rows can be told apart by brand. The stocks chosen there, main 10 and 30 with online 2
 * and 5, appear as totals 12 and 35.
 */
using System;
using Xamarin.Forms;
using Xunit;

namespace TelneRex.Tests
{
    /// <summary>Product search: text, brand and category popups, sorting, scanning and the product page.</summary>
    public class SearchTests
    {
        static Phone AtSearch(out string brand)
        {
            brand = Db.NewId("B");
            Db.Product(brand + "1", brand, brand + " 신발", brand + " O'Neil 운동화", 10, 2);
            Db.Product(brand + "2", brand, brand + " 의류", brand + " 티셔츠", 30, 5);
            var phone = Phone.LoggedIn(out _);
            phone.Do("tap 상품 검색");
            return phone;
        }

        [Fact]
        public void Text_search_finds_by_name_with_a_quote_and_sorts_by_a_column()
        {
            using var phone = AtSearch(out var brand);
            // With nothing typed or picked, searching shows a notice instead of a list.
            Assert.Contains("~ 검색 조건을 입력 하세요 선택해주세요.", phone.Do("tap 검색"));
            phone.Run($"type E_Search {brand}", "enter E_Search");
            // Each row shows name, main, total, online and location, so 10 + 2 = 12 and 30 + 5 =
            // 35.
            Assert.Contains($"1) {brand} O'Neil 운동화 | 10 | 12 | 2 | L-{brand}1", phone.Screen);
            Assert.Contains($"2) {brand} 티셔츠 | 30 | 35 | 5 | L-{brand}2", phone.Screen);
            // Tapping the 본사 header puts the row with 30 first, and the ▼ form puts the row with
            // 10 first.
            Assert.Contains($"1) {brand} 티셔츠", phone.Do("tap 본사"));
            Assert.Contains($"1) {brand} O'Neil 운동화", phone.Do("tap 본사▼"));
            // The apostrophe in the typed text must reach the query as text and match only the one
            // product.
            phone.Run($"type E_Search {brand} O'Neil 운동", "tap 검색");
            Assert.Contains($"1) {brand} O'Neil 운동화", phone.Screen);
            Assert.DoesNotContain("2) ", phone.Screen);
        }

        [Fact]
        public void Brand_then_category_popups_narrow_the_list()
        {
            using var phone = AtSearch(out var brand);
            // The category popup is refused until a brand is picked.
            Assert.Contains("~ 브랜드를 먼저 선택해주세요.", phone.Do("tap 대분류"));
            Assert.Contains("[popup Pop_SearchBM]", phone.Do("tap 브랜드"));
            phone.Do($"pick {brand}");
            Assert.Contains($"Label L_Brand: {brand}", phone.Screen);
            Assert.Contains($"2) {brand} 티셔츠", phone.Screen);
            phone.Do("tap 대분류");
            // Picking a category closes the popup and narrows the list to that category.
            Assert.DoesNotContain("[popup", phone.Do($"pick {brand} 의류"));
            Assert.Contains($"1) {brand} 티셔츠", phone.Screen);
            Assert.DoesNotContain("운동화", phone.Screen);
        }

        [Fact]
        public void A_scan_with_one_product_opens_it_and_its_photo()
        {
            using var phone = AtSearch(out var brand);
            phone.Do("tap 스캔");
            Assert.IsType<CommonPage.ScanPage>(phone.Shown);
            // The scanned text is the barcode Db.Product made, the product code plus -bc. A single
            // match opens the product page directly.
            phone.Do($"scan {brand}2-bc");
            Assert.IsType<Selected_Product>(phone.Shown);
            Assert.Contains($"Label L_Prodname: {brand} 티셔츠", phone.Screen);
            Assert.Contains("Label L_AllQ: 35", phone.Screen);
            // The photo address is built from the shape code, SH- plus the product code, with
            // .jpg. Carriage returns are removed so the check holds with either line ending.
            Assert.Contains($"[popup Pop_ShowPhoto]\n  Image I_Img: http://localhost/shape/SH-{brand}2.jpg", phone.Do("tap I_Img").Replace("\r", ""));
            // Back closes the photo popup first, then a second back closes the product page.
            Assert.DoesNotContain("[popup", phone.Do("back"));
            phone.Do("back");
            Assert.IsType<Search_Product>(phone.Shown);
            Assert.Contains($"1) {brand} 티셔츠", phone.Screen);
            // Showing the page again keeps the search page.
            phone.Do("show");
            Assert.IsType<Search_Product>(phone.Shown);
        }

        [Fact]
        public void The_scan_page_switches_camera_and_goes_back_without_a_barcode()
        {
            using var phone = AtSearch(out _);
            // Front camera, torch on and zoom 0.8 are then read from the CameraView named Camera.
            phone.Run("tap 스캔", "tap 카메라 전환", "tap 후레시", "type ZoomSlider 0.8");
            var camera = ((CommonPage.ScanPage)phone.Shown).FindByName<BarcodeScanner.Mobile.CameraView>("Camera");
            Assert.Equal((BarcodeScanner.Mobile.CameraFacing.Front, true, 0.8f), (camera.CameraFacing, camera.TorchOn, camera.Zoom));
            phone.Do("tap Tapped_BackImg");
            Assert.IsType<Search_Product>(phone.Shown);
            // Leaving the scanner without a code returns to search and shows the no-data text.
            Assert.Contains("(해당 데이터가 없습니다.)", phone.Screen);
        }
    }
}
