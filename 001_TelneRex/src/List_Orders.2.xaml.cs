using BarcodeScanner.Mobile;
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

using Xamarin.CommunityToolkit.Extensions;
#if LEGACY
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.Models;
#endif
using Xamarin.Essentials;
using MySqlConnector;

namespace TelneRex
{
#if LEGACY
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class List_Orders : ContentPage
    {
#if LEGACY
        List<MO_InspectRouting> temporary_List;

        private int clicked = 0;

        private int HDnum = 0;
#endif

        private Label L_Head;
        private Label L_WH;
        private Label L_GB;
        private Entry E_Search;
        private Button B_Check;
        private ActivityIndicator activityIndicator;
        private RefreshView Ref_View;
        private CollectionView CV_OrderList;

#if LEGACY
        public List_Orders()
        {
            InitializeComponent();
            Title = "발주서 리스트";
            NavigationPage.SetHasBackButton(this, false); //안드로이드 백버튼 비활성
            NavigationPage.SetHasNavigationBar(this, false); // 안드로이드 네비게이션 바 여부 비활성
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true); // Safe Area 설정 (iOS 노치 등 회피)
        }
#endif

        /// <summary>
        /// 화면 구성
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // 상단 헤더
            var headerLayout = new StackLayout { VerticalOptions = LayoutOptions.Start };
            headerLayout.Children.Add(new HeaderNavigationBar());

            // 조회 조건 영역
            var searchGrid = new Grid();
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = ResourceGridLength("UImageSize80") });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.8, GridUnitType.Star) });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });

            L_Head = new Label
            {
                Text = "주문서 보기",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = Convert.ToDouble(Resource("TitleHeight")),
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Resource("PrimaryColor"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            L_Head.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            searchGrid.Children.Add(L_Head, 0, 3, 0, 1);

            // 매장(주문처) 선택
            var storeFrame = new Frame { BorderColor = (Color)Resource("TopColor1") };
            var storeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            storeTap.Tapped += Tapped_WH;
            storeFrame.GestureRecognizers.Add(storeTap);
            var storeLayout = new StackLayout();
            storeLayout.Children.Add(new Label
            {
                Text = "매장(주문처)",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            });
            storeLayout.Children.Add(new BoxView
            {
                Color = (Color)Resource("TopColor1"),
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill
            });
            L_WH = new Label
            {
                Text = "전체",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            storeLayout.Children.Add(L_WH);
            storeFrame.Content = storeLayout;
            searchGrid.Children.Add(storeFrame, 0, 2, 1, 2);

            // 진행상태 선택
            var statusFrame = new Frame { BorderColor = (Color)Resource("TopColor1") };
            var statusTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            statusTap.Tapped += Tapped_GB;
            statusFrame.GestureRecognizers.Add(statusTap);
            var statusLayout = new StackLayout();
            statusLayout.Children.Add(new Label
            {
                Text = "진행상태",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            });
            statusLayout.Children.Add(new BoxView
            {
                Color = (Color)Resource("TopColor1"),
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill
            });
            L_GB = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            statusLayout.Children.Add(L_GB);
            statusFrame.Content = statusLayout;
            searchGrid.Children.Add(statusFrame, 2, 3, 1, 2);

            // 검색 입력
            E_Search = new Entry
            {
                Placeholder = "매장(주문처), 발주코드, 참조, 제품수, 발주수량, 작업자",
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Entry)),
                BackgroundColor = Color.Transparent
            };
            E_Search.Completed += B_Check_Clicked;
            searchGrid.Children.Add(E_Search, 0, 2, 2, 3);

            B_Check = new Button
            {
                Text = "검색",
                TextColor = (Color)Resource("PrimaryColor")
            };
            B_Check.Clicked += B_Check_Clicked;
            B_Check.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            searchGrid.Children.Add(B_Check, 2, 3, 2, 3);

            activityIndicator = new ActivityIndicator
            {
                IsEnabled = false,
                IsRunning = false,
                Opacity = 50
            };
            searchGrid.Children.Add(activityIndicator, 0, 3, 0, 3);

            var searchLayout = new StackLayout();
            searchLayout.Children.Add(searchGrid);

            var bodyLayout = new StackLayout();
            bodyLayout.Children.Add(searchLayout);

            // 발주 목록 영역 (가로 스크롤)
            var listGrid = new Grid
            {
                WidthRequest = 600,
                BackgroundColor = Color.AliceBlue
            };
            listGrid.RowDefinitions.Add(new RowDefinition { Height = ResourceGridLength("InputHeight") });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // 정렬 버튼
            string[] sortTexts = { "작업유무", "매장(주문처)", "발주코드", "참조", "제품", "발주", "작업자" };
            double[] sortWidths = { 1.5, 3, 2, 1, 1, 1, 1.5 };
            var sortGrid = new Grid();
            for (int i = 0; i < sortWidths.Length; i++)
                sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(sortWidths[i], GridUnitType.Star) });
            for (int i = 0; i < sortTexts.Length; i++)
            {
                var sortButton = new Button
                {
                    Text = sortTexts[i],
                    BackgroundColor = (Color)Resource("TopColor1"),
                    FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Button)),
                    TextColor = (Color)Resource("PrimaryColor")
                };
                sortButton.Clicked += LV_Sorting_Clicked;
                sortGrid.Children.Add(sortButton, i, 0);
            }
            var sortLayout = new StackLayout { HeightRequest = Convert.ToDouble(Resource("UImageSize80")) };
            sortLayout.Children.Add(sortGrid);
            listGrid.Children.Add(sortLayout, 0, 7, 0, 1);

            Ref_View = new RefreshView { IsEnabled = false };
            CV_OrderList = new CollectionView
            {
                EmptyView = "해당 데이터가 없습니다.",
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            CV_OrderList.SelectionChanged += CV_OrderList_SelectionChanged;
            Grid.SetRow(CV_OrderList, 1);
            Grid.SetColumn(CV_OrderList, 0);
            Grid.SetColumnSpan(CV_OrderList, 7);
            Ref_View.Content = CV_OrderList;
            listGrid.Children.Add(Ref_View, 0, 7, 1, 2);

            var listLayout = new StackLayout { Margin = (Thickness)Resource("PopMarginT") };
            listLayout.Children.Add(listGrid);

            bodyLayout.Children.Add(new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = listLayout
            });

            var rootLayout = new StackLayout { Margin = (Thickness)Resource("PageMargin") };
            rootLayout.Children.Add(headerLayout);
            rootLayout.Children.Add(bodyLayout);
            Content = rootLayout;
        }

        /// <summary>
        /// 앱 리소스 조회
        /// </summary>
        private static object Resource(string key)
        {
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// 앱 리소스를 GridLength 로 조회
        /// </summary>
        private static GridLength ResourceGridLength(string key)
        {
            object value = Resource(key);
            // A resource may be stored either as a GridLength or as a number; a number becomes an
            // absolute length, e.g. 80 gives GridLength(80).
            return value is GridLength length ? length : new GridLength(Convert.ToDouble(value));
        }

#if LEGACY
        /// <summary>
        /// 보기 시 이벤트 처리
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                method.SetStatusBarMode(true);

                // Any of the work_view values "Y", "A" or "B" means logistics work is running; the
                // code list is then not reloaded and the page keeps its previous data.
                if(method.work_view == "Y" || method.work_view == "A" || method.work_view == "B")
                {
                    method.ToastMessage(method.Language == "KR" ? "물류 처리중.." : "Logistics Processing..", ToastDuration.Long);
                    Work_View(method.work_view);
                    return;
                }
                // The code list must be awaited before Work_View so the search button colour is
                // set after the list has loaded.
                await GetCodeList();    // 검색 코드 리스트 호출
                Work_View(method.work_view);
            }
            catch (Exception ex)
            {
                if (method.Status == true)
                    method.ErrorMessage(method.Language == "KR" ? "발주서 리스트 화면 로드 오류" : "Orders screen loading error", ex, "0", "OnAppearing"); // 오류 메시지
            }
        }

        
        /// <summary>
        /// 물류 처리 함수
        /// </summary>
        /// <param name="work_view"></param>
        private void Work_View(string work_view)
        {
            // Only "Y" gets the highlighted colour; every other value, including null, falls back
            // to DynamicColor.
            if (work_view == "Y")
                B_Check.SetDynamicResource(Button.BackgroundColorProperty, "PrimaryColor");
            else B_Check.SetDynamicResource(Button.BackgroundColorProperty, "DynamicColor");
        }

        /// <summary>
        /// 검색바 엔터키 이벤트 
        /// </summary>
        private void B_Check_Clicked(object sender, EventArgs e)
        {
            try
            {
                method.ShowToast();
                if (E_Search.Text == "" || E_Search.Text == null)
                {
                    // GetCodeList is not awaited, so the toast shows before the reload finishes
                    // and any failure in it escapes this try.
                    GetCodeList();
                    method.ToastMessage(method.Language == "KR" ? "모든 데이터를 불러옵니다." : "It loads all data.", ToastDuration.Short);
                    return;
                }
                SearchHouseDivList(E_Search.Text);
                // The box is cleared after a search so the next empty submit reloads all data.
                E_Search.Text = null;
            }
            catch
            {
                method.ShowToast();
            }

        }

        /// <summary>
        /// 정렬 버튼 클릭시 이벤트
        /// </summary>
        private void LV_Sorting_Clicked(object sender, EventArgs e)
        {
            try
            {
                ShowToast();
                SortingHouseDivList(((Button)sender).Text);
            }
            catch
            {
                ShowToast();
            }
        }

        /// <summary>
        /// 발주 정보 그리드 선택 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
       private void CV_OrderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ShowToast();
                // Only the first selected item is used; with single selection an empty
                // CurrentSelection, as after SelectedItem is reset to null, throws here and is
                // swallowed by the catches below.
                MO_InspectRouting process = (MO_InspectRouting)e.CurrentSelection[0];
                bool flag = false;
                int chekc_number = 0;
                // The order opened is the first one in method.p_Orders whose CheckNum is "-1", not
                // the tapped row; the tapped row only supplies the header fields copied below.
                for (int i = 0; i < method.p_Orders.Count; i++)
                {
                    if (method.p_Orders[i].CheckNum == "-1")
                    {
                        flag = true;
                        chekc_number = i;
                        break;
                    }
                }

                // When no order has CheckNum "-1", everything counts as finished, so the selection
                // is cleared and nothing opens.
                if(!flag)
                {
                    method.ToastMessage(method.Language == "KR" ? "모두 완료된 건입니다." : "Everything has been completed.", ToastDuration.Short);
                    ((CollectionView)sender).SelectedItem = null;
                    return;
                }
                else
                {
                    // HD_NUM is stored with "$" characters; after stripping them, a value that is
                    // not a whole number or exceeds the Int32 range throws FormatException or
                    // OverflowException, which is caught below without a message.
                    HDnum = Convert.ToInt32(process.HD_NUM.Replace("$", ""));
                    method.BJ_Date = process.BJDate;
                    method.BJ_Num = process.BJNum;
                    method.BJ_CVNo = process.CVNo;
                    method.BJ_HData = process.HData;
                    method.BJ_WHData = process.WHData;
                    // The position found above is passed to the detail page as a string index into
                    // method.p_Orders.
                    method.index = chekc_number.ToString();
                    // Both sorts run on the chosen unfinished order before the detail page is
                    // pushed, so that page starts from data already sorted by WHData and HData.
                    method.DataSorting(0, method.p_Orders[chekc_number].WHData);
                    method.DataSorting(1, method.p_Orders[chekc_number].HData);
                    Page OD = new List_Order_Detail();
                    Navigation.PushAsync(OD);
                }
                ((CollectionView)sender).SelectedItem = null;
            }
            // 성능을 위한 Exception 처리
            catch (ArgumentNullException) { }
            catch (ArgumentOutOfRangeException) { }
            catch (IndexOutOfRangeException) { }
            catch (FormatException) { }
            catch (OverflowException) { }
            catch(NullReferenceException) { }
        }

        /// <summary>
        /// 검색바 엔터키 이벤트 처리
        /// </summary>
        private void Completed_CheckCode(object sender, EventArgs e)
        {
            try
            {
                method.ShowToast();
                if (E_Search.Text == "" || E_Search.Text == null)
                {
                    method.ToastMessage(method.Language == "KR" ? "발주코드를 입력하지 않았습니다." : "Did not enter the ordering code.", ToastDuration.Short);
                    return;
                }
                Page PM = new Dashboard();
                PM.Title = "버튼 화면";
                method.v_set_toisttxt(E_Search.Text);
                Navigation.PushAsync(PM, false);
                E_Search.Text = "";
            }
            catch
            {
                method.ShowToast();
            }
        }

        /// <summary>
        /// 화면 Refresh 이벤트 처리
        /// </summary>
        private void Ref_View_Refreshing(object sender, EventArgs e)
        {
            try
            {
                Refreshing();
            }
            // 오류 발생 전 화면으로 돌아감
            catch (Exception ex)
            {
                // Errors are shown only while method.Status is true, but the page is rebuilt
                // either way.
                if (method.Status == true)
                    method.ErrorMessage(method.Language == "KR" ? "발주서 새로고침 오류" : "Orders screen loading error", ex, HDnum.ToString(), "Ref_View_Refreshing"); // 오류 메시지
                Ref_View.IsRefreshing = false;
                // Recovery pushes a fresh List_Orders without animation and then removes this one,
                // so the stack depth stays the same.
                Page Screen = new List_Orders();
                Navigation.PushAsync(Screen, false);
                Navigation.RemovePage(this);
            }
        }
#endif
    }
}
