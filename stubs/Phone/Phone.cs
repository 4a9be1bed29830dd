// Stand-in for a phone. Each Phone is one launch of the app, as a new process would be: the app and
// everything it loads live in their own load context, so no static state is shared with another
// launch; the phone's data folder (shared preferences) is.
using System.Reflection;
using System.Runtime.Loader;

namespace Phone
{
    public sealed class Phone
    {
        readonly object handset;
        readonly MethodInfo command;

        public Phone(string dataDir)
        {
            var process = new ProcessContext(AppContext.BaseDirectory);
            var self = process.LoadFromAssemblyPath(typeof(Phone).Assembly.Location);
            handset = Activator.CreateInstance(self.GetType(typeof(Handset).FullName), dataDir);
            command = handset.GetType().GetMethod(nameof(Handset.Command));
            Screen = Command("show");
        }

        /// <summary>The screen as it was when the app had started.</summary>
        public string Screen { get; }

        /// <summary>Carries out one command line and returns the screen after it.</summary>
        public string Command(string line) => (string)command.Invoke(handset, new object[] { line });

        sealed class ProcessContext : AssemblyLoadContext
        {
            readonly string dir;

            public ProcessContext(string dir) { this.dir = dir; }

            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(dir, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
