// Runs the game as the README's start runs it: the built host as a child process with its own
// PlayerPrefs file and data folder, fed a script of commands; its output and saved keys are read back.
using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GameRun
{
	public readonly string Dir = Directory.CreateTempSubdirectory("game").FullName;
	public string PrefsFile => Path.Combine(Dir, "prefs.json");
	public JObject Prefs => File.Exists(PrefsFile) ? JObject.Parse(File.ReadAllText(PrefsFile)) : new JObject();

	// A player past the tutorial: the first scene routes to the title or to a saved game.
	public static JObject Returning() => new JObject { ["Tutorial"] = 1, ["NumberDesign"] = 0 };

	public GameRun(JObject prefs = null)
	{
		if (prefs != null)
			File.WriteAllText(PrefsFile, prefs.ToString());
	}

	public string Play(string script, string arg = null, int seed = 1)
	{
		var psi = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Dir
		};
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		if (arg != null)
			psi.ArgumentList.Add(arg);
		psi.Environment["PLAYERPREFS_FILE"] = PrefsFile;
		psi.Environment["DATA_PATH"] = Path.Combine(Dir, "data");
		psi.Environment["LANG"] = "en_US.UTF-8";
		psi.Environment["RANDOM_SEED"] = seed.ToString();
		using var p = Process.Start(psi);
		var err = p.StandardError.ReadToEndAsync();
		p.StandardInput.Write(script.Replace("; ", "\n") + "\n");
		p.StandardInput.Close();
		var output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return output + err.Result;
	}

	// A saved stage turn made with the game's own save classes: board numbers as (x, y, number),
	// waiting groups as number lists (null for an empty slot), goal colours mapped as they are.
	public static Save StageSave(int stageNo, int[][] board, int[][] waiting, int turnCount = 0)
	{
		var s = new Save { sceneName = "stageMain", colCount = 5, selectedStageNo = stageNo, selectedMapId = "Normal", turnCount = turnCount, level = 1 };
		s.RandomiseColor = new[] { 0, 1, 2, 3, 4, 5 };
		s.normas = new[] { new Norma(0, 6), new Norma(1, 6), new Norma(2, 0), new Norma(3, 0) };
		foreach (var n in board)
			s.numbersInBoard.Add(new SaveNumber(n[0], n[1], n[2], n.Length > 3 ? (NumberController.NUMBER_TYPE)n[3] : NumberController.NUMBER_TYPE.NUMBER, n.Length > 4));
		for (int i = 0; i < waiting.Length; i++)
			if (waiting[i] != null)
				s.numbersInReserveSc[i] = new SaveNumberGroup(i, 0, Array.ConvertAll(waiting[i], v => new SaveNumber(i, -1, v, NumberController.NUMBER_TYPE.NUMBER, false)));
		return s;
	}

	// Prefs of a returning player whose saved game holds these turns, the newest last.
	public static JObject WithSaves(params Save[] saves)
	{
		var sg = new SaveGroup();
		sg.saves.AddRange(saves);
		var prefs = Returning();
		prefs["Save"] = JsonUtility.ToJson(sg);
		return prefs;
	}
}
