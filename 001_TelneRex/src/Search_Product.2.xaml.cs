using BarcodeScanner.Mobile;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#if LEGACY
using static TelneRex.Globals;
#endif
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace TelneRex
{
#if LEGACY
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class Search_Product : ContentPage
    {
        Label L_Brand, L_Maincategory;
        Button B_Scan, B_Check, B_1, B_2, B_3, B_4, B_5;
        Entry E_Search;
        ActivityIndicator activityIndicator;
        CollectionView CV_Product;
        RefreshView Ref_View;

        /// <summary>
        /// Indicator that the search handlers start and stop around each filter: the one that
        /// InitializeComponent places in the layout.
        /// </summary>
        ActivityIndicator ActivityIndicator => activityIndicator;
#if LEGACY
        /// <summary>
        /// Navigation bar and back button are hidden, and on iOS the content is kept inside the
        /// safe area. InitializeComponent applies the same three settings again.
        /// </summary>
        public Search_Product()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

        }
#endif

        /// <summary>
        /// Looks up an application resource by key and casts it to T. A missing key or a value of
        /// another type throws at the cast, so every key used here must exist in
        /// Application.Current.Resources with a matching type.
        /// </summary>
        static T AppResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds a tappable frame with a bold caption, a 2-unit rule and the given value label
        /// below it. The caller keeps the label reference so it can update the text later.
        /// </summary>
        Frame SelectionFrame(string caption, Label valueLabel, EventHandler tapped)
        {
            var frame = new Frame { BorderColor = AppResource<Color>("TopColor1") };

            // One tap is enough to raise the handler, so a single touch on the frame opens the
            // selection.
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += tapped;
            frame.GestureRecognizers.Add(tap);

            var content = new StackLayout();
            content.Children.Add(new Label
            {
                Text = caption,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            });
            content.Children.Add(new BoxView
            {
                Color = AppResource<Color>("TopColor1"),
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill
            });
            content.Children.Add(valueLabel);

            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// Every sorting tab shares LV_Sorting_Clicked. That handler tells the tabs apart by
        /// comparing the sender with B_1..B_5, so those fields must be assigned from these return
        /// values.
        /// </summary>
        Button SortingButton(string text)
        {
            var button = new Button
            {
                Text = text,
                BackgroundColor = AppResource<Color>("TopColor1"),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Button)),
                TextColor = AppResource<Color>("PrimaryColor")
            };
            button.Clicked += LV_Sorting_Clicked;
            return button;
        }

        /// <summary>
        /// One product row: five labels under the five sorting buttons, in the same column widths.
        /// </summary>
        object LoadDataTemplate()
        {
            var row = new Grid { RowSpacing = 1 };
            row.RowDefinitions.Add(new RowDefinition { Height = AppResource<double>("TitleHeight") });
            string[] paths = { "Prodname", "Main_Q", "All_Q", "Online_Q", "Location" };
            double[] widths = { 4, 1, 1, 1, 3 };
            for (int i = 0; i < paths.Length; i++)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widths[i], GridUnitType.Star) });
                var label = new Label
                {
                    FontSize = 12,
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, paths[i], stringFormat: paths[i].EndsWith("_Q") ? "{0:N0}" : null);
                row.Children.Add(label, i, 0);
            }
            return row;
        }

        /// <summary>
        /// Builds the whole page in code. The layout has a header, a search grid (title, brand and
        /// main-category frames, scan, search entry, search button), a tab bar of five filter
        /// buttons, and a product list that scrolls horizontally because the list grid is 600 units
        /// wide.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            var header = new StackLayout { VerticalOptions = LayoutOptions.Start };
            header.Children.Add(new HeaderNavigationBar());

            var searchGrid = new Grid();
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = AppResource<double>("UImageSize80") });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.8, GridUnitType.Star) });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.8, GridUnitType.Star) });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });

            var title = new Label
            {
                Text = "상품 검색",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = AppResource<double>("TitleHeight"),
                FontAttributes = FontAttributes.Bold,
                TextColor = AppResource<Color>("SecondaryColor"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            title.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            searchGrid.Children.Add(title, 0, 3, 0, 1);

            L_Brand = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            searchGrid.Children.Add(SelectionFrame("브랜드", L_Brand, Tapped_Brand), 0, 2, 1, 2);

            L_Maincategory = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            searchGrid.Children.Add(SelectionFrame("대분류", L_Maincategory, Tapped_Maincategory), 0, 2, 2, 3);

            B_Scan = new Button { Text = "스캔" };
            B_Scan.Clicked += B_Scan_Clicked;
            B_Scan.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            searchGrid.Children.Add(B_Scan, 0, 3);

            E_Search = new Entry
            {
                Placeholder = "품목코드, 제조사코드, 브랜드, 대분류, 품목명, 바코드, 형태코드",
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Entry)),
                BackgroundColor = Color.Transparent
            };
            E_Search.Completed += E_Search_Completed;
            searchGrid.Children.Add(E_Search, 1, 3, 3, 4);

            B_Check = new Button { Text = "검색" };
            B_Check.Clicked += B_Check_Clicked;
            B_Check.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            searchGrid.Children.Add(B_Check, 2, 3, 1, 3);

            activityIndicator = new ActivityIndicator
            {
                IsEnabled = false,
                IsRunning = false,
                Opacity = 50
            };
            searchGrid.Children.Add(activityIndicator, 0, 3, 0, 3);

            var searchArea = new StackLayout();
            searchArea.Children.Add(searchGrid);

            var sortingGrid = new Grid();
            sortingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            sortingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            sortingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            sortingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            sortingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            B_1 = SortingButton("품목명");
            sortingGrid.Children.Add(B_1, 0, 0);
            B_2 = SortingButton("본사");
            sortingGrid.Children.Add(B_2, 1, 0);
            B_3 = SortingButton("전체");
            sortingGrid.Children.Add(B_3, 2, 0);
            B_4 = SortingButton("온라인");
            sortingGrid.Children.Add(B_4, 3, 0);
            B_5 = SortingButton("위치");
            sortingGrid.Children.Add(B_5, 4, 0);

            var sortingBar = new StackLayout { HeightRequest = AppResource<double>("UImageSize80") };
            sortingBar.Children.Add(sortingGrid);

            CV_Product = new CollectionView
            {
                EmptyView = "해당 데이터가 없습니다.",
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            CV_Product.SelectionChanged += CV_Product_SelectionChanged;
            Grid.SetRow(CV_Product, 1);
            Grid.SetColumn(CV_Product, 0);
            Grid.SetColumnSpan(CV_Product, 5);

            Ref_View = new RefreshView
            {
                IsEnabled = false,
                Content = CV_Product
            };

            var listGrid = new Grid
            {
                WidthRequest = 600,
                BackgroundColor = Color.AliceBlue
            };
            listGrid.RowDefinitions.Add(new RowDefinition { Height = AppResource<double>("InputHeight") });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            listGrid.Children.Add(sortingBar, 0, 5, 0, 1);
            listGrid.Children.Add(Ref_View, 0, 5, 1, 2);

            var listArea = new StackLayout { Margin = AppResource<Thickness>("PopMarginT") };
            listArea.Children.Add(listGrid);

            var scroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = listArea
            };

            var body = new StackLayout();
            body.Children.Add(searchArea);
            body.Children.Add(scroll);

            var root = new StackLayout { Margin = AppResource<Thickness>("PageMargin") };
            root.Children.Add(header);
            root.Children.Add(body);

            Content = root;
        }

#if LEGACY
        /// <summary>
        /// Runs the search for the current text. When B_Scan.HasBorder is true the text came from
        /// the last scan; otherwise it was typed. The scan branch clears the flag first, so a
        /// second run uses the item-name path.
        /// </summary>
        async Task Search()
        {
            // Typed-text path. Only item names are matched, and matching is ordinal and
            // case-sensitive.
            if (B_Scan.HasBorder == false)
            {
                // A null Text only happens before anything is typed. After the field is cleared,
                // Text is an empty string, which passes this check and matches every item.
                if (E_Search.Text == null)
                {
                    ActivityIndicator.IsRunning = false;

                    await DisplayAlert("에러", "검색할 데이터가 없습니다.", "확인");
                }
                else
                {
                    ActivityIndicator.IsRunning = true;

                    // Restores the placeholder that lists every searchable field, in case a tab
                    // had narrowed it.
                    E_Search.Placeholder = "품목코드, 제조사코드, 브랜드, 대분류, 품목명, 바코드, 형태코드";

                    var k = list.Where(s => s.PD_ITEMNAME.Contains (E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = k;
                    // info_item_cnt holds the result count as text for display elsewhere. It is
                    // updated together with ItemsSource so the two always agree.
                    info_item_cnt = Convert.ToString(k.Length);

                    // Brand and main-category labels are refreshed from the shared selections
                    // after each search.
                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;

                    ActivityIndicator.IsRunning = false;
                }
            }
            else
            {

                ActivityIndicator.IsRunning = true;
                // The scan flag is consumed here, so the scanned value is searched only once.
                // Later searches treat the field as typed text.
                B_Scan.HasBorder = false;

                // Collects the two current selections and the five color values. The count of
                // distinct values among them picks the filter below. For example, if all seven are
                // the same string the set holds 1; if five differ and two repeat it holds 5.
                string[] arrs = {selected_BR_NAME,selected_BIG_NAME,
                                color1,
                                color2,
                                color3,
                                color4,
                                color5 };
                // HashSet accepts one null entry, so all unset values together count as a single
                // element.
                HashSet<string> hs = new HashSet<string>(arrs);

                // Contains throws when its argument or the searched field is null. The exception
                // is caught below and shown as an error alert instead of crashing the handler.
                try
                {
                    // With at most two distinct values, the scanned text is matched against
                    // barcode, brand and main category of every item.
                    if (hs.Count == 1 || hs.Count == 2)
                    {

                        var custom = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text) || s.PD_BR_NAME.Contains(E_Search.Text) || s.PD_BIG_NAME.Contains(E_Search.Text) || s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                        CV_Product.ItemsSource = custom;
                        info_item_cnt = Convert.ToString(custom.Length);
                    }
                    else if (hs.Count == 3)
                    {
                        // With three or four distinct values, the filter ignores the entry text
                        // and matches on color2 to color5 across brand, main category and barcode.
                        var Array3 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array3;
                        info_item_cnt = Convert.ToString(Array3.Length);
                    }
                    else if (hs.Count == 4)
                    {
                        var Array4 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array4;
                        info_item_cnt = Convert.ToString(Array4.Length);
                    }
                    else if (hs.Count == 5)
                    {
                        // With five or six distinct values, only color5 is matched, against the
                        // barcode.
                        var Array5 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array5;
                        info_item_cnt = Convert.ToString(Array5.Length);
                    }
                    else if (hs.Count == 6)
                    {
                        var Array6 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array6;
                        info_item_cnt = Convert.ToString(Array6.Length);
                    }

                    // Reached after any branch. When all seven values are distinct, no branch runs
                    // and the list keeps its previous source, yet the labels are still refreshed.
                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;
                    // Clear button shows only while the entry has focus.
                    E_Search.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;

                    ActivityIndicator.IsRunning = false;

                }
                catch (Exception ex)
                {
                    ActivityIndicator.IsRunning = false;

                    await DisplayAlert("에러", ex.Message, "확인");
                }
            }




        }
        /// <summary>
        /// Raised when the user confirms the entry from the keyboard. It runs the same two paths as
        /// Search, chosen by the scan flag.
        /// </summary>
        private async void E_Search_Completed(object sender, EventArgs e)
        {
            if (B_Scan.HasBorder == false)
            {
                // Null-text check for the typed path. An empty string passes and returns the full
                // list.
                if (E_Search.Text == null)
                {
                    ActivityIndicator.IsRunning = false;

                    await DisplayAlert("에러", "검색할 데이터가 없습니다.", "확인");
                }
                else
                {
                    ActivityIndicator.IsRunning = true;

                    E_Search.Placeholder = "품목코드, 제조사코드, 브랜드, 대분류, 품목명, 바코드, 형태코드";

                    var k = list.Where(s => s.PD_ITEMNAME.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = k;
                    info_item_cnt = Convert.ToString(k.Length);

                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;

                    ActivityIndicator.IsRunning = false;
                }
            }
            else
            {

                ActivityIndicator.IsRunning = true;
                // Clears the scan flag before filtering, so pressing return again searches by item
                // name.
                B_Scan.HasBorder = false;

                string[] arrs = {selected_BR_NAME,selected_BIG_NAME,
                                color1,
                                color2,
                                color3,
                                color4,
                                color5 };
                // The distinct-value count selects the filter, the same way as in Search.
                HashSet<string> hs = new HashSet<string>(arrs);

                try
                {
                    if (hs.Count == 1 || hs.Count == 2)
                    {

                        var custom = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text) || s.PD_BR_NAME.Contains(E_Search.Text) || s.PD_BIG_NAME.Contains(E_Search.Text) || s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                        CV_Product.ItemsSource = custom;
                        info_item_cnt = Convert.ToString(custom.Length);
                    }
                    else if (hs.Count == 3)
                    {
                        var Array3 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array3;
                        info_item_cnt = Convert.ToString(Array3.Length);
                    }
                    else if (hs.Count == 4)
                    {
                        var Array4 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array4;
                        info_item_cnt = Convert.ToString(Array4.Length);
                    }
                    else if (hs.Count == 5)
                    {
                        var Array5 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array5;
                        info_item_cnt = Convert.ToString(Array5.Length);
                    }
                    else if (hs.Count == 6)
                    {
                        var Array6 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array6;
                        info_item_cnt = Convert.ToString(Array6.Length);
                    }

                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;

                    E_Search.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;

                    ActivityIndicator.IsRunning = false;

                }
                catch (Exception ex)
                {
                    ActivityIndicator.IsRunning = false;

                    await DisplayAlert("에러", ex.Message, "확인");
                }
            }
        }

        /// <summary>
        /// Item-name tab. It highlights B_1, dims the others, then filters by the flag like Search.
        /// It is not an async method, so the alerts are shown without being awaited.
        /// </summary>
        private void B_1_Clicked(object sender, EventArgs e)
        {


            if (B_Scan.HasBorder == false)
            {
                if (E_Search.Text == null)
                {
                    DisplayAlert("에러", "검색할 데이터가 없습니다.", "확인");
                }
                else
                {
                    // Tab state is shown only through colors. The chosen tab gets TopColor1 with
                    // white text; every other tab is reset to white with WhiteSmoke text, so
                    // exactly one tab looks selected.
                    B_1.BackgroundColor = Color.FromHex(TopColor1);
                    B_1.TextColor = Color.White;

                    B_2.BackgroundColor = Color.White;
                    B_2.TextColor = Color.WhiteSmoke;

                    B_3.BackgroundColor = Color.White;
                    B_3.TextColor = Color.WhiteSmoke;

                    B_4.BackgroundColor = Color.White;
                    B_4.TextColor = Color.WhiteSmoke;

                    B_5.BackgroundColor = Color.White;
                    B_5.TextColor = Color.WhiteSmoke;


                    E_Search.Placeholder = "품목코드, 제조사코드, 브랜드, 대분류, 품목명, 바코드, 형태코드";

                    // Typed path: the item name must contain the text.
                    var k = list.Where(s => s.PD_ITEMNAME.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = k;
                    info_item_cnt = Convert.ToString(k.Length);
                }
            }
            else
            {
                B_1.BackgroundColor = Color.FromHex(TopColor1);
                B_1.TextColor = Color.White;

                B_2.BackgroundColor = Color.White;
                B_2.TextColor = Color.WhiteSmoke;

                B_3.BackgroundColor = Color.White;
                B_3.TextColor = Color.WhiteSmoke;

                B_4.BackgroundColor = Color.White;
                B_4.TextColor = Color.WhiteSmoke;

                B_5.BackgroundColor = Color.White;
                B_5.TextColor = Color.WhiteSmoke;
                // Scan path: the tab is highlighted first, then the flag is cleared before the
                // shared distinct-value filter runs.
                B_Scan.HasBorder = false;

                string[] arrs = {selected_BR_NAME,selected_BIG_NAME,
                                color1,
                                color2,
                                color3,
                                color4,
                                color5 };
                HashSet<string> hs = new HashSet<string>(arrs);

                try
                {
                    if (hs.Count == 1 || hs.Count == 2)
                    {

                        var custom = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text) || s.PD_BR_NAME.Contains(E_Search.Text) || s.PD_BIG_NAME.Contains(E_Search.Text) || s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                        CV_Product.ItemsSource = custom;
                        info_item_cnt = Convert.ToString(custom.Length);
                    }
                    else if (hs.Count == 3)
                    {
                        var Array3 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array3;
                        info_item_cnt = Convert.ToString(Array3.Length);
                    }
                    else if (hs.Count == 4)
                    {
                        var Array4 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array4;
                        info_item_cnt = Convert.ToString(Array4.Length);
                    }
                    else if (hs.Count == 5)
                    {
                        var Array5 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array5;
                        info_item_cnt = Convert.ToString(Array5.Length);
                    }
                    else if (hs.Count == 6)
                    {
                        var Array6 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array6;
                        info_item_cnt = Convert.ToString(Array6.Length);
                    }

                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;

                    E_Search.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;

                }
                catch (Exception ex)
                {
                    DisplayAlert("에러", ex.Message, "확인");
                }
            }
        }
        /// <summary>
        /// Brand tab. On the typed path, only PD_BR_NAME is matched and the placeholder changes to
        /// ask for a brand name.
        /// </summary>
        private void B_2_Clicked(object sender, EventArgs e)
        {



            if (B_Scan.HasBorder == false)
            {
                if (E_Search.Text == null)
                {
                    DisplayAlert("에러", "검색할 데이터가 없습니다.", "확인");
                }
                else
                {
                    B_1.BackgroundColor = Color.White;
                    B_1.TextColor = Color.WhiteSmoke;

                    B_2.BackgroundColor = Color.FromHex(TopColor1);
                    B_2.TextColor = Color.White;

                    B_3.BackgroundColor = Color.White;
                    B_3.TextColor = Color.WhiteSmoke;

                    B_4.BackgroundColor = Color.White;
                    B_4.TextColor = Color.WhiteSmoke;

                    B_5.BackgroundColor = Color.White;
                    B_5.TextColor = Color.WhiteSmoke;

                    // The placeholder tells the user which field the next typed search will
                    // target.
                    E_Search.Placeholder = "브랜드 명";
                    var m = list.Where(s => s.PD_BR_NAME.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = m;
                    info_item_cnt = Convert.ToString(m.Length);
                }
            }
            else
            {
                B_1.BackgroundColor = Color.White;
                B_1.TextColor = Color.WhiteSmoke;

                B_2.BackgroundColor = Color.FromHex(TopColor1);
                B_2.TextColor = Color.White;

                B_3.BackgroundColor = Color.White;
                B_3.TextColor = Color.WhiteSmoke;

                B_4.BackgroundColor = Color.White;
                B_4.TextColor = Color.WhiteSmoke;

                B_5.BackgroundColor = Color.White;
                B_5.TextColor = Color.WhiteSmoke;
                // Scanned text ignores the tab choice and goes through the shared distinct-value
                // filter.
                B_Scan.HasBorder = false;

                string[] arrs = {selected_BR_NAME,selected_BIG_NAME,
                                color1,
                                color2,
                                color3,
                                color4,
                                color5 };
                HashSet<string> hs = new HashSet<string>(arrs);

                try
                {
                    if (hs.Count == 1 || hs.Count == 2)
                    {

                        var custom = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text) || s.PD_BR_NAME.Contains(E_Search.Text) || s.PD_BIG_NAME.Contains(E_Search.Text) || s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                        CV_Product.ItemsSource = custom;
                        info_item_cnt = Convert.ToString(custom.Length);
                    }
                    else if (hs.Count == 3)
                    {
                        var Array3 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array3;
                        info_item_cnt = Convert.ToString(Array3.Length);
                    }
                    else if (hs.Count == 4)
                    {
                        var Array4 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array4;
                        info_item_cnt = Convert.ToString(Array4.Length);
                    }
                    else if (hs.Count == 5)
                    {
                        var Array5 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array5;
                        info_item_cnt = Convert.ToString(Array5.Length);
                    }
                    else if (hs.Count == 6)
                    {
                        var Array6 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array6;
                        info_item_cnt = Convert.ToString(Array6.Length);
                    }

                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;

                    E_Search.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;

                }
                catch (Exception ex)
                {
                    DisplayAlert("에러", ex.Message, "확인");
                }
            }
        }

        /// <summary>
        /// Main-category tab. On the typed path, only PD_BIG_NAME is matched.
        /// </summary>
        private void B_3_Clicked(object sender, EventArgs e)
        {


            if (B_Scan.HasBorder == false)
            {
                if (E_Search.Text == null)
                {
                    DisplayAlert("에러", "검색할 데이터가 없습니다.", "확인");
                }
                else
                {
                    B_1.BackgroundColor = Color.White;
                    B_1.TextColor = Color.WhiteSmoke;

                    B_2.BackgroundColor = Color.White;
                    B_2.TextColor = Color.WhiteSmoke;

                    B_3.BackgroundColor = Color.FromHex(TopColor1);
                    B_3.TextColor = Color.White;

                    B_4.BackgroundColor = Color.White;
                    B_4.TextColor = Color.WhiteSmoke;

                    B_5.BackgroundColor = Color.White;
                    B_5.TextColor = Color.WhiteSmoke;

                    E_Search.Placeholder = "대분류 명";

                    // Substring match, so a short text can match several categories.
                    var m = list.Where(s => s.PD_BIG_NAME.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = m;
                    info_item_cnt = Convert.ToString(m.Length);
                }
            }
            else
            {
                B_1.BackgroundColor = Color.White;
                B_1.TextColor = Color.WhiteSmoke;

                B_2.BackgroundColor = Color.White;
                B_2.TextColor = Color.WhiteSmoke;

                B_3.BackgroundColor = Color.FromHex(TopColor1);
                B_3.TextColor = Color.White;

                B_4.BackgroundColor = Color.White;
                B_4.TextColor = Color.WhiteSmoke;

                B_5.BackgroundColor = Color.White;
                B_5.TextColor = Color.WhiteSmoke;
                B_Scan.HasBorder = false;

                string[] arrs = {selected_BR_NAME,selected_BIG_NAME,
                                color1,
                                color2,
                                color3,
                                color4,
                                color5 };
                HashSet<string> hs = new HashSet<string>(arrs);

                try
                {
                    if (hs.Count == 1 || hs.Count == 2)
                    {

                        var custom = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text) || s.PD_BR_NAME.Contains(E_Search.Text) || s.PD_BIG_NAME.Contains(E_Search.Text) || s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                        CV_Product.ItemsSource = custom;
                        info_item_cnt = Convert.ToString(custom.Length);
                    }
                    else if (hs.Count == 3)
                    {
                        var Array3 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array3;
                        info_item_cnt = Convert.ToString(Array3.Length);
                    }
                    else if (hs.Count == 4)
                    {
                        var Array4 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array4;
                        info_item_cnt = Convert.ToString(Array4.Length);
                    }
                    else if (hs.Count == 5)
                    {
                        var Array5 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array5;
                        info_item_cnt = Convert.ToString(Array5.Length);
                    }
                    else if (hs.Count == 6)
                    {
                        var Array6 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array6;
                        info_item_cnt = Convert.ToString(Array6.Length);
                    }

                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;

                    E_Search.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;

                }
                catch (Exception ex)
                {
                    DisplayAlert("에러", ex.Message, "확인");
                }
            }
        }

        /// <summary>
        /// Fourth tab. On the typed path, the barcode field is matched and the placeholder asks for
        /// an internal barcode.
        /// </summary>
        private void B_4_Clicked(object sender, EventArgs e)
        {


            if (B_Scan.HasBorder == false)
            {
                if (E_Search.Text == null)
                {
                    DisplayAlert("에러", "검색할 데이터가 없습니다.", "확인");
                }
                else
                {
                    B_1.BackgroundColor = Color.White;
                    B_1.TextColor = Color.WhiteSmoke;

                    B_2.BackgroundColor = Color.White;
                    B_2.TextColor = Color.WhiteSmoke;

                    B_3.BackgroundColor = Color.White;
                    B_3.TextColor = Color.WhiteSmoke;

                    B_4.BackgroundColor = Color.FromHex(TopColor1);
                    B_4.TextColor = Color.White;

                    B_5.BackgroundColor = Color.White;
                    B_5.TextColor = Color.WhiteSmoke;

                    E_Search.Placeholder = "내부 바코드";
                    // Barcode substring match. Part of a barcode returns every item whose barcode
                    // contains it.
                    var m = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = m;
                    info_item_cnt = Convert.ToString(m.Length);
                }
            }
            else
            {
                B_1.BackgroundColor = Color.White;
                B_1.TextColor = Color.WhiteSmoke;

                B_2.BackgroundColor = Color.White;
                B_2.TextColor = Color.WhiteSmoke;

                B_3.BackgroundColor = Color.White;
                B_3.TextColor = Color.WhiteSmoke;

                B_4.BackgroundColor = Color.FromHex(TopColor1);
                B_4.TextColor = Color.White;

                B_5.BackgroundColor = Color.White;
                B_5.TextColor = Color.WhiteSmoke;
                B_Scan.HasBorder = false;

                string[] arrs = {selected_BR_NAME,selected_BIG_NAME,
                                color1,
                                color2,
                                color3,
                                color4,
                                color5 };
                HashSet<string> hs = new HashSet<string>(arrs);

                try
                {
                    if (hs.Count == 1 || hs.Count == 2)
                    {

                        var custom = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text) || s.PD_BR_NAME.Contains(E_Search.Text) || s.PD_BIG_NAME.Contains(E_Search.Text) || s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                        CV_Product.ItemsSource = custom;
                        info_item_cnt = Convert.ToString(custom.Length);
                    }
                    else if (hs.Count == 3)
                    {
                        var Array3 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array3;
                        info_item_cnt = Convert.ToString(Array3.Length);
                    }
                    else if (hs.Count == 4)
                    {
                        var Array4 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array4;
                        info_item_cnt = Convert.ToString(Array4.Length);
                    }
                    else if (hs.Count == 5)
                    {
                        var Array5 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array5;
                        info_item_cnt = Convert.ToString(Array5.Length);
                    }
                    else if (hs.Count == 6)
                    {
                        var Array6 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array6;
                        info_item_cnt = Convert.ToString(Array6.Length);
                    }

                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;

                    E_Search.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;

                }
                catch (Exception ex)
                {
                    DisplayAlert("에러", ex.Message, "확인");
                }
            }
        }

        /// <summary>
        /// Fifth tab. It also matches PD_BARCODE, with a placeholder that mentions both internal
        /// and external barcodes.
        /// </summary>
        private void B_5_Clicked(object sender, EventArgs e)
        {


            if (B_Scan.HasBorder == false)
            {
                if (E_Search.Text == null)
                {
                    DisplayAlert("에러", "검색할 데이터가 없습니다.", "확인");
                }
                else
                {
                    B_1.BackgroundColor = Color.White;
                    B_1.TextColor = Color.WhiteSmoke;

                    B_2.BackgroundColor = Color.White;
                    B_2.TextColor = Color.WhiteSmoke;

                    B_3.BackgroundColor = Color.White;
                    B_3.TextColor = Color.WhiteSmoke;

                    B_4.BackgroundColor = Color.White;
                    B_4.TextColor = Color.WhiteSmoke;

                    B_5.BackgroundColor = Color.FromHex(TopColor1);
                    B_5.TextColor = Color.White;

                    E_Search.Placeholder = "내부/외부 바코드 ";

                    // Same barcode substring filter as the fourth tab.
                    var m = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = m;
                    info_item_cnt = Convert.ToString(m.Length);
                }
            }
            else
            {
                B_1.BackgroundColor = Color.White;
                B_1.TextColor = Color.WhiteSmoke;

                B_2.BackgroundColor = Color.White;
                B_2.TextColor = Color.WhiteSmoke;

                B_3.BackgroundColor = Color.White;
                B_3.TextColor = Color.WhiteSmoke;

                B_4.BackgroundColor = Color.White;
                B_4.TextColor = Color.WhiteSmoke;

                B_5.BackgroundColor = Color.FromHex(TopColor1);
                B_5.TextColor = Color.White;
                B_Scan.HasBorder = false;

                string[] arrs = {selected_BR_NAME,selected_BIG_NAME,
                                color1,
                                color2,
                                color3,
                                color4,
                                color5 };
                HashSet<string> hs = new HashSet<string>(arrs);

                try
                {
                    if (hs.Count == 1 || hs.Count == 2)
                    {

                        var custom = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text) || s.PD_BR_NAME.Contains(E_Search.Text) || s.PD_BIG_NAME.Contains(E_Search.Text) || s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                        CV_Product.ItemsSource = custom;
                        info_item_cnt = Convert.ToString(custom.Length);
                    }
                    else if (hs.Count == 3)
                    {
                        var Array3 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array3;
                        info_item_cnt = Convert.ToString(Array3.Length);
                    }
                    else if (hs.Count == 4)
                    {
                        var Array4 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array4;
                        info_item_cnt = Convert.ToString(Array4.Length);
                    }
                    else if (hs.Count == 5)
                    {
                        var Array5 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array5;
                        info_item_cnt = Convert.ToString(Array5.Length);
                    }
                    else if (hs.Count == 6)
                    {
                        var Array6 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array6;
                        info_item_cnt = Convert.ToString(Array6.Length);
                    }

                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;

                    E_Search.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;

                }
                catch (Exception ex)
                {
                    DisplayAlert("에러", ex.Message, "확인");
                }
            }
        }

        /// <summary>
        /// Returns the first brand name, taken from the PD_BR_NAME column of the first table from
        /// select_Model, that occurs inside the given name. For example, with rows "ABC" and "XY"
        /// and name "XY-100", the result is "XY".
        /// </summary>
        public string FamilyName(string name)
        {
            var items = select_Model();
            DataTable dt = new DataTable();
            // Only the first table is read, and select_Model must return at least one table or
            // this indexer throws.
            dt = items[0];

            for (int j = 0; j < dt.Rows.Count; j++)
            {
                string FamilyName = Convert.ToString(dt.Rows[j]["PD_BR_NAME"]);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // IndexOf is culture-sensitive and case-sensitive. A brand is accepted
                    // wherever it occurs in the name, not only at the start.
                    int ResultValue = name.IndexOf(FamilyName);

                    if (ResultValue == -1)
                    {
                    }
                    else
                    {
                        return FamilyName;
                    }
                }
            }

            // Reached when no row's brand occurs in the name. Callers must catch this
            // FileNotFoundException, because the method returns no fallback value.
            throw new FileNotFoundException();
        }

        /// <summary>
        /// Asks for camera permission, opens the scanner and writes the scanned text into the
        /// entry. It sets B_Scan.HasBorder so the next search treats the text as a scan.
        /// </summary>
        async Task getBarcode()
        {

            var permissionStatus = await DependencyService.Get<IPermissions>().CameraPermission();
            // The scanner opens only after permission is granted; otherwise the user is told to
            // check the settings.
            if (permissionStatus)
            {
                IBarcodeScanner scanner;

            // The scanner instance comes from DependencyService, so each platform project must
            // register an IBarcodeScanner implementation.
            scanner = DependencyService.Get<IBarcodeScanner>();
                scanner.Foreground = Color.Black;
                scanner.Background = Color.White;
                scanner.Title = "바코드 스캔";
                scanner.TopText = "바코드 스캔";
                scanner.BottomText = "바코드에 선을 맞춰줍니다.";
                scanner.ButtonText = "버튼 눌러서 종료";
                scanner.ButtonFont = Font.BoldSystemFontOfSize(20);
                scanner.ButtonFontColor = Color.Blue;
                scanner.ButtonBackgroundColor = Color.WhiteSmoke;
            IBarcodeResult result = await scanner.Scan();
            // A null result means the scan was cancelled. The flag and the entry are then left
            // unchanged.
            if (result != null)
            {
                // The flag is set before the text, so any handler reacting to the text change
                // already sees the scan state.
                B_Scan.HasBorder = true;
                E_Search.Text = result.Text;
            }
            
            }
            else
            {
                await DisplayAlert("", "권한설정을 확인해주세요", "확인");
            }
        }

        /// <summary>
        /// Starts the scan and waits for it, so the flag check below sees the scanned text. A
        /// cancelled scan leaves the flag and the text of an earlier scan as they were.
        /// </summary>
        private async void B_Scan_Clicked(object sender, EventArgs e)
        {
            // Failures inside getBarcode reach this catch, since the scan is awaited.
            try
            {
                await getBarcode();

                if (B_Scan.HasBorder == true)
                {
                    Search();
                }
            }
            catch
            {
                DisplayAlert("알림", "바코드를 인식하지 못했습니다.", "확인");
            }
        }
        /// <summary>
        /// Search button. Typed text goes through Search; scanned text is filtered here directly by
        /// the distinct-value rule.
        /// </summary>
        private void B_Check_Clicked(object sender, EventArgs e)
        {
            // Stops any indicator left running by an earlier handler before the new search starts.
            ActivityIndicator.IsRunning = false;

            if (B_Scan.HasBorder == false)
            {
                if (E_Search.Text == null)
                {
                    DisplayAlert("에러", "검색할 데이터가 없습니다.", "확인");
                }
                else
                {
                    // Search is async and not awaited, so its alerts appear after this handler has
                    // returned.
                    Search();
                }
            }
            else
            {
                // Consumes the scan flag, so the next press of this button searches by item name.
                B_Scan.HasBorder = false;

                string[] arrs = {selected_BR_NAME,selected_BIG_NAME,
                                color1,
                                color2,
                                color3,
                                color4,
                                color5 };
                HashSet<string> hs = new HashSet<string>(arrs);

                try
                {
                    if (hs.Count == 1 || hs.Count == 2)
                    {

                        var custom = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text) || s.PD_BR_NAME.Contains(E_Search.Text) || s.PD_BIG_NAME.Contains(E_Search.Text) || s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                        CV_Product.ItemsSource = custom;
                        info_item_cnt = Convert.ToString(custom.Length);
                    }
                    else if (hs.Count == 3)
                    {
                        var Array3 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array3;
                        info_item_cnt = Convert.ToString(Array3.Length);
                    }
                    else if (hs.Count == 4)
                    {
                        var Array4 = list.Where(s => s.PD_BR_NAME.Contains(color2) || s.PD_BIG_NAME.Contains(color3) || s.PD_BARCODE.Contains(color4) || s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array4;
                        info_item_cnt = Convert.ToString(Array4.Length);
                    }
                    else if (hs.Count == 5)
                    {
                        var Array5 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array5;
                        info_item_cnt = Convert.ToString(Array5.Length);
                    }
                    else if (hs.Count == 6)
                    {
                        var Array6 = list.Where(s => s.PD_BARCODE.Contains(color5)).ToArray();

                        CV_Product.ItemsSource = Array6;
                        info_item_cnt = Convert.ToString(Array6.Length);
                    }

                    L_Brand.Text = selected_BR_NAME;
                    L_Maincategory.Text = selected_BIG_NAME;
                    E_Search.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;

                }
                catch (Exception ex)
                {
                    DisplayAlert("에러", ex.Message, "확인");
                }
            }
        }
        /// <summary>
        /// Stores the chosen product in the shared curr_select_item_* fields and opens the detail
        /// page, which reads them. The fields must be set before the push.
        /// </summary>
        private void CV_Product_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // CurrentSelection is empty when the selection is cleared; there is nothing to open then.
            if (e.CurrentSelection.Count == 0) return;
            Product_List_Class c = e.CurrentSelection[0] as Product_List_Class;

            curr_select_item_brcode = c.PD_BARCODE;
            // Num is stored as text, like the other current-item fields.
            curr_select_item_no = Convert.ToString(c.Num);
            curr_select_item_code = c.PD_ITEMCODE;
            curr_select_item_name = c.PD_ITEMNAME;

            // The alert is not awaited, so navigation starts while the message is still showing.
            DisplayAlert("메세지", "품목번호 " + curr_select_item_no + "\n품목 바코드 " + curr_select_item_brcode + "\n품목코드 " + curr_select_item_code + "\n품목명 " + curr_select_item_name + "을(를) 선택했습니다.", "확인");

            Navigation.PushAsync(new Inquiry_Product_Detail_Page());
            // Clears the scan flag so that returning to this page and searching again uses the
            // typed path.
            B_Scan.HasBorder = false;
        }

        /// <summary>
        /// Shared click handler for the five tabs created by SortingButton. It finds the pressed
        /// tab by reference, highlights it, and refilters the full list on the matching field.
        /// Unlike the B_n_Clicked handlers, it never looks at the scan flag.
        /// </summary>
        private void LV_Sorting_Clicked(object sender, EventArgs e)
        {
            ActivityIndicator.IsRunning = true;

            // Any non-null text is allowed. An empty string matches every item.
            if (E_Search.Text == null)
            {
                ActivityIndicator.IsRunning = false;

                DisplayAlert("에러", "데이터가 없습니다.", "확인");
            }
            else
            {

                // The cast requires every sender to be a Button. Senders that are none of the five
                // tabs fall through and leave the list unchanged.
                if ((Button)sender == B_4)
                {
                    B_4.BackgroundColor = Color.FromHex(TopColor1);
                    B_4.TextColor = Color.White;
                    B_2.BackgroundColor = Color.White;
                    B_2.TextColor = Color.WhiteSmoke;
                    B_3.BackgroundColor = Color.White;
                    B_3.TextColor = Color.WhiteSmoke;
                    B_1.BackgroundColor = Color.White;
                    B_1.TextColor = Color.WhiteSmoke;
                    B_5.BackgroundColor = Color.White;
                    B_5.TextColor = Color.WhiteSmoke;

                    E_Search.Placeholder = "내부 바코드 ";

                    // Fourth tab: barcode substring match.
                    var k = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = k;
                    info_item_cnt = Convert.ToString(k.Length);
                    ActivityIndicator.IsRunning = false;

                }
                else if ((Button)sender == B_1)
                {
                    B_1.BackgroundColor = Color.FromHex(TopColor1);
                    B_1.TextColor = Color.White;

                    B_2.BackgroundColor = Color.White;
                    B_2.TextColor = Color.WhiteSmoke;

                    B_3.BackgroundColor = Color.White;
                    B_3.TextColor = Color.WhiteSmoke;

                    B_4.BackgroundColor = Color.White;
                    B_4.TextColor = Color.WhiteSmoke;

                    B_5.BackgroundColor = Color.White;
                    B_5.TextColor = Color.WhiteSmoke;


                    E_Search.Placeholder = "품목명 ";

                    // First tab: item-name substring match.
                    var k = list.Where(s => s.PD_ITEMNAME.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = k;
                    info_item_cnt = Convert.ToString(k.Length);
                    ActivityIndicator.IsRunning = false;

                }
                else if ((Button)sender == B_2)
                {
                    B_2.BackgroundColor = Color.FromHex(TopColor1);
                    B_2.TextColor = Color.White;
                    B_1.BackgroundColor = Color.White;
                    B_1.TextColor = Color.WhiteSmoke;
                    B_3.BackgroundColor = Color.White;
                    B_3.TextColor = Color.WhiteSmoke;
                    B_4.BackgroundColor = Color.White;
                    B_4.TextColor = Color.WhiteSmoke;
                    B_5.BackgroundColor = Color.White;
                    B_5.TextColor = Color.WhiteSmoke;

                    E_Search.Placeholder = "브랜드 명";

                    // Second tab: brand-name substring match.
                    var k = list.Where(s => s.PD_BR_NAME.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = k;
                    info_item_cnt = Convert.ToString(k.Length);
                    ActivityIndicator.IsRunning = false;

                }
                else if ((Button)sender == B_3)
                {
                    B_3.BackgroundColor = Color.FromHex(TopColor1);
                    B_3.TextColor = Color.White;
                    B_2.BackgroundColor = Color.White;
                    B_2.TextColor = Color.WhiteSmoke;
                    B_1.BackgroundColor = Color.White;
                    B_1.TextColor = Color.WhiteSmoke;
                    B_5.BackgroundColor = Color.White;
                    B_5.TextColor = Color.WhiteSmoke;
                    B_4.BackgroundColor = Color.White;
                    B_4.TextColor = Color.WhiteSmoke;

                    E_Search.Placeholder = "대분류 명";

                    // Third tab: main-category substring match.
                    var k = list.Where(s => s.PD_BIG_NAME.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = k;
                    info_item_cnt = Convert.ToString(k.Length);
                    ActivityIndicator.IsRunning = false;

                }
                else if ((Button)sender == B_5)
                {
                    B_3.BackgroundColor = Color.White;
                    B_3.TextColor = Color.WhiteSmoke;
                    B_2.BackgroundColor = Color.White;
                    B_2.TextColor = Color.WhiteSmoke;
                    B_1.BackgroundColor = Color.White;
                    B_1.TextColor = Color.WhiteSmoke;
                    B_5.BackgroundColor = Color.FromHex(TopColor1);
                    B_5.TextColor = Color.White;
                    B_4.BackgroundColor = Color.White;
                    B_4.TextColor = Color.WhiteSmoke;

                    E_Search.Placeholder = "내부/외부 바코드 ";

                    // Fifth tab: uses the same barcode filter as the fourth tab, with a different
                    // placeholder.
                    var k = list.Where(s => s.PD_BARCODE.Contains(E_Search.Text)).ToArray();

                    CV_Product.ItemsSource = k;
                    info_item_cnt = Convert.ToString(k.Length);
                    ActivityIndicator.IsRunning = false;

                }
            }
        }
#endif
    }
}
