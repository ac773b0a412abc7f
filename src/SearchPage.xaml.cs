/*
 * Searches the registry below the view model's current root key and subkey for key names, value
 * names or string and DWORD data matching the typed text, walking the tree on a background thread.
 * searchEvent is shared between the threads: it is reset while a search runs and set when the
 * search ends or when Back or Cancel asks it to stop, and the worker checks it before each key it
 * visits. Options are copied into fields before the thread starts, and matches are posted one by
 * one to App.ViewModel.Results on the UI thread. When the walk returns, StopSearch runs on the UI
 * thread to re-enable the controls. Tapping a result moves the view model to that result's path
 * and goes back.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using NativeAccess.Registry;

namespace RegistryEditor
{
    public partial class SearchPage : PhoneApplicationPage
    {
        /// <summary>
        /// Signalled means no search is running or a stop was asked for; unsignalled means the
        /// worker should keep going.
        /// </summary>
        private ManualResetEvent searchEvent;

        /// <summary>
        /// These option fields are filled on the UI thread in StartSearch so the worker never
        /// touches the check boxes.
        /// </summary>
        private bool lookAtKeys;
        private bool lookAtValues;
        private bool lookAtData;
        private bool matchWholeStringOnly;

        private string stringValue;
        /// <summary>
        /// Holds the search text as a number when it parses as a decimal uint; isNumber says
        /// whether it did.
        /// </summary>
        private uint dwordValue;
        private bool isNumber;

        public SearchPage()
        {
            InitializeComponent();

            // Starts signalled, since no search is running yet; Cancel then goes back instead of
            // stopping a search.
            searchEvent = new ManualResetEvent(true);

            DataContext = App.ViewModel;

            Search.Text = App.ViewModel.Search;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Search.Focus();
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // Tells a running worker to stop, so it does not keep adding results after the page is
            // left.
            searchEvent.Set();
        }

        private void Search_GotFocus(object sender, RoutedEventArgs e)
        {
            Search.SelectAll();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            OK.IsEnabled = Search.Text.Length > 0;
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && Search.Text.Length > 0)
            {
                StartSearch();
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            App.Vibrate();

            StartSearch();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            App.Vibrate();

            // A zero timeout only tests the state: if no search is running the page goes back,
            // otherwise the first tap just stops the search.
            if (searchEvent.WaitOne(0))
            {
                NavigationService.GoBack();
            }
            else
            {
                searchEvent.Set();
            }
        }

        private void ResultsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RegistryItem result = ResultsListBox.SelectedItem as RegistryItem;
            if (result != null)
            {
                // For a value, Path is its containing key, so the view model moves to the key that
                // holds it.
                App.ViewModel.CurrentPath = result.Path;

                if (result.IsRegistryKey)
                {
                    App.ViewModel.SelectedItem = null;
                }
                else
                {
                    // Selects the first item in the view model's list with the same name as the
                    // value; if none matches, the selection is left as it was.
                    foreach (RegistryItem item in App.ViewModel.Items)
                    {
                        if (item.Name == result.Name)
                        {
                            App.ViewModel.SelectedItem = item;
                            break;
                        }
                    }
                }

                NavigationService.GoBack();
            }
        }

        private void StartSearch()
        {
            App.ViewModel.Search = Search.Text;

            // Earlier results are dropped so each search starts with an empty list.
            App.ViewModel.Results.Clear();

            // Marks the search as running; the worker stops early once Back or Cancel sets this
            // again.
            searchEvent.Reset();

            lookAtKeys = CheckBoxKeys.IsChecked == true;
            lookAtValues = CheckBoxValues.IsChecked == true;
            lookAtData = CheckBoxData.IsChecked == true;

            matchWholeStringOnly = CheckBoxMatchWholeStringOnly.IsChecked == true;

            stringValue = Search.Text;

            // Decimal text such as "10" also lets DWORD values equal to 10 match; "0x0A" does not
            // parse, so no DWORD data matches it.
            isNumber = uint.TryParse(stringValue, out dwordValue);

            ProgressBar.Visibility = Visibility.Visible;

            Pivot.SelectedIndex = 1;

            // Inputs stay disabled until StopSearch, so the options and text cannot change while
            // the worker reads the copied fields.
            Search.IsEnabled = false;
            CheckBoxKeys.IsEnabled = false;
            CheckBoxValues.IsEnabled = false;
            CheckBoxData.IsEnabled = false;
            CheckBoxMatchWholeStringOnly.IsEnabled = false;
            OK.IsEnabled = false;
            ResultsListBox.IsEnabled = false;

            ThreadStart work = delegate()
            {
                SearchRegistry(App.ViewModel.RootKey, App.ViewModel.SubKey);
                // StopSearch touches controls, so it is queued on the UI thread after the walk has
                // fully returned, whether it finished or was stopped.
                Dispatcher.BeginInvoke(StopSearch);
            };
            new Thread(work).Start();
        }

        private void StopSearch()
        {
            Search.IsEnabled = true;
            CheckBoxKeys.IsEnabled = true;
            CheckBoxValues.IsEnabled = true;
            CheckBoxData.IsEnabled = true;
            CheckBoxMatchWholeStringOnly.IsEnabled = true;
            OK.IsEnabled = true;
            ResultsListBox.IsEnabled = true;

            ProgressBar.Visibility = Visibility.Collapsed;

            // Sets the event so Cancel goes back again and a new search can reset it.
            searchEvent.Set();
        }

        private void SearchRegistry(RegistryKey rootKey, string subKey)
        {
            RegistryKey key = null;
            try
            {
                // Checked on entry to every call, so a stop request ends the walk at the next key
                // to be visited.
                if (searchEvent.WaitOne(0))
                {
                    return;
                }

                // A null root key searches the four hives in turn, each from its top level.
                if (rootKey == null)
                {
                    SearchRegistry(Registry.ClassesRoot, null);
                    SearchRegistry(Registry.CurrentUser, null);
                    SearchRegistry(Registry.LocalMachine, null);
                    SearchRegistry(Registry.Users, null);
                }
                else
                {
                    Console.WriteLine(subKey);
                    // With a null subkey the hive itself is searched, so no key is opened here.
                    key = subKey == null ? rootKey : rootKey.OpenSubKey(subKey);
                    if (key != null)
                    {
                        foreach (string keyName in key.GetSubKeyNames())
                        {
                            if (lookAtKeys)
                            {
                                if (matchWholeStringOnly)
                                {
                                    if (keyName.Equals(stringValue, StringComparison.OrdinalIgnoreCase))
                                    {
                                        AddResult(new RegistryItem(rootKey, subKey, keyName, true));
                                    }
                                }
                                else
                                {
                                    if (keyName.IndexOf(stringValue, StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        AddResult(new RegistryItem(rootKey, subKey, keyName, true));
                                    }
                                }
                            }

                            // Recurses depth first into each subkey before this key's values are
                            // checked, building the relative path, e.g. "Software" and "Foo" give
                            // "Software\Foo".
                            if (subKey == null)
                            {
                                SearchRegistry(rootKey, keyName);
                            }
                            else
                            {
                                SearchRegistry(rootKey, string.Format("{0}\\{1}", subKey, keyName));
                            }
                        }

                        foreach (string valueName in key.GetValueNames())
                        {
                            if (lookAtValues)
                            {
                                if (matchWholeStringOnly)
                                {
                                    if (valueName.Equals(stringValue, StringComparison.OrdinalIgnoreCase))
                                    {
                                        AddResult(new RegistryItem(rootKey, subKey, valueName, false));
                                        // The continue skips the data check, so a value matched by
                                        // name is not added a second time for its data.
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (valueName.IndexOf(stringValue, StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        AddResult(new RegistryItem(rootKey, subKey, valueName, false));
                                        continue;
                                    }
                                }
                            }
                            if (lookAtData)
                            {
                                RegistryValueType valueType = key.GetValueType(valueName);
                                switch (valueType)
                                {
                                    case RegistryValueType.REG_SZ:
                                        string data = key.GetStringValue(valueName);
                                        if (matchWholeStringOnly)
                                        {
                                            if (data.Equals(stringValue, StringComparison.OrdinalIgnoreCase))
                                            {
                                                AddResult(new RegistryItem(rootKey, subKey, valueName, false));
                                            }
                                        }
                                        else
                                        {
                                            if (data.IndexOf(stringValue, StringComparison.OrdinalIgnoreCase) != -1)
                                            {
                                                AddResult(new RegistryItem(rootKey, subKey, valueName, false));
                                            }
                                        }
                                        break;

                                    case RegistryValueType.REG_DWORD:
                                        // DWORD data is compared only when the search text parsed
                                        // as a number, and only by exact equality, whatever the
                                        // whole-string option says.
                                        if (isNumber && key.GetDwordValue(valueName) == dwordValue)
                                        {
                                            AddResult(new RegistryItem(rootKey, subKey, valueName, false));
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // When subKey is null the key is the hive object passed in, which this call did
                // not open, so it is left open.
                if (key != null && subKey != null)
                {
                    key.Close();
                }
            }
        }

        private void AddResult(RegistryItem item)
        {
            // The worker cannot change the UI-bound results list itself, so each match is added
            // through the dispatcher on the UI thread.
            Action action = delegate()
            {
                App.ViewModel.Results.Add(item);
            };
            Dispatcher.BeginInvoke(action);
        }
    }
}
