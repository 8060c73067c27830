using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Game.Tests
{
	/// <summary>
	/// Runs the program as the README starts it: the player (the host) in its own process, with the
	/// given commands on standard input and a save folder; returns what it printed.
	/// </summary>
	public static class PlayerRun
	{
		// Save menu: new game, the first country, its talks, the name, then the opening talks.
		public static readonly string[] NewGame = {
			"frames 3", "key DownArrow", "key Return", "frames 3", "key Return", "frames 3", "key Return", "frames 3",
			"key Return", "frames 3", "text TESTER", "tap 192 432", "frames 5",
			"key Return", "key Return", "key Return", "frames 3",
		};

		// The screens printed by each "screen" command, in order: each ends at its "--" line.
		public static string[] Screens(string output)
		{
			return Regex.Split(output, "(?m)^--\n");
		}

		public static string NewSaveDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Run(string saveDir, params string[] commands)
		{
			ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" \"" + saveDir + "\"");
			psi.RedirectStandardInput = true;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			psi.UseShellExecute = false;
			using (Process p = Process.Start(psi))
			{
				p.ErrorDataReceived += (s, e) => { };
				p.BeginErrorReadLine();
				p.StandardInput.Write(string.Join("\n", commands) + "\n");
				p.StandardInput.Close();
				string output = p.StandardOutput.ReadToEnd();
				if (!p.WaitForExit(120000))
				{
					p.Kill();
				}
				return output;
			}
		}
	}
}
