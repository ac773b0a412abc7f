// Stand-in for the few Silverlight types that MainViewModel and RegistryItem use, for the build here
// only: the phone has the real ones. A message box writes to standard output and answers OK; a
// resource is read from a file under the app's base directory; nothing is drawn.
using System;
using System.IO;
using System.Windows.Resources;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxResult
    {
        OK
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("{0}: {1}", caption, messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public class Application
    {
        /// <summary>
        /// For "/&lt;assembly&gt;;component/&lt;path&gt;", the file &lt;path&gt; under the app's base
        /// directory; null where there is none, as for a missing resource.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            const string component = ";component/";
            string uri = uriResource.OriginalString;
            string file = Path.Combine(AppContext.BaseDirectory, uri.Substring(uri.IndexOf(component) + component.Length));
            return File.Exists(file) ? new StreamResourceInfo(File.OpenRead(file)) : null;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        internal StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        public void SetSource(Stream streamSource)
        {
            streamSource.CopyTo(Stream.Null);
        }
    }
}
