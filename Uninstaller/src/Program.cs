/*
 * Removes per-user scanner driver folders from every non-hidden user profile. It reads the
 * profiles root from the registry and lists its subdirectories, skipping hidden ones. Then, for
 * each profile, it recursively deletes the named folders under its WINDOWS subfolder where they
 * exist, printing each deletion and any error to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Uninstaller
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			// ToString is called directly on the registry result, so the ProfileList key and its
			// ProfilesDirectory value must exist.
			string profilesDirectory = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList").GetValue("ProfilesDirectory").ToString();
			DirectoryInfo[] directories = new DirectoryInfo(profilesDirectory).GetDirectories();
			List<DirectoryInfo> dirList = new List<DirectoryInfo>();
			foreach (DirectoryInfo directory in directories)
			{
				if ((File.GetAttributes(directory.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden)
				{
					dirList.Add(directory);
				}
			}
			foreach (DirectoryInfo profile in dirList)
			{
				// One try covers all deletions for a profile, so an error skips that profile's
				// remaining folders while the loop moves on.
				try
				{
					DirectoryInfo dataSourceFolder = new DirectoryInfo(profile.FullName + "\\WINDOWS\\twain_32\\TSScanDS");
					if (dataSourceFolder.Exists)
					{
						Console.WriteLine("Deleting: " + dataSourceFolder.FullName);
						// Recursive deletion removes the folder's contents too; a non-recursive
						// delete would throw on a non-empty folder.
						Directory.Delete(dataSourceFolder.FullName, true);
					}
					DirectoryInfo twainDriverUIFolder = new DirectoryInfo(profile.FullName + "\\WINDOWS\\twain_32\\TSScanDS_DriverUI");
					if (twainDriverUIFolder.Exists)
					{
						Console.WriteLine("Deleting: " + twainDriverUIFolder.FullName);
						Directory.Delete(twainDriverUIFolder.FullName, true);
					}
					DirectoryInfo windowsDriverUIFolder = new DirectoryInfo(profile.FullName + "\\WINDOWS\\TSScanDS_DriverUI");
					if (windowsDriverUIFolder.Exists)
					{
						Console.WriteLine("Deleting: " + windowsDriverUIFolder.FullName);
						Directory.Delete(windowsDriverUIFolder.FullName, true);
					}
					DirectoryInfo windowsDriverUIFolderAgain = new DirectoryInfo(profile.FullName + "\\WINDOWS\\TSScanDS_DriverUI");
					if (windowsDriverUIFolderAgain.Exists)
					{
						Console.WriteLine("Deleting: " + windowsDriverUIFolderAgain.FullName);
						Directory.Delete(windowsDriverUIFolderAgain.FullName, true);
					}
				}
				catch (Exception ex)
				{
					// Only the message is printed.
					Console.WriteLine("Failed to delete. Reason: " + ex.Message);
				}
			}
		}
	}
}
