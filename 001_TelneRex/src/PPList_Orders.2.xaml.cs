using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
#if LEGACY
using TelneRex.Service;
using TelneRex.Model;
using TelneRex.ViewModel;
using TelneRex.NewPage;
#endif

using Xamarin.Essentials;
using MySqlConnector;

namespace TelneRex
{
#if LEGACY
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class PPList_Orders : ContentPage
    {
        Grid G_1;
        RowDefinition GR_4, GR_5, GR_6, GR_7;
        Label L_Head, L_Ordernum, L_Warehouse, L_Adate, L_Name2, L_Etc1, L_Addr2;
        Button B_1, B_2, B_Info, B_Print, B_Scan, B_Check;
        Image I_1, I_2, I_Info, I_print;
        Frame F_1, F_2, F_3, F_4;
        Entry E_Search;
        ActivityIndicator activityIndicator;
        CollectionView CV_OrderList;

#if LEGACY
        // 필요 클래스 초기화
        GlobalData Ser = new GlobalData();
#endif


        /// <summary>
        /// Both timestamps start at page construction.
        /// </summary>
        DateTime timeReload = DateTime.Now;
        DateTime timeClick = DateTime.Now;

      
        public PPList_Orders()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole page in code; the fields assigned here are not declared with
        /// initializers.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // 상단 헤더
            var headerLayout = new StackLayout { VerticalOptions = LayoutOptions.Start };
            headerLayout.Children.Add(new HeaderNavigationBar());

            // 주문서 정보
            G_1 = new Grid();
            GR_4 = new RowDefinition { Height = GridLength.Auto };
            GR_5 = new RowDefinition { Height = GridLength.Auto };
            GR_6 = new RowDefinition { Height = GridLength.Auto };
            GR_7 = new RowDefinition { Height = new GridLength(40) };
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(66) });
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            G_1.RowDefinitions.Add(GR_4);
            G_1.RowDefinitions.Add(GR_5);
            G_1.RowDefinitions.Add(GR_6);
            G_1.RowDefinitions.Add(GR_7);

            L_Head = new Label
            {
                Text = "주문서 상세 보기",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = (double)GetResource("TitleHeight"),
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)GetResource("PrimaryColor"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            L_Head.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            AddToGrid(G_1, L_Head, 0, 0, 1, 4);

            B_1 = new Button
            {
                BackgroundColor = (Color)GetResource("piColor2"),
                Text = "완료보기",
                TextColor = Color.Black,
                IsVisible = true
            };
            SetActionButtonStyle(B_1);
            B_1.Clicked += Button_Clicked;
            AddToGrid(G_1, B_1, 1, 0, 1, 2);

            I_1 = new Image
            {
                Source = GetImageResource("TelneRex.CommonImages.pid0.png"),
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0),
                InputTransparent = true,
                IsVisible = true
            };
            AddToGrid(G_1, I_1, 1, 0);

            B_2 = new Button
            {
                BackgroundColor = (Color)GetResource("paColor2"),
                Text = "전체완료",
                TextColor = Color.Black,
                IsVisible = true
            };
            SetActionButtonStyle(B_2);
            B_2.Clicked += Button_Clicked;
            AddToGrid(G_1, B_2, 1, 2, 1, 2);

            I_2 = new Image
            {
                Source = GetImageResource("TelneRex.CommonImages.pid1.png"),
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0),
                InputTransparent = true,
                IsVisible = true
            };
            AddToGrid(G_1, I_2, 1, 2);

            L_Ordernum = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            L_Warehouse = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var orderLayout = new StackLayout();
            orderLayout.Children.Add(L_Ordernum);
            orderLayout.Children.Add(L_Warehouse);
            var orderFrame = new Frame
            {
                BorderColor = (Color)GetResource("TopColor1"),
                Content = orderLayout
            };
            AddToGrid(G_1, orderFrame, 2, 0, 1, 4);

            B_Info = new Button
            {
                Text = "숨기기▲",
                TextColor = Color.Black,
                IsVisible = true
            };
            B_Info.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            B_Info.Clicked += B_Info_Button_Clicked;
            SetActionButtonStyle(B_Info);
            AddToGrid(G_1, B_Info, 3, 0, 1, 2);

            I_Info = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = GetImageResource("TelneRex.CommonImages.info.png"),
                InputTransparent = true,
                IsVisible = true
            };
            AddToGrid(G_1, I_Info, 3, 0);

            B_Print = new Button
            {
                Text = "1 번 출력",
                TextColor = Color.Blue,
                IsVisible = true
            };
            B_Print.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            B_Print.Clicked += B_Print_Button_Clicked;
            SetActionButtonStyle(B_Print);
            AddToGrid(G_1, B_Print, 3, 2, 1, 2);

            I_print = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = GetImageResource("TelneRex.CommonImages.printout.png"),
                InputTransparent = true,
                IsVisible = true
            };
            AddToGrid(G_1, I_print, 3, 2);

            L_Adate = new Label();
            F_1 = CreateInfoFrame("주문일자", L_Adate);
            AddToGrid(G_1, F_1, 4, 0, 1, 2);

            L_Name2 = new Label();
            F_2 = CreateInfoFrame("주문자", L_Name2);
            AddToGrid(G_1, F_2, 4, 2, 1, 2);

            L_Etc1 = new Label();
            F_3 = CreateInfoFrame("참조", L_Etc1);
            AddToGrid(G_1, F_3, 5, 0, 1, 4);

            L_Addr2 = new Label();
            F_4 = CreateInfoFrame("특이사항/배송정보", L_Addr2);
            AddToGrid(G_1, F_4, 6, 0, 1, 4);

            // 검색
            B_Scan = new Button
            {
                Text = "스캔",
                TextColor = (Color)GetResource("PrimaryColor")
            };
            B_Scan.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            B_Scan.Clicked += B_Scan_Clicked;
            AddToGrid(G_1, B_Scan, 7, 0);

            E_Search = new Entry
            {
                Placeholder = "대분류, 품목명, 품목코드, 위치 등",
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Entry)),
                BackgroundColor = Color.Transparent
            };
            E_Search.Unfocused += E_Search_Unfocused;
            E_Search.TextChanged += E_Search_TextChanged;
            AddToGrid(G_1, E_Search, 7, 1, 1, 2);

            B_Check = new Button
            {
                Text = "검색",
                TextColor = (Color)GetResource("PrimaryColor")
            };
            B_Check.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            B_Check.Clicked += B_Check_Clicked;
            AddToGrid(G_1, B_Check, 7, 3);

            activityIndicator = new ActivityIndicator
            {
                IsEnabled = false,
                IsRunning = false,
                Opacity = 50
            };
            AddToGrid(G_1, activityIndicator, 0, 0, 3, 4);

            var infoLayout = new StackLayout();
            infoLayout.Children.Add(G_1);

            var bodyLayout = new StackLayout();
            bodyLayout.Children.Add(infoLayout);

            // 품목 목록
            var listGrid = new Grid { Padding = new Thickness(0, 5, 0, 0) };
            listGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength((double)GetResource("InputHeight")) });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            foreach (double width in new[] { 1, 1.5, 0.5, 0.5, 0.5, 1, 0.5, 0.5, 0.5, 0.5 })
            {
                listGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });
            }

            string[] sortTitles = { "위치", "품목명", "주문", "출고", "가능", "제조사코드", "대분류", "형태", "적요", "작업자" };
            for (int i = 0; i < sortTitles.Length; i++)
            {
                var sortButton = new Button
                {
                    Text = sortTitles[i],
                    BackgroundColor = i == 1 ? Color.LightBlue : Color.LightGray,
                    TextColor = Color.Black
                };
                sortButton.Clicked += LV_Sorting_Clicked;
                Grid.SetColumn(sortButton, i);
                listGrid.Children.Add(sortButton);
            }

            CV_OrderList = new CollectionView
            {
                EmptyView = "데이터 없음",
                SelectionMode = SelectionMode.Single,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            AddToGrid(listGrid, CV_OrderList, 1, 0, 1, 10);

            var listScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = listGrid
            };
            bodyLayout.Children.Add(listScroll);

            var pageLayout = new StackLayout { Margin = (Thickness)GetResource("PageMargin") };
            pageLayout.Children.Add(headerLayout);
            pageLayout.Children.Add(bodyLayout);

            Content = pageLayout;
        }

        /// <summary>
        /// One item row: a label under each of the ten sorting buttons, bound to the column that
        /// button sorts by.
        /// </summary>
        static object LoadDataTemplate()
        {
            var row = new Grid();
            string[] paths = { "Str17", "Str15", "Str4", "Str5", "Str16", "Str22", "Str14", "Str20", "Str24", "Str12" };
            double[] widths = { 1, 1.5, 0.5, 0.5, 0.5, 1, 0.5, 0.5, 0.5, 0.5 };
            for (int i = 0; i < paths.Length; i++)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widths[i], GridUnitType.Star) });
                var label = new Label { FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)) };
                label.SetBinding(Label.TextProperty, paths[i]);
                row.Children.Add(label, i, 0);
            }
            return row;
        }

        static object GetResource(string key)
        {
            // Throws if the key is missing from the application resources, and the callers' casts
            // fail if the stored type differs.
            return Application.Current.Resources[key];
        }

        static ImageSource GetImageResource(string source)
        {
            // Loads an embedded image by its resource name; the service provider passed is null.
            return (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = source }).ProvideValue(null);
        }

        /// <summary>
        /// Sets row, column and spans before adding, so the view is placed correctly as soon as it
        /// joins the grid.
        /// </summary>
        static void AddToGrid(Grid grid, View view, int row, int column, int rowSpan = 1, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetRowSpan(view, rowSpan);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
        }

        static void SetActionButtonStyle(Button button)
        {
            button.CornerRadius = 5;
            button.Padding = (Thickness)GetResource("ButImgPadding");
            button.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Button));
            button.FontAttributes = FontAttributes.Bold;
        }

        static Frame CreateInfoFrame(string title, Label valueLabel)
        {
            valueLabel.HorizontalTextAlignment = TextAlignment.Start;
            valueLabel.VerticalTextAlignment = TextAlignment.Center;

            var layout = new StackLayout();
            layout.Children.Add(new Label
            {
                Text = title,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            });
            layout.Children.Add(new BoxView
            {
                Color = (Color)GetResource("TopColor1"),
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill
            });
            layout.Children.Add(valueLabel);

            return new Frame
            {
                BorderColor = (Color)GetResource("TopColor1"),
                Content = layout
            };
        }
    }
}
