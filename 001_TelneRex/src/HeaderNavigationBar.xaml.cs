/*
 * A header bar that shows the user id and handles the back and logout taps; back pops the current
 * page, except on the main page, where it asks to exit the app instead.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderNavigationBar : StackLayout
    {
        public HeaderNavigationBar()
        {
            InitializeComponent();

            // The id is read once, when the bar is built.
            L_Id.Text = Common_Datas.Uid;
        }

        //Header Back이미지
        void Tapped_BackImg(object sender, EventArgs e)
        {
            var lastPage = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count-1];
            // The page is matched by its string form, so renaming the class or namespace breaks
            // this check.
            if (lastPage.ToString() == "TelneRex.MainPage")
            {
                END_APP();
                // Returning here keeps the root page from being popped, whatever the user answers.
                return;
            }
            Navigation.PopAsync();
        }

        //Header Logout 이미지
        async void Tapped_LogoutImg(object sender, EventArgs e)
        {
            bool answer = await Application.Current.MainPage.DisplayAlert(Common_Datas.GetAppName, "로그아웃 합니다.", "확인", "취소");
            if (answer == true)
            {
                LogoutActivity.Logout();
            }
        }

        //프로그램 종료
        public async static void END_APP()
        {
            bool answer = await Application.Current.MainPage.DisplayAlert(Common_Datas.GetAppName, "프로그램을 종료합니다.", "확인", "취소");
            if (answer == true)
            {
                // Killing the process ends the app at once, with no lifecycle cleanup.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }
    }
}
