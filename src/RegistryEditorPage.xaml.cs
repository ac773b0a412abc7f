/*
 * Phone page that browses the registry through the shared view model in App.ViewModel. The page
 * builds its application bar in code and binds to the view model. It listens to the view model's
 * PropertyChanged so Back, New key and New value are enabled only below the hive list, and Forward
 * only while LastPath is non-empty. Tapping a row or choosing Open from its context menu first
 * stores the row as SelectedItem. A key row is then entered by extending CurrentPath, which makes
 * the view model reload, and a value row navigates to the value page. Delete asks for
 * confirmation, calls the native registry and on success removes just that row from Items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using NativeAccess.Registry;
using NativeAccess.Shell;
using RegistryEditor.Resources;

namespace RegistryEditor
{
    public partial class RegistryEditorPage : PhoneApplicationPage
    {
        /// <summary>
        /// The bar items are kept in fields so that their IsEnabled state can be changed later from
        /// the load and property-change handlers.
        /// </summary>
        private ApplicationBarIconButton appBarIconBack;
        private ApplicationBarIconButton appBarIconForward;
        private ApplicationBarIconButton appBarIconRefresh;
        private ApplicationBarIconButton appBarIconSearch;
        private ApplicationBarMenuItem appBarMenuItemNewKey;
        private ApplicationBarMenuItem appBarMenuItemNewValue;
        private ApplicationBarMenuItem appBarMenuItemSetValue;
        private ApplicationBarMenuItem appBarMenuItemAbout;
        private ApplicationBarMenuItem appBarMenuItemExit;
        
        public RegistryEditorPage()
        {
            InitializeComponent();
            BuildApplicationBar();
            
            // Bindings and the handler below use the same App.ViewModel instance, so the state
            // survives navigation to other pages and back.
            this.DataContext = App.ViewModel;
            App.ViewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }

        private void BuildApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar();
            // Back and Forward start disabled. The Loaded handler and ViewModel_PropertyChanged
            // are what turn them on.
            appBarIconBack = new ApplicationBarIconButton(new Uri("Images/Back.png", UriKind.Relative)) { Text = RegistryEditor.Resources.Resources.Back, IsEnabled = false };
            appBarIconBack.Click += new EventHandler(AppBarIconButtonBack_Click);
            this.ApplicationBar.Buttons.Add(appBarIconBack);
            appBarIconForward = new ApplicationBarIconButton(new Uri("Images/Forward.png", UriKind.Relative)) { Text = RegistryEditor.Resources.Resources.Forward, IsEnabled = false };
            appBarIconForward.Click += new EventHandler(AppBarIconButtonForward_Click);
            this.ApplicationBar.Buttons.Add(appBarIconForward);
            appBarIconRefresh = new ApplicationBarIconButton(new Uri("Images/Refresh.png", UriKind.Relative)) { Text = RegistryEditor.Resources.Resources.Refresh };
            appBarIconRefresh.Click += new EventHandler(AppBarIconButtonRefresh_Click);
            this.ApplicationBar.Buttons.Add(appBarIconRefresh);
            appBarIconSearch = new ApplicationBarIconButton(new Uri("Images/Search.png", UriKind.Relative)) { Text = RegistryEditor.Resources.Resources.Search };
            appBarIconSearch.Click += new EventHandler(AppBarIconButtonSearch_Click);
            this.ApplicationBar.Buttons.Add(appBarIconSearch);
            appBarMenuItemNewKey = new ApplicationBarMenuItem(RegistryEditor.Resources.Resources.NewKey);
            appBarMenuItemNewKey.Click += new EventHandler(AppBarMenuItemNewKey_Click);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemNewKey);
            appBarMenuItemNewValue = new ApplicationBarMenuItem(RegistryEditor.Resources.Resources.NewValue);
            appBarMenuItemNewValue.Click += new EventHandler(AppBarMenuItemNewValue_Click);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemNewValue);
            appBarMenuItemSetValue = new ApplicationBarMenuItem(RegistryEditor.Resources.Resources.SetRegistryValue);
            appBarMenuItemSetValue.Click += new EventHandler(AppBarMenuItemSetValue_Click);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemSetValue);
            appBarMenuItemAbout = new ApplicationBarMenuItem(RegistryEditor.Resources.Resources.About);
            appBarMenuItemAbout.Click += new EventHandler(AppBarMenuItemAbout_Click);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemAbout);
            appBarMenuItemExit = new ApplicationBarMenuItem(RegistryEditor.Resources.Resources.Exit);
            appBarMenuItemExit.Click += new EventHandler(this.AppBarMenuItemExit_Click);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemExit);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // ensure desired item is visible if returning from settings page
            if (App.ViewModel.SelectedItem != null) RegistryListBox.ScrollIntoView(App.ViewModel.SelectedItem);
        }
        
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Back, New key and New value are enabled only below the root list. The view model
            // may already hold a path when the page loads, set by App before this page subscribed,
            // and the CurrentPath handler does not run until the path changes.
            appBarIconBack.IsEnabled = App.ViewModel.CurrentPath != string.Empty;
            appBarMenuItemNewKey.IsEnabled = appBarIconBack.IsEnabled;
            appBarMenuItemNewValue.IsEnabled = appBarIconBack.IsEnabled;
        }
        
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Below the hive list the hardware back key moves up one level and is cancelled, so
            // the page stays open. At the hive list the key keeps its default behaviour.
            if (App.ViewModel.CurrentPath != string.Empty)
            {
                App.ViewModel.GoBack();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// A "CurrentPath" notification switches Back, New key and New value together, all off at
        /// the hive list and all on elsewhere. A "LastPath" notification enables Forward only when
        /// LastPath is not the empty string.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPath")
            {
                if (App.ViewModel.CurrentPath == string.Empty)
                {
                    appBarIconBack.IsEnabled = false;
                    appBarMenuItemNewKey.IsEnabled = false;
                    appBarMenuItemNewValue.IsEnabled = false;
                }
                else
                {
                    appBarIconBack.IsEnabled = true;
                    appBarMenuItemNewKey.IsEnabled = true;
                    appBarMenuItemNewValue.IsEnabled = true;
                }
            }
            else if (e.PropertyName == "LastPath")
            {
                appBarIconForward.IsEnabled = App.ViewModel.LastPath != string.Empty;
            }
        }

        private void AppBarIconButtonBack_Click(object sender, EventArgs e)
        {
            App.Vibrate();
            App.ViewModel.GoBack();
        }

        private void AppBarIconButtonForward_Click(object sender, EventArgs e)
        {
            App.Vibrate();
            App.ViewModel.GoForward();
        }
        
        private void AppBarIconButtonRefresh_Click(object sender, EventArgs e)
        {
            App.Vibrate();
            App.ViewModel.Refresh();
        }
        
        private void AppBarIconButtonSearch_Click(object sender, EventArgs e)
        {
            App.Vibrate();
            // The search page is reached by navigation. The search state lives in the shared view
            // model's Search and Results, not in this page.
            this.NavigationService.Navigate(new Uri("/SearchPage.xaml", UriKind.Relative));
        }
    #region AppBarMenuItems
        private void AppBarMenuItemNewKey_Click(object sender, EventArgs e)
        {
            App.Vibrate();
            this.NavigationService.Navigate(new Uri("/RegistryKeyPage.xaml", UriKind.Relative));
        }

        private void AppBarMenuItemNewValue_Click(object sender, EventArgs e)
        {
            App.Vibrate();
            // The same value page serves both creation and editing. The action query value tells
            // it which one, "new" here and "edit" in Open.
            this.NavigationService.Navigate(new Uri("/RegistryValuePage.xaml?action=new", UriKind.Relative));
        }
        
        private void AppBarMenuItemAbout_Click(object sender, EventArgs e)
        {
            App.Vibrate();

            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            string product = attributes.Length == 0 ? string.Empty : ((AssemblyProductAttribute)attributes[0]).Product;
            attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
            string version = attributes.Length == 0 ? string.Empty : ((AssemblyFileVersionAttribute)attributes[0]).Version + " beta";
            attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            string copyright = attributes.Length == 0 ? string.Empty : ((AssemblyCopyrightAttribute)attributes[0]).Copyright;

            MessageBox.Show(string.Format("{0} version {1}\r\n{2}\r\n{3}", product, version, copyright, RegistryEditor.Resources.Resources.Contribute), RegistryEditor.Resources.Resources.AboutRegistryEditor, MessageBoxButton.OK);
        }

        private void AppBarMenuItemSetValue_Click(object sender, EventArgs e)
        {
            App.Vibrate();
            this.NavigationService.Navigate(new Uri("/RegistrySetValuePage.xaml", UriKind.Relative));
        }

        private void AppBarMenuItemExit_Click(object sender, EventArgs e)
        {
            App.Vibrate();
            Shell.CompleteTask(TaskExitCode.OK);
        }
    #endregion
    #region RegistryListBox
        private void RegistryListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 afterwards lets the same row be tapped again. That reset
            // raises this handler once more with no selected item, and the null check makes that
            // second call do nothing.
            RegistryItem element = RegistryListBox.SelectedItem as RegistryItem;
            if (element != null)
            {
                // SelectedItem must be set before Open, because Open and the pages it navigates to
                // work from the view model rather than from this row.
                App.ViewModel.SelectedItem = element;
                App.Vibrate();
                Open();
                RegistryListBox.SelectedIndex = -1;
            }
        }
    #endregion
    #region item menu
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            App.Vibrate();
        }
        private void MenuOpen_Click(object sender, RoutedEventArgs e)
        {
            App.Vibrate();
            // A context menu item has no selection of its own, so the row comes from the clicked
            // element's DataContext, which is the RegistryItem it was built for.
            RegistryItem element = (sender as FrameworkElement).DataContext as RegistryItem;
            if (element != null)
            {
                App.ViewModel.SelectedItem = element;
                Open();
            }
        }

        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            App.Vibrate();
            RegistryItem element = (sender as FrameworkElement).DataContext as RegistryItem;
            if (element != null)
            {
                // Delete reads its target from SelectedItem, so the row is stored there first, as
                // in MenuOpen_Click.
                App.ViewModel.SelectedItem = element;
                Delete();
            }
        }
    #endregion
        private void PhoneApplicationPage_LayoutUpdated(object sender, EventArgs e)
        {
        }
        
        private void PhoneApplicationPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // After the page changes size, the remembered item is scrolled back into view so the
            // user keeps their place.
            if (App.ViewModel.SelectedItem != null) RegistryListBox.ScrollIntoView(App.ViewModel.SelectedItem);
        }
    #region Open/close/add/delete methods for subkeys and values
        private void Open()
        {
            // Keys are entered in place by assigning CurrentPath, which makes the view model
            // reload Items and fires the handler that updates the bar. At the hive list the row
            // name becomes the whole path, for example "HKEY_CURRENT_USER". Below it the name is
            // appended after a backslash, for example "HKEY_CURRENT_USER\\System".
            if (App.ViewModel.SelectedItem.IsRegistryKey)
            {
                string currentPath = App.ViewModel.CurrentPath;
                App.ViewModel.CurrentPath = (currentPath == string.Empty) ? App.ViewModel.SelectedItem.Name : string.Format("{0}\\{1}", currentPath, App.ViewModel.SelectedItem.Name);
            }
            else
            {
                this.NavigationService.Navigate(new Uri("/RegistryValuePage.xaml?action=edit", UriKind.Relative));
            }
        }

        private void Delete()
        {
            // Keys are deleted by their Path alone, while values need both the Path and the value
            // Name. Cancelling the confirmation leaves the registry and the list untouched.
            if (App.ViewModel.SelectedItem.IsRegistryKey)
            {
                if (MessageBox.Show(string.Format(RegistryEditor.Resources.Resources.DeleteKeyConfirmation, App.ViewModel.SelectedItem.Name), RegistryEditor.Resources.Resources.Confirmation, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    if (NativeAccess.Registry.Registry.DeleteKey(App.ViewModel.SelectedItem.Path))
                    {
                        // On success only the deleted row is removed from Items, without a full
                        // Refresh, so the rest of the list and its scroll position stay as they
                        // were.
                        App.ViewModel.Items.Remove(App.ViewModel.SelectedItem);
                    }
                    else
                    {
                        // On failure the error names the item, and the row stays in the list
                        // because nothing was removed.
                        MessageBox.Show(string.Format(RegistryEditor.Resources.Resources.DeleteKeyError, App.ViewModel.SelectedItem.Name), RegistryEditor.Resources.Resources.Error, MessageBoxButton.OK);
                    }
                }
            }
            else
            {
                if (MessageBox.Show(string.Format(RegistryEditor.Resources.Resources.DeleteValueConfirmation, App.ViewModel.SelectedItem.Name), RegistryEditor.Resources.Resources.Confirmation, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    if (NativeAccess.Registry.Registry.DeleteValue(App.ViewModel.SelectedItem.Path, App.ViewModel.SelectedItem.Name))
                    {
                        App.ViewModel.Items.Remove(App.ViewModel.SelectedItem);
                    }
                    else
                    {
                        MessageBox.Show(string.Format(RegistryEditor.Resources.Resources.DeleteValueError, App.ViewModel.SelectedItem.Name), RegistryEditor.Resources.Resources.Error, MessageBoxButton.OK);
                    }
                }
            }
        }
    #endregion
    }
}
