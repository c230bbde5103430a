/*
 * Searches products through a stored procedure and lists them in a sortable collection view that
 * opens a detail page when one is chosen. Search terms come from a free-text entry, from brand and
 * main-category pickers shown as popups, or from values that other pages leave in the shared
 * Common_Datas fields. Get_Product builds the procedure call, fills M_ProductList from the
 * returned reader and binds it. OnAppearing reads Selected_Barcode or Selected_Prodcode to run a
 * search again when the user returns from the scan or detail page. Get_PopList fills the list
 * behind the brand and category popups once per page instance.
 */
using TelneRex.CommonPage;
using TelneRex.ModelCS;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search_Product : ContentPage
    {
        /// <summary>
        /// Holds the unsorted results of the last search; sorting binds ordered copies and leaves
        /// this order unchanged.
        /// </summary>
        public ObservableCollection<Model_Product> M_ProductList = new ObservableCollection<Model_Product>();
        public Search_Product()
        {
            InitializeComponent();

            Resources["DynamicColor"] = (Color)Application.Current.Resources["ButColor1"];

            // Clears the shared picker state so a new page does not start filtered by an earlier
            // page's brand or category.
            Common_Datas.Search_Brand = string.Empty;
            Common_Datas.Search_MainCategory = string.Empty;

            E_Search.Text = string.Empty;

            M_ProductList.Clear();
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value stays inside one quoted SQL literal,
        /// and returns null for null input.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Runs procedure mode '1' with the search text, brand and category, and replaces the
        /// list's contents with the returned rows.
        /// </summary>
        public async Task Get_Product()
        {

            string curpage = MethodBase.GetCurrentMethod().DeclaringType.FullName;

            string sql = string.Empty;

            string brand = L_Brand.Text;
            string maincategory = L_Maincategory.Text;

            activityIndicator.IsRunning = true;
            await Task.Delay(Common_Datas.Delay_msec);

            // The check runs before trimming, so a search of only spaces gets through and is sent
            // as an empty string.
            if (string.IsNullOrEmpty(L_Brand.Text) && string.IsNullOrEmpty(L_Maincategory.Text) && string.IsNullOrEmpty(E_Search.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("검색 조건을 입력 하세요 선택해주세요.");
                activityIndicator.IsRunning = false;
                return;
            }

            if (!string.IsNullOrEmpty(brand))
            {
                // The brand arrives as an SQL fragment inside an outer quoted argument, so its
                // quotes are doubled and it is escaped twice, once for each literal level; "O'K"
                // becomes O''K and then O''''K.
                brand = " AND a.brand = ''" + EscapeSql(EscapeSql(brand)) + "''";
            }
            if (!string.IsNullOrEmpty(maincategory))
            {
                maincategory = " AND a.maincategory = ''" + EscapeSql(EscapeSql(maincategory)) + "''";
            }
            if (!string.IsNullOrEmpty(E_Search.Text))
            {
                E_Search.Text = E_Search.Text.Trim();
            }

            // The fragments are already escaped, so only the search text is escaped here; the six
            // trailing empty arguments fill the procedure's remaining parameters.
            sql = "CALL `JuNi_Cal`('1', '" + EscapeSql(E_Search.Text) + "', '" + brand + "', '" + maincategory + "', '', '', '', '', '', '')";

            CV_Product.SelectedItem = null;
            // The source is unbound before the query, so when nothing is found it stays null and
            // LV_Sorting_Clicked does nothing.
            CV_Product.ItemsSource = null;
            M_ProductList.Clear();

            DataTableReader dr = await Common_Datas.ExeSQL(curpage, sql, 3);
            if (dr == null)
            {
                DependencyService.Get<IMessage>().ShortAlert("SQL 연결에 실패했습니다.");
                activityIndicator.IsRunning = false;
                return;
            }

            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    // A null or non-numeric quantity becomes 0, and a missing location is shown as
                    // the text "NULL" rather than as an empty string.
                    M_ProductList.Add(new Model_Product(dr["prodcode"]?.ToString() ?? "", dr["brand"]?.ToString() ?? "", dr["maincategory"]?.ToString() ?? "", dr["prodname"]?.ToString() ?? "", dr["barcode"]?.ToString() ?? "", dr["speccode"]?.ToString() ?? "", dr["shape"]?.ToString() ?? "", dr["companyname"]?.ToString() ?? "", (int.TryParse(dr["total_q"]?.ToString(), out int total_q) ? total_q : 0), (int.TryParse(dr["main_q"]?.ToString(), out int main_q) ? main_q : 0), (int.TryParse(dr["online_q"]?.ToString(), out int online_q) ? online_q : 0), dr["location"]?.ToString() ?? "NULL", dr["rackni_loc"]?.ToString() ?? "NULL", (int.TryParse(dr["rackni_q"]?.ToString(), out int rackni_q) ? rackni_q : 0)));
                }

                CV_Product.ItemsSource = M_ProductList;
            }
            activityIndicator.IsRunning = false;
            dr.Dispose();
        }

        /// <summary>
        /// Loads the data behind the brand and category popups with procedure mode '18'.
        /// </summary>
        public async Task Get_PopList()
        {
            string curpage = MethodBase.GetCurrentMethod().DeclaringType.FullName;

            string sql = string.Empty;

            activityIndicator.IsRunning = true;
            await Task.Delay(Common_Datas.Delay_msec);

            M_ProPOPList.Clear();

            sql = "CALL `JuNi_Cal`('18', '', '', '', '', '', '', '', '', '')";

            DataTableReader dr = await Common_Datas.ExeSQL(curpage, sql, 3);
            if (dr == null)
            {
                DependencyService.Get<IMessage>().ShortAlert("SQL 연결에 실패했습니다.");
                activityIndicator.IsRunning = false;
                return;
            }

            if (dr.HasRows)
            {
                // Model_Common always takes 25 values, so any column at or past FieldCount becomes
                // an empty string; with 3 fields, indexes 3 to 24 are empty.
                int C = dr.FieldCount;
                while (dr.Read())
                {
                    M_ProPOPList.Add(new Model_Common(C > 0 ? dr[0]?.ToString() ?? "" : "",
                                    C > 1 ? dr[1]?.ToString() ?? "" : "",
                                    C > 2 ? dr[2]?.ToString() ?? "" : "",
                                    C > 3 ? dr[3]?.ToString() ?? "" : "",
                                    C > 4 ? dr[4]?.ToString() ?? "" : "",
                                    C > 5 ? dr[5]?.ToString() ?? "" : "",
                                    C > 6 ? dr[6]?.ToString() ?? "" : "",
                                    C > 7 ? dr[7]?.ToString() ?? "" : "",
                                    C > 8 ? dr[8]?.ToString() ?? "" : "",
                                    C > 9 ? dr[9]?.ToString() ?? "" : "",
                                    C > 10 ? dr[10]?.ToString() ?? "" : "",
                                    C > 11 ? dr[11]?.ToString() ?? "" : "",
                                    C > 12 ? dr[12]?.ToString() ?? "" : "",
                                    C > 13 ? dr[13]?.ToString() ?? "" : "",
                                    C > 14 ? dr[14]?.ToString() ?? "" : "",
                                    C > 15 ? dr[15]?.ToString() ?? "" : "",
                                    C > 16 ? dr[16]?.ToString() ?? "" : "",
                                    C > 17 ? dr[17]?.ToString() ?? "" : "",
                                    C > 18 ? dr[18]?.ToString() ?? "" : "",
                                    C > 19 ? dr[19]?.ToString() ?? "" : "",
                                    C > 20 ? dr[20]?.ToString() ?? "" : "",
                                    C > 21 ? dr[21]?.ToString() ?? "" : "",
                                    C > 22 ? dr[22]?.ToString() ?? "" : "",
                                    C > 23 ? dr[23]?.ToString() ?? "" : "",
                                    C > 24 ? dr[24]?.ToString() ?? "" : ""));
                }
            }
            activityIndicator.IsRunning = false;
            dr.Dispose();
        }

        private async void B_Scan_Clicked(object sender, EventArgs e)
        {
            // PushAsync returns once the scan page is shown, so the button is enabled again while
            // that page is still open.
            B_Scan.IsEnabled = false;
            E_Search.Text = string.Empty;

            // Cleared first so OnAppearing searches by barcode only when the scan page has set a
            // new one.
            Common_Datas.Selected_Barcode = string.Empty;

            await Navigation.PushAsync(new ScanPage());

            B_Scan.IsEnabled = true;
        }

        private async void B_Check_Clicked(object sender, EventArgs e)
        {
            E_Search.IsEnabled = false;
            B_Check.IsEnabled = false;

            await Get_Product();

            E_Search.IsEnabled = true;
            B_Check.IsEnabled = true;
        }

        private void E_Search_Completed(object sender, EventArgs e)
        {
            // Enter in the search box runs the same search as the check button.
            B_Check_Clicked(sender, e);
        }

        private async void CV_Product_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Disabling the list blocks more taps while the detail page is being opened.
            CV_Product.IsEnabled = false;
            if (CV_Product.SelectedItem != null)
            {
                activityIndicator.IsRunning = true;
                await Task.Delay(Common_Datas.Delay_msec);

                ObservableCollection<Model_Product> ProductList = new ObservableCollection<Model_Product>
                {
                    (Model_Product)CV_Product.SelectedItem
                };

                activityIndicator.IsRunning = false;

                // Clearing the selection raises SelectionChanged again, and the null check above
                // turns that second call into a no-op; it also lets the same item be picked again
                // later.
                CV_Product.SelectedItem = null;

                // Keeps the current search text so OnAppearing can run the same search when the
                // user comes back from the detail page.
                Common_Datas.Selected_Prodcode = E_Search.Text;
                await Navigation.PushAsync(new Selected_Product(ProductList));
            }
            CV_Product.IsEnabled = true;
        }

        private async void Tapped_Brand(object sender, EventArgs e)
        {
            Common_Datas.Search_Brand = string.Empty;
            Common_Datas.Search_MainCategory = string.Empty;

            L_Brand.Text = Common_Datas.Search_Brand; L_Maincategory.Text = Common_Datas.Search_MainCategory; E_Search.Text = string.Empty;

            // The popup data is fetched only once per page instance and reused on later taps.
            if (M_ProPOPList.Count == 0)
            {
                await Get_PopList();
            }

            // Tapping the brand first clears the brand, the category and the text. An empty or
            // null popup result takes the brand left in Common_Datas and searches with it; any
            // other result only shows a message.
            if (string.IsNullOrEmpty((string)await Navigation.ShowPopupAsync(new Pop_SearchBM("brand"))))
            {
                L_Brand.Text = Common_Datas.Search_Brand;
                await Get_Product();
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("브랜드를 먼저 선택해주세요.");
            }
        }

        private async void Tapped_Maincategory(object sender, EventArgs e)
        {
            // The label's placeholder text also counts as no brand chosen.
            if (string.IsNullOrEmpty(L_Brand.Text) || L_Brand.Text == "브랜드 선택")
            {
                DependencyService.Get<IMessage>().ShortAlert("브랜드를 먼저 선택해주세요.");
                return;
            }

            // The category popup reads the brand from Common_Datas, so it is stored before the
            // popup opens.
            Common_Datas.Search_Brand = L_Brand.Text;
            Common_Datas.Search_MainCategory = string.Empty;

            await Navigation.ShowPopupAsync(new Pop_SearchBM("maincategory"));

            L_Maincategory.Text = Common_Datas.Search_MainCategory;

            await Get_Product();
        }

        /// <summary>
        /// Sorts by the column whose header button was clicked; each click switches between
        /// descending and ascending order.
        /// </summary>
        private async void LV_Sorting_Clicked(object sender, EventArgs e)
        {
            if (CV_Product.ItemsSource == null)
            {
                return;
            }

            activityIndicator.IsRunning = true;
            await Task.Delay(Common_Datas.Delay_msec);

            Button clickedButton = (Button)sender;
            // The ▼ marker on a header means that column is currently sorted descending; it is
            // removed to get the key that is looked up in the dictionary.
            string key = clickedButton.Text.Replace("▼", "");

            var columnMapping = new Dictionary<string, Func<Model_Product, object>>
            {
            { "브랜드", x => x.Brand },
            { "대분류", x => x.Maincategory },
            { "품목명", x => x.Prodname },
            { "바코드", x => x.Barcode },
            { "품목코드", x => x.Prodcode },
            { "형태코드", x => x.Shape },
            { "본사", x => x.Main_Q },
            { "온라인", x => x.Online_Q },
            { "전체", x => x.All_Q },
            { "위치", x => x.Location },
            { "랙니위치", x => x.Rackni_L },
            { "랙니수량", x => x.Rackni_Q }

            };

            // Strips the marker from every other header in the same grid so that only one column
            // shows a sort direction.
            foreach (var child in ((Grid)clickedButton.Parent).Children)
            {
                if (child is Button otherButton && otherButton != clickedButton)
                    otherButton.Text = otherButton.Text.Replace("▼", "");
            }

            // The first click on a header has no marker, so it sorts descending and adds ▼; the
            // next click sees the marker, sorts ascending and removes it.
            bool ascending = clickedButton.Text.EndsWith("▼");


            // Unknown header text leaves the current order alone, but the other headers have
            // already lost their markers.
            if (columnMapping.ContainsKey(key))
            {
                // The sorted list is a new copy, so a later search must rebind M_ProductList,
                // which still holds the rows in their original order.
                CV_Product.ItemsSource = ascending ? M_ProductList.OrderBy(columnMapping[key]).ToList() : M_ProductList.OrderByDescending(columnMapping[key]).ToList();
                clickedButton.Text = ascending ? key : $"{key}▼";
            }

            activityIndicator.IsRunning = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A scanned barcode takes priority over the search text kept from the detail page.
            string r = string.IsNullOrEmpty(Common_Datas.Selected_Barcode) ? Common_Datas.Selected_Prodcode : Common_Datas.Selected_Barcode;

            if (!string.IsNullOrEmpty(r))
            {
                E_Search.Text = r;
                // Cleared so the next time the page appears it does not run the same search again.
                Common_Datas.Selected_Prodcode = string.Empty;
                await Get_Product();

                // Only a scanned barcode opens its one product; a search text kept from the
                // product page just lists again.
                if (M_ProductList.Count == 1 && !string.IsNullOrEmpty(Common_Datas.Selected_Barcode))
                {
                    var ProductItem = new ObservableCollection<Model_Product> { M_ProductList[0] };
                    await Navigation.PushAsync(new Selected_Product(ProductItem));
                }
                else if (M_ProductList.Count == 0)
                {
                    DependencyService.Get<IMessage>().ShortAlert($"검색어에 해당하는 데이터가 없습니다.");
                }
            }
        }
    }
}
