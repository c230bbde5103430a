using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelneRex.ModelCS;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class List_Orders : ContentPage
    {
        bool isNavigating;

        private readonly Dictionary<string, string> columnMappings = new Dictionary<string, string>()
        {
            { "매장(주문처)", "Str1" },
            { "발주코드", "Str0" },
            { "참조", "Str2" },
            { "제품", "Str4" },
            { "발주", "Str3" },
            { "주문일", "Str5" },
            { "작업유무", "Str9" },
            { "적요", "Str12" },
            { "작업자", "Str10" }
        };

        private readonly Dictionary<string, bool> sortStates = new Dictionary<string, bool>();

        public List_Orders()
        {
            InitializeComponent();

            Common_Datas.Search_WH = "전체";
            L_WH.Text = Common_Datas.Search_WH;
        }

        public async Task Get_Product()
        {
            string v_curpage = MethodBase.GetCurrentMethod()?.DeclaringType.FullName;

            #region Local Variable

            string v_SQL = string.Empty;
            
            string v_Str1 = string.Empty; // 검색어
            string v_Str2 = L_WH.Text;    // 창고
            string v_Str3 = "";           // 담당자

            string v_Str_GB = L_GB.Text;    // 구분

            if (!string.IsNullOrEmpty(E_Search.Text))
            {
                E_Search.Text = E_Search.Text.Trim();
                v_Str1 = E_Search.Text;
            }
            #endregion

            isNavigating = false;
            activityIndicator.IsRunning = true;
            await Task.Delay(Common_Datas.Delay_msec);

            #region Set Value

            if (v_Str2.Equals("전체")) v_Str2 = "";

            switch (Common_Datas.Selected_Num)
            {
                case 2:
                        L_Head.Text = "수집 주문서";

                    if (string.IsNullOrEmpty(Common_Datas.Search_StrGB)) Common_Datas.Search_StrGB = "시작전+수집중"; 
                    break;

                case 3:
                        L_Head.Text = "포장 주문서";

                    if (string.IsNullOrEmpty(Common_Datas.Search_StrGB)) Common_Datas.Search_StrGB = "포장대기+포장중";
                    break;
            }
            
            L_GB.Text = Common_Datas.Search_StrGB;

            switch (Common_Datas.Search_StrGB)
            {
                case "시작전+수집중":
                    v_Str_GB = " AND (strgb = ''시작전'' OR strgb = ''수집중'') ";
                    break;

                case "포장대기+포장중":
                    v_Str_GB = " AND (strgb = ''포장대기'' OR strgb = ''포장중'') ";
                    break;
                
                case "수집완료": case "포장대기": case "포장완료": case "완료": case "포장중": case "수집중": case "시작전": default:
                    v_Str_GB = " AND strgb = ''" + Escape_SQL(Escape_SQL(Common_Datas.Search_StrGB)) + "'' ";
                    break;
            }


            // 전체 버튼 Background Color
            var v_DynamicColor = "ButColor" + Common_Datas.Selected_Num.ToString(); 
            Resources["DynamicColor"] = (Color)Application.Current.Resources[v_DynamicColor];

            Common_Datas.M_CommonList.Clear(); 
            #endregion

            // query
            v_SQL = "CALL `JuNi_Cal`('2', '"
                  + Escape_SQL(v_Str1) + "', '"
                  + Escape_SQL(v_Str2) + "', '"
                  + v_Str3 + "', '"
                  + v_Str_GB + "', '', '', '', '', '')";

            var v_reader = await Common_Datas.ExeSQL(v_curpage, v_SQL, 3);
            if (v_reader == null) 
            {
                DependencyService.Get<IMessage>().ShortAlert("SQL 연결에 실패했습니다.");
                activityIndicator.IsRunning = false;
                return;
            }
            // 데이터가 0이상 있을 때
            if (v_reader.HasRows)
            {
                int v_Num = v_reader.FieldCount;
     
                while (v_reader.Read())
                {
                    Common_Datas.M_CommonList.Add
                    (
                        new Model_Common( v_Num <= 0 ?"":v_reader[0]?.ToString() ?? "" 
                                        , v_Num <= 1 ?"":v_reader[1]?.ToString() ?? "" 
                                        , v_Num <= 2 ?"":v_reader[2]?.ToString() ?? "" 
                                        , v_Num <= 3 ?"":v_reader[3]?.ToString() ?? ""
                                        , v_Num <= 4 ?"":v_reader[4]?.ToString() ?? ""
                                        , v_Num <= 5 ?"":v_reader[5]?.ToString() ?? ""
                                        , v_Num <= 6 ?"":v_reader[6]?.ToString() ?? ""
                                        , v_Num <= 7 ?"":v_reader[7]?.ToString() ?? "" 
                                        , v_Num <= 8 ?"":v_reader[8]?.ToString() ?? "" 
                                        , v_Num <= 9 ?"":v_reader[9]?.ToString() ?? ""
                                        , v_Num <= 10 ?"":v_reader[10]?.ToString() ?? ""
                                        , v_Num <= 11 ?"":v_reader[11]?.ToString() ?? ""
                                        , v_Num <= 12 ?"":v_reader[12]?.ToString() ?? ""
                                        , v_Num <= 13 ?"":v_reader[13]?.ToString() ?? ""
                                        , v_Num <= 14 ?"":v_reader[14]?.ToString() ?? "" 
                                        , v_Num <= 15 ?"":v_reader[15]?.ToString() ?? "" 
                                        , v_Num <= 16 ?"":v_reader[16]?.ToString() ?? ""
                                        , v_Num <= 17 ?"":v_reader[17]?.ToString() ?? ""
                                        , v_Num <= 18 ?"":v_reader[18]?.ToString() ?? ""
                                        , v_Num <= 19 ?"":v_reader[19]?.ToString() ?? ""
                                        , v_Num <= 20 ?"":v_reader[20]?.ToString() ?? "" 
                                        , v_Num <= 21 ?"":v_reader[21]?.ToString() ?? "" 
                                        , v_Num <= 22 ?"":v_reader[22]?.ToString() ?? ""
                                        , v_Num <= 23 ?"":v_reader[23]?.ToString() ?? ""
                                        , v_Num <= 24 ?"":v_reader[24]?.ToString() ?? "" 
                        )
                    );
                }

                CV_OrderList.ItemsSource = null;
                CV_OrderList.ItemsSource = Common_Datas.M_CommonList;
            }
            else 
            {
                // A sorted view holds its own copy of the rows, so the emptied list is set again.
                CV_OrderList.ItemsSource = Common_Datas.M_CommonList;
                DependencyService.Get<IMessage>().ShortAlert("검색된 데이터가 없습니다.");
                await Task.Delay(Common_Datas.Delay_1sec);
            }

            activityIndicator.IsRunning = false;
            v_reader.Dispose();
        }

        private static string Escape_SQL(string p_Value)
        {
            return (p_Value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
        }
        
        private object GetPropertyValue(object obj, string propertyName)
        {
            var property = obj.GetType().GetProperty(propertyName);
            object value = property?.GetValue(obj);

            // "발주" 및 "제품" 열을 정수로 변환
            if (propertyName == "Str3" || propertyName == "Str4")
            {
                return int.TryParse(value?.ToString(), out int intValue) ? intValue : 0;
            }

            return value;
        }
        
#if LEGACY
        private async void CV_OrderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CV_OrderList.SelectedItem is Model_Common selectedOrder && !isNavigating)
            {
                isNavigating = true;

                Common_Datas.Get_OrderGetroup = selectedOrder.Str0;
                await Navigation.PushAsync(new Page_Product());

                isNavigating = false;
            }
        }
#endif
        
        private async void LV_Sorting_Clicked(object sender, EventArgs e)
        {
            if (CV_OrderList.ItemsSource == null) return;

            activityIndicator.IsRunning = true;
            await Task.Delay(Common_Datas.Delay_msec);

            Button button = (Button)sender;
            string columnName = button.Text.Replace("▼", ""); // 현재 컬럼 이름 가져오기

            // 모든 버튼의 텍스트를 초기화 (다른 버튼의 ▼ 제거)
            foreach (var child in ((Grid)button.Parent).Children)
            {
                if (child is Button otherButton && otherButton != button)
                {
                    otherButton.Text = otherButton.Text.Replace("▼", ""); // 다른 버튼은 ▼ 제거
                }
            }

            // 현재 클릭한 버튼의 정렬 상태 토글
            bool isAscending = button.Text.EndsWith("▼");

            if (columnMappings.TryGetValue(columnName, out string propertyPath))
            {
                CV_OrderList.ItemsSource = isAscending ?
                    Common_Datas.M_CommonList.OrderBy(x => GetPropertyValue(x, columnMappings[columnName])) :
                    Common_Datas.M_CommonList.OrderByDescending(x => GetPropertyValue(x, columnMappings[columnName]));

                // 현재 버튼에만 화살표 추가
                button.Text = isAscending ? columnName : columnName + "▼";
            }

            activityIndicator.IsRunning = false;
        }

        private async void Tapped_WH(object sender, EventArgs e)
        {
            #region Clear 
            Common_Datas.Pop_Str = string.Empty;

            if (!string.IsNullOrEmpty(L_WH.Text))
            {
                E_Search.Text = string.Empty;
                L_WH.Text = string.Empty; 
            
                await Get_Product();
            }

            Common_Datas.M_POPList.Clear();
            #endregion

            Common_Datas.M_POPList.Add("전체");

            for (int i = 0; i < Common_Datas.M_CommonList.Count; i++)
            {
                Common_Datas.M_POPList.Add(Common_Datas.M_CommonList[i].Str1);
            }
            Common_Datas.M_POPList = new HashSet<string>(Common_Datas.M_POPList).ToList();

            // Common 공통 팝업
            var v_Pop = (string)await Navigation.ShowPopupAsync(new Pop_Common("WH"));

            if (string.IsNullOrEmpty(v_Pop))
            {
                L_WH.Text = Common_Datas.Search_WH; 
                E_Search.Text = string.Empty;

                await Get_Product();   
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }

        private async void Tapped_GB(object sender, EventArgs e)
        {
            #region Clear
            Common_Datas.Search_StrGB = string.Empty; // 공통 구분 검색
            Common_Datas.Pop_Str = string.Empty; // 어떤 화면에서 Navigation 왔는지
            Common_Datas.M_POPList.Clear();
            #endregion

            switch (Common_Datas.Selected_Num)
            {
                // 수집 주문서
                case 2:
                    Common_Datas.M_POPList.Add("시작전+수집중");
                    Common_Datas.M_POPList.Add("시작전");
                    Common_Datas.M_POPList.Add("수집중");
                    Common_Datas.M_POPList.Add("수집완료");
                    Common_Datas.M_POPList.Add("포장대기");
                    break;
                // 포장 주문서
                case 3:
                    Common_Datas.M_POPList.Add("포장대기+포장중");
                    Common_Datas.M_POPList.Add("포장중");
                    Common_Datas.M_POPList.Add("포장완료");
                    break;
            }

            // Common 공통 팝업
            var v_Pop = (string)await Navigation.ShowPopupAsync(new Pop_Common("GB"));

            if (string.IsNullOrEmpty(v_Pop))
            {
                L_GB.Text = Common_Datas.Search_StrGB;
                E_Search.Text = string.Empty;

                await Get_Product();   
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }

        private async void B_Check_Clicked(object sender, EventArgs e)
        {
            await Get_Product();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Common_Datas.Search_WH = "전체";
            L_WH.Text = Common_Datas.Search_WH; 

            await Get_Product();
        }
    }
}
