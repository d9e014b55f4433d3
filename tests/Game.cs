using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The game started in the player as a user starts it, with its own save file; what the stand-ins print goes to Output.
/// </summary>
public sealed class Game : IDisposable {
	public readonly StringWriter Output = new StringWriter ();
	public Player Player;
	readonly string save = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".json");

	public Game (int seed = 1) {
		UnityEngine.Random.InitState (seed);
		Restart ();
	}

	/// <summary>
	/// Quits and starts the player again on the same save file.
	/// </summary>
	public void Restart () {
		Engine.Reset ();
		PreviewLabs.PlayerPrefs.FilePath = save;
		Player = new Player (Output);
	}

	/// <summary>
	/// Types the commands into the player and returns what show prints after them.
	/// </summary>
	public string Do (params string[] commands) {
		foreach (string c in commands) {
			Player.Do (c);
		}
		return Player.Show ();
	}

	public static void AllIn (string screen, params string[] parts) {
		foreach (string p in parts) {
			Assert.Contains (p, screen);
		}
	}

	public void Dispose () {
		File.Delete (save);
	}
}
