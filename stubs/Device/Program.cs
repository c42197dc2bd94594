// Stand-in for the Android phone the app is installed on, in its user's hands (the host side of stubs/Android): launches
// the app as its launcher icon does, then reads typed commands on stdin and answers on stdout, each answer ending with
// the prompt "> " (the app's logs go to stderr). `help` lists the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using PushSharp.Client;

namespace Device
{
    public static class Program
    {
        private const string Help = "screen | tap <id or \"text\"> | type <id or \"hint\"> <text> | item <list id> <n> | back | " +
            "answer <button text | positive | negative | neutral | n> | location <latitude> <longitude> | push <message> | minimize | resume | launch | wait <text> [seconds] | quit";

        private static readonly TextWriter Answers = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };

        public static void Main()
        {
            Console.SetOut(Console.Error);
            var app = Assembly.Load("Partner").GetTypes();
            var screen = new Screen(app.Single(t => t.Name == "Resource" && t.GetNestedType("Id") != null));
            var launcher = app.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() => ActivityThread.Start(app.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null), launcher));
            for (Answers.Write("> "); Console.In.ReadLine() is string line; Answers.Write("> "))
            {
                var tokens = Regex.Matches(line, "\"[^\"]*\"|\\S+");
                var words = tokens.Select(m => m.Value).ToList();
                string Rest(int from) => from < words.Count ? Unquote(line.Substring(tokens[from].Index).Trim()) : "";
                switch (words.FirstOrDefault())
                {
                    case null:
                        break;
                    case "screen":
                        Answers.Write(screen.Show());
                        break;
                    case "tap":
                        Run(() => screen.Tap(screen.Find(Rest(1), words[1].StartsWith("\""))));
                        break;
                    case "type":
                        Run(() => screen.Type(screen.Find(Unquote(words[1]), words[1].StartsWith("\"")), Rest(2)));
                        break;
                    case "item":
                        Run(() => screen.Item(screen.Find(words[1], false), int.Parse(words[2])));
                        break;
                    case "back":
                        Run(ActivityThread.PressBack);
                        break;
                    case "answer":
                        Run(() => screen.Answer(Rest(1)));
                        break;
                    case "location":
                        Run(() => DeviceLocation.MoveTo(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture)));
                        break;
                    case "push":
                        Run(() => Gcm.Send(Application.Context, new Dictionary<string, string> { ["message"] = Rest(1) }));
                        break;
                    case "minimize":
                        Run(ActivityThread.Minimize);
                        screen.Home = true;
                        break;
                    case "resume":
                        screen.Home = false;
                        Run(ActivityThread.Resume);
                        break;
                    case "launch":
                        // The launcher icon tapped again: the app's process lives on, as Android keeps it after the app closed.
                        Run(() => ActivityThread.RunOnMainSync(() => Application.Context.StartActivity(
                            new Intent(Application.Context, launcher) { Action = Intent.ActionMain }.AddFlags(ActivityFlags.NewTask))));
                        break;
                    case "wait":
                        var timed = words.Count > 2 && int.TryParse(words.Last(), out _);
                        var text = Unquote(timed ? line.Substring(tokens[1].Index, tokens[words.Count - 1].Index - tokens[1].Index).Trim() : Rest(1));
                        var until = DateTime.Now.AddSeconds(timed ? int.Parse(words.Last()) : 20);
                        while (!screen.Render().Contains(text) && DateTime.Now < until)
                        {
                            Thread.Sleep(100);
                        }
                        Answers.Write((screen.Render().Contains(text) ? "" : "! timeout: no \"" + text + "\" on the screen\n") + screen.Show());
                        break;
                    case "quit":
                        Environment.Exit(0);
                        break;
                    default:
                        Answers.WriteLine(Help);
                        break;
                }
            }
            Environment.Exit(0);
        }

        private static string Unquote(string text)
        {
            return text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        /// <summary>Runs the command and waits until the UI thread has done what it set off; a failure or a crash is the answer.</summary>
        private static void Run(Action command)
        {
            try
            {
                command();
                ActivityThread.WaitForIdle();
            }
            catch (Exception e)
            {
                Answers.WriteLine("! " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
