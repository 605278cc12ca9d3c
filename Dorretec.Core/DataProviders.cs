using System;

namespace Dorretec.Core
{
    public static class DataProviders
    {
        /// <summary>
        /// Creates an instance of the type named by an assembly-qualified name ("Namespace.Type,Assembly").
        /// </summary>
        public static object CreateInstance(string typeName)
        {
            return Activator.CreateInstance(Type.GetType(typeName, true));
        }
    }
}
