/*
 * Turns a CustomAlert popup into an awaitable call. Each method builds the alert, pushes it with
 * the Rg popup navigation extensions, and returns a task backed by a TaskCompletionSource. That
 * task completes only when one of the alert's commands pops the popup and sets a result: true for
 * OK, false for cancel. AlertAsync attaches no cancel command, so it can only yield true.
 * InputAsync embeds an Editor and returns its text together with the choice.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Net.Mime;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SalesAcademy
{
    public static class DialogHelper
    {
        /// <summary>
        /// Leaves CancelTitle at CustomAlert's own value. Each command pops the popup before
        /// setting the result, so a caller resuming after the await finds the popup already closed.
        /// </summary>
        public static async Task<bool> ShowAsync(string message, string title, string oktitle, INavigation navigation)
        {
            var tcs = new TaskCompletionSource<bool>();
            var customAlert = new CustomAlert
            {
                Message = message,
                Title = title,
                OkTitle = oktitle,
                OkCommand = new Command(async () =>
                {
                    await navigation.PopPopupAsync();
                    // TrySetResult ignores any later call, for example a second tap or both
                    // buttons firing, instead of throwing, so the first result wins.
                    tcs.TrySetResult(true);
                }),
                CancelCommand = new Command(async () =>
                {
                    await navigation.PopPopupAsync();
                    tcs.TrySetResult(false);
                })
            };

            // The push is awaited before waiting on tcs.Task, so the caller's await spans the
            // whole time the popup is open, not just its appearance.
            await navigation.PushPopupAsync(customAlert);

            return await tcs.Task;
        }

        /// <summary>
        /// Same flow as the three-label overload, with a caller-chosen cancel label added.
        /// </summary>
        public static async Task<bool> ShowAsync(string message, string title, string oktitle, string canceltitle, INavigation navigation)
        {
            var tcs = new TaskCompletionSource<bool>();
            var customAlert = new CustomAlert
            {
                Message = message,
                Title = title,
                OkTitle = oktitle,
                CancelTitle = canceltitle,
                OkCommand = new Command(async () =>
                {
                    await navigation.PopPopupAsync();
                    tcs.TrySetResult(true);
                }),
                CancelCommand = new Command(async () =>
                {
                    await navigation.PopPopupAsync();
                    tcs.TrySetResult(false);
                })
            };

            await navigation.PushPopupAsync(customAlert);

            return await tcs.Task;
        }

        /// <summary>
        /// Supplies "Ok" as the OK label and delegates to the four-argument overload.
        /// </summary>
        public static async Task<bool> ShowAsync(string message, string title, INavigation navigation)
        {
            return await ShowAsync(message, title, "Ok", navigation);
        }

        /// <summary>
        /// With no CancelCommand and ShowCancel false, only the OK command can complete the task,
        /// and it always completes with true.
        /// </summary>
        public static async Task<bool> AlertAsync(string message, string title, INavigation navigation)
        {
            var tcs = new TaskCompletionSource<bool>();
            var customAlert = new CustomAlert
            {
                Message = message,
                Title = title,
                OkCommand = new Command(async () =>
                {
                    await navigation.PopPopupAsync();
                    tcs.TrySetResult(true);
                }),
                ShowCancel = false
            };

            await navigation.PushPopupAsync(customAlert);

            return await tcs.Task;
        }

        public static async Task<Tuple<bool, string>> InputAsync(string title, INavigation navigation, string text = null)
        {
            // Both commands capture this editor, so its text is read when a button is pressed,
            // after the popup has been popped.
            var editor = new Editor { Text = text, MaxLength = 10 };

            var tcs = new TaskCompletionSource<Tuple<bool, string>>();
            var customAlert = new CustomAlert
            {
                Title = title,
                Content = editor,
                CancelCommand = new Command(async () =>
                {
                    await navigation.PopPopupAsync();
                    // Cancel still returns the current editor text, paired with false, so callers
                    // must check Item1 before using Item2.
                    tcs.TrySetResult(new Tuple<bool, string>(false, editor.Text));
                }),
                OkCommand = new Command(async () =>
                {
                    await navigation.PopPopupAsync();
                    tcs.TrySetResult(new Tuple<bool, string>(true, editor.Text));
                }),
                OkTitle = "Salva",
            };

            await navigation.PushPopupAsync(customAlert);

            return await tcs.Task;
        }
    }
}
