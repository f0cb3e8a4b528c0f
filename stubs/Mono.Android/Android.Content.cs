// Stands in for the Android platform: contexts, intents, resources and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public Resources Resources
        {
            get { return Device.Resources; }
        }

        public AssetManager Assets
        {
            get { return Device.Assets; }
        }

        public Context ApplicationContext
        {
            get { return Device.Application; }
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            // Only "layout_inflater" gives a service here; any other name gives null, where
            // Android returns the named system service.
            return name == "layout_inflater" ? new LayoutInflater(this) : null;
        }

        /// <summary>
        /// Outside an activity a new task must be asked for, as Android demands.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            if ((intent.Flags & ActivityFlags.NewTask) == 0)
                throw new InvalidOperationException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            Device.StartActivity(intent);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        BroughtToFront = 0x00400000,
        ClearTop = 0x04000000,
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        internal Type mComponent;
        Dictionary<string, string> mExtras = new Dictionary<string, string>();

        public Intent(Context packageContext, Type type)
        {
            // The package context is ignored and only the class is kept as the component, where
            // Android also records the context's package.
            mComponent = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string DataString
        {
            get { return Data != null ? Data.ToString() : null; }
        }

        public ActivityFlags Flags { get; private set; }

        public string GetStringExtra(string name)
        {
            string value;
            return mExtras.TryGetValue(name, out value) ? value : null;
        }

        public Intent PutExtra(string name, string value)
        {
            mExtras[name] = value;
            return this;
        }

        public Java.Lang.Object Clone()
        {
            var copy = (Intent)MemberwiseClone();
            copy.mExtras = new Dictionary<string, string>(mExtras);
            return copy;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            mComponent = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public override string ToString()
        {
            return "Intent { act=" + Action + " dat=" + Data + " cmp=" + (mComponent != null ? mComponent.FullName : "") + " }";
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; internal set; } = Orientation.Portrait;
    }

    /// <summary>
    /// The app's resources: ids are the constants of its Resource class (nested Drawable, Id,
    /// Layout, Menu, String), and each names a file of the Resources folder.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        readonly string mFolder;
        readonly Dictionary<int, string> mTypes = new Dictionary<int, string>();
        readonly Dictionary<int, string> mNames = new Dictionary<int, string>();
        readonly Dictionary<string, int> mIds = new Dictionary<string, int>();
        Dictionary<string, string> mStrings;

        internal Resources(Type resourceClass, string folder)
        {
            mFolder = folder;
            foreach (Type nested in resourceClass.GetNestedTypes())
            {
                string type = nested.Name.ToLowerInvariant();
                foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
                {
                    int id = (int)field.GetRawConstantValue();
                    mTypes[id] = type;
                    mNames[id] = field.Name;
                    mIds[type + "/" + field.Name] = id;
                }
            }
        }

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>
        /// The id of a reference such as "@+id/name", "@string/name" or "@drawable/name".
        /// </summary>
        internal int GetIdentifier(string reference)
        {
            string key = reference.TrimStart('@').Replace("+", "");
            int id;
            // An unknown name throws here, where Android's getIdentifier returns 0.
            if (!mIds.TryGetValue(key, out id))
                throw new InvalidOperationException("The app's Resource class has no " + reference);
            return id;
        }

        internal string GetResourceEntryName(int id)
        {
            string name;
            // An unknown id gives null here, where Android's getResourceEntryName throws
            // Resources.NotFoundException.
            return mNames.TryGetValue(id, out name) ? name : null;
        }

        /// <summary>
        /// A text attribute: "@string/name" is looked up in values/Strings.xml, anything else is
        /// the text itself.
        /// </summary>
        internal string GetText(string value)
        {
            if (value == null || !value.StartsWith("@string/"))
                return value;
            if (mStrings == null)
                mStrings = XDocument.Load(Path.Combine(mFolder, "values", "Strings.xml")).Root.Elements("string")
                    .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            return mStrings[mNames[GetIdentifier(value)]];
        }

        internal string GetFilePath(int id)
        {
            string type = mTypes[id];
            string extension = type == "layout" ? ".axml" : type == "drawable" ? ".png" : ".xml";
            return Path.Combine(mFolder, type, mNames[id] + extension);
        }
    }

    /// <summary>
    /// The files of the app's Assets folder.
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        readonly string mRoot;

        internal AssetManager(string root)
        {
            mRoot = root;
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(mRoot, fileName));
        }

        /// <summary>
        /// The names of the files and folders in an asset folder, sorted; none if it is missing.
        /// </summary>
        public string[] List(string path)
        {
            string folder = Path.Combine(mRoot, path);
            if (!Directory.Exists(folder))
                return new string[0];
            string[] names = Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).ToArray();
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }
    }
}
