// Stand-in for the UnityEngine engine's Android bridge (AndroidJavaClass, AndroidJavaObject; not the engine itself). It plays the
// Android device for the calls TransferProgressFlow makes: the query of the older edition's content provider reads its rows from
// "old_edition_rows.txt" in Application.persistentDataPath, one row a line as `key=value` (split at the first '='; blank lines and
// lines starting with '#' are skipped; a key may repeat). Without that file the query gives a null cursor (GetRawObject() == IntPtr.Zero).
// Other calls are logged and answer the default of their type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public partial class AndroidJavaObject : IDisposable
    {
        internal const string RowsFile = "old_edition_rows.txt";
        readonly string className;
        readonly bool isNull;
        List<string[]> rows;
        int row = -1;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        AndroidJavaObject(string className, bool isNull) : this(className) { this.isNull = isNull; }

        public IntPtr GetRawObject() => isNull ? IntPtr.Zero : new IntPtr(1);

        public void Call(string methodName, params object[] args) => Answer(methodName, args);

        public T Call<T>(string methodName, params object[] args) => Answer(methodName, args) is T t ? t : default(T);

        protected object Answer(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "getContentResolver": return new AndroidJavaObject("android.content.ContentResolver");
                case "query": return Query();
                case "parse": return new AndroidJavaObject("android.net.Uri");
                case "moveToNext": return rows != null && ++row < rows.Count;
                case "getString": return rows != null && row >= 0 && row < rows.Count ? rows[row][(int)args[0]] : null;
                case "close": rows = null; return null;
            }
            Debug.Log("AndroidJavaObject " + className + "." + methodName + " is not available here");
            return null;
        }

        static AndroidJavaObject Query()
        {
            string path = Path.Combine(Application.persistentDataPath, RowsFile);
            if (!File.Exists(path)) return new AndroidJavaObject("android.database.Cursor", true);
            var cursor = new AndroidJavaObject("android.database.Cursor") { rows = new List<string[]>() };
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (line.Trim().Length == 0 || line.StartsWith("#") || eq < 0) continue;
                cursor.rows.Add(new[] { line.Substring(0, eq), line.Substring(eq + 1) });
            }
            return cursor;
        }

        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T CallStatic<T>(string methodName, params object[] args) => Answer(methodName, args) is T t ? t : default(T);

        public T GetStatic<T>(string fieldName) =>
            fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("android.app.Activity") : default(T);
    }
}
