/********************************************
 Stand-in for the application server: starts
 Server on 127.0.0.1:PORT until Enter is pressed.
********************************************/
namespace KBpGapLiWCF
{
    #region Using

    using System;

    #endregion

    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = new Server(int.Parse(args[0]));
            server.Start();
            Console.WriteLine("Escuchando en 127.0.0.1:" + args[0] + ", Enter para terminar");
            Console.ReadLine();
            server.Stop();
        }
    }
}
