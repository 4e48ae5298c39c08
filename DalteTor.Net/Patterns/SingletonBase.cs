/*
 * Provides a lazily created single instance of T, built through reflection from T's non-public
 * parameterless constructor.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace DalteTor.Net.Patterns
{
    ///<summary> 
    /// Base class for singleton pattern, this class is using nested class to handle thread safety.
    /// The actual instance initializing happens only on first access to nested class members, and 
    /// the CLR is responcible to initialize the nested class on thread safe manner. 
    /// </summary>
    public abstract class SingletonBase<T> where T : class
    {
        protected SingletonBase() { }

        public static T Instance
        {
            get { return SingletonFactory.Instance; }
        }

        /// <summary>
        ///	Nested class to hold actual singleton instance - gets triggered on first access to Instance.
        /// </summary>
        private class SingletonFactory
        {
            static SingletonFactory() { }                                // This prevents compiler to mark type as beforefieldinit
            private SingletonFactory() { }								// This prevents public constructor.

            /// <summary>
            /// This is set on first access. An exception thrown by GetInstance surfaces as a
            /// TypeInitializationException, and the type is unusable from then on.
            /// </summary>
            internal static readonly T Instance = GetInstance();

            private static T GetInstance()
            {
                Type type = typeof(T);
                T instance = null;
                try
                {
                    // The instance created is of T itself, not of the derived class. For example,
                    // RuntimeProperties derives from SingletonBase of Properties, so Instance is a
                    // Properties object.
                    instance = (T)type.InvokeMember(type.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, null, null, CultureInfo.InvariantCulture);
                }
                catch (MissingMethodException mnEx)
                {
                    // Only non-public constructors are searched, so a type with only a public
                    // constructor also ends up here.
                    throw new TypeLoadException(string.Format(CultureInfo.CurrentCulture, "The type '{0}' must have a private constructor to be used in the Singleton pattern.", type.FullName), mnEx);
                }
                return instance;
            }
        }
    }
}
