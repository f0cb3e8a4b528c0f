// Stands in for the Android platform: bundles, storage, log, URIs, resource ids and attribute sets.
using System;

namespace Android.OS
{
    /// <summary>
    /// Saved instance state; the stand-in never saves any, so OnCreate receives null.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>
    /// The app only names this class (a using alias); none of its members are called.
    /// </summary>
    public static class Environment
    {
    }
}

namespace Android.OS.Storage
{
    /// <summary>
    /// The library imports this namespace without calling into it.
    /// </summary>
    public class StorageManager : Java.Lang.Object
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Resource ids are the constants of the app's Resource class; nothing is renumbered.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// The log goes to standard error, one line an entry, like logcat's brief format.
    /// </summary>
    public static class Log
    {
        public static void Verbose(string tag, string format, params object[] args)
        {
            Write("V", tag, format, args);
        }

        public static void Debug(string tag, string format, params object[] args)
        {
            Write("D", tag, format, args);
        }

        public static void Info(string tag, string format, params object[] args)
        {
            Write("I", tag, format, args);
        }

        internal static void Error(string tag, string format, params object[] args)
        {
            Write("E", tag, format, args);
        }

        static void Write(string level, string tag, string format, object[] args)
        {
            string message = args.Length == 0 ? format : string.Format(format, args);
            Console.Error.WriteLine(level + "/" + tag + ": " + message);
        }
    }

    /// <summary>
    /// The attributes of a layout element, as inflation passes them to a view's constructor.
    /// </summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }
}

namespace Android.Net
{
    /// <summary>
    /// A URI kept as its string; scheme, host and path are read from it for intent filters.
    /// </summary>
    public class Uri : Java.Lang.Object
    {
        readonly string mText;

        Uri(string text)
        {
            mText = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        internal string Scheme
        {
            get
            {
                int colon = mText.IndexOf(':');
                return colon > 0 ? mText.Substring(0, colon) : null;
            }
        }

        /// <summary>
        /// The part after "scheme://", e.g. "" for file:///a/b and "host:80" for http://host:80/a.
        /// Null for an opaque URI such as drive3d:http://x.
        /// </summary>
        string Hierarchical
        {
            get
            {
                string rest = Scheme == null ? mText : mText.Substring(Scheme.Length + 1);
                return rest.StartsWith("//") ? rest.Substring(2) : null;
            }
        }

        internal string Host
        {
            get
            {
                string rest = Hierarchical;
                if (rest == null)
                    return null;
                int slash = rest.IndexOf('/');
                return slash < 0 ? rest : rest.Substring(0, slash);
            }
        }

        internal string Path
        {
            get
            {
                string rest = Hierarchical;
                if (rest == null)
                    return null;
                int slash = rest.IndexOf('/');
                return slash < 0 ? "" : rest.Substring(slash);
            }
        }

        public override string ToString()
        {
            return mText;
        }
    }
}

namespace Android
{
    /// <summary>
    /// The platform's own resources.
    /// </summary>
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogAlert = 0x01080027;
        }
    }
}
