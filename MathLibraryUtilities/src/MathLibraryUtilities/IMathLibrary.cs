/*
 * Declares what a math library provides: it is set up with a library id, lists its function and
 * property descriptors, evaluates them by descriptor and can change its id. In the implementation
 * below, the lists stay empty until Initialize runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Agilent.N5467A.MathLibraryUtilities
{
    public interface IMathLibrary
    {
        void Initialize(string libraryId);
        double ExecuteFunction(UdaFunctionInfo functionName, List<object> parameters);
        double GetPropertyValue(UdaPropertyInfo propertyName);
        Collection<UdaFunctionInfo> GetFunctionInfosForAllLibraries();
        Collection<UdaPropertyInfo> GetPropertyInfosForAllLibraries();
        void ChangeLibraryId(string newId);
    }
}
