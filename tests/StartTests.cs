using System;
using Xamarin.Forms;
using Xunit;

namespace TelneRex.Tests
{
    public class StartTests
    {
        [Fact]
        public void Camera_allowed_on_SDK_33_opens_login_with_the_version_from_app_init()
        {
            using var phone = new Phone();
            Assert.IsType<CommonPage.PermissionPage>(phone.Shown);
            Assert.Contains("? allow android.permission.CAMERA?", phone.Screen);
            phone.Do("allow");
            Assert.IsType<LoginPage>(phone.Shown);
            Assert.Contains("Label LAppName: TelneRex", phone.Screen);
            Assert.Contains("Label LFileVersion: 1.0.0.0", phone.Screen);
            Assert.StartsWith("1.0", Common_Datas.INI_Version);
        }
    }
}
