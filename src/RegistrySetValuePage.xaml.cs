/*
 * Writes a string or DWORD value to any registry key the user types, independent of the view
 * model's current key. The constructor fills the hive list, preselects one hive and prefills the
 * key path. OK joins the selected hive and the typed path with a backslash, then passes that path,
 * the value name and the data to Registry. It shows an error if parsing or writing fails and
 * navigates back either way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using NativeAccess.Registry;

namespace RegistryEditor
{
	public partial class RegistrySetValuePage : PhoneApplicationPage
	{
		public RegistrySetValuePage()
		{
			InitializeComponent();

			RootKey.Items.Add("HKEY_CLASSES_ROOT");
			RootKey.Items.Add("HKEY_CURRENT_USER");
			RootKey.Items.Add("HKEY_LOCAL_MACHINE");
			RootKey.Items.Add("HKEY_USERS");
            // Index 2 is HKEY_LOCAL_MACHINE in the order added above; the key box starts as
            // Software\ so the user only types the rest of the path.
            RootKey.SelectedIndex = 2;
            KeyName.Text = @"Software\";

			// Order matters: OK_Click treats index 0 as string and 1 as DWORD. No type is
			// preselected here.
			ValueType.Items.Add(RegistryEditor.Resources.Resources.String);
			ValueType.Items.Add(RegistryEditor.Resources.Resources.Dword);
		}

        private void KeyName_GotFocus(object sender, RoutedEventArgs e)
        {
            this.KeyName.SelectAll();
        }

        private void ValueName_GotFocus(object sender, RoutedEventArgs e)
        {
            this.ValueName.SelectAll();
        }

        private void ValueData_GotFocus(object sender, RoutedEventArgs e)
        {
            this.ValueData.SelectAll();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            App.Vibrate();

            // If no type was chosen, SelectedIndex is -1, no case matches, nothing is written and
            // the page simply closes.
            switch (this.ValueType.SelectedIndex)
            {
                case 0:     // String
                    {
                        // Example: hive HKEY_LOCAL_MACHINE and key Software\Foo give the path
                        // HKEY_LOCAL_MACHINE\Software\Foo.
                        if (!Registry.SetStringValue((string)RootKey.SelectedItem + @"\" + this.KeyName.Text, this.ValueName.Text, this.ValueData.Text))
                        {
                            MessageBox.Show(
                                string.Format(RegistryEditor.Resources.Resources.SetValueError, this.ValueName.Text),
                                RegistryEditor.Resources.Resources.Error, MessageBoxButton.OK);
                        }

                        break;
                    }
                case 1:     // Dword
                    {
                        uint value;

                        // Data must be unsigned decimal text within the uint range; input such as
                        // -1 or 0x10 fails to parse and shows the same error as a failed write.
                        if (uint.TryParse(this.ValueData.Text, out value))
                        {
                            if (!Registry.SetDwordValue((string)RootKey.SelectedItem + @"\" + this.KeyName.Text, this.ValueName.Text, value))
                            {
                                MessageBox.Show(
                                    string.Format(RegistryEditor.Resources.Resources.SetValueError, this.ValueName.Text),
                                    RegistryEditor.Resources.Resources.Error, MessageBoxButton.OK);
                            }
                        }
                        else
                        {
                            MessageBox.Show(
                                string.Format(RegistryEditor.Resources.Resources.SetValueError, this.ValueName.Text),
                                RegistryEditor.Resources.Resources.Error, MessageBoxButton.OK);
                        }

                        break;
                    }
            }

            this.NavigationService.GoBack();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            App.Vibrate();

            this.NavigationService.GoBack();
        }
	}
}
