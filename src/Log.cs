using UnityEngine;
using System;
using System.IO;

/// <summary>
/// The game's own log: each entry is appended, with time and tag, to the file at FileName under
/// persistentDataPath, which the report mail attaches.
/// </summary>
public class Log {
	public static string FileName {
		get { return Path.Combine(Application.persistentDataPath, "game_log.txt"); }
	}

	public static void log(string text, string tag) {
		File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}\n", DateTime.Now, tag, text));
	}
}
