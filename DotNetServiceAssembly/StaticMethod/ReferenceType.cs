/*
 * Static methods that either return a string argument unchanged or ignore it.
 */
namespace DotNetServiceAssembly.StaticMethod
{
    class ReferenceType
    {
        public static string WithStringParameter(string param)
        {
            return param;
        }

        public static void ReceiveString(string param)
        {

        }
    }
}
