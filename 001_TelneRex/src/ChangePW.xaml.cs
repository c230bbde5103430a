/*
 * Lets a signed-in user replace their initial password. The constructor shows the user's id and
 * phone from Common_Datas, and the focus handlers recolor the password label. Pressing Enter or
 * the button runs ValidityCheck and then a stored-procedure call. On success, the new password is
 * saved on the device, a log entry is written, and the app's main page is replaced, so the user
 * cannot navigate back here.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using global::Xamarin.Forms.Xaml;
using System.Reflection;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePW : ContentPage
    {
        public ChangePW()
        {
            InitializeComponent();

            L_Name.Text = Common_Datas.Uid;
            L_Phone.Text = Common_Datas.Uphone;
        }

        private void Upw_Focused(object sender, FocusEventArgs e)
        {
            L_Upw.TextColor = Color.Red;
        }

        private void Upw_Unfocused(object sender, FocusEventArgs e)
        {
            L_Upw.TextColor = Color.White;
        }

        private void E_Upw_Completed(object sender, EventArgs e)
        {
            // Enter in the password entry reuses the button path, so both go through the same
            // validation.
            ChangePwBtn_Clicked(sender, e);
        }

        private async void ChangePwBtn_Clicked(object sender, EventArgs e)
        {
            string LogFrom = $"[{Common_Datas.Uid}] {MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name}";
            string Query = string.Empty;

            if (ValidityCheck())
            {
                Query = $"CALL `App_Login`('ChangePW', '{EscapeSql(E_Upw.Text)}', '{EscapeSql(Common_Datas.Uid)}', '', '') ";

                // A negative result from ExeNonQuery counts as a failed call, and the method
                // returns before anything is stored or navigated.
                if ((await Common_Datas.ExeNonQuery(LogFrom, Query, 5)) < 0) { DependencyService.Get<IMessage>().ShortAlert("SQL 연결에 실패했습니다."); return; }

                // 로그인 성공

                Preferences.Set("LoginID", Common_Datas.Uid);
                // This runs only after the update succeeded, so the saved credentials match the
                // database.
                await SecureStorage.SetAsync("LoginPW", E_Upw.Text);

                LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, "로그인 성공 - 초기 비밀번호 변경", Common_Datas.Uid, Common_Datas.Udept);
                Application.Current.MainPage = new NavigationPage(new MainPage());
            }
        }

        private static string EscapeSql(string value)
        {
            // Doubles backslashes first, then single quotes, so O'Neil becomes O''Neil inside the
            // quoted literal; null passes through as null.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        public bool ValidityCheck()
        {
            bool Flag = false;

            if (string.IsNullOrEmpty(E_Upw.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("비밀번호를 작성해주세요.");
                E_Upw.Focus();
            }
            else if (E_Upw.Text.Length < 4)
            {
                DependencyService.Get<IMessage>().ShortAlert("4자리 비밀번호를 작성해주세요.");
                E_Upw.Focus();
            }
            else if (E_Upw.Text.Equals(L_Phone.Text.Substring(9, 4)))
            {
                // The condition compares against the four characters starting at index 9 of the
                // phone label, e.g. 5678 for 010-1234-5678; a label shorter than 13 characters
                // makes Substring throw.
                DependencyService.Get<IMessage>().ShortAlert("초기 비밀번호와 다르게 작성해주세요.");
                E_Upw.Text = "";
                E_Upw.Focus();
            }
            else { Flag = true; }

            // True only when all three checks pass.
            return Flag;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            E_Upw.Focus();
        }
    }
}
