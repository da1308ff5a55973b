// A stand-in for the DMX node (a device): run as ArtNetNode [address] [name] [port].
using System;
using System.Threading;

namespace ArtNetNode
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            string name = args.Length > 1 ? args[1] : "ArtNetNode";
            int port = args.Length > 2 ? int.Parse(args[2]) : 5568;

            using (new Node(address, name, port))
            {
                Console.WriteLine("node {0} at {1}, sACN port {2}", name, address, port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
