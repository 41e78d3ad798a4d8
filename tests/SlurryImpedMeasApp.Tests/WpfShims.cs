// The few WPF/System.Drawing names the linked program files mention, so they compile on Linux.
namespace System.Xaml { }
namespace System.Windows.Controls { }
namespace System.Windows
{
    public enum WindowState { Normal, Minimized, Maximized }
    public struct FontWeight { }
    public static class FontWeights
    {
        /// <summary>
        /// These static fields are never assigned, so every font weight is the empty default
        /// struct.
        /// </summary>
        public static FontWeight Thin, ExtraLight, UltraLight, Light, Normal, Regular, Medium, DemiBold, SemiBold, Bold,
            ExtraBold, UltraBold, Black, Heavy, ExtraBlack, UltraBlack;
    }
    public struct Int32Rect { public static Int32Rect Empty; }
    /// <summary>
    /// Current starts null and Resources starts empty, so lookups find nothing unless something
    /// adds entries.
    /// </summary>
    public class Application
    {
        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
    }
    /// <summary>
    /// Deriving from Hashtable gives key lookup and Add, as the WPF dictionary has. Source and
    /// MergedDictionaries are only stored and have no effect.
    /// </summary>
    public class ResourceDictionary : Collections.Hashtable
    {
        public Uri Source { get; set; }
        public Collections.Generic.List<ResourceDictionary> MergedDictionaries { get; } = new Collections.Generic.List<ResourceDictionary>();
    }
}
namespace System.Windows.Media { public class ImageSource { public void Freeze() { } } }
namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource { }
    public class BitmapSizeOptions { public static BitmapSizeOptions FromEmptyOptions() => null; }
}
namespace System.Windows.Interop
{
    public static class Imaging
    {
        /// <summary>
        /// Always returns null, so callers get no image.
        /// </summary>
        public static Media.Imaging.BitmapSource CreateBitmapSourceFromHIcon(IntPtr h, Int32Rect r, Media.Imaging.BitmapSizeOptions o) => null;
    }
}
namespace System.Drawing
{
    public class Icon : IDisposable
    {
        /// <summary>
        /// A zero handle and a null extraction result mean that no icon is ever produced.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public static Icon ExtractAssociatedIcon(string path) => null;
        public void Dispose() { }
    }
}
namespace System.Windows.Threading
{
    // No dispatcher on a test thread: CurrentDispatcher is null, so collections raise their events directly.
    public class Dispatcher
    {
        public static Dispatcher CurrentDispatcher => null;
        public System.Threading.Thread Thread => null;
        /// <summary>
        /// Runs the delegate at once on the calling thread, passing the arguments through
        /// DynamicInvoke.
        /// </summary>
        public object Invoke(Delegate method, params object[] args) => method.DynamicInvoke(args);
    }
}
