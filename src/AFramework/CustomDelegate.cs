/*
 * Declares shared delegate types, each named by its return type and then its parameters, so
 * float_None returns a float and takes nothing.
 */
namespace AFramework
{
    /// <summary>
    /// Shared delegate shapes, named return_parameters.
    /// </summary>
    public class CustomDelegate
    {
        public delegate void void_None();
        public delegate void void_Bool(bool value);
        public delegate void void_String(string value);
        public delegate void void_ObjectArray(params object[] args);
        public delegate float float_None();
        public delegate int int_None();
    }
}
