// Stand-in for NGUI's Localization: the game's texts come from Localization.csv beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class Localization
{
	private static Dictionary<string, string> _texts;

	public static string Get(string key)
	{
		_texts ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.csv"))
			.Select(line => line.Split(',', 2)).ToDictionary(pair => pair[0], pair => pair[1]);
		return _texts.GetValueOrDefault(key, key);
	}
}
