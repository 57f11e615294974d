// Stand-in for Windows' service control manager: the installed services are the non-empty
// lines of services.txt in the current directory, which stubs/InstallUtil keeps.
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; private set; }

        public static ServiceController[] GetServices()
        {
            if (!File.Exists("services.txt"))
                return new ServiceController[0];
            return File.ReadAllLines("services.txt").Select(line => line.Trim()).Where(name => name.Length > 0)
                .Select(name => new ServiceController(name)).ToArray();
        }
    }
}
