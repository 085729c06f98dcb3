// The start: does the engine's part, since no engine runs here. `dotnet run --project host -- menu`
// (or `-- game`) builds that scene and reads standard input, one line per frame (N frames when the line
// ends with xN), then prints one status line of what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Runner
{
    readonly Func<string> status;
    public bool Done => Engine.quit;
    public string Status => status();

    public Runner(string scene) => status = scene == "game" ? Scenes.Game() : Scenes.Menu();

    // Words: KeyCode names held, mouse:DX,DY, click:NAME, type:TEXT, join:X,Y,Z, and a last xN.
    public string Step(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        int frames = 1;
        if (words.Count > 0 && words[^1].StartsWith("x") && int.TryParse(words[^1][1..], out frames)) words.RemoveAt(words.Count - 1);
        else frames = 1;
        var keys = new List<KeyCode>();
        var mouse = new Vector2();
        foreach (var word in words)
        {
            string arg = word.Substring(word.IndexOf(':') + 1);
            float[] n = arg.Split(',').Select(s => float.TryParse(s, out float f) ? f : 0).ToArray();
            if (word.StartsWith("mouse:")) mouse = new Vector2(n[0], n[1]);
            else if (word.StartsWith("click:")) Click(arg);
            else if (word.StartsWith("type:")) Object.FindObjectsOfType<TMP_InputField>()[0].text = arg;
            else if (word.StartsWith("join:")) NetworkManager.Singleton.ConnectClient(new Vector3(n[0], n[1], n[2]));
            else keys.Add(Enum.Parse<KeyCode>(word));
        }
        for (int i = 0; i < frames && !Done; i++) Engine.Frame(keys, mouse);
        return Status;
    }

    // Only what shows can be clicked: a button fires, a toggle flips.
    static void Click(string name)
    {
        foreach (var b in Object.FindObjectsOfType<Button>().Where(b => b.gameObject.name == name)) b.onClick.Invoke();
        foreach (var t in Object.FindObjectsOfType<Toggle>().Where(t => t.gameObject.name == name)) t.isOn = !t.isOn;
    }

    public static void Main(string[] args)
    {
        var runner = new Runner(args.FirstOrDefault());
        string line;
        while (!runner.Done && (line = Console.ReadLine()) != null) Console.WriteLine(runner.Step(line));
    }
}
