// Stand-in for Rg.Plugins.Popup (not served here): a popup is a ContentPage kept on a stack of
// its own that the phone shows on top of the navigation stack. Nothing is drawn or animated;
// the lifecycle hooks are called in the order a shown and a dismissed popup goes through them.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public class MoveAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public MoveAnimation Animation { get; set; }

        protected virtual void OnAppearingAnimationBegin() { }
        protected virtual void OnAppearingAnimationEnd() { }
        protected virtual void OnDisappearingAnimationBegin() { }
        protected virtual void OnDisappearingAnimationEnd() { }
        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

        /// <summary>
        /// A tap outside the popup. True lets the tap dismiss the popup; false keeps it open
        /// until it closes itself.
        /// </summary>
        protected virtual bool OnBackgroundClicked() => true;

        public async Task SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                await PopupNavigation.Instance.RemovePageAsync(this);
        }

        internal async Task ShowAsync()
        {
            OnAppearingAnimationBegin();
            await OnAppearingAnimationBeginAsync();
            ((IPageController)this).SendAppearing();
            OnAppearingAnimationEnd();
            await OnAppearingAnimationEndAsync();
        }

        internal async Task HideAsync()
        {
            OnDisappearingAnimationBegin();
            await OnDisappearingAnimationBeginAsync();
            ((IPageController)this).SendDisappearing();
            OnDisappearingAnimationEnd();
            await OnDisappearingAnimationEndAsync();
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public async Task PushAsync(PopupPage page)
        {
            stack.Add(page);
            await page.ShowAsync();
        }

        public Task PopAsync() => stack.Count > 0 ? RemovePageAsync(stack[stack.Count - 1]) : Task.CompletedTask;

        public async Task RemovePageAsync(PopupPage page)
        {
            if (stack.Remove(page))
                await page.HideAsync();
        }
    }
}
