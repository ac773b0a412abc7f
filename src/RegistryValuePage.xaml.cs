/*
 * Edits an existing registry value or creates a new one in the key the view model is showing, but
 * only string and DWORD data can be written. OnNavigatedTo reads the action query parameter and
 * binds either the view model's selected item or a fresh item as DataContext. Loaded, which runs
 * afterwards, picks the box to focus and enables OK only for writable types. OK writes through
 * Registry using the item's path, updates the item's displayed info, adds the item to the view
 * model's list if it is not already there, and navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using NativeAccess.Registry;

namespace RegistryEditor
{
	public partial class RegistryValuePage : PhoneApplicationPage
	{
        /// <summary>
        /// Item being edited; it is set only through RegistryValue so that it and the page's
        /// DataContext stay in step.
        /// </summary>
        private RegistryItem registryValue;

        public RegistryValuePage()
		{
			InitializeComponent();
            // Indexes 0 to 3 must match the mapping in OnNavigatedTo and the cases in OK_Click.
            ValueType.Items.Add(RegistryEditor.Resources.Resources.String);
            ValueType.Items.Add(RegistryEditor.Resources.Resources.Dword);
            ValueType.Items.Add(RegistryEditor.Resources.Resources.MultiString);
            ValueType.Items.Add(RegistryEditor.Resources.Resources.Binary);
		}

        public RegistryItem RegistryValue 
        {
            get { return this.registryValue; }
            private set 
            {
                // Rebinds the DataContext only when a different item is assigned.
                if (this.registryValue != value)
                {
                    this.registryValue = value;
                    this.DataContext = value;
                }
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // By now OnNavigatedTo has set IsEnabled: an edit locks the name, so focus goes to the
            // data box instead.
            if (ValueName.IsEnabled)
            {
                ValueName.Focus();
            }
            else
            {
                ValueData.Focus();
            }

            // Items of multi-string or binary type can be viewed but not saved, matching OK_Click,
            // which writes only indexes 0 and 1.
            OK.IsEnabled = (this.RegistryValue.ValueType == RegistryValueType.String || this.RegistryValue.ValueType == RegistryValueType.Dword || this.RegistryValue.ValueType == RegistryValueType.Default);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Expects action=edit or action=new; any other value leaves RegistryValue and the
            // enabled states unchanged.
            switch (NavigationContext.QueryString["action"])
            {
                case "edit":
                    this.RegistryValue = App.ViewModel.SelectedItem;
                    // An existing value keeps its name and, usually, its type; only the data can
                    // change.
                    ValueName.IsEnabled = false;
                    ValueType.IsEnabled = false;

                    switch (this.RegistryValue.ValueType)
                    {
                        case RegistryValueType.String:
                            {
                                ValueType.SelectedIndex = 0;
                                break;
                            }
                        case RegistryValueType.Dword:
                            {
                                ValueType.SelectedIndex = 1;
                                break;
                            }
                        case RegistryValueType.MultiString:
                            {
                                ValueType.SelectedIndex = 2;
                                break;
                            }
                        case RegistryValueType.Binary:
                            {
                                ValueType.SelectedIndex = 3;
                                break;
                            }
                        // A Default-typed item shows as string and, alone among edits, lets the
                        // user switch type, so OK can write it as string or DWORD.
                        case RegistryValueType.Default:
                            {
                                ValueType.SelectedIndex = 0;
                                ValueType.IsEnabled = true;
                                break;
                            }
                    }

                    break;
                case "new":
                    // A new item starts with a placeholder name under the current root and subkey;
                    // it joins the list only after a successful write.
                    this.RegistryValue = new RegistryItem(App.ViewModel.RootKey, App.ViewModel.SubKey, RegistryEditor.Resources.Resources.NewValue, false);
                    ValueName.IsEnabled = true;
                    ValueType.IsEnabled = true;

                    break;
            }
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

            // The typed name is copied onto the item and also passed separately to the write
            // calls, while Path supplies the key.
            this.RegistryValue.Name = this.ValueName.Text;
 
            switch (this.ValueType.SelectedIndex)
            {
                case 0:     // String
                    {
                        this.RegistryValue.ValueType = RegistryValueType.String;

                        if (Registry.SetStringValue(this.RegistryValue.Path, this.ValueName.Text, this.ValueData.Text))
                        {
                            this.RegistryValue.Info = this.ValueData.Text;

                            // An edited item is already in the list, so Contains keeps it from
                            // being added twice; a new item is added here.
                            if (!App.ViewModel.Items.Contains(this.RegistryValue))
                            {
                                App.ViewModel.Items.Add(this.RegistryValue);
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
                case 1:     // Dword
                    {
                        this.RegistryValue.ValueType = RegistryValueType.Dword;

                        uint value;

                        // Only unsigned decimal text parses; -1 or 0xFF go to the error below
                        // without writing.
                        if (uint.TryParse(this.ValueData.Text, out value))
                        {
                            if (Registry.SetDwordValue(this.RegistryValue.Path, this.ValueName.Text, value))
                            {
                                // Info shows hex and decimal, e.g. 255 gives 0x000000FF (255).
                                this.RegistryValue.Info = string.Format("0x{0:X8} ({0})", value);

                                if (!App.ViewModel.Items.Contains(this.RegistryValue))
                                {
                                    App.ViewModel.Items.Add(this.RegistryValue);
                                }
                            }
                            else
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
                // Multi-string and binary selections land here and only show an error.
                default:
                    {
                        MessageBox.Show(
                            string.Format(RegistryEditor.Resources.Resources.SetValueError, this.ValueName.Text),
                            RegistryEditor.Resources.Resources.Error, MessageBoxButton.OK);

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
