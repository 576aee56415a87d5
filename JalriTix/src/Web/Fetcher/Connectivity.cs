using System;
using System.Runtime.InteropServices;

namespace JalriTix.Web.Fetcher
{
    public static class Connectivity
    {
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        /// <summary>
        /// Asks Windows (WinINet) whether this machine has a connection to the internet; no request is sent.
        /// Where WinINet is not there (not Windows) the answer is false.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            try
            {
                return InternetGetConnectedState(out _, 0);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
        }
    }
}
