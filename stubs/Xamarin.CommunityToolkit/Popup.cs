// Stand-in for Xamarin.CommunityToolkit's Popup: a view shown over the page until Dismiss, whose
// result ends the task of ShowPopupAsync. The screen shows the popups in Popup.Shown.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : VisualElement
    {
        public static List<Popup> Shown { get; } = new List<Popup>();

        View content;
        internal readonly TaskCompletionSource<object> Result = new TaskCompletionSource<object>();

        public View Content
        {
            get => content;
            set { content = value; OnChildAdded(value); }
        }

        public Size Size { get; set; }
        public bool IsLightDismissEnabled { get; set; } = true;

        public void Dismiss(object result)
        {
            Shown.Remove(this);
            Result.TrySetResult(result);
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
        public static Task<object> ShowPopupAsync(this INavigation navigation, Popup popup)
        {
            popup.Parent = navigation.ModalStack.LastOrDefault() ?? navigation.NavigationStack.LastOrDefault();
            Popup.Shown.Add(popup);
            return popup.Result.Task;
        }
    }
}
