// Stand-in for the network thermal camera (a device): starts a CameraServer beside the viewer.
// Usage: CameraStandIn.exe [--serial S] [--name N] [--address A] [--skin 34.0]
using System;
using System.Globalization;

namespace CameraStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string serial = "STANDIN-0001";
            string name = "StandInCamera";
            string address = "127.0.0.1";
            double skin = 34.0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--serial": serial = args[i + 1]; break;
                    case "--name": name = args[i + 1]; break;
                    case "--address": address = args[i + 1]; break;
                    case "--skin": skin = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            using (var server = new CameraServer(serial, name, address, skin))
            {
                server.Start();
                Console.WriteLine("Camera stand-in {0} ({1}) at {2}: search on UDP {3}, control on TCP {4}. Press Enter to stop.",
                    serial, name, address, CameraServer.DiscoveryPort, CameraServer.ControlPort);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
