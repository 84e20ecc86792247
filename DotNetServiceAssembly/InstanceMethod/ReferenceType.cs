/*
 * Instance methods that take strings and either hand the argument back unchanged or discard it and
 * return nothing.
 */
namespace DotNetServiceAssembly.InstanceMethod {
    class ReferenceType {
        public string WithStringParameter(string param) {
            return param;
        }

        public void ReceiveString(string param) {

        }

        public void ReceiveStringAndInt32(string param, int int32) {

        }

        public void ReceiveTwoString(string param1, string param2) {

        }
    }
}
