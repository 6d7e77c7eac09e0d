/*
 * Wraps a server reply carrying a method name and an error code; zero means success, and any other
 * code makes Succeeded false.
 */
namespace LionOfNemea.Core.Net
{
    using LionOfNemea.Core.Serialization;

    public class CasinoClientResponse : PersistentContainer
    {
        internal int errorCode;
        internal string methodName;

        public int ErrorCode
        {
            get { return errorCode; }
        }
        public string MethodName
        {
            get { return methodName; }
        }
        public bool Succeeded
        {
            get { return errorCode == 0; }
        }
    }
}
