// Starts the stand-ins: a peer for each URL of the API settings, and SQL Server on a port with the given .sql files.
// mono Stubs.exe API.config PORT schema.sql [more.sql ...]
using System;
using System.Linq;
using System.Threading;
using System.Xml;

namespace Stubs
{
    static class Program
    {
        static void Main(string[] args)
        {
            XmlDocument config = new XmlDocument();
            config.Load(args[0]);
            XmlNodeList items = config.SelectNodes("Config/APISettings/*");
            foreach (string url in items[3]["Value"].InnerText.Split('|'))
                new Peer(url, items[1]["Value"].InnerText);
            new TdsServer(int.Parse(args[1]), args.Skip(2).ToArray());
            Console.WriteLine("stand-ins ready");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
