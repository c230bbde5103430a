/*
 * Shows one product's details on a page whose layout is built entirely in code.
 * InitializeComponent creates a nine-row grid of framed captions and keeps each value label in a
 * field. The constructor then fills those labels from the first product in the list, so the layout
 * must be built first. Tapping the image opens a popup for it.
 */
using System;
using System.Collections.ObjectModel;
using TelneRex.ModelCS;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace TelneRex
{
    public partial class Selected_Product : ContentPage
    {
        Grid G_Product;
        Label L_Brand;
        Label L_Maincategory;
        Image I_Img;
        Label L_Prodcode;
        Label L_Barcode;
        Frame F_Shape;
        Label L_Speccode;
        Label L_Prodname;
        Label L_Location;
        Label L_AllQ;
        Label L_MainQ;
        Label L_OnlineQ;
        Label L_Shape;
        Label L_RackniL;
        Label L_RackniQ;

        /// <summary>
        /// Shows the first product of the list, in Search_Product's colour, with its shape photo.
        /// </summary>
        public Selected_Product(ObservableCollection<Model_Product> p_List)
        {
            InitializeComponent();
            Common_Datas.Selected_Barcode = string.Empty;
            // The title label reads this key through SetDynamicResource, so setting it after the
            // layout is built still colours it.
            Resources["DynamicColor"] = (Color)Application.Current.Resources["ButColor1"];

            // Only the first element is used; an empty list throws here.
            Model_Product product = p_List[0];
            L_Brand.Text = product.Brand;
            L_Maincategory.Text = product.Maincategory;
            L_Prodcode.Text = product.Prodcode;
            L_Barcode.Text = product.Barcode;
            L_Speccode.Text = product.Speccode;
            L_Prodname.Text = product.Prodname;
            L_Location.Text = product.Location;
            // "N0" adds digit grouping and drops decimals, so 12345 shows as "12,345" in a
            // comma-grouping culture.
            L_AllQ.Text = product.All_Q.ToString("N0");
            L_MainQ.Text = product.Main_Q.ToString("N0");
            L_OnlineQ.Text = product.Online_Q.ToString("N0");
            L_Shape.Text = product.Shape;
            L_RackniL.Text = product.Rackni_L;
            L_RackniQ.Text = product.Rackni_Q.ToString("N0");
            // For shape "A1", the path is ShapeURL followed by "A1.jpg".
            Common_Datas.SetImageSource(I_Img, Common_Datas.ShapeURL + product.Shape + ".jpg");
        }

        private async void Tapped_Img(object sender, EventArgs e)
        {
            await Navigation.ShowPopupAsync(new Pop_ShowPhoto(I_Img.Source.ToString()));
        }

        /// <summary>
        /// Children.Add(view, left, right, top, bottom) uses exclusive right and bottom edges. The
        /// image fills columns 0–1 of rows 2–4, and the four quantity frames share row 7.
        /// </summary>
        private void InitializeComponent()
        {
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            StackLayout root = new StackLayout();
            root.Margin = (Thickness)Application.Current.Resources["PageMargin"];
            root.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    new HeaderNavigationBar()
                }
            });

            StackLayout body = new StackLayout();
            G_Product = new Grid();
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            G_Product.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });

            Label L_Title = new Label
            {
                Text = "품목정보",
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            L_Title.SetDynamicResource(VisualElement.BackgroundColorProperty, "DynamicColor");
            L_Title.HeightRequest = (double)Application.Current.Resources["InputHeight"];
            L_Title.MinimumHeightRequest = (double)Application.Current.Resources["InputHeight"];
            G_Product.Children.Add(L_Title, 0, 4, 0, 1);

            Frame F_Brand = new Frame();
            F_Brand.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_Brand = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            L_Maincategory = new Label();
            L_Maincategory.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label));
            L_Maincategory.HorizontalTextAlignment = TextAlignment.Center;
            L_Maincategory.VerticalTextAlignment = TextAlignment.Center;
            F_Brand.Content = new StackLayout
            {
                Children =
                {
                    L_Brand,
                    L_Maincategory
                }
            };
            G_Product.Children.Add(F_Brand, 0, 4, 1, 2);

            I_Img = new Image();
            I_Img.Aspect = Aspect.AspectFit;
            I_Img.HeightRequest = (double)Application.Current.Resources["PImageSize"];
            I_Img.MinimumHeightRequest = (double)Application.Current.Resources["PImageSize"];
            TapGestureRecognizer tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += new EventHandler(Tapped_Img);
            I_Img.GestureRecognizers.Add(tap);
            G_Product.Children.Add(I_Img, 0, 2, 2, 5);

            Frame F_Prodcode = new Frame();
            F_Prodcode.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_Prodcode = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_Prodcode.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "품목코드",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_Prodcode
                }
            };
            G_Product.Children.Add(F_Prodcode, 2, 4, 2, 3);

            Frame F_Barcode = new Frame();
            F_Barcode.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_Barcode = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_Barcode.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "바코드",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_Barcode
                }
            };
            G_Product.Children.Add(F_Barcode, 2, 4, 3, 4);

            F_Shape = new Frame();
            F_Shape.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_Speccode = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_Shape.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "제조사코드",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_Speccode
                }
            };
            G_Product.Children.Add(F_Shape, 2, 4, 4, 5);

            Frame F_Prodname = new Frame();
            F_Prodname.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_Prodname = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_Prodname.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "품목명",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_Prodname
                }
            };
            G_Product.Children.Add(F_Prodname, 0, 4, 5, 6);

            Frame F_Location = new Frame();
            F_Location.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_Location = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_Location.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "위치",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_Location
                }
            };
            G_Product.Children.Add(F_Location, 0, 4, 6, 7);

            Frame F_AllQ = new Frame();
            F_AllQ.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_AllQ = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_AllQ.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "전체재고",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_AllQ
                }
            };
            G_Product.Children.Add(F_AllQ, 0, 1, 7, 8);

            Frame F_MainQ = new Frame();
            F_MainQ.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_MainQ = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_MainQ.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "본사재고",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_MainQ
                }
            };
            G_Product.Children.Add(F_MainQ, 1, 2, 7, 8);

            Frame F_OnlineQ = new Frame();
            F_OnlineQ.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_OnlineQ = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_OnlineQ.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "온라인재고",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_OnlineQ
                }
            };
            G_Product.Children.Add(F_OnlineQ, 2, 3, 7, 8);

            Frame F_ShapeCode = new Frame();
            F_ShapeCode.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_Shape = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_ShapeCode.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "형태코드",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_Shape
                }
            };
            G_Product.Children.Add(F_ShapeCode, 3, 4, 7, 8);

            Frame F_RackniL = new Frame();
            F_RackniL.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_RackniL = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_RackniL.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "랙니주소",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_RackniL
                }
            };
            G_Product.Children.Add(F_RackniL, 0, 3, 8, 9);

            Frame F_RackniQ = new Frame();
            F_RackniQ.BorderColor = (Color)Application.Current.Resources["TopColor1"];
            L_RackniQ = new Label { HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            F_RackniQ.Content = new StackLayout
            {
                Children =
                {
                    new Label  { Text = "랙니수량",FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) , FontAttributes=FontAttributes.Bold},
                    new BoxView { Color = (Color)Application.Current.Resources["TopColor1"], HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill },
                    L_RackniQ
                }
            };
            G_Product.Children.Add(F_RackniQ, 3, 4, 8, 9);

            body.Children.Add(G_Product);
            root.Children.Add(body);
            Content = root;
        }
    }
    
}
