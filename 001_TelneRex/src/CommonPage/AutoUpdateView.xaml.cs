/*
 * Code-behind that only loads this page's compiled XAML layout and adds no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex.CommonPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutoUpdateView : ContentPage
    {
        public AutoUpdateView()
        {
            InitializeComponent();
        }
    }
}
