// Stand-in for the home-automation cloud API, which these machines cannot reach. Start it with
// dotnet run --project stubs/InsteonCloud -- --port 5080 [--data FILE]
namespace InsteonCloud
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            string data = Path.Combine(AppContext.BaseDirectory, "account.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }

            using var server = new CloudServer(data);
            server.Start(port);
            Console.WriteLine($"Cloud stand-in serving {server.ApiUrl} from {data}; Ctrl+C stops it.");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
        }
    }
}
