using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using System.IO;
using System.Reflection;

namespace TSScan_Installation
{
internal static class Program
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        List<DirectoryInfo> dirList = new List<DirectoryInfo>();

        string profilesDirectory = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList").GetValue("ProfilesDirectory").ToString();

        DirectoryInfo[] directories = new DirectoryInfo(profilesDirectory).GetDirectories();

        foreach (DirectoryInfo directory in directories)
        {
            // Hidden profile folders are left out and get no copies.
            if ((File.GetAttributes(directory.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden)
            {
                dirList.Add(directory);
            }
        }
        // The dll and the TSScanDS folder are read from the folder holding the running executable.
        string exeDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        DirectoryInfo sourceDirectory = new DirectoryInfo(exeDirectory + @"\TSScanDS");
        
        for (int i = 0; i < dirList.Count; ++i)
        {
            DirectoryInfo profile = new DirectoryInfo(profilesDirectory + @"\" + dirList[i].Name + @"\");
            try
            {
                DirectoryInfo destinationWin = new DirectoryInfo(profile.FullName + @"\WINDOWS");
                DirectoryInfo destinationTwain32 = new DirectoryInfo(profile.FullName + @"\WINDOWS\twain_32");
                try
                {
                    destinationWin.Create();
                    destinationTwain32.Create();
                    // File.Copy without overwrite throws when the dll is already there, so an
                    // existing copy is kept and the rest of this block is skipped for that
                    // profile.
                    File.Copy(exeDirectory + @"\twain_32.dll", profile.FullName + @"\WINDOWS\twain_32.dll");
                }
                catch (Exception e)
                {
                    // Any other failure leaves the profile without the dll, so it is reported.
                    if (!File.Exists(profile.FullName + @"\WINDOWS\twain_32.dll"))
                    {
                        Console.WriteLine("Failed to copy. Reason: " + e.Message);
                    }
                }
                // This copy has its own try so the data source folder is still copied when the dll
                // step fails.
                try
                {
                CopyAll(sourceDirectory, new DirectoryInfo(profile.FullName + @"\WINDOWS\twain_32\TSScanDS"));
            }
                catch (Exception e) { Console.WriteLine("Failed to copy. Reason: " + e.Message); }
            }
            catch (Exception) { }
        }
        Application.Exit();

    }
    
     public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
{

    // Check if the target directory exists, if not, create it.
    if (Directory.Exists(target.FullName) == false)
    {
        Directory.CreateDirectory(target.FullName);
    }

    // Copy each file into it's new directory.
    foreach (FileInfo fi in source.GetFiles())
    {
        Console.WriteLine(@"Copying {0}\{1}", target.FullName, fi.Name);
        // Overwrite is on, so a repeat run refreshes the data source files already in place.
        fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
    }

    // Copy each subdirectory using recursion.
    foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
    {
        // CreateSubdirectory also succeeds when the folder exists, so a repeat run can merge into
        // it.
        DirectoryInfo nextTargetSubDir =
            target.CreateSubdirectory(diSourceSubDir.Name);
        CopyAll(diSourceSubDir, nextTargetSubDir);
    }
}
}
}
