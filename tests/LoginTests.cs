/*
 * Drives the app through its screen to check login, the forced first password change, the main
 * menu and logout. After each step the tests check the database rows and the preference files.
 * AtLogin launches a fresh Phone and allows the camera, so each test starts at the login page.
 * Stored reads a shared-preference XML from the device folder, which Phone keeps for the whole
 * run.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace TelneRex.Tests
{
    /// <summary>Login, the first password change, the main menu, the header and logout.</summary>
    public class LoginTests
    {
        static Phone AtLogin() => new Phone().Run("allow");
        static string Stored(string file) => File.ReadAllText(Path.Combine(Phone.Folder, "shared_prefs", file + ".xml"));

        [Fact]
        public void A_wrong_password_is_refused_and_logged()
        {
            var user = Db.User("1234");
            using var phone = AtLogin().Run($"type Uid {user}", "type Upw 9999", "tap 로그인");
            Assert.IsType<LoginPage>(phone.Shown);
            Assert.Contains("~ 아이디 또는 비밀번호 오류입니다.", phone.Screen);
            // A failed login writes one app_log row under the typed user id.
            Assert.Equal(1L, Db.Scalar("SELECT COUNT(*) FROM app_log WHERE uid = @p0", user));
        }

        [Fact]
        public void First_login_changes_the_password_by_its_rules_then_opens_the_menu()
        {
            var user = Db.User("5678", mustChange: true);
            // Pressing enter on the password field logs in as the button does, and a user who must
            // change the password lands on ChangePW.
            using (var phone = AtLogin().Run($"type Uid {user}", "type Upw 5678", "enter Upw"))
            {
                Assert.IsType<ChangePW>(phone.Shown);
                // The new password is checked in this order: present, then four characters, then
                // different from the initial one. Each failure keeps the page and shows its
                // message.
                Assert.Contains("~ 비밀번호를 작성해주세요.", phone.Do("tap 비밀번호 바꾸기"));
                Assert.Contains("~ 4자리 비밀번호를 작성해주세요.", phone.Run("type E_Upw 12", "tap 비밀번호 바꾸기").Screen);
                Assert.Contains("~ 초기 비밀번호와 다르게 작성해주세요.", phone.Run("type E_Upw 5678", "enter E_Upw").Screen);
                phone.Run("type E_Upw 2468", "tap 비밀번호 바꾸기");
                Assert.IsType<MainPage>(phone.Shown);
                // pw and check_pw are read as one string: the new password followed by FALSE.
                Assert.Equal("2468FALSE", Db.Scalar("SELECT CONCAT(pw, check_pw) FROM users WHERE user = @p0", user));
                // The password must not appear in the plain preferences file.
                Assert.DoesNotContain("LoginPW", Stored("xamarin.essentials"));
            }
            using (var again = AtLogin())
            {
                // The user id is remembered across launches because the device folder persists.
                Assert.Contains($"Entry Uid: {user}", again.Screen);
                again.Run("type Upw 2468", "tap 로그인");
                Assert.IsType<MainPage>(again.Shown);
                Assert.DoesNotContain("LoginPW", Stored("xamarin.essentials"));
                // After a login from the page, the password is expected only in the secure store.
                Assert.Contains("LoginPW", Stored("xamarin.essentials.secure"));
            }
        }

        [Fact]
        public void The_menu_opens_search_and_both_order_lists_and_the_header_goes_back()
        {
            using var phone = Phone.LoggedIn(out _);
            phone.Do("tap 상품 검색");
            Assert.IsType<Search_Product>(phone.Shown);
            phone.Do("tap I_BackImg");
            Assert.IsType<MainPage>(phone.Shown);
            Assert.Contains("Label L_Head: 수집 주문서", phone.Do("tap 수집 주문서"));
            phone.Do("back");
            Assert.Contains("Label L_Head: 포장 주문서", phone.Do("tap 포장 주문서"));
            // The packing list starts filtered to both packing statuses.
            Assert.Contains("Label L_GB: 포장대기+포장중", phone.Screen);
            phone.Do("tap I_BackImg");
            // Back from the main menu asks before ending, and cancel stays on the menu.
            Assert.Contains("프로그램을 종료합니다. [확인] [취소]", phone.Do("tap I_BackImg"));
            phone.Do("answer 취소");
            Assert.IsType<MainPage>(phone.Shown);
        }

        [Fact]
        public void Logout_asks_logs_and_returns_to_login()
        {
            using var phone = Phone.LoggedIn(out var user);
            Assert.Contains("로그아웃 합니다. [확인] [취소]", phone.Do("tap I_Logout"));
            phone.Do("answer 확인");
            Assert.IsType<LoginPage>(phone.Shown);
            Assert.Equal(1L, Db.Scalar("SELECT COUNT(*) FROM app_log WHERE uid = @p0 AND message = '로그아웃'", user));
            // The static store-name list must hold no duplicates after logout.
            Assert.Equal(LoginPage.G_Snames.Distinct(), LoginPage.G_Snames);
        }
    }
}
