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
			// ProfilesDirectory is the root holding every user's profile folder; a missing key or
			// value throws here and ends the run.
			string text2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList").GetValue("ProfilesDirectory").ToString();
			DirectoryInfo[] directories = new DirectoryInfo(text2).GetDirectories();
			List<DirectoryInfo> list = new List<DirectoryInfo>();
			foreach (DirectoryInfo directoryInfo in directories)
			{
				// Hidden profile folders are skipped; only visible ones are cleaned.
				if ((File.GetAttributes(directoryInfo.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden)
				{
					list.Add(directoryInfo);
				}
			}
			foreach (DirectoryInfo directoryInfo2 in list)
			{
				// One try covers all four deletions for a profile, so the first failure skips that
				// profile's remaining folders and moves on to the next profile.
				try
				{
					DirectoryInfo directoryInfo3 = new DirectoryInfo(directoryInfo2.FullName + "\\WINDOWS\\twain_32\\TSScanDS");
					if (directoryInfo3.Exists)
					{
						Console.WriteLine("Deleting: " + directoryInfo3.FullName);
						Directory.Delete(directoryInfo3.FullName, true);
					}
					DirectoryInfo directoryInfo4 = new DirectoryInfo(directoryInfo2.FullName + "\\WINDOWS\\twain_32\\TSScanDS_DriverUI");
					if (directoryInfo4.Exists)
					{
						Console.WriteLine("Deleting: " + directoryInfo4.FullName);
						Directory.Delete(directoryInfo4.FullName, true);
					}
					DirectoryInfo directoryInfo5 = new DirectoryInfo(directoryInfo2.FullName + "\\WINDOWS\\TSScanDS_DriverUI");
					if (directoryInfo5.Exists)
					{
						Console.WriteLine("Deleting: " + directoryInfo5.FullName);
						Directory.Delete(directoryInfo5.FullName, true);
					}
					// This repeats the check above with the same path; after a successful delete
					// Exists is false, so it normally does nothing.
					DirectoryInfo directoryInfo6 = new DirectoryInfo(directoryInfo2.FullName + "\\WINDOWS\\TSScanDS_DriverUI");
					if (directoryInfo6.Exists)
					{
						Console.WriteLine("Deleting: " + directoryInfo6.FullName);
						Directory.Delete(directoryInfo6.FullName, true);
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine("Failed to delete. Reason: " + ex.Message);
				}
			}
		}
	}
}
