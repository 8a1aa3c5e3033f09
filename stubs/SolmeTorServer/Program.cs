// Stand-in for SolmeTor Server, a separate product that is not in this repository. It does no
// server work: it only stays running until it is stopped, so the installer's launch and the
// uninstaller's process stop have a real SolmeTorServer.exe to act on.
using System.Threading;

namespace SolmeTorServer
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
