using Xamarin.Forms;

namespace TelneRex
{
    public static class LogActivity
    {
        /// <summary>
        /// One row in app_log; a failed write is logged on the device and the job goes on.
        /// </summary>
        public static void Insert_Log(string page, string message, string uid, string department)
        {
            Common_Datas.Execute("LogActivity.Insert_Log", "INSERT INTO app_log (page, message, uid, department) VALUES (@p0, @p1, @p2, @p3)", page, message, uid, department);
        }
    }

    public static class LogoutActivity
    {
        public static void Logout()
        {
            LogActivity.Insert_Log(typeof(LogoutActivity).FullName + ".Logout", "로그아웃", Common_Datas.Uid, Common_Datas.Udept);
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }
    }
}
