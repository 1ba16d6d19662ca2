// Stand-in for the realm server: listens on 127.0.0.1 and hands the realm description file to
// each connection, from which nRealmNode builds the realm.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace com.lanritro.nirvana.nAdminAPI
{
    public static class nRealmServer
    {
        // dotnet run --project stubs -- <realm.xml> <port>
        private static void Main(string[] args)
        {
            int port = Start(args[0], int.Parse(args[1]));
            Console.WriteLine("Stand-in realm server on nsp://localhost:" + port + ", serving " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        // Port 0 takes a free port; the port listened on is returned.
        public static int Start(string description, int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        client.GetStream().Write(File.ReadAllBytes(description));
                    }
                }
            });
            accept.IsBackground = true;
            accept.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }
    }
}
