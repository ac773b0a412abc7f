/*
 * Drives MainViewModel through its CurrentPath setter, GoBack, GoForward and Refresh, and checks
 * the rows in Items, their order and the title in CurrentKeyName. Each test first builds keys and
 * values through the static Registry calls. The hives are static fields, so whatever one test
 * creates stays for the rest of the run, and each test works under a key name of its own.
 */
using System.Linq;
using NativeAccess.Registry;
using Xunit;
using Strings = RegistryEditor.Resources.Resources;

namespace RegistryEditor.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so no two of these redirect standard
    /// output together.
    /// </summary>
    [Collection("MessageBox")]
    public class MainViewModelTests
    {
        private static string[] Names(MainViewModel viewModel)
        {
            return viewModel.Items.Select(item => item.Name).ToArray();
        }

        [Fact]
        public void BrowseListsHivesThenSubkeysDefaultAndValuesWithTitles()
        {
            Registry.CreateKey(@"HKEY_CURRENT_USER\BrowseTest\Gamma");
            Registry.CreateKey(@"HKEY_CURRENT_USER\BrowseTest\Alpha\Inner");
            Registry.CreateKey(@"HKEY_CURRENT_USER\BrowseTest\Beta");
            Registry.SetStringValue(@"HKEY_CURRENT_USER\BrowseTest", "Zeta", "z");
            Registry.SetStringValue(@"HKEY_CURRENT_USER\BrowseTest", "Default", "d");
            Registry.SetDwordValue(@"HKEY_CURRENT_USER\BrowseTest", "Eta", 1);
            MainViewModel viewModel = new MainViewModel();

            // An empty path lists the four hives in this fixed order, titled with the MyDevice
            // resource string.
            viewModel.CurrentPath = string.Empty;
            Assert.Equal(new[] { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS" }, Names(viewModel));
            Assert.Equal(Strings.MyDevice, viewModel.CurrentKeyName);

            viewModel.CurrentPath = "HKEY_CURRENT_USER";
            // Contains rather than Equal, since keys made by other tests in this hive may be
            // present too.
            Assert.Contains("BrowseTest", Names(viewModel));
            Assert.Equal("HKEY_CURRENT_USER", viewModel.CurrentKeyName);

            viewModel.CurrentPath = @"HKEY_CURRENT_USER\BrowseTest";
            // Subkeys come first, sorted by name whatever the order they were made in (Gamma was
            // made first). One Default row follows, then the values sorted. The value actually
            // named Default adds no second row.
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma", "Default", "Eta", "Zeta" }, Names(viewModel));
            Assert.Equal(new[] { true, true, true, false, false, false }, viewModel.Items.Select(item => item.IsRegistryKey));
            Assert.Equal("BrowseTest", viewModel.CurrentKeyName);

            viewModel.CurrentPath = @"HKEY_CURRENT_USER\BrowseTest\Alpha";
            // Alpha has no values, yet the Default row still follows its subkeys.
            Assert.Equal(new[] { "Inner", "Default" }, Names(viewModel));
            Assert.Equal("Alpha", viewModel.CurrentKeyName);
        }

        [Fact]
        public void StandardHiddenSubkeysJoinTheSortedListOnce()
        {
            Registry.CreateKey(@"HKEY_LOCAL_MACHINE\System\Platform\Zulu");
            Registry.CreateKey(@"HKEY_LOCAL_MACHINE\System\Platform\DeviceTargetingInfo");
            Registry.CreateKey(@"HKEY_LOCAL_MACHINE\System\Platform\Alpha");
            MainViewModel viewModel = new MainViewModel();

            viewModel.CurrentPath = @"HKEY_LOCAL_MACHINE\System\Platform";

            // DeviceTargetingInfo is made here by hand and must still appear once, in its sorted
            // place.
            Assert.Equal(new[] { "Alpha", "DeviceTargetingInfo", "Zulu", "Default" }, Names(viewModel));
        }

        [Fact]
        public void KeyThatCannotBeOpenedShowsRestrictedAccessAndItsStandardSubkeys()
        {
            const string path = @"HKEY_LOCAL_MACHINE\Comm";
            MainViewModel viewModel = new MainViewModel();

            // Comm is never created, so opening it gives null. The view model reports that in a
            // message box and still lists the two named subkeys.
            string output = MessageBoxOutput.Read(() => viewModel.CurrentPath = path);

            Assert.Contains(string.Format(Strings.RestricedAccess, path), output);
            Assert.Equal(new[] { "Connmgr", "Tcpip", "Default" }, Names(viewModel));
            Assert.Equal(Strings.UnavailableInfo, viewModel.Items[0].Info);
        }

        [Fact]
        public void BackForwardAndRefresh()
        {
            Registry.CreateKey(@"HKEY_CURRENT_USER\NavigationTest\Inner");
            MainViewModel viewModel = new MainViewModel();
            viewModel.CurrentPath = @"HKEY_CURRENT_USER\NavigationTest\Inner";

            // GoBack drops the last path segment, so ...\Inner becomes ...\NavigationTest and the
            // rows are reloaded.
            viewModel.GoBack();
            Assert.Equal(@"HKEY_CURRENT_USER\NavigationTest", viewModel.CurrentPath);
            Assert.Equal(new[] { "Inner", "Default" }, Names(viewModel));

            viewModel.GoForward();
            Assert.Equal(@"HKEY_CURRENT_USER\NavigationTest\Inner", viewModel.CurrentPath);
            // The page disables Forward while LastPath is empty, so it works once.
            Assert.Equal(string.Empty, viewModel.LastPath);

            // From Inner, two steps lead to the hive and a third to the empty root with its four
            // hive rows.
            viewModel.GoBack();
            viewModel.GoBack();
            Assert.Equal("HKEY_CURRENT_USER", viewModel.CurrentPath);
            viewModel.GoBack();
            Assert.Equal(string.Empty, viewModel.CurrentPath);
            Assert.Equal(4, viewModel.Items.Count);

            viewModel.CurrentPath = @"HKEY_CURRENT_USER\NavigationTest";
            // Items is filled when CurrentPath is set, so a key made afterwards shows only after
            // Refresh, sorted among the others.
            Registry.CreateKey(@"HKEY_CURRENT_USER\NavigationTest\Later");
            Assert.DoesNotContain("Later", Names(viewModel));
            viewModel.Refresh();
            Assert.Equal(new[] { "Inner", "Later", "Default" }, Names(viewModel));
        }
    }
}
