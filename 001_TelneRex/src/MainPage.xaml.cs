/*
 * Serves as the app's start menu. One click handler serves all three buttons: it locks the UI,
 * resets shared Common_Datas values, stores the chosen option in Selected_Num, then pushes the
 * matching page. The back button hands off to HeaderNavigationBar.END_APP.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Disabling every button before the awaited navigation stops a second tap from pushing
            // another page meanwhile.
            B_1.IsEnabled = false; B_2.IsEnabled = false; B_3.IsEnabled = false;
            activityIndicator.IsRunning = true;

            Common_Datas.Pop_Str = string.Empty;

            Common_Datas.Search_WH = string.Empty;
            Common_Datas.Search_StrGB = string.Empty;
            Common_Datas.Selected_Barcode = string.Empty;

            // Only StyleIds B_1, B_2 and B_3 navigate; any other id skips the switch and just
            // unlocks the buttons.
            switch ((sender as Button).StyleId.ToString())
            {
                case "B_1":
                    Common_Datas.Selected_Num = 1;  
                    Common_Datas.Selected_Prodcode = string.Empty;
                    await Navigation.PushAsync(new Search_Product());
                    break;
                case "B_2":
                    Common_Datas.Selected_Num = 2;
                    // B_2 and B_3 open the same List_Orders page and differ here only in
                    // Selected_Num.
                    await Navigation.PushAsync(new List_Orders());
                    break;
                case "B_3":
                    Common_Datas.Selected_Num = 3;
                    await Navigation.PushAsync(new List_Orders());
                    break;
            }

            activityIndicator.IsRunning = false;
            B_1.IsEnabled = true; B_2.IsEnabled = true; B_3.IsEnabled = true;            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            HeaderNavigationBar.END_APP();
            // Returning true marks the back press as handled, so Xamarin.Forms does not run its
            // default back behaviour.
            return true;
        }
    }
}
