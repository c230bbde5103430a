/*
 * Shows one selected item from Common_Datas.SEL_CommonList2 as a quantity-entry page. Init_Objects
 * fills the labels and image, and colours the titles by the item's state text. Three entries (box
 * count, per-box count and loose units) feed a running total in L_Q, which Check_Entry updates as
 * each entry loses focus or completes. Insert_Clicked re-parses all three through
 * RecalculateQuantity and runs ValidityCheck. It then maps the state text to a code and passes the
 * total to Common_Datas.Set_JuniQ. The four int fields are the state these methods share.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Act_Product : ContentPage
    {
        /// <summary>
        /// Last parsed box count, per-box count and loose count, kept between calls so the total
        /// can be rebuilt when only one entry changes.
        /// </summary>
        int e_box = 0;
        int e_boxbulk = 0;
        int e_bulk = 0;
        /// <summary>
        /// Total units, computed as e_box * e_boxbulk + e_bulk; for 3 boxes of 12 plus 5 loose it
        /// is 41.
        /// </summary>
        int sum_all = 0;

        public Act_Product()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes to the named XAML controls, which
            // are not created before that call.
            Init_Objects();
        }

        public void Init_Objects()
        {
            // Clears any barcode left in the shared Common_Datas state when this page is built.
            Common_Datas.Selected_Barcode = string.Empty;

            L_Title1.Text = "수량입력(" + Common_Datas.SEL_CommonList2.Str11 + ")";
            L_Title2.Text = "품목정보(" + Common_Datas.SEL_CommonList2.Str11 + ")";

            // The image path is Common_Datas.ShapeURL followed by Str20 and ".jpg"; Set_Img is not
            // awaited, so the page finishes building while the image loads.
            this.Set_Img(Common_Datas.ShapeURL + Common_Datas.SEL_CommonList2.Str20 + ".jpg");

            L_ValQ.Text = Common_Datas.SEL_CommonList2.Str16;
            L_OrderQ.Text = Common_Datas.SEL_CommonList2.Str4;
            L_Location.Text = Common_Datas.SEL_CommonList2.Str17;
            L_Brand.Text = Common_Datas.SEL_CommonList2.Str18;
            L_Maincategory.Text = Common_Datas.SEL_CommonList2.Str14;
            L_Prodcode.Text = Common_Datas.SEL_CommonList2.Str1;
            L_Barcode.Text = Common_Datas.SEL_CommonList2.Str19;
            L_Speccode.Text = Common_Datas.SEL_CommonList2.Str22;
            L_Prodname.Text = Common_Datas.SEL_CommonList2.Str15;

            // The state text in Str11 picks the colour stored in the DynamicColor resource, which
            // both title labels read after the switch; only the two collecting states also colour
            // F_PickSU and fill L_PickedQ.
            switch (Common_Datas.SEL_CommonList2.Str11)
            {
                case "수집중":
                    this.Resources["DynamicColor"] = Common_Datas.piColor1;
                    F_PickSU.BorderColor = (Color)this.Resources["DynamicColor"];
                    L_PickSU.Text = "수집 잔량";
                    // Shows the remaining quantity as ordered quantity minus Str5, e.g. 10 ordered
                    // and 4 in Str5 gives 6; int.Parse throws if either text is not a whole
                    // number.
                    L_PickedQ.Text = (int.Parse(L_OrderQ.Text) - int.Parse(Common_Datas.SEL_CommonList2.Str5)).ToString();
                    break;

                case "수집완료":
                    this.Resources["DynamicColor"] = Common_Datas.piColor2;
                    F_PickSU.BorderColor = (Color)this.Resources["DynamicColor"];
                    L_PickSU.Text = "수집 수량";
                    L_PickedQ.Text = Common_Datas.SEL_CommonList2.Str5;
                    break;

                case "포장중":
                    this.Resources["DynamicColor"] = Common_Datas.paColor1;
                    break;

                case "완료":
                    this.Resources["DynamicColor"] = Common_Datas.paColor2;
                    break;

                default:
                    this.Resources["DynamicColor"] = Common_Datas.rdColor;
                    break;
            }

            L_Title1.BackgroundColor = (Color)this.Resources["DynamicColor"];
            L_Title2.BackgroundColor = (Color)this.Resources["DynamicColor"];
        }

        public async void Set_Img(string l_str)
        {
            await Common_Datas.SetImageSource(I_Img, l_str);
        }

        /// <summary>
        /// Shared by the unfocus and completed handlers: a non-numeric sender is cleared with an
        /// alert and refocused, then the three fields are recombined into sum_all and shown in L_Q.
        /// </summary>
        public void Check_Entry(object sender)
        {
            bool isNumber = false;

            if (!string.IsNullOrEmpty(((Entry)sender).Text))
            {
                int num;
                if (!int.TryParse(((Entry)sender).Text, out num))
                {
                    DependencyService.Get<IMessage>().ShortAlert("올바른 숫자를 입력해주세요.");
                    ((Entry)sender).Text = string.Empty;
                    ((Entry)sender).Focus();
                }
                else
                {
                    isNumber = true;
                }
            }

            // When the sender held a valid number, every non-empty entry is re-parsed into its
            // field; otherwise only fields whose entry is empty are reset to 0 and the rest keep
            // their previous values.
            if (isNumber)
            {
                if (!string.IsNullOrEmpty(E_Box.Text)) e_box = int.Parse(E_Box.Text);
                if (!string.IsNullOrEmpty(E_BoxBulk.Text)) e_boxbulk = int.Parse(E_BoxBulk.Text);
                if (!string.IsNullOrEmpty(E_Bulk.Text)) e_bulk = int.Parse(E_Bulk.Text);
            }
            else
            {
                if (string.IsNullOrEmpty(E_Box.Text)) e_box = 0;
                if (string.IsNullOrEmpty(E_BoxBulk.Text)) e_boxbulk = 0;
                if (string.IsNullOrEmpty(E_Bulk.Text)) e_bulk = 0;
            }

            // With only loose units entered the product is 0 * 0, so the total equals e_bulk.
            sum_all = e_box * e_boxbulk + e_bulk;
            L_Q.Text = sum_all.ToString();
        }

        /// <summary>
        /// Reports the first problem found, with an alert and focus: all three entries empty, a box
        /// count without a per-box count, or the reverse. Loose units alone, or both box fields
        /// filled, pass.
        /// </summary>
        public bool ValidityCheck()
        {
            bool isValied = false;

            if (string.IsNullOrEmpty(E_Box.Text) && string.IsNullOrEmpty(E_BoxBulk.Text) && string.IsNullOrEmpty(E_Bulk.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력해주세요.");
                E_Box.Focus();
            }
            else if (!string.IsNullOrEmpty(E_Box.Text) && string.IsNullOrEmpty(E_BoxBulk.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("박스 입수량을 입력해주세요.");
                E_BoxBulk.Focus();
            }
            else if (string.IsNullOrEmpty(E_Box.Text) && !string.IsNullOrEmpty(E_BoxBulk.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("박스 수량을 입력해주세요.");
                E_Box.Focus();
            }
            else if (string.IsNullOrEmpty(L_Q.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요");
            }
            else
            {
                isValied = true;
            }

            return isValied;
        }

        private async void Tapped_Img(object sender, EventArgs e)
        {
            // Opens Pop_ShowPhoto with the string form of the image's current source.
            await Navigation.ShowPopupAsync(new Pop_ShowPhoto(I_Img.Source.ToString()));
        }

        /// <summary>
        /// Pops the page on the main thread and returns true so the platform does not also handle
        /// the back press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());
            return true;
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            this.Check_Entry(sender);
        }

        private void E_Box_Completed(object sender, EventArgs e)
        {
            this.Check_Entry(sender);
        }

        /// <summary>
        /// Serves both the 완료 and 미완료 buttons, told apart by btn.Text. Every early return
        /// re-enables the button and stops the indicator, and the finally block does the same, so
        /// the button stays disabled only while this handler runs.
        /// </summary>
        private async void Insert_Clicked(object sender, EventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }

            string btnText = btn.Text ?? string.Empty;
            string state = string.Empty;

            // async void에서는 throw 금지 -> 예외를 catch 내부에서 처리
            try
            {
                // Disabled first so repeated taps cannot start a second save while the awaits
                // below are pending.
                btn.IsEnabled = false;
                activityIndicator.IsRunning = true;

                // ✅ 0) 완료/미완료 누를 때 수량 즉시 재계산 (Enter 안 눌러도 반영)
                if (!RecalculateQuantity())
                {
                    btn.IsEnabled = true;
                    activityIndicator.IsRunning = false;
                    return; // 숫자 입력 오류면 여기서 중단
                }

                // 1) 유효성 검사
                if (!ValidityCheck())
                {
                    btn.IsEnabled = true;
                    activityIndicator.IsRunning = false;
                    return;
                }

                // 2) 선택 데이터 null 체크
                if (Common_Datas.SEL_CommonList2 == null)
                {
                    await DisplayAlert("오류", "선택된 데이터가 없습니다.", "확인");
                    btn.IsEnabled = true;
                    activityIndicator.IsRunning = false;
                    return;
                }

                // 3) 상태 문자열
                string stateText = Common_Datas.SEL_CommonList2.Str11 ?? "";

                // 4) 상태 코드 결정
                // "수집중"/"수집완료" -> "1", "포장중"/"완료" -> "3"
                if (stateText.Contains("수집"))
                {
                    // Any state text containing 수집 maps to code 1; the next branch maps text
                    // containing 포장, or exactly 완료, to 3.
                    state = "1";
                }
                else if (stateText.Contains("포장") || stateText.Equals("완료"))
                {
                    state = "3";
                }
                else
                {
                    // 그 외 상태: 화면 종료 -> 경고 메시지 -> 종료
                    await Navigation.PopAsync();
                    // The alert is raised after the page has been popped, so it appears over the
                    // previous page.
                    DependencyService.Get<IMessage>().ShortAlert(stateText + " <= 상태를 확인해주세요");

                    btn.IsEnabled = true;
                    activityIndicator.IsRunning = false;
                    return;
                }

                // 5) 버튼 클릭시 수량 업데이트(btnText가 "완료"이거나, "미완료"이면서 상태가 "완료"가 아니면 수량 처리)
                if (btnText.Equals("완료") || (btnText.Equals("미완료") && !stateText.Contains("완료")))
                {
                    // ✅ L_Q에 담긴 최종 수량 1건을 저장
                    int completeQty;
                    // Reads the total from L_Q, which RecalculateQuantity refreshed at the start
                    // of this handler, trimming it and stripping commas before parsing.
                    if (!int.TryParse((L_Q.Text ?? "").Trim().Replace(",", ""), out completeQty))
                    {
                        await DisplayAlert("입력 오류", "수량이 숫자가 아닙니다.", "확인");
                        btn.IsEnabled = true;
                        activityIndicator.IsRunning = false;
                        return;
                    }

                    // Reached for 완료 in any accepted state, but for 미완료 only when the state text
                    // has no 완료 in it; states such as 수집완료 or 완료 send 미완료 to the refusal in the
                    // else branch.
                    Common_Datas.Set_JuniQ(
                        Common_Datas.SEL_CommonList2.Str0,   // Sidx
                        Common_Datas.SEL_CommonList2.Str1,   // 품목코드
                        completeQty,                          // 이번에 입력한 수량
                        state                                  // "1" or "3"
                    );

                    // (옵션) 입력 완료 알림
                    DependencyService.Get<IMessage>().ShortAlert(completeQty.ToString() + " 입력");

                    // '완료'면 상태값 넘김
                    if (btnText.Equals("완료"))
                    {
                        int js;
                        if (!int.TryParse(state, out js))
                        {
                            await DisplayAlert("오류", "상태값 변환에 실패했습니다.", "확인");
                            btn.IsEnabled = true;
                            activityIndicator.IsRunning = false;
                            return;
                        }

                        // Completion advances the code by one, so 1 becomes 2 and 3 becomes 4.
                        // Set_JuniGB takes it between Str0 and Str1, an argument order that
                        // differs from Set_JuniQ.
                        state = (js + 1).ToString();
                        Common_Datas.Set_JuniGB(Common_Datas.SEL_CommonList2.Str0, state, Common_Datas.SEL_CommonList2.Str1);
                    }
                }
                else
                {
                    // 미완료인데 이미 완료 상태면
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        Common_Datas.GetAppName,
                        stateText + " <= 상태에서는 미완료를 할 수 없어요~", "네! 알겠어요.");

                    btn.IsEnabled = true;
                    activityIndicator.IsRunning = false;
                    return;
                }

                // 6) 마지막: 화면 종료
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // async void는 throw 금지이므로 로그만 남기고 사용자 메시지 출력
                LogActivity.Insert_Log(
                    System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name,
                    string.Format("Insert_Clicked ERROR - {0}", ex), Common_Datas.Uid, Common_Datas.Udept);

                // The exception has already been logged with the method name, user id and
                // department; here it is only shown, not rethrown, since nothing awaits an async
                // void handler.
                await DisplayAlert("오류", ex.Message, "확인");

                btn.IsEnabled = true;
                activityIndicator.IsRunning = false;
            }
            finally
            {
                btn.IsEnabled = true;
                activityIndicator.IsRunning = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Puts the cursor in the loose-unit entry each time the page appears, including on
            // return from a popup.
            E_Bulk.Focus(); // 낱개 입력란에 커서를 놓음
        }

        // 입력값 재파싱 → sum_all/L_Q 재계산 (숫자 오류면 false)
        private bool RecalculateQuantity()
        {
            // Parses into temporaries so that a bad entry leaves the fields and L_Q unchanged;
            // empty text stays 0 instead of failing.
            int tmpBox = 0, tmpBoxBulk = 0, tmpBulk = 0;

            string boxTxt = (E_Box.Text ?? "").Trim().Replace(",", "");
            string boxBulkTxt = (E_BoxBulk.Text ?? "").Trim().Replace(",", "");
            string bulkTxt = (E_Bulk.Text ?? "").Trim().Replace(",", "");

            if (!string.IsNullOrEmpty(boxTxt) && !int.TryParse(boxTxt, out tmpBox))
            {
                DependencyService.Get<IMessage>().ShortAlert("박스 수량은 숫자만 입력해주세요.");
                E_Box.Focus();
                return false;
            }
            if (!string.IsNullOrEmpty(boxBulkTxt) && !int.TryParse(boxBulkTxt, out tmpBoxBulk))
            {
                DependencyService.Get<IMessage>().ShortAlert("박스당 수량은 숫자만 입력해주세요.");
                E_BoxBulk.Focus();
                return false;
            }
            if (!string.IsNullOrEmpty(bulkTxt) && !int.TryParse(bulkTxt, out tmpBulk))
            {
                DependencyService.Get<IMessage>().ShortAlert("낱개 수량은 숫자만 입력해주세요.");
                E_Bulk.Focus();
                return false;
            }

            // Unlike Check_Entry, this overwrites all three fields, so an entry cleared since the
            // last edit counts as 0 here.
            e_box = tmpBox;
            e_boxbulk = tmpBoxBulk;
            e_bulk = tmpBulk;

            // Same formula as Check_Entry, e.g. 2 boxes of 24 plus 3 loose gives 51, written to
            // L_Q for Insert_Clicked to read back.
            sum_all = e_box * e_boxbulk + e_bulk;
            L_Q.Text = sum_all.ToString();
            return true;
        }
    }
}
