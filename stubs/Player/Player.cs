// The start: plays Unity's part for the game (its scenes, the frame loop, the log) and reads typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Registers scene builders, loads the boot scene, then loops, either running one typed command or
/// advancing one engine frame. A background thread queues the input lines and adds "quit" when
/// input ends. The loop sleeps a frame's time only when input comes from a console. click, press,
/// release and back tick one frame after acting. screen lists the labels and progress bars under
/// each panel whose alpha is above zero. Object paths use [n] to pick the nth child of that name,
/// in the same form that PathOf writes them.
/// </summary>
public static class Player
{
    public const string BootScene = "Scene_Boot";

    public static int Main(string[] args)
    {
        RegisterScenes();
        SceneManager.LoadScene(BootScene);
        Run(Console.In, Console.Out, !Console.IsInputRedirected);
        return 0;
    }

    public static void RegisterScenes()
    {
        Engine.RegisterScene(BootScene, () => MakeRoot<SceneBoot>("SceneBoot", b => b.prefabBootUI = Resources.Load<GameObject>("Prefabs/UI/UIRootBoot")));
        Engine.RegisterScene("Loading", () => { });
        var stages = new HashSet<string> { "Scene_Ep3_Fix" };
        var xml = new XmlDocument();
        xml.Load(Path.Combine(Resources.root, "Xml", "stage_setting.xml"));
        foreach (XmlNode n in xml.SelectNodes("STAGE_SETTING/STAGE/SCENE_NAME"))
        {
            stages.Add(n.InnerText.Trim());
        }
        foreach (string scene in stages)
        {
            Engine.RegisterScene(scene, () => MakeRoot<SceneMaker>("SceneMaker", m => { }));
        }
    }

    static void MakeRoot<T>(string name, Action<T> setUp) where T : MonoBehaviour
    {
        var go = new GameObject(name);
        go.SetActive(false);
        setUp(go.AddComponent<T>());
        go.SetActive(true);
    }

    static void Run(TextReader input, TextWriter output, bool realTime)
    {
        var lines = new Queue<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                lock (lines)
                {
                    lines.Enqueue(line);
                }
            }
            lock (lines)
            {
                lines.Enqueue("quit");
            }
        }) { IsBackground = true };
        reader.Start();
        while (!Engine.quitRequested)
        {
            string next = null;
            lock (lines)
            {
                if (lines.Count > 0)
                {
                    next = lines.Dequeue();
                }
            }
            if (next != null)
            {
                output.Write(Execute(next));
                continue;
            }
            Engine.Tick();
            if (realTime)
            {
                Thread.Sleep((int)(Engine.FrameTime * 1000));
            }
        }
    }

    public static string Execute(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "":
                return "";
            case "click":
                return Send(arg, "OnClick", null);
            case "press":
                return Send(arg, "OnPress", true);
            case "release":
                return Send(arg, "OnPress", false);
            case "wait":
                Engine.RunFor(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                return "";
            case "screen":
                return Screen();
            case "back":
                Input.PressKey(KeyCode.Escape);
                Engine.Tick();
                return "";
            case "quit":
                Application.Quit();
                return "";
            default:
                return "commands: click <object path>, press <object path>, release <object path>, wait <seconds>, screen, back, quit" + Environment.NewLine;
        }
    }

    static string Send(string path, string message, object arg)
    {
        GameObject go = FindPath(path);
        if (go == null)
        {
            return "no active object at " + path + Environment.NewLine;
        }
        go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        Engine.Tick();
        return "";
    }

    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (UIPanel panel in UnityEngine.Object.FindObjectsOfType<UIPanel>().Where(p => p.alpha > 0f))
        {
            sb.AppendLine("[" + PathOf(panel.transform) + "]");
            foreach (UILabel label in panel.GetComponentsInChildren<UILabel>().Where(l => l.GetComponentInParent<UIPanel>() == panel))
            {
                if (!string.IsNullOrEmpty(label.text))
                {
                    sb.AppendLine("  " + PathOf(label.transform) + ": " + label.text.Replace("\n", " "));
                }
            }
            foreach (UIProgressBar bar in panel.GetComponentsInChildren<UIProgressBar>().Where(b => b.GetComponentInParent<UIPanel>() == panel))
            {
                sb.AppendLine("  " + PathOf(bar.transform) + ": " + Mathf.RoundToInt(bar.value * 100f) + "%");
            }
        }
        return sb.ToString();
    }

    static GameObject FindPath(string path)
    {
        if (!path.Contains("["))
        {
            return GameObject.Find(path);
        }
        string[] parts = path.Trim('/').Split('/');
        GameObject root = GameObject.Find("/" + parts[0]);
        Transform cur = root == null ? null : root.transform;
        for (int i = 1; i < parts.Length && cur != null; i++)
        {
            Match m = Regex.Match(parts[i], @"^(.*)\[(\d+)\]$");
            string name = m.Success ? m.Groups[1].Value : parts[i];
            int nth = m.Success ? int.Parse(m.Groups[2].Value) : 1;
            cur = Children(cur).Where(c => c.name == name).Skip(nth - 1).FirstOrDefault();
        }
        return cur != null && cur.gameObject.activeInHierarchy ? cur.gameObject : null;
    }

    static IEnumerable<Transform> Children(Transform t)
    {
        return t.Cast<Transform>().Where(c => c != null);
    }

    static string PathOf(Transform t)
    {
        if (t.parent == null)
        {
            return t.name;
        }
        int nth = Children(t.parent).TakeWhile(c => c != t).Count(c => c.name == t.name) + 1;
        return PathOf(t.parent) + "/" + t.name + (nth > 1 ? "[" + nth + "]" : "");
    }
}
