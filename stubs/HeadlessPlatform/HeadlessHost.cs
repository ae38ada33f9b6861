// Headless stand-in for the phone's Xamarin.Forms platform, which these machines lack. It does the
// platform's part and no more: it gives Xamarin.Forms its platform services and system resources,
// runs the app's work on one main thread, enables the pages it shows and sends them appearing and
// disappearing as a phone shows and covers them (navigation and modal push and pop), delivers a
// user's touches and typing, and hands each alert of a page on screen to whoever drives the app.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessPlatform
{
    public class HeadlessHost : INavigation
    {
        readonly MainThread mainThread = new MainThread();
        readonly List<Page> modalStack = new List<Page>();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        Application app;
        NavigationPage navigationPage;

        public HeadlessHost()
        {
            Device.PlatformServices = new PlatformServices(mainThread);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        /// <summary>
        /// Every alert shown so far, oldest first, answered or not.
        /// </summary>
        public IReadOnlyList<AlertArguments> Alerts => alerts;

        /// <summary>
        /// The page on screen: the top modal page, else the top of the navigation stack.
        /// </summary>
        public Page CurrentPage => modalStack.LastOrDefault() ?? navigationPage?.CurrentPage ?? app.MainPage;

        /// <summary>
        /// Creates the app, sends it start and shows its main page.
        /// </summary>
        public T Start<T>(Func<T> createApp) where T : Application
        {
            Run(() =>
            {
                app = createApp();
                app.NavigationProxy.Inner = this;
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));
                app.SendStart();
                navigationPage = app.MainPage as NavigationPage;
                if (navigationPage != null)
                {
                    navigationPage.Pushed += (sender, e) => Cover(navigationPage.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault(), e.Page);
                    navigationPage.Popped += (sender, e) => Cover(e.Page, CurrentPage);
                    navigationPage.PoppedToRoot += (sender, e) => Cover(((PoppedToRootEventArgs)e).PoppedPages.Last(), CurrentPage);
                }
                Show(app.MainPage);
                Show(CurrentPage);
            });
            return (T)app;
        }

        /// <summary>
        /// Answers the oldest unanswered alert, as a user tapping its accept (true) or cancel
        /// (false) button, and returns its message.
        /// </summary>
        public string Answer(bool accept)
        {
            AlertArguments alert = alerts.FirstOrDefault(a => !a.Result.Task.IsCompleted);
            if (alert == null)
            {
                throw new InvalidOperationException("No alert is waiting for an answer.");
            }
            Run(() => alert.SetResult(accept));
            return alert.Message;
        }

        /// <summary>
        /// Presses the phone's back button.
        /// </summary>
        public void Back() => Run(() => app.MainPage.SendBackButtonPressed());

        public void Click(Button button) => Run(button.SendClicked);

        /// <summary>
        /// Taps a view through the tap recognizer that it, or the nearest parent that has one, holds.
        /// </summary>
        public void Tap(View view)
        {
            Element element = view;
            while (!(element is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
            {
                element = element.Parent;
            }
            var tapped = (View)element;
            Run(() => tapped.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tapped));
        }

        /// <summary>
        /// Focuses an entry or editor, replaces its text and leaves it.
        /// </summary>
        public void Type(InputView input, string text)
        {
            Run(() =>
            {
                input.SetValue(VisualElement.IsFocusedPropertyKey, true);
                input.Text = text;
                input.SetValue(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        /// <summary>
        /// Opens a picker, chooses the item and closes it, as a phone does after a choice.
        /// </summary>
        public void Pick(Picker picker, string item)
        {
            int index = picker.Items.IndexOf(item);
            if (index < 0)
            {
                throw new ArgumentException(item + " is not in the picker");
            }
            Run(() =>
            {
                picker.SetValue(VisualElement.IsFocusedPropertyKey, true);
                picker.SelectedIndex = index;
                picker.SetValue(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        /// <summary>
        /// Runs the action on the main thread, then the work it queued there, as a phone's message
        /// loop does.
        /// </summary>
        void Run(Action action) => mainThread.Run(action);

        void Cover(Page covered, Page shown)
        {
            covered?.SendDisappearing();
            Show(shown);
        }

        static void Show(Page page)
        {
            if (page == null)
            {
                return;
            }
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            Page covered = CurrentPage;
            modalStack.Add(page);
            Cover(covered, page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            Page page = modalStack.Last();
            modalStack.Remove(page);
            Cover(page, CurrentPage);
            return Task.FromResult(page);
        }

        public IReadOnlyList<Page> ModalStack => modalStack;

        // The app navigates its pages through its NavigationPage; only modal pages come here.
        public IReadOnlyList<Page> NavigationStack => new List<Page>();
        public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();
        public Task<Page> PopAsync() => throw new NotSupportedException();
        public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();
        public Task PopToRootAsync() => throw new NotSupportedException();
        public Task PopToRootAsync(bool animated) => throw new NotSupportedException();
        public Task PushAsync(Page page) => throw new NotSupportedException();
        public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();
        public void RemovePage(Page page) => throw new NotSupportedException();
    }

    /// <summary>
    /// The main thread's message loop: work posted to it runs in order after the current action.
    /// </summary>
    class MainThread : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();

        public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue(() => callback(state));

        public void Run(Action action)
        {
            SynchronizationContext previous = Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                while (queue.Count > 0)
                {
                    queue.Dequeue()();
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainThread mainThread;

        public PlatformServices(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        public bool IsInvokeRequired => false;
        public string RuntimePlatform => "Headless";
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public void BeginInvokeOnMainThread(Action action) => mainThread.Post(_ => action(), null);
        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size == NamedSize.Large ? 22 : 14;
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        public void QuitApplication() { }
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    }

    /// <summary>
    /// Nothing is drawn, so animations get no frames.
    /// </summary>
    class NoTicker : Ticker
    {
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
