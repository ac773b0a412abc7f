using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Devices;

namespace RegistryEditor
{
    public partial class App : Application
    {
        /// <summary>
        /// Created on first access and shared by all pages for the life of the process.
        /// </summary>
        private static MainViewModel viewModel = null;

        public static MainViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                {
                    viewModel = new MainViewModel();
                }
                return viewModel;
            }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
        }

        // Code to execute when the application is launching (eg, from Start)
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Both a fresh launch and a return from the background restore the last opened
            // location.
            LoadSettings();
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            LoadSettings();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Saved on both deactivation and closing, since either may be the last chance before
            // the process ends.
            SaveSettings();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            SaveSettings();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // The frame becomes the root visual only after its first navigation, keeping the
            // splash screen visible until then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        // Code to load state settings
        private void LoadSettings()
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains("CurrentPath"))
            {
                // A stored value that is not a string becomes null here.
                ViewModel.CurrentPath = IsolatedStorageSettings.ApplicationSettings["CurrentPath"] as string;
            }
            else
            {
                // An empty path means no location was saved, so the view starts from the top
                // level.
                ViewModel.CurrentPath = string.Empty;
            }
        }

        // Code to save state settings
        private void SaveSettings()
        {
            // The settings are not saved explicitly here; the value is written into the in-memory
            // dictionary only.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("CurrentPath"))
            {
                IsolatedStorageSettings.ApplicationSettings["CurrentPath"] = ViewModel.CurrentPath;
            }
            else
            {
                IsolatedStorageSettings.ApplicationSettings.Add("CurrentPath", ViewModel.CurrentPath);
            }
        }

        /// <summary>
        /// A short 50 ms pulse gives feedback on button presses.
        /// </summary>
        public static void Vibrate()
        {
            VibrateController.Default.Start(TimeSpan.FromMilliseconds(50));
        }
    }
}
