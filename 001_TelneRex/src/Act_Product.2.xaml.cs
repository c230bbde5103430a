/*
 * Builds the page in code: a quantity grid whose three numeric entries and two buttons share
 * handlers, above a product-info grid with a tappable image.
 */
using Xamarin.Forms;

namespace TelneRex
{
    public partial class Act_Product : ContentPage
    {
        Grid G_1, G_2;
        Label L_Title1, L_Title2, L_ValQ, L_OrderQ, L_PickSU, L_PickedQ, L_Location, L_Q;
        Label L_Prodname, L_Maincategory, L_Brand, L_Prodcode, L_Barcode, L_Speccode;
        Frame F_PickSU, F_Shape;
        Entry E_Box, E_BoxBulk, E_Bulk;
        Button B_OKThan;
        ActivityIndicator activityIndicator;
        Image I_Img;

        /// <summary>
        /// Res checks the page's own Resources first and falls back to the application's resources.
        /// </summary>
        private void InitializeComponent()
        {
            object Res(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out object local))
                    return local;
                return Application.Current.Resources[key];
            }

            Frame MakeFrame(string colorKey, int row, int column, int columnSpan)
            {
                var frame = new Frame { BorderColor = (Color)Res(colorKey) };
                Grid.SetRow(frame, row);
                Grid.SetRowSpan(frame, 1);
                Grid.SetColumn(frame, column);
                Grid.SetColumnSpan(frame, columnSpan);
                return frame;
            }

            Label MakeCaption(string text) => new Label
            {
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };

            BoxView MakeLine(string colorKey) => new BoxView
            {
                Color = (Color)Res(colorKey),
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill
            };

            Label MakeTitle(string text)
            {
                var title = new Label
                {
                    Text = text,
                    TextColor = Color.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = (double)Res("InputHeight"),
                    MinimumHeightRequest = (double)Res("InputHeight")
                };
                title.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
                return title;
            }

            Entry MakeEntry(string placeholder)
            {
                var entry = new Entry
                {
                    Placeholder = placeholder,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Keyboard = Keyboard.Numeric
                };
                entry.Unfocused += Entry_Unfocused;
                entry.Completed += E_Box_Completed;
                return entry;
            }

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            this.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var SL_1 = new StackLayout { Margin = (Thickness)Res("PageMargin") };
            var header = new StackLayout { VerticalOptions = LayoutOptions.Start };
            header.Children.Add(new HeaderNavigationBar());
            SL_1.Children.Add(header);

            G_1 = new Grid();
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            G_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });

            L_Title1 = MakeTitle("수집 또는 포장 타이틀");
            Grid.SetRow(L_Title1, 0);
            Grid.SetColumn(L_Title1, 0);
            Grid.SetColumnSpan(L_Title1, 3);
            G_1.Children.Add(L_Title1);

            var F_ValQ = MakeFrame("TopColor1", 1, 0, 1);
            F_ValQ.IsVisible = true;
            L_ValQ = new Label { HorizontalTextAlignment = TextAlignment.Center };
            F_ValQ.Content = new StackLayout { Children = { MakeCaption("가능"), MakeLine("TopColor1"), L_ValQ } };
            G_1.Children.Add(F_ValQ);

            var F_OrderQ = MakeFrame("TopColor1", 1, 1, 1);
            F_OrderQ.IsVisible = true;
            L_OrderQ = new Label { HorizontalTextAlignment = TextAlignment.Center };
            F_OrderQ.Content = new StackLayout { Children = { MakeCaption("주문"), MakeLine("TopColor1"), L_OrderQ } };
            G_1.Children.Add(F_OrderQ);

            F_PickSU = MakeFrame("BotColor1", 1, 2, 1);
            F_PickSU.IsVisible = true;
            F_PickSU.BackgroundColor = Color.LightCoral;
            L_PickSU = MakeCaption("잔량");
            L_PickSU.TextColor = Color.White;
            L_PickedQ = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                Text = "19,099"
            };
            F_PickSU.Content = new StackLayout { Children = { L_PickSU, MakeLine("BotColor1"), L_PickedQ } };
            G_1.Children.Add(F_PickSU);

            var F_Location = MakeFrame("TopColor1", 2, 0, 3);
            L_Location = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            F_Location.Content = new StackLayout { Children = { MakeCaption("위치"), MakeLine("TopColor1"), L_Location } };
            G_1.Children.Add(F_Location);

            var F_Box = MakeFrame("TopColor1", 3, 0, 1);
            F_Box.IsVisible = true;
            E_Box = MakeEntry("박스 수량");
            F_Box.Content = new StackLayout { Children = { MakeCaption("계산-박스수"), MakeLine("TopColor1"), E_Box } };
            G_1.Children.Add(F_Box);

            var F_BoxBulk = MakeFrame("TopColor1", 3, 1, 1);
            F_BoxBulk.IsVisible = true;
            E_BoxBulk = MakeEntry("입수량");
            F_BoxBulk.Content = new StackLayout { Children = { MakeCaption("계산-입수량"), MakeLine("TopColor1"), E_BoxBulk } };
            G_1.Children.Add(F_BoxBulk);

            var F_Bulk = MakeFrame("TopColor1", 3, 2, 1);
            F_Bulk.IsVisible = true;
            E_Bulk = MakeEntry("단품 수량");
            F_Bulk.Content = new StackLayout { Children = { MakeCaption("계산-단품수"), MakeLine("TopColor1"), E_Bulk } };
            G_1.Children.Add(F_Bulk);

            var B_NotDone = new Button { Text = "미완료", CornerRadius = 5 };
            B_NotDone.Clicked += Insert_Clicked;
            Grid.SetRow(B_NotDone, 4);
            Grid.SetColumn(B_NotDone, 0);
            G_1.Children.Add(B_NotDone);

            var F_Q = MakeFrame("TopColor1", 4, 1, 1);
            F_Q.IsVisible = true;
            L_Q = new Label
            {
                Text = "입력수량",
                TextColor = Color.Red,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Beige
            };
            F_Q.Content = new StackLayout { Children = { MakeCaption("실사 수량"), MakeLine("TopColor1"), L_Q } };
            G_1.Children.Add(F_Q);

            B_OKThan = new Button { Text = "완료", CornerRadius = 5 };
            B_OKThan.Clicked += Insert_Clicked;
            Grid.SetRow(B_OKThan, 4);
            Grid.SetColumn(B_OKThan, 2);
            G_1.Children.Add(B_OKThan);

            activityIndicator = new ActivityIndicator { IsRunning = false, InputTransparent = true };
            Grid.SetRow(activityIndicator, 0);
            Grid.SetRowSpan(activityIndicator, 4);
            Grid.SetColumn(activityIndicator, 0);
            Grid.SetColumnSpan(activityIndicator, 3);
            G_1.Children.Add(activityIndicator);

            SL_1.Children.Add(G_1);

            G_2 = new Grid
            {
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            G_2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            G_2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            G_2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            G_2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            G_2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            L_Title2 = MakeTitle("품목정보");
            Grid.SetRow(L_Title2, 0);
            Grid.SetColumn(L_Title2, 0);
            Grid.SetColumnSpan(L_Title2, 4);
            G_2.Children.Add(L_Title2);

            var F_Prodname = MakeFrame("TopColor1", 1, 0, 4);
            L_Prodname = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            L_Maincategory = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            L_Brand = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            F_Prodname.Content = new StackLayout { Children = { L_Prodname, L_Maincategory, L_Brand } };
            G_2.Children.Add(F_Prodname);

            I_Img = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = (double)Res("PImageSize"),
                MinimumHeightRequest = (double)Res("PImageSize")
            };
            Grid.SetRow(I_Img, 2);
            Grid.SetRowSpan(I_Img, 3);
            Grid.SetColumn(I_Img, 0);
            Grid.SetColumnSpan(I_Img, 2);
            var imageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            imageTap.Tapped += Tapped_Img;
            I_Img.GestureRecognizers.Add(imageTap);
            G_2.Children.Add(I_Img);

            var F_Prodcode = MakeFrame("TopColor1", 2, 2, 2);
            L_Prodcode = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            F_Prodcode.Content = new StackLayout { Children = { MakeCaption("품목코드"), MakeLine("TopColor1"), L_Prodcode } };
            G_2.Children.Add(F_Prodcode);

            var F_Barcode = MakeFrame("TopColor1", 3, 2, 2);
            L_Barcode = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            F_Barcode.Content = new StackLayout { Children = { MakeCaption("바코드"), MakeLine("TopColor1"), L_Barcode } };
            G_2.Children.Add(F_Barcode);

            F_Shape = MakeFrame("TopColor1", 4, 2, 2);
            L_Speccode = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            var SL_Spec = new StackLayout { Children = { MakeCaption("제조사코드"), MakeLine("TopColor1"), L_Speccode } };
            Grid.SetRow(SL_Spec, 0);
            Grid.SetColumn(SL_Spec, 0);
            F_Shape.Content = SL_Spec;
            G_2.Children.Add(F_Shape);

            SL_1.Children.Add(G_2);

            Content = SL_1;
        }
    }
}
