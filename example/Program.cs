// The host's part: builds the Menu scene, runs its frames and invokes the button handlers named
// on the command line in order, as the UI would, printing what shows after each.
//   dotnet run --project example -- onClickOption onClickOptionSound onClickBack
// A handler takes an argument after a colon (onClickLoading:1); "Escape" presses the Escape key;
// "answer=2/3" gives the stats request an answer (its lines split by "/") before the menu starts.
// An exception that a script throws is logged, as the engine does, and its first line printed.
// The Android side answers nothing: its callbacks are not played from here.
// "terrain" as the first argument runs the terrain generator's example instead (TerrainExample).
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "terrain") return TerrainExample.Run();
        Screen.width = 1920;
        Screen.height = 1080;
        Screen.dpi = 400;
        foreach (string a in args.Where(a => a.StartsWith("answer=")))
        {
            string answer = a.Substring(7).Replace('/', '\n');
            Host.WebAnswers["https://www.stats.example/heli/version.php?do=new&type=copteroffroadi6"] = answer;
            Host.WebAnswers["https://www.stats.example/heli/version.php?do=visit&type=copteroffroadi6"] = answer;
        }
        MenuScene scene = MenuScene.Build();
        Host.Run(1f);
        Print(scene, "start");
        foreach (string a in args.Where(a => !a.StartsWith("answer=")))
        {
            if (a == "Escape")
            {
                Input.Press(KeyCode.Escape);
                Host.Frame();
                Input.Release(KeyCode.Escape);
            }
            else if (a.EndsWith("CallBack"))
            {
                Console.WriteLine("# " + a + ": the Android side answers nothing; only a test plays its callbacks");
                continue;
            }
            else if (a == "onClickOptionSound") scene.menu.optSound.isOn = !scene.menu.optSound.isOn;
            else if (a == "onClickOptionLefthand") scene.menu.optLefthand.isOn = !scene.menu.optLefthand.isOn;
            else
            {
                string[] parts = a.Split(':');
                object[] values = parts.Skip(1).Select(p => (object)int.Parse(p)).ToArray();
                Host.Call(scene.menu, parts[0], values);
            }
            Host.Run(5f);
            Print(scene, a);
        }
        return 0;
    }

    static void Print(MenuScene scene, string step)
    {
        Console.WriteLine("== after " + step);
        Console.WriteLine("shown: " + string.Join(", ", scene.Panels().Where(p => p.Value).Select(p => p.Key)));
        Console.WriteLine("background: " + scene.menu.background.sprite.name);
        foreach (var label in scene.labels.Where(l => l.Value.gameObject.activeInHierarchy))
            Console.WriteLine("  " + label.Key + ": " + label.Value.text);
        Console.WriteLine("saved: " + string.Join(", ", PlayerPrefs.All.Select(p => p.Key + "=" + p.Value)));
        Console.WriteLine("stars: " + Config.STARS + ", mute: " + Config.muteAll + ", left hand: " + Config.leftHand + ", ad provider: " + Config.PubProvider + ", ad frequency: " + Config.PubHz);
        if (Host.ActiveScene != "") Console.WriteLine("scene: " + Host.ActiveScene);
        if (Host.AndroidCalls.Count > 0) Console.WriteLine("android: " + string.Join(", ", Host.AndroidCalls));
        if (Host.OpenedUrls.Count > 0) Console.WriteLine("opened: " + string.Join(", ", Host.OpenedUrls));
        if (Host.QuitCalled) Console.WriteLine("quit");
        foreach (string log in Host.Logs.Where(l => l.StartsWith("Error: "))) Console.WriteLine(log.Split('\n')[0]);
        Host.Logs.Clear();
    }
}
