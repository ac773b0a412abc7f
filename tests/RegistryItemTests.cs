/*
 * Checks the RegistryItem rows that MainViewModel builds: Info text for keys and values, a
 * distinct icon per kind, the search line in Value, writes through the ValueData setter, and
 * whether a row's Path suits the Registry delete calls. Each test builds its data through the
 * static Registry calls under a key name of its own. It then reads that data back both through the
 * rows and through Registry.CurrentUser.
 */
using System.Linq;
using NativeAccess.Registry;
using Xunit;
using Strings = RegistryEditor.Resources.Resources;

namespace RegistryEditor.Tests
{
    /// <summary>
    /// In the MessageBox collection because the edit test reads message box text from standard
    /// output.
    /// </summary>
    [Collection("MessageBox")]
    public class RegistryItemTests
    {
        private static RegistryItem Item(MainViewModel viewModel, string name)
        {
            return viewModel.Items.Single(item => item.Name == name);
        }

        [Fact]
        public void RowsShowKeyInfoValueDataIconAndSearchLine()
        {
            Registry.CreateKey(@"HKEY_CURRENT_USER\RowTest\Sub\Inner");
            Registry.SetStringValue(@"HKEY_CURRENT_USER\RowTest\Sub", "A", "a");
            Registry.SetStringValue(@"HKEY_CURRENT_USER\RowTest\Sub", "B", "b");
            Registry.SetDwordValue(@"HKEY_CURRENT_USER\RowTest", "Number", 255);
            Registry.SetStringValue(@"HKEY_CURRENT_USER\RowTest", "Text", "hello");
            MainViewModel viewModel = new MainViewModel();

            // At hive level SubKey is null, and the key row opens "\RowTest".
            viewModel.CurrentPath = "HKEY_CURRENT_USER";
            // RowTest has one subkey, Sub, and two values, Number and Text, so the info is
            // formatted from 1 and 2.
            Assert.Equal(string.Format(Strings.RegistryKeyInfo, 1, 2), Item(viewModel, "RowTest").Info);

            viewModel.CurrentPath = @"HKEY_CURRENT_USER\RowTest";
            RegistryItem key = Item(viewModel, "Sub");
            RegistryItem number = Item(viewModel, "Number");
            RegistryItem text = Item(viewModel, "Text");

            // Sub likewise has one subkey, Inner, and two values, A and B, so again 1 and 2.
            Assert.Equal(string.Format(Strings.RegistryKeyInfo, 1, 2), key.Info);
            // A DWORD shows as eight uppercase hex digits and then its decimal, so 255 gives
            // 0x000000FF (255).
            Assert.Equal("0x000000FF (255)", number.Info);
            Assert.Equal("hello", text.Info);
            // No value named Default was set here, so that row reads UndefinedValue.
            Assert.Equal(Strings.UndefinedValue, Item(viewModel, "Default").Info);

            // Keys, strings and DWORDs each get a separate, non-null icon object.
            Assert.NotNull(key.Icon);
            Assert.NotNull(text.Icon);
            Assert.NotNull(number.Icon);
            Assert.NotSame(key.Icon, text.Icon);
            Assert.NotSame(key.Icon, number.Icon);
            Assert.NotSame(text.Icon, number.Icon);

            // Value is the full path for a key row, and path\name = data for a value row, with a
            // DWORD written in decimal.
            Assert.Equal(@"HKEY_CURRENT_USER\RowTest\Sub", key.Value);
            Assert.Equal(@"HKEY_CURRENT_USER\RowTest\Text = hello", text.Value);
            Assert.Equal(@"HKEY_CURRENT_USER\RowTest\Number = 255", number.Value);
        }

        [Fact]
        public void EditingThroughValueDataWritesDwordAndStringAndRejectsBadNumbers()
        {
            Registry.CreateKey(@"HKEY_CURRENT_USER\EditTest");
            Registry.SetDwordValue(@"HKEY_CURRENT_USER\EditTest", "Count", 7);
            Registry.SetStringValue(@"HKEY_CURRENT_USER\EditTest", "Label", "old");
            MainViewModel viewModel = new MainViewModel();
            viewModel.CurrentPath = @"HKEY_CURRENT_USER\EditTest";
            RegistryItem count = Item(viewModel, "Count");
            RegistryItem label = Item(viewModel, "Label");
            // The list shows Info first, which reads the type that the setter writes with.
            Assert.Equal("0x00000007 (7)", count.Info);
            Assert.Equal("old", label.Info);

            // Count holds a DWORD, so "42" is stored as the number 42 and Info shows it again as
            // 0x0000002A.
            count.ValueData = "42";
            Assert.Equal(42u, Registry.CurrentUser.OpenSubKey("EditTest").GetDwordValue("Count"));
            Assert.Equal("0x0000002A (42)", count.Info);

            // "-1" is refused. A SetValueError message naming Count appears, the stored DWORD
            // stays 42, and ValueData still reads 42.
            string output = MessageBoxOutput.Read(() => count.ValueData = "-1");
            Assert.Contains(string.Format(Strings.SetValueError, "Count"), output);
            Assert.Equal(42u, Registry.CurrentUser.OpenSubKey("EditTest").GetDwordValue("Count"));
            Assert.Equal("42", count.ValueData);

            // Label holds a string, so the text is stored unchanged.
            label.ValueData = "new";
            Assert.Equal("new", Registry.CurrentUser.OpenSubKey("EditTest").GetStringValue("Label"));
            Assert.Equal("new", label.Info);
        }

        [Fact]
        public void DeletingThroughRowPathsRemovesKeyAndValueAndRefusesAHive()
        {
            Registry.CreateKey(@"HKEY_CURRENT_USER\DeleteTest\Child");
            Registry.SetStringValue(@"HKEY_CURRENT_USER\DeleteTest", "Gone", "g");
            MainViewModel viewModel = new MainViewModel();
            viewModel.CurrentPath = @"HKEY_CURRENT_USER\DeleteTest";

            // The editor page deletes a row by its Path, with the value's name for a value.
            Assert.True(Registry.DeleteKey(Item(viewModel, "Child").Path));
            // A value row's Path resolves to the key that holds the value, which DeleteValue opens
            // before removing the named value.
            Assert.True(Registry.DeleteValue(Item(viewModel, "Gone").Path, "Gone"));
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey("DeleteTest").SubKeyCount);
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey("DeleteTest").ValueCount);

            viewModel.CurrentPath = string.Empty;
            // A hive's Path has a single segment, so DeleteKey finds no parent and returns false,
            // leaving the hive's keys in place.
            Assert.False(Registry.DeleteKey(Item(viewModel, "HKEY_CURRENT_USER").Path));
            Assert.NotNull(Registry.CurrentUser.OpenSubKey("DeleteTest"));
        }
    }
}
