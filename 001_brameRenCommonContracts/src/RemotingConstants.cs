/*
 * Fixed port and object URI values shared for remoting.
 */
namespace brameRen.Common.Contracts
{
    public static class RemotingConstants 
    {
        public static int Port { get { return 9996; } }
        public static string ObjectUri { get { return "Camera Controller"; } } 
    }
}
