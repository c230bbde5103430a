/*
 * Loads and shows the lines of one selected order, and lets the user filter, sort, search, print
 * and open them. Get_PPList reads header fields from Common_Datas.SEL_CommonList and calls the
 * JuNi_Cal stored procedure with the barcode, warehouse, order number, today's date and a status
 * filter chosen by l_gb. It fills the shared Common_Datas.M_CommonList, which the list view shows.
 * Button handlers change l_gb or the search text and call Get_PPList again, and a search with
 * exactly one match stores that row in SEL_CommonList2 and opens Act_Product. State passes between
 * pages through Common_Datas fields such as Selected_Barcode, Search_StrPP and L_SortBut, which
 * OnAppearing and OnDisappearing read and reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TelneRex.CommonPage;
using TelneRex.ModelCS;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PPList_Orders : ContentPage
    {
        /// <summary>
        /// l_gb picks the status filter in Get_PPList's switch and is changed by Button_Clicked.
        /// ptrNumber holds the number shown on B_Print and is set from the first row, then raised
        /// on each print.
        /// </summary>
        int l_gb, ptrNumber;

        public PPList_Orders(int gb = 0)
        {
            InitializeComponent();
            l_gb = gb;
        }
        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside a quoted SQL literal:
        /// O'Neil becomes O''Neil. A null input returns null, which string concatenation then
        /// treats as empty.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }
        public async Task Get_PPList()
        {
            // curpage is passed to ExeSQL along with the statement. The other strings start empty,
            // so an unset barcode is sent as ''.
            string P_sql, curpage = MethodBase.GetCurrentMethod().DeclaringType.FullName, P_Str1 = string.Empty, sStr1 = string.Empty, sStr2 = string.Empty, sStr10 = string.Empty, strF = string.Empty;
            string sel_but = "ButColor" + Common_Datas.Selected_Num;
            activityIndicator.IsRunning = true;
            // Awaiting the delay yields to the UI loop before the query, so the running indicator
            // can be drawn first.
            await Task.Delay(Common_Datas.Delay_msec);
            // ItemsSource is cleared first and set again only when rows come back. Callers rely on
            // it being null afterwards to mean that nothing was found or the query failed.
            CV_OrderList.ItemsSource = null;
            Resources["DynamicColor"] = (Color)Xamarin.Forms.Application.Current.Resources[sel_but];

            L_Head.Text = "주문서(" + Common_Datas.SEL_CommonList.Str9 + ")";
            L_Ordernum.Text = Common_Datas.SEL_CommonList.Str0;
            L_Warehouse.Text = Common_Datas.SEL_CommonList.Str1;
            L_Etc1.Text = Common_Datas.SEL_CommonList.Str2 + " / " + Common_Datas.SEL_CommonList.Str12;
            L_Adate.Text = Common_Datas.SEL_CommonList.Str5;  // 출고요청일
            L_Addr2.Text = Common_Datas.SEL_CommonList.Str7;
            L_Name2.Text = Common_Datas.SEL_CommonList.Str8;

            // A null or empty Selected_Barcode leaves P_Str1 empty, and the procedure receives no
            // barcode.
            if (!string.IsNullOrEmpty(Common_Datas.Selected_Barcode))
            {
                P_Str1 = Common_Datas.Selected_Barcode.Trim();
            }
            sStr1 = L_Warehouse.Text;
            sStr2 = L_Ordernum.Text;
            sStr10 = DateTime.Now.ToString("yyyy-MM-dd");
            // Values 1, 2, 25, 3 and 4 each add one status condition, and any other value adds
            // none. The quotes are doubled because strF is placed inside a quoted argument. For
            // case 1 the procedure receives AND strgb = '수집중'.
            switch (l_gb)
            {
                case 1:
                    strF = " AND strgb = ''수집중'' ";
                    break;
                case 2:
                    strF = " AND strgb = ''수집완료'' ";
                    B_1.Text = "수집보기";
                    break;
                case 25:
                    strF = " AND strgb = ''포장대기'' ";
                    B_1.Text = "수집보기";
                    break;
                case 3:
                    strF = " AND strgb = ''포장중'' ";
                    break;
                case 4:
                    strF = " AND strgb = ''완료'' ";
                    B_1.Text = "포장보기";
                    break;
                default:
                    strF = string.Empty;
                    break;
            }

            // The first argument is the literal '3' and the last four are empty. The user-entered
            // values go through SqlEscape, while the date and filter are built in this method.
            P_sql = "CALL `JuNi_Cal`('3', '" + SqlEscape(P_Str1) + "', '" + SqlEscape(sStr1) + "', '" + SqlEscape(sStr2) + "', '" + sStr10 + "', '" + strF + "', '', '', '', '')";
            Common_Datas.M_CommonList.Clear();
            DataTableReader dr = await Common_Datas.ExeSQL(curpage, P_sql, 3);
            // A failed query shows a toast and returns with the indicator stopped. The list stays
            // empty and the sort is not reapplied.
            if (dr == null)
            {
                DependencyService.Get<IMessage>().ShortAlert("SQL 연결에 실패했습니다.");
                activityIndicator.IsRunning = false;
                return;
            }
            if (dr.HasRows)
            {
                // Each row is turned into a Model_Common with 25 string fields. Missing columns
                // and null values become "", so a 20-column result leaves the last five fields
                // empty.
                int columnsCount = dr.FieldCount;
                while (dr.Read())
                {
                    Common_Datas.M_CommonList.Add(new Model_Common(
                        columnsCount > 0 ? dr[0]?.ToString() ?? "" : "",
                        columnsCount > 1 ? dr[1]?.ToString() ?? "" : "",
                        columnsCount > 2 ? dr[2]?.ToString() ?? "" : "",
                        columnsCount > 3 ? dr[3]?.ToString() ?? "" : "",
                        columnsCount > 4 ? dr[4]?.ToString() ?? "" : "",
                        columnsCount > 5 ? dr[5]?.ToString() ?? "" : "",
                        columnsCount > 6 ? dr[6]?.ToString() ?? "" : "",
                        columnsCount > 7 ? dr[7]?.ToString() ?? "" : "",
                        columnsCount > 8 ? dr[8]?.ToString() ?? "" : "",
                        columnsCount > 9 ? dr[9]?.ToString() ?? "" : "",
                        columnsCount > 10 ? dr[10]?.ToString() ?? "" : "",
                        columnsCount > 11 ? dr[11]?.ToString() ?? "" : "",
                        columnsCount > 12 ? dr[12]?.ToString() ?? "" : "",
                        columnsCount > 13 ? dr[13]?.ToString() ?? "" : "",
                        columnsCount > 14 ? dr[14]?.ToString() ?? "" : "",
                        columnsCount > 15 ? dr[15]?.ToString() ?? "" : "",
                        columnsCount > 16 ? dr[16]?.ToString() ?? "" : "",
                        columnsCount > 17 ? dr[17]?.ToString() ?? "" : "",
                        columnsCount > 18 ? dr[18]?.ToString() ?? "" : "",
                        columnsCount > 19 ? dr[19]?.ToString() ?? "" : "",
                        columnsCount > 20 ? dr[20]?.ToString() ?? "" : "",
                        columnsCount > 21 ? dr[21]?.ToString() ?? "" : "",
                        columnsCount > 22 ? dr[22]?.ToString() ?? "" : "",
                        columnsCount > 23 ? dr[23]?.ToString() ?? "" : "",
                        columnsCount > 24 ? dr[24]?.ToString() ?? "" : ""));
                }

                CV_OrderList.ItemsSource = Common_Datas.M_CommonList;

                // HasRows guarantees at least one row, so index 0 exists. If the first row has
                // Str13 "2", the label reads "3 번 출력". Text that is not a number falls back to 99,
                // giving 100.
                if (!int.TryParse(Common_Datas.M_CommonList[0].Str13, out ptrNumber)) // 출력횟수
                { ptrNumber = 99; }
                ptrNumber += 1;
                B_Print.Text = string.Format("{0} 번 출력", ptrNumber);
            }

            activityIndicator.IsRunning = false;
            I_Info.IsVisible = true;
            I_print.IsVisible = true;
            // The stored header button is replayed twice. Each call flips its ▼ marker, so the
            // header ends with the label it had before and the new list is sorted in the direction
            // that label shows. If no header has been stored, both calls return at once.
            LV_Sorting_Clicked(Common_Datas.L_SortBut, EventArgs.Empty);
            LV_Sorting_Clicked(Common_Datas.L_SortBut, EventArgs.Empty);

            E_Search.Focus();
            dr.Dispose();
        }
        /// <summary>
        /// Looks a property up by name through reflection, and an unknown name yields null. Str4,
        /// Str5, Str6, Str13 and Str16 are parsed as int, with 0 for anything else, so "10" sorts
        /// after "9" instead of between "1" and "2". All other properties are compared as strings.
        /// </summary>
        private object GetPropertyValue(object obj, string propertyName)
        {
            var propInfo = obj.GetType().GetProperty(propertyName);
            var value = propInfo?.GetValue(obj, null);

            // int로 변환이 필요한 속성인지 확인
            if (propertyName == "Str4" || propertyName == "Str5" || propertyName == "Str6" || propertyName == "Str13" || propertyName == "Str16")
            {
                int intValue;
                return int.TryParse(value?.ToString(), out intValue) ? intValue : 0;
            }
            return value;
        }
        /// <summary>
        /// Maps a header button's text, with ▼ removed, to the Model_Common property used for
        /// sorting. A header whose text is not listed here is not sorted.
        /// </summary>
        private Dictionary<string, string> columnMappings = new Dictionary<string, string>
        {
            { "주문", "Str4" },
            { "출고", "Str5" },
            { "작업자", "Str12" },
            { "대분류", "Str14" },
            { "품목명", "Str15" },
            { "가능", "Str16" },
            { "위치", "Str17" },
            { "형태코드", "Str20" },
            { "제조사코드", "Str22" },
            { "적요", "Str24" }
        };
        private Dictionary<string, bool> sortStates = new Dictionary<string, bool>();
        private async void LV_Sorting_Clicked(object sender, EventArgs e)
        {
            if (sender == null)
                return;
            if (CV_OrderList.ItemsSource == null)
                return;
            activityIndicator.IsRunning = true;
            await Task.Delay(Common_Datas.Delay_msec);
            var button = (Button)sender;
            // A header that already ends in ▼ is sorted ascending and loses the marker. Otherwise
            // it is sorted descending and gains ▼, so each click on a header flips its order.
            if (button.Text.EndsWith("▼")) Common_Datas.L_SortDesc = true;
            else  Common_Datas.L_SortDesc = false;
            string columnName = button.Text.Replace("▼", ""); // 현재 헤더 텍스트 정리

            // The header must sit directly in a Grid. The markers on the other headers in that
            // Grid are cleared, so at most one header shows ▼.
            var buttonGrid = button.Parent as Grid;
            foreach (var child in buttonGrid.Children)
            {
                var otherButton = child as Button;
                if (otherButton != null && otherButton != button)
                    otherButton.Text = otherButton.Text.Replace("▼", "");
            }

            if (columnMappings.ContainsKey(columnName))
            {
                string actualPropertyName = columnMappings[columnName];

                // ItemsSource becomes a lazily ordered view over M_CommonList instead of the list
                // itself. GetPropertyValue runs whenever the view is enumerated.
                CV_OrderList.ItemsSource = Common_Datas.L_SortDesc
                    ? Common_Datas.M_CommonList.OrderBy(x => GetPropertyValue(x, actualPropertyName))
                    : Common_Datas.M_CommonList.OrderByDescending(x => GetPropertyValue(x, actualPropertyName));

                button.Text = Common_Datas.L_SortDesc ? columnName : columnName + "▼";
            }
            // The clicked button is stored even when its header is not mapped, so Get_PPList
            // replays it after the next load.
            Common_Datas.L_SortBut = (Button)sender;
            activityIndicator.IsRunning = false;
        }

        private async void B_Check_Clicked(object sender, EventArgs e)
        {//J : 작업검색

            // The search box text becomes the barcode argument of the query.
            Common_Datas.Selected_Barcode = E_Search.Text;
            await Get_PPList();

            if (CV_OrderList.ItemsSource != null)
            {
                // A single match is captured as the selection before the push. Pushing Act_Product
                // triggers OnDisappearing, which clears M_CommonList, while SEL_CommonList2 keeps
                // its reference to the row.
                if (Common_Datas.M_CommonList.Count == 1)
                {
                    Common_Datas.SEL_CommonList2 = (from Model_Common Mcc in CV_OrderList.ItemsSource
                                                    select Mcc).FirstOrDefault();

                    await Navigation.PushAsync(new Act_Product());
                    E_Search.Text = string.Empty;
                    Common_Datas.Selected_Barcode = string.Empty;
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("검색어에 해당하는 데이터가 없습니다.");
            }
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // An order whose Str9 contains "시작전" cannot be worked from here. Confirming pops back
            // to the previous page, and declining stays without reloading.
            if (Common_Datas.SEL_CommonList.Str9.Contains("시작전"))
            {
                bool isAnswer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Common_Datas.GetAppName, "시작전입니다. 시작하려면 주문서를 다시 선택하세요.\r\n주문서 선택화면으로 이동 합니다.", "확인", "아니요 좀 더 볼께요.");
                activityIndicator.IsRunning = false;
                if (isAnswer) { await Navigation.PopAsync(); }
                return;
            }

            ((Button)sender).IsEnabled = false;
            string sBut = ((Button)sender).Text;
            activityIndicator.IsRunning = true;


            // "수집보기" and "완료보기" swap l_gb between 1 and 2 and switch B_1's label to the other
            // choice. Declining "전체완료", or any other label, reloads with l_gb unchanged.
            switch (sBut)
            {
                case "수집보기":
                    l_gb = 1;
                    B_1.Text = "완료보기";
                    break;
                case "완료보기":
                    l_gb = 2;
                    B_1.Text = "수집보기";
                    break;
                case "전체완료":
                    bool isAnswer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Common_Datas.GetAppName, "전체 리스트를 포장 대기로 처리 합니다.", "확인", "아니요 다시생각할께요.");
                    if (isAnswer)
                    {
                        l_gb = 25;
                        // Sets the whole order to l_gb 25 and updates the cached Str9, so the
                        // previous page sees the new status when this page is popped.
                        Common_Datas.Set_JuniGB(Common_Datas.SEL_CommonList.Str0, l_gb.ToString(), null);
                        Common_Datas.SEL_CommonList.Str9 = "포장대기";
                        await Navigation.PopAsync(); return;
                    }
                    break;
            }
            // Every search value is cleared, so the reload uses only the status filter.
            Common_Datas.Search_StrPP = Common_Datas.Selected_Barcode = E_Search.Text = string.Empty;
            await Get_PPList();
            ((Button)sender).IsEnabled = true;
            activityIndicator.IsRunning = false;
        }

        private async void B_Print_Button_Clicked(object sender, EventArgs e)
        {//J : 출력
            I_print.IsVisible = false;
            I_Info.IsVisible = false;
            // The alert shows the count from before the increment. With "3 번 출력", it reads "3 번 출력
            // 입력" and the button then shows 4.
            Common_Datas.Set_JuniQ(Common_Datas.SEL_CommonList.Str0, "", 0, "4");
            DependencyService.Get<IMessage>().ShortAlert(B_Print.Text + " 입력");
            ptrNumber += 1;
            B_Print.Text = $"{ptrNumber} 번 출력";

            I_print.IsVisible = false;
            I_Info.IsVisible = false;
            // I_print and I_Info are hidden for Delay_msec and then shown again. The same sequence
            // ends B_Info_Button_Clicked.
            await Task.Delay(Common_Datas.Delay_msec);
            I_Info.IsVisible = true;
            I_print.IsVisible = true;
        }

        private async void B_Scan_Clicked(object sender, EventArgs e)
        {//J : 스캐너
            Common_Datas.Search_StrPP = E_Search.Text;
            // Search_StrPP is saved before this check, so it is kept even when the scan is
            // refused.
            if (Common_Datas.SEL_CommonList.Str9.Contains("시작전"))
            {
                bool isAnswer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Common_Datas.GetAppName, "시작전입니다. 시작하려면 주문서를 다시 선택하세요.\r\n주문서 선택화면으로 이동 합니다.", "확인", "아니요 좀 더 볼께요.");
                activityIndicator.IsRunning = false;
                if (isAnswer) { await Navigation.PopAsync(); }
                return;
            }
            // Clearing the barcode before pushing ScanPage means OnAppearing runs a barcode search
            // on return only if Selected_Barcode was set again meanwhile. Otherwise it reloads the
            // unfiltered list.
            Common_Datas.Selected_Barcode = string.Empty;
            await Navigation.PushAsync(new ScanPage());
        }

        private async void B_Info_Button_Clicked(object sender, EventArgs e)
        {//J : 정보보이기, 숨기기
            string sBut = B_Info.Text;
            I_Info.IsVisible = false;
            I_print.IsVisible = false;

            if (sender is Button mybut)
            {
                // The new state is chosen from the sender's label. "숨기기▲" collapses the F_ panels
                // and sets the GR_ row heights to 0, and any other label restores them with
                // automatic heights.
                if (mybut.Text.Contains("숨기기▲"))
                {
                    sBut = "보이기▼";
                    F_1.IsVisible = false;
                    F_2.IsVisible = false;
                    F_3.IsVisible = false;
                    F_4.IsVisible = false;
                    GR_4.Height = 0;
                    GR_5.Height = 0;
                    GR_6.Height = 0;
                }
                else
                {
                    sBut = "숨기기▲";
                    F_1.IsVisible = true;
                    F_2.IsVisible = true;
                    F_3.IsVisible = true;
                    F_4.IsVisible = true;
                    GR_4.Height = GridLength.Auto;
                    GR_5.Height = GridLength.Auto;
                    GR_6.Height = GridLength.Auto;
                }
                B_Info.Text = sBut;
            }
            I_print.IsVisible = false;
            I_Info.IsVisible = false;
            await Task.Delay(Common_Datas.Delay_msec);
            I_Info.IsVisible = true;
            I_print.IsVisible = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The shared list and barcode are reset whenever the page leaves the screen, including
            // when it pushes Act_Product or ScanPage. OnAppearing therefore starts from an empty
            // list.
            Common_Datas.M_CommonList.Clear();
            Common_Datas.Selected_Barcode = string.Empty;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A barcode left by another page triggers a filtered load, and a single match opens
            // Act_Product directly.
            if (!string.IsNullOrEmpty(Common_Datas.Selected_Barcode))
            {
                await Get_PPList();

                if (CV_OrderList.ItemsSource != null)
                {
                    if (Common_Datas.M_CommonList.Count == 1) //한건일 경우 바로 시작
                    {
                        Common_Datas.SEL_CommonList2 = (from Model_Common Mcc in CV_OrderList.ItemsSource
                                                        select Mcc).FirstOrDefault();
                        await Navigation.PushAsync(new Act_Product());
                        Common_Datas.Selected_Barcode = string.Empty;
                    }
                }
                else
                {
                    // When nothing was found, the barcode is copied into the search box and
                    // Search_StrPP and the same query is run again. A toast is shown if that still
                    // finds nothing.
                    Common_Datas.Search_StrPP = E_Search.Text = Common_Datas.Selected_Barcode;
                    await Get_PPList();
                    if (CV_OrderList.ItemsSource == null)
                    {
                        DependencyService.Get<IMessage>().ShortAlert("검색어에 해당하는 데이터가 없습니다.");
                    }
                }
            }
            else
            {
                // Without a barcode, all search values are cleared and the list is loaded with
                // only the status filter.
                Common_Datas.Search_StrPP = Common_Datas.Selected_Barcode = E_Search.Text = string.Empty;
                await Get_PPList();
                await Get_PPList();
            }
        }

        private void E_Search_Unfocused(object sender, FocusEventArgs e)
        {
            // Trims the text and copies it into both shared search fields. An empty box leaves
            // those fields as they were.
            if (!string.IsNullOrEmpty(E_Search.Text))
            {
                Common_Datas.Search_StrPP = Common_Datas.Selected_Barcode = E_Search.Text = E_Search.Text.Trim();
            }
        }

        private void E_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs only when the box is emptied. The unfocus handler then does nothing because the
            // text is empty, so the shared search values keep their last non-empty contents.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                E_Search_Unfocused(sender, null);
            }
        }
    }
}
