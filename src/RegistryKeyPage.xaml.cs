/*
 * Creates a new registry subkey under the key the view model is currently showing. When the page
 * loads, the name box gets a default name and focus, and that name is selected so typing replaces
 * it. OK is enabled only while the name is non-empty. On OK the page builds the full path, creates
 * the key and, on success, appends it to the view model's list. Both buttons return to the
 * previous page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using NativeAccess.Registry;

namespace RegistryEditor
{
	public partial class RegistryKeyPage : PhoneApplicationPage
	{
        public RegistryKeyPage()
		{
			InitializeComponent();
		}

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.KeyName.Text = RegistryEditor.Resources.Resources.NewKey;
            this.KeyName.Focus();
        }

        private void KeyName_GotFocus(object sender, RoutedEventArgs e)
        {
            this.KeyName.SelectAll();
        }

        private void KeyName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.OK.IsEnabled = this.KeyName.Text.Length > 0;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            App.Vibrate();

            // With no subkey the name goes directly under the root, e.g. root path R and name Foo
            // give R\Foo; with subkey Software the same name gives R\Software\Foo.
            string path = (App.ViewModel.SubKey == null) ?
                string.Format(@"{0}\{1}", App.ViewModel.RootKey.Path, this.KeyName.Text) :
                string.Format(@"{0}\{1}\{2}", App.ViewModel.RootKey.Path, App.ViewModel.SubKey, this.KeyName.Text);

            if (Registry.CreateKey(path))
            {
                App.ViewModel.Items.Add(new RegistryItem(App.ViewModel.RootKey, App.ViewModel.SubKey, this.KeyName.Text, true));
            }
            else
            {
                MessageBox.Show(
                    string.Format(RegistryEditor.Resources.Resources.CreateKeyError, this.KeyName.Text),
                    RegistryEditor.Resources.Resources.Error, MessageBoxButton.OK);
            }

            // Reached after success or failure, so the page closes once OK is pressed.
            this.NavigationService.GoBack();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            App.Vibrate();

            this.NavigationService.GoBack();
        }
	}
}
