/*
 * Runs the built installer and uninstaller under Mono against a temporary profiles root and checks
 * which profile folders they change. Each test lays out fake profiles with Put, then Run points
 * the Mono registry's ProfilesDirectory at that root and starts the exe. xUnit makes a fresh
 * instance per test, so each test gets its own temp folder, which Dispose removes.
 */
using System.Diagnostics;

public class ProgramTests : IDisposable
{
    // tests/bin/<Configuration>/net10.0/ -> the project's root and the configuration built
    static readonly DirectoryInfo Output = new DirectoryInfo(AppContext.BaseDirectory);
    static readonly string Root = Output.Parent.Parent.Parent.Parent.FullName;
    static readonly string Configuration = Output.Parent.Name;

    readonly string temp = Directory.CreateTempSubdirectory("profiles-test").FullName;
    string Profiles => Path.Combine(temp, "profiles");

    public void Dispose() => Directory.Delete(temp, true);

    /// <summary>
    /// Built exes are expected under &lt;folder&gt;/bin/&lt;Configuration&gt;/net48, using the same
    /// configuration this test was built with.
    /// </summary>
    static string BuiltExe(string folder, string name) =>
        Path.Combine(Root, folder, "bin", Configuration, "net48", name);

    // Writes a Mono registry whose ProfileList names the temporary profiles root, then runs the program.
    string Run(string exe, bool display)
    {
        string registry = Path.Combine(temp, "registry");
        // Mono keeps each registry key as a folder holding a values.xml, so this folder stands for
        // the ProfileList key both programs open.
        string key = Path.Combine(registry, "LocalMachine", "software", "microsoft", "windows nt", "currentversion", "profilelist");
        Directory.CreateDirectory(key);
        File.WriteAllText(Path.Combine(key, "values.xml"),
            $"<values><value name=\"ProfilesDirectory\" type=\"string\">{Profiles}</value></values>");
        var start = new ProcessStartInfo(display ? "xvfb-run" : "mono") { RedirectStandardOutput = true };
        // With display set, xvfb-run -a starts mono inside a virtual X display on a free server
        // number, which the installer's Windows Forms call needs.
        if (display) { start.ArgumentList.Add("-a"); start.ArgumentList.Add("mono"); }
        start.ArgumentList.Add(exe);
        // MONO_IOMAP=all lets the programs' backslash paths and upper-case names such as WINDOWS
        // resolve on a case-sensitive file system.
        start.Environment["MONO_IOMAP"] = "all";
        start.Environment["MONO_REGISTRY_PATH"] = registry;
        using var process = Process.Start(start);
        // Output is read to the end before waiting, so a full pipe cannot block the child while
        // the test waits for it to exit.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, output);
        return output;
    }

    string Put(string relative, string text = "x")
    {
        string file = Path.Combine(Profiles, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
        return file;
    }

    [Fact]
    public void InstallerCopiesPayloadIntoVisibleProfilesAndKeepsAnExistingDll()
    {
        Directory.CreateDirectory(Path.Combine(Profiles, "alice"));
        // bob's dll already exists, so the installer's non-overwriting copy throws and must leave
        // this text in place.
        Put("bob/WINDOWS/twain_32.dll", "bob's own");
        // Mono reports dot-named folders as hidden, so this profile should be skipped.
        Put(".hidden/profile.txt");
        string exe = BuiltExe("TSScan_Installation", "TSScanInstallation.exe");

        Run(exe, display: true);

        string payload = Path.GetDirectoryName(exe);
        void Copied(string from, string to) =>
            Assert.Equal(File.ReadAllText(Path.Combine(payload, from)), File.ReadAllText(Path.Combine(Profiles, to)));
        foreach (string file in new[] { "TSScanDS/TSScanDS.ds", "TSScanDS/sub/settings.ini" })
        {
            Copied(file, "alice/WINDOWS/twain_32/" + file);
            // bob still gets the data source files because that copy has its own try.
            Copied(file, "bob/WINDOWS/twain_32/" + file);
        }
        Copied("twain_32.dll", "alice/WINDOWS/twain_32.dll");
        Assert.Equal("bob's own", File.ReadAllText(Path.Combine(Profiles, "bob/WINDOWS/twain_32.dll")));
        Assert.False(Directory.Exists(Path.Combine(Profiles, ".hidden/WINDOWS")));
    }

    [Fact]
    public void UninstallerDeletesDataSourceFoldersOfVisibleProfilesOnly()
    {
        string[] folders = { "WINDOWS/twain_32/TSScanDS", "WINDOWS/twain_32/TSScanDS_DriverUI", "WINDOWS/TSScanDS_DriverUI" };
        foreach (string folder in folders) Put("alice/" + folder + "/sub/file");
        string dll = Put("alice/WINDOWS/twain_32.dll");
        Put("bob/WINDOWS/twain_32/TSScanDS/file");
        string hidden = Put(".hidden/WINDOWS/twain_32/TSScanDS/file");

        string output = Run(BuiltExe("Uninstaller", "Uninstaller.exe"), display: false);

        foreach (string folder in folders) Assert.False(Directory.Exists(Path.Combine(Profiles, "alice", folder)));
        Assert.False(Directory.Exists(Path.Combine(Profiles, "bob/WINDOWS/twain_32/TSScanDS")));
        Assert.True(File.Exists(dll));
        Assert.True(File.Exists(hidden));
        // Three folders in alice plus one in bob give four lines; the repeated DriverUI check
        // prints nothing once the folder is gone.
        Assert.Equal(4, output.Split('\n').Count(line => line.StartsWith("Deleting: ")));
    }
}
