// Stand-in for the phone: starts the app's MainLauncher activity on the stand-in device (stubs/Mono.Android/Device.cs),
// prints the screen, then takes one command a line from standard input and prints the screen again:
//   type <id> <text> | tap <id or shown text> | back | dialog <button text> | result [<key>=<value>] | notify <Activity> <key>=<value> | quit
using System;
using System.Linq;
using Android.App;

static class Program
{
    static void Main()
    {
        Type launcher = typeof(AndroidPD.MainActivity).Assembly.GetTypes()
            .First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
        Do(() => { Device.Start(launcher); return null; });

        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] pair = rest.Split('=', 2);
            Console.WriteLine("> " + line.Trim());
            Do(() =>
            {
                switch (words[0])
                {
                    case "type":
                        string[] field = rest.Split(' ', 2);
                        return Device.Type(field[0], field.Length > 1 ? field[1] : "");
                    case "tap":
                        return Device.Tap(rest);
                    case "back":
                        Device.Back();
                        return null;
                    case "dialog":
                        return Device.PressDialog(rest);
                    case "result":
                        Device.Result(rest == "" ? null : pair[0], pair.Length > 1 ? pair[1] : "");
                        return null;
                    case "notify":
                        string[] notify = rest.Split(' ', 2);
                        string[] extra = (notify.Length > 1 ? notify[1] : "").Split('=', 2);
                        Device.Notify(notify[0], extra[0], extra.Length > 1 ? extra[1] : "");
                        return null;
                    default:
                        return "commands: type <id> <text>, tap <id or text>, back, dialog <button>, result [<key>=<value>], notify <Activity> <key>=<value>, quit";
                }
            });
        }
    }

    // Runs a command, then prints what it said, the screen, and what happened since the last command.
    static void Do(Func<string> command)
    {
        // A throwing command prints a crash line and the loop goes on, whereas on Android an
        // uncaught exception on the main thread ends the app.
        try
        {
            string said = command();
            if (said != null)
            {
                Console.WriteLine(said);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("crash: " + (e.InnerException ?? e).Message);
        }
        Console.Write(Device.Screen());
        Device.Toasts.Clear();
        Device.Log.Clear();
    }
}
