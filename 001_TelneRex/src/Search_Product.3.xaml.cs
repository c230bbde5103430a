using TelneRex.ModelCS;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex
{
#if LEGACY
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class Search_Product : ContentPage
    {
        /// <summary>
        /// Static, so every page instance shares this one list, and it outlives each page.
        /// </summary>
        public static ObservableCollection<Model_Common> M_ProPOPList = new ObservableCollection<Model_Common>();
    }
}
