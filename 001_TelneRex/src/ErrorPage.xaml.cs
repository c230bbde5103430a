/*
 * Shows an error screen: the constructor stores the page name, message, user id and department,
 * falling back to Common_Datas values when the last two are null or empty, then checks the
 * network. If the network is available it logs the error through LogActivity and displays it.
 * Otherwise it shows connection text and an alert. The button opens LoginPage modally only after
 * another network check passes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPage : ContentPage
    {
        string Page = string.Empty;
        string ErrMsg = string.Empty;
        string Uid = string.Empty;
        string Depart = string.Empty;

        public ErrorPage(string p_page, string p_err = null, string p_uid = null, string p_depart = null)
        {
            InitializeComponent();
            Page = p_page;
            // ErrMsg is kept non-null because Network_True calls Contains on it.
            ErrMsg = p_err ?? string.Empty;
            Uid = p_uid;
            if (string.IsNullOrEmpty(Uid))
            {
                Uid = Common_Datas.Uid;
            }
            Depart = p_depart;
            if (string.IsNullOrEmpty(Depart))
            {
                Depart = Common_Datas.Udept;
            }
            N_Connected();
        }
        /// <summary>
        /// The constructor does not await this async void call, so the labels are filled after
        /// construction returns.
        /// </summary>
        public async void N_Connected()
        {
            if (await Common_Datas.Network_Check(2))
            {
                Network_True();
            }
            else
            {
                Newwork_False();
            }
        }
        public void Network_True()
        {
            // A network-down message is displayed but not logged.
            if (!ErrMsg.Contains("Network subsystem is down."))
            {
                LogActivity.Insert_Log(Page, ErrMsg, Uid, Depart);
            }
            L_ErrMsg.Text = Page + "\n  " + ErrMsg;
        }
        public void Newwork_False()
        {
            L_ErrT.Text = "인터넷 연결을 찾을 수 없습니다.";
            L_ErrMsg.Text = "네트워크 케이블, 모뎀, 라우터 또는 Wi-Fi를 확인하여 인터넷을 연결 하고 다시 시도해주세요.";
            DependencyService.Get<IMessage>().LongAlert("인터넷을 연결하고 눌러주세요.");
        }
        async void B_BeforePage_Clicked(object sender, EventArgs e)
        {
            if (await Common_Datas.Network_Check(2))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new LoginPage());
                    }
                    catch (Exception) { }
                });
            }
            else
            {
                Newwork_False();
            }
        }
        /// <summary>
        /// Returning true ignores the hardware back button, leaving B_BeforePage as the exit.
        /// </summary>
        protected override bool OnBackButtonPressed() { return true; }
    }
}
