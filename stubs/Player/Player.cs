// The start: plays Unity's part for the game (its scenes, the frame loop, the log) and reads typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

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
        GameObject go = GameObject.Find(path);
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

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
