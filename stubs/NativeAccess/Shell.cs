// Stand-in for the native-access library, which can't be had: its shell call. Phone build only.
namespace NativeAccess.Shell
{
    public enum TaskExitCode
    {
        OK
    }

    public static class Shell
    {
        /// <summary>
        /// Ends the app. Windows Phone OS 7.1 has no exit call for a Silverlight app; the XNA game
        /// class's Exit ends the process and still raises PhoneApplicationService.Closing.
        /// </summary>
        public static void CompleteTask(TaskExitCode exitCode)
        {
            new Microsoft.Xna.Framework.Game().Exit();
        }
    }
}
