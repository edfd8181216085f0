/*
 * Shared test support. ProgramFilesTest copies appsettings.json and file_mappings.json beside the
 * program and restores them on Dispose. It also notes where the log ended and gives each test a
 * new temp folder. Ui runs every test body on one STA thread and offers control lookup, message
 * pumping and automatic dialog answers. StubServer starts a Python script from the repository's
 * stubs folder on a free loopback port and waits until it accepts connections. Tests run one at a
 * time because they share these files, the log and the one UI thread.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Text.Json.Nodes;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BRIROZA.Tests;

/// <summary>
/// Keeps the settings and mapping files beside the program as they were before each test,
/// and gives each test its own temp folder.
/// </summary>
public abstract class ProgramFilesTest : IDisposable
{
    protected static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
    private static readonly string LogPath = Path.Combine(BaseDir, "BRIROZA.log");
    private readonly Dictionary<string, string?> _saved = new();
    /// <summary>
    /// The log's length when the test is constructed; NewLog reads only what was written after this
    /// point.
    /// </summary>
    private readonly long _logStart = File.Exists(LogPath) ? new FileInfo(LogPath).Length : 0;
    /// <summary>
    /// A GUID in N format gives each test a folder name of its own.
    /// </summary>
    protected readonly string TempDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "briroza-" + Guid.NewGuid().ToString("N"))).FullName;

    protected ProgramFilesTest()
    {
        foreach (var name in new[] { "appsettings.json", "file_mappings.json" })
        {
            var path = Path.Combine(BaseDir, name);
            // Null records that the file was absent, so Dispose deletes whatever the test created
            // under that name.
            _saved[path] = File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }

    public void Dispose()
    {
        foreach (var file in _saved)
        {
            if (file.Value == null) File.Delete(file.Key);
            else File.WriteAllText(file.Key, file.Value);
        }
        // Removes the temp folder recursively together with everything the test wrote into it.
        Directory.Delete(TempDir, true);
    }

    /// <summary>Edits one value of the settings file, as an administrator would.</summary>
    protected static void SetSetting(string key, JsonNode value)
    {
        var path = Path.Combine(BaseDir, "appsettings.json");
        // appsettings.json must already exist, because reading a missing file throws.
        var settings = JsonNode.Parse(File.ReadAllText(path))!;
        settings[key] = value;
        File.WriteAllText(path, settings.ToJsonString());
    }

    /// <summary>What the program logged since the test began.</summary>
    protected string NewLog()
    {
        // FileShare.ReadWrite lets the log be read while AppLog may still append to it.
        using var stream = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        stream.Position = _logStart;
        return new StreamReader(stream).ReadToEnd();
    }

    protected string Dir(string name) => Directory.CreateDirectory(Path.Combine(TempDir, name)).FullName;
}

/// <summary>Drives Windows Forms views on their own UI thread.</summary>
public static class Ui
{
    /// <summary>
    /// The static initializer starts the UI thread the first time Ui is used.
    /// </summary>
    private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work = StartUiThread();

    /// <summary>Runs the body on the one UI thread that all tests share, as the program has one.</summary>
    public static void Run(Action body)
    {
        // The captured error is thrown again on the calling thread, and ExceptionDispatchInfo
        // keeps its original stack trace.
        Exception? error = null;
        using var done = new ManualResetEventSlim();
        Work.Add(() =>
        {
            try { body(); } catch (Exception ex) { error = ex; }
            done.Set();
        });
        done.Wait();
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
    {
        var work = new System.Collections.Concurrent.BlockingCollection<Action>();
        var thread = new Thread(() =>
        {
            // The loop runs the queued bodies one after another and waits while the queue is
            // empty. IsBackground lets the process end while it is still waiting.
            foreach (var action in work.GetConsumingEnumerable()) action();
        }) { IsBackground = true };
        // Windows Forms and its common dialogs need a single-threaded apartment, and the apartment
        // must be set before the thread starts.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return work;
    }

    public static Form Show(Control view)
    {
        var form = new Form { Width = 800, Height = 600 };
        view.Dock = DockStyle.Fill;
        form.Controls.Add(view);
        form.Show();
        // Handles the messages already pending, so the view can finish loading before the test
        // acts on it.
        Application.DoEvents();
        return form;
    }

    /// <summary>
    /// Walks the tree depth-first, yielding each control before its descendants.
    /// </summary>
    public static IEnumerable<Control> All(Control root) =>
        root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    /// <summary>
    /// First throws when no control matches, which makes the test fail.
    /// </summary>
    public static T Find<T>(Control root, Func<T, bool>? match = null) where T : Control =>
        All(root).OfType<T>().First(c => match == null || match(c));

    public static Button Button(Control root, string text) => Find<Button>(root, b => b.Text == text);

    public static void PumpUntil(Func<bool> done, int seconds = 60)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.Now > end) throw new TimeoutException("Condition not reached.");
            Application.DoEvents();
            // Messages are pumped every 10 ms until the condition holds or the time runs out.
            Thread.Sleep(10);
        }
    }

    private static System.Windows.Forms.Timer? _dialogTimer;

    /// <summary>
    /// From now on answers every modal dialog and records its caption: a file dialog by choosing the given
    /// files, any other (message boxes, print dialog) with OK.
    /// </summary>
    public static List<string> AnswerDialogs(params string[] fileNames)
    {
        var captions = new List<string>();
        // The previous timer is disposed, so only the newest list of captions grows.
        _dialogTimer?.Dispose();
        // A Windows Forms timer ticks on the UI thread whenever messages are pumped, including
        // inside a modal dialog's own message loop.
        _dialogTimer = new System.Windows.Forms.Timer { Interval = 100 };
        _dialogTimer.Tick += (s, e) =>
        {
            foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                captions.Add(dialog.Text);
                // A file dialog is recognised by its Open button; any other modal form is closed
                // with OK.
                var open = All(dialog).OfType<Button>().FirstOrDefault(b => b.Text == "Open");
                if (open == null)
                {
                    dialog.DialogResult = DialogResult.OK;
                    continue;
                }
                // The file names go into the editable combo box, each in quotes and separated by
                // spaces, the form a file dialog takes for more than one file.
                Find<ComboBox>(dialog, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = string.Join(" ", fileNames.Select(n => $"\"{n}\""));
                open.PerformClick();
            }
        };
        _dialogTimer.Start();
        return captions;
    }
}

/// <summary>Runs one of the stand-ins from stubs/ on a free port of this machine.</summary>
public sealed class StubServer : IDisposable
{
    private readonly Process _process;
    /// <summary>
    /// The port is chosen when the object is created, before the script starts.
    /// </summary>
    public int Port { get; } = FreePort();

    public StubServer(string script, string arguments = "")
    {
        var stubs = Path.Combine(FindRepositoryRoot(), "stubs");
        _process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"\"{Path.Combine(stubs, script)}\" {Port} {arguments}") { UseShellExecute = false })!;
        var end = DateTime.Now.AddSeconds(30);
        while (true)
        {
            // The probe is retried every 100 ms. Once 30 seconds have passed or the process has
            // exited, the filter no longer catches the SocketException and it escapes.
            try { using var probe = new TcpClient("127.0.0.1", Port); return; }
            catch (SocketException) when (DateTime.Now < end && !_process.HasExited) { Thread.Sleep(100); }
        }
    }

    /// <summary>The ELDA stand-in (4711, geheim) with a certificate for localhost that Mono here trusts, or, not trusted, one that no one trusts.</summary>
    public static StubServer Elda(string home, bool trusted = true)
    {
        string certificate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "elda_stub.pem");
        var server = new StubServer("elda_server.py", $"\"{home}\" 4711 geheim" + (trusted ? $" \"{certificate}\"" : ""));
        // For a trusted server, cert-sync adds the certificate to the user's store; an untrusted
        // server is not given the certificate path at all.
        if (trusted) Process.Start(new ProcessStartInfo("cert-sync", $"--quiet --user \"{certificate}\"") { UseShellExecute = false })!.WaitForExit();
        return server;
    }

    public static int FreePort()
    {
        // Port 0 lets the system choose a free port. The listener is stopped, so the caller can
        // bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string FindRepositoryRoot()
    {
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent!;
        return dir.FullName;
    }

    public void Dispose()
    {
        // The script is killed and then waited for, so that it has exited before the next test
        // begins.
        _process.Kill();
        _process.WaitForExit();
    }
}
