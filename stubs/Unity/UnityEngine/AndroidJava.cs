// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): calls go to the C# stand-ins of the Java classes
// in stubs/Unity/Android, found by their Java names.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly object target;
        readonly Type type;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = JavaType(className);
            target = Activator.CreateInstance(type, args.Select(Unwrap).ToArray());
        }
        internal AndroidJavaObject(object target, Type type) { this.target = target; this.type = type; }

        internal static Type JavaType(string className) =>
            typeof(AndroidJavaObject).Assembly.GetType(className) ?? throw new Exception("java.lang.ClassNotFoundException: " + className);
        static object Unwrap(object arg) => arg is AndroidJavaObject j ? j.target : arg;
        static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : new AndroidJavaObject(value, value.GetType()));
            if (typeof(T) == typeof(AndroidJavaObject[])) return (T)(object)((Array)value).Cast<object>().Select(v => new AndroidJavaObject(v, v.GetType())).ToArray();
            return (T)value;
        }
        object Invoke(string name, object[] args, BindingFlags flags)
        {
            args = (args ?? new object[] { null }).Select(Unwrap).ToArray();   // Unity passes a null argument list as one null
            var method = type.GetMethods(flags | BindingFlags.Public).FirstOrDefault(m => m.Name == name && Fits(m.GetParameters(), args))
                ?? throw new Exception("java.lang.NoSuchMethodError: " + name);
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
        /// <summary>
        /// Overloads are matched by each argument's C# runtime type, and null fits any reference
        /// parameter. Unity instead builds a Java signature from the argument types.
        /// </summary>
        static bool Fits(ParameterInfo[] ps, object[] args) =>
            ps.Length == args.Length && ps.Zip(args, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(ok => ok);

        public void Call(string methodName, params object[] args) => Invoke(methodName, args, BindingFlags.Instance);
        public T Call<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, args, BindingFlags.Instance));
        public T CallStatic<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, args, BindingFlags.Static));
        public T GetStatic<T>(string fieldName) =>
            Wrap<T>(type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) ?? throw new Exception("java.lang.NoSuchFieldError: " + fieldName));
        /// <summary>
        /// Dispose does nothing here, unlike Unity, where it releases the reference to the Java
        /// object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base((object)null, JavaType(className)) { }
    }
}
