using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HeadlessPlatform;
using Plugin.Permissions;
using SimData;
using SimData.ViewModels;
using Xamarin.Forms;
using Xunit;

// App.SimDataDB and the multi-process page's tiles are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimData.Tests
{
    /// <summary>
    /// Starts the app on the headless host with a home folder of its own, so the database and
    /// exported files never touch the user's, and drives its pages as a user would.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string Home = Directory.CreateTempSubdirectory("simdata-test").FullName;
        protected readonly HeadlessHost Host;

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            MultipleProcessCollectionPage.ProcessesGrid.Clear();
            MultipleProcessCollectionPage.ProcessesGridVM.Clear();
            CrossPermissions.Current = new PermissionPrompt();
            Host = new HeadlessHost();
            Host.Start(() => new App());
        }

        public void Dispose()
        {
            App.SimDataDB.Close();
            Directory.Delete(Home, true);
        }

        /// <summary>
        /// Saves objects, resources and processes through their view models; each kind is numbered
        /// from 1 in the order given.
        /// </summary>
        protected static void Define(string[] objects, string[] resources, params string[] processes)
        {
            foreach (string name in objects)
            {
                new FenvanorObjectViewModel().SaveFenvanorObject(new FenvanorObjectViewModel { Name = name });
            }
            foreach (string name in resources)
            {
                new FenvanorResourceViewModel().SaveFenvanorResource(new FenvanorResourceViewModel { Name = name });
            }
            foreach (string name in processes)
            {
                new FenvanorProcessViewModel().SaveFenvanorProcess(new FenvanorProcessViewModel { Name = name });
            }
        }

        protected Page Page => Host.CurrentPage;

        /// <summary>
        /// From the home page, deletes these resources on their edit pages and returns home.
        /// </summary>
        protected void DeleteResources(params string[] names)
        {
            TapText("Manage Resources");
            foreach (string name in names)
            {
                TapText(name);
                TapImage("delete.png");
                Host.Answer(true);
                Host.Answer(true);
            }
            Host.Back();
        }

        protected T View<T>(string name) where T : Element => Page.FindByName<T>(name);

        protected static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        /// <summary>
        /// Taps the view that shows this text: a label, or a tile holding such a label.
        /// </summary>
        protected void TapText(string text) => Host.Tap(Descendants(Page).OfType<Label>().First(label => label.Text == text));

        /// <summary>
        /// Taps the image drawn from this file.
        /// </summary>
        protected void TapImage(string file) =>
            Host.Tap(Descendants(Page).OfType<Image>().First(image => ((FileImageSource)image.Source).File == file));

        protected void Click(string name) => Host.Click(View<Button>(name));

        /// <summary>
        /// Clicks the button that shows this text, for buttons that have no name.
        /// </summary>
        protected void ClickText(string text) => Host.Click(Descendants(Page).OfType<Button>().First(button => button.Text == text));

        protected void Type(string name, string text) => Host.Type(View<InputView>(name), text);

        protected void Pick(string name, string item) => Host.Pick(View<Picker>(name), item);

        /// <summary>
        /// The texts of each tile in a tile grid, in the grid's order.
        /// </summary>
        protected List<string[]> Tiles(string grid) =>
            View<Grid>(grid).Children.Select(tile => Descendants(tile).OfType<Label>().Select(label => label.Text).ToArray()).ToList();

        protected List<T> Rows<T>() where T : new() => App.SimDataDB.Table<T>().ToList();
    }
}
