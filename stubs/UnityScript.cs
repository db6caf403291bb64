// Stand-in for the UnityScript and Boo script runtimes that the game's scripts were compiled
// against (UnityScript.Lang, Boo.Lang.Runtime): only the members that the scripts call.
using System;
using System.Collections;
using System.Reflection;

namespace UnityScript.Lang
{
    /// <summary>
    /// The script language's growable list.
    /// </summary>
    public class Array : ArrayList
    {
        public Array(params object[] items) :
                base(items)
        {
        }

        public int length => this.Count;

        public void push(object value)
        {
            this.Add(value);
        }

        public static implicit operator Array(System.Array items)
        {
            Array result = new Array();
            result.AddRange(items);
            return result;
        }
    }

    public static class UnityRuntimeServices
    {
        public static IEnumerator GetEnumerator(object collection)
        {
            return ((IEnumerable)collection).GetEnumerator();
        }

        /// <summary>
        /// Writes back a value type changed while iterating; the rows that the game reads are lists,
        /// which change in place, so there is nothing to write.
        /// </summary>
        public static void Update(IEnumerator enumerator, object newValue)
        {
        }

        /// <summary>
        /// Calls the static method of that name whose parameters fit the arguments' run-time types.
        /// </summary>
        public static object Invoke(Type target, string name, object[] args, Type scriptBaseType)
        {
            return target.InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, args);
        }
    }

    public static class UnityBuiltins
    {
        public static float parseFloat(string value)
        {
            return float.Parse(value);
        }

        public static int parseInt(string value)
        {
            return int.Parse(value);
        }
    }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        /// <summary>
        /// An empty name means the indexer: element N of a list.
        /// </summary>
        public static object GetSlice(object target, string name, params object[] args)
        {
            return ((IList)target)[(int)args[0]];
        }

        public static bool EqualityOperator(object lhs, object rhs)
        {
            return Equals(lhs, rhs);
        }

        /// <summary>
        /// A value already of the type comes back as it is; one that can't be converted throws.
        /// </summary>
        public static object Coerce(object value, Type toType)
        {
            return toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
        }
    }
}
