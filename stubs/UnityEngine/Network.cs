// Stand-in for the Unity engine (UnityEngine): WWW (http and https through HttpClient, file:// from
// disk) and AndroidJavaClass, which calls the static methods of the C# class named as the Java class
// (the native side's stand-ins) by reflection.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Loads a URL's bytes for the scripts and calls native-side methods: WWW starts an HttpClient
    /// download or reads the file when constructed, and its accessors block until that ends, while
    /// AndroidJavaClass finds a C# type by name and invokes its static methods by reflection.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://")) m_Task = Fetch();
            else if (!url.StartsWith("file://")) m_Error = "Unsupported URL";
            else
            {
                try { m_Bytes = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring("file://".Length))); }
                catch (Exception e) { m_Error = e.Message; }
            }
        }

        async Task Fetch()
        {
            try
            {
                using (var response = await s_Http.GetAsync(url))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { m_Error = e.Message; }
        }

        public bool isDone { get { return m_Task == null || m_Task.IsCompleted; } }
        // These wait for the download to end.
        public string error { get { Wait(); return m_Error; } }
        public byte[] bytes { get { Wait(); return m_Bytes; } }
        public string text { get { return Engine.Text(bytes); } }
        public Texture2D texture
        {
            get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }
        void Wait() { if (m_Task != null) m_Task.Wait(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : IDisposable
    {
        readonly Type m_Type;

        public AndroidJavaClass(string className)
        {
            m_Type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            if (m_Type == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            object r = Invoke(methodName, args);
            return r is T ? (T)r : r == null ? default(T) : (T)Convert.ChangeType(r, typeof(T));
        }

        object Invoke(string name, object[] args)
        {
            MethodInfo m = m_Type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: no static method \"" + name + "\" in " + m_Type.FullName);
            ParameterInfo[] p = m.GetParameters();
            try
            {
                return m.Invoke(null, args.Select((a, i) => a != null && p[i].ParameterType.IsPrimitive ? Convert.ChangeType(a, p[i].ParameterType) : a).ToArray());
            }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>
        /// Unity's Dispose releases the Java class reference; this one does nothing.
        /// </summary>
        public void Dispose() { }
    }
}
