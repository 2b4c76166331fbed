/*
 * Base class for a math library whose functions come from an assembly supplied by a subclass.
 * Initialize scans every exported type of that assembly. It records each public property and
 * method that carries a library attribute and uses only double values (double or double[] for
 * method parameters), keyed by a UdaPropertyInfo or UdaFunctionInfo. The listing, reading and
 * executing methods work only on what Initialize recorded. They find an entry by descriptor
 * equality and call it with no target object, wrapping failures in ArgumentException. Because it
 * derives from MarshalByRefObject and returns null from InitializeLifetimeService, a remoted
 * instance has no lease expiry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Agilent.N5467A.MathLibraryUtilities
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class UserMathLibraryBase : MarshalByRefObject, IMathLibrary
    {
        #region Public Stuff
        /// <summary>
        /// Supplies the assembly that Initialize scans.
        /// </summary>
        protected abstract Assembly GetAssembly();

        /// <summary>
        /// Calling this again adds to the existing dictionaries; an equal descriptor replaces the
        /// earlier entry.
        /// </summary>
        public void Initialize(string userLibraryId)
        {
            mUserAssembly = GetAssembly();

            mLibraryId = userLibraryId;

            // Populate the dict of functions defined in the opt lib

            foreach (var t in mUserAssembly.GetExportedTypes())
            {
                // GetProperties returns public static and instance properties. Reading an instance
                // property with a null target fails, and GetPropertyValue reports that as an
                // ArgumentException.
                foreach (var propertyInfo in t.GetProperties())
                {
                    if (mIsConformingProperty(propertyInfo))
                    {
                        var valueDescription = string.Empty;
                        // Only the first attribute is read; a null ValueDescription is passed on
                        // as null.
                        var attributes = propertyInfo.GetCustomAttributes(typeof(UdaUserPropertyAttribute), false);
                        if (attributes.Length > 0)
                        {
                            var attribute = attributes[0] as UdaUserPropertyAttribute;
                            if (attribute != null)
                            {
                                valueDescription = attribute.ValueDescription;
                            }
                        }
                        var info = new UdaPropertyInfo(mLibraryId, propertyInfo.Name, propertyInfo.PropertyType,valueDescription); 
                        // Indexer assignment means a duplicate name, id and type from another
                        // exported type replaces the earlier entry instead of throwing.
                        mUdaPropertyInfoToPropertyInfoDict[info] = propertyInfo;
                    }
                }

                foreach (var methodInfo in t.GetMethods())
                {
                    if (mIsConformingMethod(methodInfo))
                    {
                        // The types are in declaration order, and callers of ExecuteFunction must
                        // pass arguments in that same order.
                        var parameterTypes = mGetParameterTypes(methodInfo);
                        string returnValueDescription = string.Empty;
                        string parameterDescriptions = string.Empty;

                        var attributes = methodInfo.GetCustomAttributes(typeof(UdaUserFunctionAttribute), false);
                        if (attributes.Length > 0)
                        {
                            var attribute = attributes[0] as UdaUserFunctionAttribute;
                            if (attribute != null)
                            {
                                returnValueDescription = attribute.ReturnValueDescription;
                                parameterDescriptions = attribute.ParameterDescriptions;
                            }
                        }
                        var info = new UdaFunctionInfo(mLibraryId, methodInfo.Name, parameterTypes,returnValueDescription, parameterDescriptions);
                        // Overloads with different parameter types become separate keys, while a
                        // same-signature method in a later type replaces the earlier one.
                        mUdaFunctionInfoToMethodInfoDict[info] = methodInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Changes the libary id being used to mark library functions. Sometimes, an existing MLU can be created
        /// before the library ID is known.
        /// </summary>
        /// <param name="newId">New library Id</param>
        public void ChangeLibraryId(string newId)
        {
            // Updates every stored descriptor as well as the field. Collections returned earlier
            // hold these same objects, so their prefixes change too.
            mLibraryId = newId;
            foreach (var function in mUdaFunctionInfoToMethodInfoDict)
            {
                function.Key.LibraryId = newId;
            }
            foreach (var function in mUdaPropertyInfoToPropertyInfoDict)
            {
                function.Key.LibraryId = newId;
            }
        }

        /// <summary>
        /// Returns a new collection on each call, holding the stored descriptors in dictionary
        /// order.
        /// </summary>
        public Collection<UdaPropertyInfo> GetPropertyInfosForAllLibraries()
        {
            var propInfos = new Collection<UdaPropertyInfo>();
            foreach (var propertyInfo in mUdaPropertyInfoToPropertyInfoDict)
            {
                propInfos.Add(propertyInfo.Key);
            }
            return propInfos;
        }

        public Collection<UdaFunctionInfo> GetFunctionInfosForAllLibraries()
        {
            var functionInfos = new Collection<UdaFunctionInfo>();
            foreach (var functionInfo in mUdaFunctionInfoToMethodInfoDict)
            {
                functionInfos.Add(functionInfo.Key);
            }
            return functionInfos;
        }

        /// <summary>
        /// Scans the entries comparing with Equals instead of using a keyed lookup. A descriptor
        /// that matches nothing ends with the "Unknown Property" exception.
        /// </summary>
        public double GetPropertyValue(UdaPropertyInfo udaPropertyInfo)
        {
            foreach (var propertyInfo in mUdaPropertyInfoToPropertyInfoDict)
            {
                if (propertyInfo.Key.Equals(udaPropertyInfo))
                {
                    var property = propertyInfo.Value;
                    try
                    {
                        // The value is read with no target and no index arguments, then unboxed to
                        // double.
                        return (double)property.GetValue(null, null);
                    }
                    catch (Exception exception)
                    {
                        throw new ArgumentException("Error accessing user Property '" + udaPropertyInfo.Signature + "':\n" + exception.Message, exception);
                    }
                }
            }

            throw new ArgumentException("Unknown Property '" + udaPropertyInfo.Signature + "'");
        }

        /// <summary>
        /// Arguments must be boxed double or double[] values, matching the method's parameters in
        /// count and order. A mismatch or an error in the method surfaces as an ArgumentException.
        /// </summary>
        public double ExecuteFunction(UdaFunctionInfo functionInfo, List<object> parameters)
        {
            foreach (var methodInfo in mUdaFunctionInfoToMethodInfoDict)
            {
                if (methodInfo.Key.Equals(functionInfo))
                {
                    var method = methodInfo.Value;
                    try
                    {
                        return (double)method.Invoke(null, parameters.ToArray());
                    }
                    catch (Exception exception)
                    {
                        // Invoke wraps an exception thrown by the method in a
                        // TargetInvocationException, so the inner message is shown when one
                        // exists.
                        throw new ArgumentException("Error executing user function '" + functionInfo.Signature + "':\n" + (exception.InnerException ?? exception).Message, exception);
                    }
                }
            }

            throw new ArgumentException("Unknown function '" + functionInfo.Signature + "'");
        }

        /// <summary>
        /// Returning null gives the remoted object an unlimited lifetime.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion

        #region Internal Stuff

        /// <summary>
        /// Set by Initialize and ChangeLibraryId, and stamped into each descriptor built during the
        /// scan.
        /// </summary>
        private string mLibraryId;

        private readonly Dictionary<UdaFunctionInfo, MethodInfo> mUdaFunctionInfoToMethodInfoDict = new Dictionary<UdaFunctionInfo, MethodInfo>();
        private readonly Dictionary<UdaPropertyInfo, PropertyInfo> mUdaPropertyInfoToPropertyInfoDict = new Dictionary<UdaPropertyInfo, PropertyInfo>();
        private Assembly mUserAssembly;

        #endregion

        #region Private Stuff

        /// <summary>
        /// Requires the attribute and a type of exactly double.
        /// </summary>
        private static bool mIsConformingProperty(PropertyInfo propertyInfo)
        {
            if (propertyInfo.GetCustomAttributes(typeof(UdaUserPropertyAttribute), false).Length <= 0)
            {
                return false;
            }

            return propertyInfo.PropertyType == typeof(double);
        }

        /// <summary>
        /// Requires the attribute, a double return type and only double or double[] parameters; a
        /// method with no parameters passes.
        /// </summary>
        private static bool mIsConformingMethod(MethodInfo methodInfo)
        {
            if (methodInfo.GetCustomAttributes(typeof(UdaUserFunctionAttribute), false).Length <= 0)
            {
                return false;
            }
            if (methodInfo.ReturnType != typeof(double))
            {
                return false;
            }

            foreach (var parameter in methodInfo.GetParameters())
            {
                if (parameter.ParameterType != typeof(double) && parameter.ParameterType != typeof(double[]))
                {
                    return false;
                }
            }
            return true;
        }

        private static Collection<Type> mGetParameterTypes(MethodInfo info)
        {
            // Passed to the UdaFunctionInfo constructor as its IEnumerable of types.
            Collection<Type> parameterTypes = new Collection<Type>();
            foreach (var parameter in info.GetParameters())
            {
                parameterTypes.Add(parameter.ParameterType);
            }
            return parameterTypes;
        }

        #endregion
    }
}
