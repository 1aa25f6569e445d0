/*
 * Starts the static game host in a new temporary folder, optionally names the player Tony and
 * takes the first choice, then runs command lines through the host in order; the assembly
 * attribute keeps tests from running side by side on that one host.
 */
using System.IO;
using System.Text;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The tests' start: the host's game scene in a fresh data folder, the player named and chosen.
public static class Play
{
	public static string NewFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "gametests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static GameScene Begin(bool choose = true, string folder = null)
	{
		GameHost.Start(folder ?? NewFolder());
		if (choose) Do("type ipName Tony", "tap btnNext", "tap btnOK1");
		return GameHost.Scene;
	}

	public static string Do(params string[] lines)
	{
		StringBuilder o = new StringBuilder();
		foreach (string line in lines) o.Append(GameHost.Exec(line));
		return o.ToString();
	}

	public static int Calls(string method)
	{
		int n = 0;
		foreach (AndroidCall c in AndroidJavaObject.Calls) if (c.Method == method) n++;
		return n;
	}
}
