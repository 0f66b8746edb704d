// The start: does the host's part of the engine for the game. It registers and builds the scenes, loads scene 0,
// then runs one frame per typed line (keys held that frame, e.g. "W D Alpha2"), "wait N", "click NAME", "show".
// The argument "handheld" makes the device a handheld one.
using System;
using System.Linq;
using System.Text;
using CreativeSpore.GhostMansion;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Contains("handheld")) SystemInfo.deviceType = DeviceType.Handheld;
        Scenes.Register();
        Engine.LoadScene(0);
        bool typed = false;
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            typed = true;
            string output = Run(line);
            if (output.Length > 0) Console.Write(output);
        }
        if (!typed)
        {
            Run("wait 10");
            Console.Write(Show());
        }
    }

    /// <summary>Runs one typed line and returns what it prints.</summary>
    public static string Run(string line)
    {
        var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) words = new[] { "wait", "1" };
        switch (words[0].ToLowerInvariant())
        {
            case "wait":
                Input.SetKeys(new KeyCode[0]);
                for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; --i) Engine.Step();
                return "";
            case "click":
                var target = GameObject.Find(string.Join(" ", words.Skip(1)));
                if (!target) return "nothing named " + string.Join(" ", words.Skip(1)) + "\n";
                EventSystem.Click(target);
                Input.SetKeys(new KeyCode[0]);
                Engine.Step();
                return "";
            case "show":
                return Show();
        }
        try
        {
            Input.SetKeys(words.Select(w => (KeyCode)Enum.Parse(typeof(KeyCode), w, true)).ToArray());
        }
        catch (ArgumentException)
        {
            return "unknown key in: " + line + "\n";
        }
        Engine.Step();
        return "";
    }

    /// <summary>What the screen would show: the visible texts and the player's state.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene " + Application.loadedLevel + ", frame " + Time.frameCount);
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            if (text.enabled && text.text.Length > 0) sb.AppendLine("  [" + text.name + "] " + text.text);
        var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        if (selected) sb.AppendLine("  selected: " + selected.name);
        var player = UnityEngine.Object.FindObjectOfType<PlayerBehaviour>();
        if (player)
        {
            var p = player.transform.position;
            sb.AppendFormat("  player at ({0:0.00}, {1:0.00}) health {2}/{3} mana {4:0.0}/{5} spell {6}", p.x, p.y,
                player.HealthBhv.Health, player.HealthBhv.MaxHealth, player.Mana, player.ManaMax, player.SelectedSpell + 1);
            foreach (var param in player.Params.parameters) sb.Append(" " + param.name + " " + param.value);
            sb.AppendLine();
            sb.AppendLine("  ghosts " + CreatureController.Instances.Count + ", book altars " + UnityEngine.Object.FindObjectsOfType<BookCircleBehaviour>().Length
                + (GameObject.Find("ExitPortalSpawner") ? ", exit open" : ""));
        }
        return sb.ToString();
    }
}
