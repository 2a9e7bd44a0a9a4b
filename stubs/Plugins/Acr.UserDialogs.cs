// Stand-in for Acr.UserDialogs: the progress dialog. Progress(config) shows a dialog with the
// config's title at once; UserDialogs.Instance.Showing lists the dialogs shown and not yet hidden.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient, Clear, None }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool IsDeterministic { get; set; }
        public MaskType MaskType { get; set; } = MaskType.Black;

        public ProgressDialogConfig SetTitle(string title) { Title = title; return this; }
        public ProgressDialogConfig SetIsDeterministic(bool isDeterministic) { IsDeterministic = isDeterministic; return this; }
        public ProgressDialogConfig SetMaskType(MaskType maskType) { MaskType = maskType; return this; }
    }

    public interface IProgressDialog : IDisposable
    {
        /// <summary>
        /// In Acr.UserDialogs the dialog's Title and its PercentComplete can also be set while it
        /// shows; here the title can only be read, from the config it was made with.
        /// </summary>
        string Title { get; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        /// <summary>
        /// This member is not part of Acr.UserDialogs' IUserDialogs, which gives no way to list the
        /// dialogs that are open.
        /// </summary>
        IReadOnlyList<IProgressDialog> Showing { get; }
        IProgressDialog Progress(ProgressDialogConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImpl();
    }

    class UserDialogsImpl : IUserDialogs
    {
        readonly List<IProgressDialog> showing = new List<IProgressDialog>();

        public IReadOnlyList<IProgressDialog> Showing
        {
            get { lock (showing) return showing.ToArray(); }
        }

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new ProgressDialog(this, config);
            dialog.Show();
            return dialog;
        }

        class ProgressDialog : IProgressDialog
        {
            readonly UserDialogsImpl owner;
            readonly ProgressDialogConfig config;

            public ProgressDialog(UserDialogsImpl owner, ProgressDialogConfig config)
            {
                this.owner = owner;
                this.config = config;
            }

            public string Title => config.Title;

            public bool IsShowing { get; private set; }

            public void Show()
            {
                lock (owner.showing)
                    if (!IsShowing) { owner.showing.Add(this); IsShowing = true; }
            }

            public void Hide()
            {
                lock (owner.showing)
                    if (IsShowing) { owner.showing.Remove(this); IsShowing = false; }
            }

            public void Dispose() => Hide();
        }
    }
}
