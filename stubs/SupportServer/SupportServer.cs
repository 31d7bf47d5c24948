// Stand-in for the game's customer-support reward server: answers a posted user id with the hard currency held for it, once, then 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Answers each request to GameReward.aspx with the number on the rewards-file line whose first
/// word equals the form field idx, then deletes that line, so asking a second time gives 0. Unknown
/// ids, other paths and a missing file also answer 0, and a reward that is not a number answers 0
/// but still removes its line.
/// </summary>
public static class SupportServer
{
    public const string Prefix = "http://127.0.0.1:33364/GameData/";

    public static int Main(string[] args)
    {
        string rewardsFile = args.Length > 0 ? args[0] : "rewards.txt";
        Start(rewardsFile);
        Console.WriteLine("support server on " + Prefix + "GameReward.aspx, rewards in " + Path.GetFullPath(rewardsFile));
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public static HttpListener Start(string rewardsFile)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(Prefix);
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Answer(context, rewardsFile);
            }
        });
        return listener;
    }

    static void Answer(HttpListenerContext context, string rewardsFile)
    {
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        Dictionary<string, string> form = body.Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2)
            .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p[1]));
        form.TryGetValue("idx", out string idx);
        int reward = 0;
        if (context.Request.Url.AbsolutePath.EndsWith("/GameReward.aspx") && idx != null)
        {
            reward = TakeReward(rewardsFile, idx);
        }
        Console.WriteLine("reward for " + idx + ": " + reward);
        byte[] answer = System.Text.Encoding.UTF8.GetBytes(reward.ToString());
        context.Response.OutputStream.Write(answer, 0, answer.Length);
        context.Response.Close();
    }

    static int TakeReward(string rewardsFile, string idx)
    {
        if (!File.Exists(rewardsFile))
        {
            return 0;
        }
        List<string> lines = File.ReadAllLines(rewardsFile).ToList();
        int index = lines.FindIndex(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() == idx);
        if (index < 0)
        {
            return 0;
        }
        string[] parts = lines[index].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        lines.RemoveAt(index);
        File.WriteAllLines(rewardsFile, lines);
        return parts.Length > 1 && int.TryParse(parts[1], out int reward) ? reward : 0;
    }
}
