/*
 * Drives the app's login screen. When the page appears, it turns off the login button and reads
 * the app's init row and group names from the database. It then compares the installed version
 * with the server version and may open an auto-update modal, or replace the whole app with an
 * error page. The button and the Enter keys on both fields lead to one login routine. That routine
 * calls a stored procedure, copies the returned user fields into the shared static Common_Datas,
 * and then opens either the password-change page or a new MainPage root.
 */
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Shared across instances and rebuilt by Get_GNames: one fixed first entry, then one entry
        /// per returned sname row.
        /// </summary>
        public static List<string> G_Snames = new List<string>();
        public static string local_str = string.Empty;
        /// <summary>
        /// Prefills the ID saved after the last successful login and copies it to Common_Datas.Uid,
        /// so the log prefix of the first queries already carries it.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();

            // Set Login ID
            Uid.Text = Preferences.Get("LoginID", "");
            Common_Datas.Uid = Uid.Text;

            Upw.Focus();

        }

        /// <summary>
        /// Returns 0 if the init row or the group names could not be loaded, 1 when all is current,
        /// and 2 after pushing the update modal. Check_app_init must run first because it fills
        /// INI_Version, which the comparison below reads.
        /// </summary>
        public async Task<int> Set_VersionSTR()
        {
            int l_ret = 0;
            bool Result_Fn = false;

            // 어셈블리 정보 읽기
            AssemblyName assemblyName = typeof(LoginPage).Assembly.GetName();
            Version ver = assemblyName.Version;

            // 버전 라벨 정보 설정
            LAppName.Text = assemblyName.Name.ToString();
            LFileVersion.Text = ver.ToString();
            LCopyright.Text = AssemblyCopyright();
            Common_Datas.GetAppName = LAppName.Text;
            Common_Datas.GetAppRev = LFileVersion.Text;

            Result_Fn = await Check_app_init();
            if (Result_Fn.Equals(true))
            {
                Result_Fn = await Get_GNames();
                if (Result_Fn.Equals(true))
                {
                    l_ret = 1;
                    if (!LFileVersion.Text.Contains(Common_Datas.INI_Version.Substring(0, 3)))
                    {
                        await DisplayAlert(Common_Datas.GetAppName, "업그레이드를 시작합니다.." + "\r\n" + "설치 버전 : " + LFileVersion.Text + " \r\n" + "최신 버전 : " + Common_Datas.INI_Version, "OK");
                        var popPage = new CommonPage.AutoUpdateView();
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(popPage);
                        l_ret = 2;
                    }
                }
            }
            return l_ret;
        }

        public string AssemblyCopyright()
        {
            var da = System.Reflection.Assembly.GetExecutingAssembly()
                  .GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
            if (da.Length == 0) { return ""; }

            return ((System.Reflection.AssemblyCopyrightAttribute)da[0]).Copyright;
        }

        /// <summary>
        /// Moves focus to the password only when an ID was entered.
        /// </summary>
        private void Uid_Completed(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Uid.Text))
            {
                Uid.Text.Trim();
                Upw.Focus();
            }
        }

        /// <summary>
        /// Enter on a non-empty password follows the same path as pressing the button.
        /// </summary>
        private void Upw_Completed(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Upw.Text))
            {
                Upw.Text.Trim();
                LoginBtn_Clicked(sender, e);
            }
        }

        private void LoginBtn_Clicked(object sender, EventArgs e)
        {
            string l_Uid = Uid.Text;
            string l_Upw = Upw.Text;

            // A whitespace-only entry passes this check and is sent as an empty string after
            // trimming.
            if (string.IsNullOrEmpty(l_Uid) || string.IsNullOrEmpty(l_Upw))
            {
                DependencyService.Get<IMessage>().ShortAlert("아이디 또는 비밀번호 오류입니다.");
                return;
            }
            l_Uid = l_Uid.Trim();
            l_Upw = l_Upw.Trim();

            // Get_LoginData is async void, so this handler returns before the login query
            // finishes.
            Get_LoginData(l_Uid, l_Upw);
  
        }

        /// <summary>
        /// Doubles backslashes and single quotes for use inside a quoted SQL literal, e.g. a'b\c
        /// becomes a''b\\c. A null input gives null.
        /// </summary>
        private static string EscapeSql(string p_value)
        {
            return p_value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// The log prefix has the form "[uid] Type.Method". A null reader means the connection
        /// failed. Every returned row is read, so the last row's values stay in Common_Datas.
        /// </summary>
        public async void Get_LoginData(string p_id, string p_pw)
        {
            string l_params = "[" + Common_Datas.Uid + "] " + MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
            string l_sql = string.Empty;

            l_sql = "CALL `App_Login`('Login', '" + EscapeSql(p_id) + "', '" + EscapeSql(p_pw) + "', '', '')";
            var l_reader = await Common_Datas.ExeSQL(l_params, l_sql, 3);
            if (l_reader == null)
            {
                // Network err
                DependencyService.Get<IMessage>().ShortAlert("SQL 연결에 실패했습니다.");
                return;
            }

            if (l_reader.HasRows)
            {
                while (l_reader.Read())
                {
                    Common_Datas.Uid = l_reader["user"].ToString();
                    Common_Datas.Uphone = l_reader["phone"].ToString();
                    Common_Datas.Upw = l_reader["pw"].ToString();
                    Common_Datas.Uchange = l_reader["check_pw"].ToString();
                    Common_Datas.Ugroup = l_reader["cgroup"].ToString();
                    Common_Datas.Udept = l_reader["department"].ToString();
                    Common_Datas.Ugb = l_reader["gb"].ToString();
                }

                // A "TRUE" check_pw flag sends the user to ChangePW without saving the ID or
                // password.
                if (Common_Datas.Uchange.Equals("TRUE"))
                {
                    await Navigation.PushAsync(new ChangePW());
                }
                else
                {
                    // Saves the ID for the constructor's prefill and the password to
                    // SecureStorage, logs the success, then replaces the root page so Back cannot
                    // return to login.
                    Preferences.Set("LoginID", Common_Datas.Uid);
                    await SecureStorage.SetAsync("LoginPW", Common_Datas.Upw);
                    LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "로그인 성공", Common_Datas.Uid, Common_Datas.Udept);
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                }

            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("아이디 또는 비밀번호 오류입니다.");
                LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "아이디 또는 비밀번호 오류입니다.", p_id, null);
           }
            // Runs after both the rows and no-rows branches; the null-reader path has already
            // returned.
            l_reader.Dispose();
        }

        /// <summary>
        /// Loads the ServerName, Version, OTAURL and ExtStr fields for this app's name into
        /// Common_Datas. Returns true only if at least one row came back.
        /// </summary>
        public async Task<bool> Check_app_init()
        {
            string l_params = "[" + Common_Datas.Uid + "] " + MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
            string l_sql = string.Empty;
            bool l_ret = false;

            l_sql += "SELECT * from 0_app_init where AppName = '" + Common_Datas.appnic + "' ";
            var l_reader = await Common_Datas.ExeSQL(l_params, l_sql, 3);
            if (l_reader == null)
            {
                // Network err
                DependencyService.Get<IMessage>().ShortAlert("SQL 연결에 실패했습니다.");
                return false;
            }

            if (l_reader.HasRows)
            {
                while (l_reader.Read())
                {
                    Common_Datas.INI_ServerName = l_reader["ServerName"].ToString();
                    Common_Datas.INI_Version = l_reader["Version"].ToString();
                    Common_Datas.INI_OTAURL = l_reader["OTAURL"].ToString();
                    Common_Datas.INI_ExtStr = l_reader["ExtStr"].ToString();
                }
                l_ret = true;
            }
            l_reader.Dispose();

            return l_ret;
        }
        public async Task<bool> Get_GNames()
        {
            string l_params = "[" + Common_Datas.Uid + "] " + MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
            bool l_ret = false;
            string l_sql = "CALL `App_Login`('Get_GNames', '', '', '', '')";

            var reader = await Common_Datas.ExeSQL(l_params, l_sql, 3);
            if (reader == null)
            {
                // Network err
                DependencyService.Get<IMessage>().ShortAlert("SQL 연결에 실패했습니다.");
                return false;
            }

            // Reset here, after the null check: on a connection failure the old list stays, but
            // with zero rows the list holds only the fixed entry and the method returns false.
            G_Snames.Clear();
            G_Snames.Add("본사_main");
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    G_Snames.Add(reader["sname"].ToString());
                }
                l_ret = true;
            }
            reader.Dispose();

            return l_ret;
        }

        /// <summary>
        /// Returning true consumes Back; the process ends only if the user confirms in END_APP.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            END_APP();
            return true;
        }

        public async void END_APP()
        {
            if (await DisplayAlert(Common_Datas.GetAppName, "프로그램을 종료합니다.", "확인", "취소"))
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Loading 효과
            activityIndicator.IsRunning = true;
            // Removing the handler before disabling, and adding it back at the end, keeps repeated
            // appearances from stacking more than one Clicked subscription.
            LoginBtn.Clicked -= LoginBtn_Clicked;
            LoginBtn.IsEnabled = false;

            await Task.Delay(Common_Datas.Delay_msec);

            // Enter login page but app version require.
            if ((await Set_VersionSTR()).Equals(0))
            {
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(
                    new ErrorPage(MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name,
                    "버전 확인에 실패 했습니다.", Common_Datas.Uid, null));
            }

            activityIndicator.IsRunning = false;
            LoginBtn.IsEnabled = true;
            LoginBtn.Clicked += LoginBtn_Clicked;
        }

    }
}
