// Stand-in for a phone: starts the app, then reads one command a line and prints the screen.
namespace Phone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--data");
            string data = at >= 0 && at + 1 < args.Length ? args[at + 1] : Path.Combine(Path.GetTempPath(), "homeboy-phone");

            var phone = new Phone(data);
            Console.WriteLine(phone.Screen);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.TrimStart().StartsWith('#') || line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Command(line));
            }
        }
    }
}
