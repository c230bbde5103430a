using TelneRex.ModelCS;
using MySqlConnector;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex
{
#if LEGACY
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class List_Orders : ContentPage
    {
        /// <summary>
        /// Runs when an order is picked. The order's status text (Str9) decides the numeric status
        /// passed to PPList_Orders: 0 before start, 1 picking, 2 picked, 3 packing. Every path that
        /// returns early must restore the indicator, the handler and isNavigating, or the list
        /// stops responding.
        /// </summary>
        async void CV_OrderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string str_Status = string.Empty;
            int int_SelStatus = 0;

            // Guards against a second selection while the awaits below are still running, which
            // would otherwise push a second page.
            if (isNavigating) return;
            isNavigating = true;

            // 반복 이벤트 방지
            CV_OrderList.SelectionChanged -= CV_OrderList_SelectionChanged;

            if (CV_OrderList.SelectedItem != null)
            {
                activityIndicator.IsRunning = true;
                // Yields for Common_Datas.Delay_msec so the activity indicator gets drawn before
                // the dialogs and database calls start.
                await Task.Delay(Common_Datas.Delay_msec);

                Common_Datas.SEL_CommonList = (Model_Common)CV_OrderList.SelectedItem;

                // The status labels must match the stored Korean text exactly; any unlisted value
                // falls to the default branch and aborts.
                switch (Common_Datas.SEL_CommonList.Str9)
                {
                    case "시작전":
                        var answerR0 = await Application.Current.MainPage.DisplayAlert(Common_Datas.GetAppName, "시작전입니다. 수집 시작합니다.\r\n" +
                            "(수집이 시작되면 수집중으로 변경되고 수집가능 수가 0인경우 수집완료로 처리 됩니다)", "확인", "시작없이 진행");

                        if (answerR0)
                        {
                            // Starting work writes status 1 through three calls keyed by the
                            // order's Str0 before moving on.
                            int_SelStatus = 1;
                            str_Status = "수집중";
                            Common_Datas.Set_JuniQ(Common_Datas.SEL_CommonList.Str0, string.Empty, 0, "4");
                            Common_Datas.Set_JuniGB(Common_Datas.SEL_CommonList.Str0, int_SelStatus.ToString());
                            Common_Datas.Set_AutoValQ(Common_Datas.SEL_CommonList.Str0, int_SelStatus.ToString());
                        }
                        else
                        {
                            // Continuing without starting leaves the stored status alone and opens
                            // the screen with status 0.
                            int_SelStatus = 0;
                            str_Status = "시작전";
                        }
                        break;

                    case "포장대기":
                        // Only the picking team (Selected_Num 2) may take a waiting-for-packing
                        // order back to picked; other teams go on with status 0 and the order
                        // keeps its label.
                        str_Status = "포장대기";
                        if (Common_Datas.Selected_Num.Equals(2))
                        {
                            //포장대기는 포장팀으로 넘어갔으니 수집내역 확인을 위해서 수집완료로 되돌려 준다..
                            var answerR1 = await DisplayAlert(Common_Datas.GetAppName, "포장대기입니다. 수정을 위해 수집완료로 수정 합니다. \r\n" + "수정이 완료되면 전체 완료를 꼭 진행하세요!", "네! 수정할께요.", "아니요");

                            if (answerR1)
                            {
                                Common_Datas.Set_JuniGB(Common_Datas.SEL_CommonList.Str0, "2");
                                int_SelStatus = 2;
                                str_Status = "수집완료";
                            }
                            else
                            {
                                // Declining leaves the order with the packing team, so no screen
                                // opens.
                                int_SelStatus = 25;
                                str_Status = "포장대기";
                                activityIndicator.IsRunning = false;
                                CV_OrderList.SelectionChanged += CV_OrderList_SelectionChanged;
                                isNavigating = false;
                                return;
                            }
                        }
                        else if (Common_Datas.Selected_Num.Equals(3))
                        {
                            //포팀은 포장대기로 포팀의 수집완료는 계산서 진행이니깐 폼팀도 계산서 진행시키기 위해 똑같이 포팀 선택시 포장대기상태로 진행해준다..
                        }
                        break;

                    case "수집완료":
                        int_SelStatus = 2;
                        str_Status = "수집완료";
                        break;

                    case "수집중":
                        int_SelStatus = 1;
                        str_Status = "수집중";
                        break;

                    case "포장중":
                        int_SelStatus = 3;
                        str_Status = "포장중";
                        break;

                    default:
                        activityIndicator.IsRunning = false;
                        DependencyService.Get<IMessage>().ShortAlert($"{Common_Datas.SEL_CommonList.Str9} <= 상태를 확인해주세요");
                        CV_OrderList.SelectionChanged += CV_OrderList_SelectionChanged;
                        isNavigating = false;
                        return;
                    case "포장완료":
                        int_SelStatus = 3;
                        // The label is set before asking, so declining stops here and the order is
                        // not reopened.
                        str_Status = "포장완료 수정중";
                        var answerR2 = await DisplayAlert(Common_Datas.GetAppName, "포장 완료 상태 입니다.\r\n" +
                            "수정을 진행 하시겠습니까?", "예", "수정없이 진행");

                        if (!answerR2)
                        {
                            int_SelStatus = 4;
                            str_Status = "완료";
                            activityIndicator.IsRunning = false;
                            CV_OrderList.SelectionChanged += CV_OrderList_SelectionChanged;
                            isNavigating = false;
                            return;
                        }
                        break;
                }

                // Updates only the in-memory item so the list shows the new label.
                Common_Datas.SEL_CommonList.Str9 = str_Status;

                // The packing team (Selected_Num 3) never opens the picking screen.
                if (Common_Datas.Selected_Num.Equals(3))//포팀은 어차피 넘어갈때 포장대기로 넘어감
                {
                    DependencyService.Get<IMessage>().ShortAlert("포장 진행은 Excel을 사용해 주세요.");
                }
                else
                {
                    // Clears the shared search, barcode and sort state so the next screen starts
                    // fresh.
                    Common_Datas.Search_StrPP = string.Empty;
                    Common_Datas.Selected_Barcode = string.Empty;
                    Common_Datas.L_SortBut = null;

                    await Navigation.PushAsync(new PPList_Orders(int_SelStatus));
                }

            }

            // Also reached with no selection, so the flags are always reset here.
            activityIndicator.IsRunning = false;
            isNavigating = false;
            CV_OrderList.SelectionChanged += CV_OrderList_SelectionChanged;
        }
    }

}
