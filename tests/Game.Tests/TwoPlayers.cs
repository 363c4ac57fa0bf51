using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

// Runs two instances of the start as processes on loopback, each with a typed script, and returns what each printed.
public static class TwoPlayers
{
    public static Task<string> Start(string script)
    {
        // Each process gets its own empty working directory, so files one writes are never seen by
        // the other.
        string dir = Directory.CreateTempSubdirectory().FullName;
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Game).Assembly.Location + "\"")
        {
            WorkingDirectory = dir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        Process process = Process.Start(start);
        // "; " separates commands, one per line. The added quit makes the process exit so the read
        // below completes.
        process.StandardInput.Write(script.Replace("; ", "\n") + "\nquit\n");
        process.StandardInput.Close();
        return process.StandardOutput.ReadToEndAsync();
    }

    // The host clicks Host at once; the client starts a second later and clicks Join a second after its start.
    public static (string host, string client) Run(string hostScript, string clientScript)
    {
        // 640 530 is the Host button.
        Task<string> host = Start("click 640 530; " + hostScript);
        Task.Delay(1000).Wait();
        Task<string> client = Start("wait 1; click 640 650; " + clientScript);
        // Blocks until both processes have exited.
        return (host.Result, client.Result);
    }
}
