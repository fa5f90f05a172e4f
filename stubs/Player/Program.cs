// The Player's console: starts MelveNex in the stand-in Unity player and plays the user's mouse and keyboard
// from typed lines. Arguments: --data <folder> (Application.persistentDataPath), --host <url> (the stand-in
// REST gateway), --servers <state file> (the KEY=value file stubs/servers.sh writes: the gateway, Cosmos endpoint
// and key), --assets <folder> (default: the repository's Assets/), --frames <n> (frames run at the start),
// --platform <name> (the platform the player is built for, a name of MelveNex's Platform, e.g. XR; default Desktop).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using MelveNex.API.Content.Allocation;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Multiplayer.ServerAllocation;
using MelveNex.Modules.WelveNixClient.Cosmos;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UIElements;
using UnityEngine.UIElements.StandIn;
using MelveNex.Core.Data.GUI;

namespace MelveNex.Player
{
    public static class Program
    {
        private const string Help = "commands: click <element name> | type <element-name> <text> | show <element-name> | open <link> | pick <path> | drag <list row> <place> | drag <control> view | stroke <x,y> <x,y> ... | frames <n> | quit";

        public static int Main(string[] args)
        {
            var options = ParseArguments(args);
            string assets = options.TryGetValue("assets", out var a) ? a : FindAssets();
            Application.PersistentDataPathOverride = options.TryGetValue("data", out var data)
                ? Path.GetFullPath(data)
                : Path.Combine(Path.GetTempPath(), "melvenex-data");
            Directory.CreateDirectory(Application.persistentDataPath);

            Start(assets, options.TryGetValue("servers", out var servers) ? servers : null,
                options.TryGetValue("host", out var host) ? host : null,
                options.TryGetValue("platform", out var platform) ? Enum.Parse<Platform>(platform, true) : Platform.Desktop);
            RunFrames(options.TryGetValue("frames", out var f) ? int.Parse(f) : 3);
            Console.WriteLine("MelveNex is running. " + Help);

            // Lines are read on their own thread; the main thread runs frames while it waits, as the player does.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!lines.IsCompleted)
            {
                if (!lines.TryTake(out string line, 16))
                {
                    RunFrames(1);
                    continue;
                }
                // An exception thrown by what the line does (an event handler) is logged and the next line is read, as Unity goes on with the next frame.
                try
                {
                    if (!Execute(line.Trim())) break;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            Quit(); // the end of the input closes the player as quit does
            return 0;
        }

        /// <summary>
        /// Installs the player loop and the asset folder, points the program at the servers (before the start's
        /// Awake, which sets the clients up with them), and builds the scene: the program starts.
        /// </summary>
        public static GameObject Start(string assets, string serversStateFile = null, string host = null, Platform platform = Platform.Desktop)
        {
            PlayerLoop.Install();
            AssetFolder.Install(assets);
            if (serversStateFile != null) UseServers(serversStateFile);
            if (host != null) NetworkData.Host = host;
            return PlayerScene.Build(assets, platform);
        }

        /// <summary>One player frame: scripts, coroutines, awaits, then the UI's scheduled actions.</summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoop.RunFrame();
                UIToolkitLoop.Tick(Time.deltaTime * 1000f);
            }
        }

        private static bool _quit;

        /// <summary>
        /// The player quits, as the user closing the window: Application.quitting and OnApplicationQuit on the active scripts,
        /// then frames while the calls these started run (five seconds at most), the time the player's shutdown gives the
        /// program's last calls to reach its servers.
        /// </summary>
        public static void Quit()
        {
            if (_quit) return;
            _quit = true;
            Func<bool> running = PlayerLoop.Quit();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (running() && clock.Elapsed.TotalSeconds < 5)
            {
                RunFrames(1);
                Thread.Sleep(16);
            }
        }

        /// <summary>Runs one typed line; false on quit.</summary>
        public static bool Execute(string line)
        {
            if (line.Length == 0) return true;
            string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0];
            if (command == "quit")
            {
                Quit();
                return false;
            }
            if (command == "frames")
            {
                RunFrames(parts.Length > 1 && int.TryParse(parts[1], out int n) ? n : 1);
                return true;
            }
            if (command == "open" && parts.Length > 1)
            {
                // A link opened elsewhere (a browser, a message) reaches the running app, as the OS hands it to Unity.
                Application.ActivateDeepLink(parts[1]);
                RunFrames(1);
                return true;
            }
            if (command == "pick" && parts.Length > 1)
            {
                // The file the user picks in the next file dialog: the picker of the program's operating system answers with it.
                string path = Path.GetFullPath(line.Substring(command.Length).Trim());
                if (AppConfig.AppOperatingSystem == AppOperatingSystem.Android || AppConfig.AppOperatingSystem == AppOperatingSystem.iOS) NativeFilePicker.EnqueueSelection(path);
                else Crosstales.FB.FileBrowser.EnqueueSelection(path);
                return true;
            }
            if (command == "drag" && parts.Length > 2 && line.EndsWith(" view"))
            {
                // A control pressed and dragged off the UI into the 3D view, then released there.
                var control = Screen.Find(line.Substring(command.Length, line.Length - command.Length - " view".Length).Trim());
                if (control == null) Console.WriteLine("drag takes a control and view");
                else DragIntoView(control);
                return true;
            }
            if (command == "drag" && parts.Length > 2)
            {
                // The list row holding the element (a name or a shown text) pressed, dragged to the given place of its list (1 = first) and released there.
                int cut = line.LastIndexOf(' ');
                var row = Screen.Find(line.Substring(command.Length, cut - command.Length).Trim());
                var list = row?.GetFirstAncestorOfType<UnityEngine.UIElements.ListView>();
                var place = int.TryParse(line.Substring(cut + 1), out int n) ? list?.GetRootElementForIndex(n - 1) : null;
                if (place == null) Console.WriteLine("drag takes a row of a list and its new place in the list");
                else UIInput.Drag(row, place);
                RunFrames(1);
                return true;
            }
            if (command == "stroke" && parts.Length > 1)
            {
                // The pointer pressed in the 3D view at the first screen point (pixels from the bottom left, as Unity's mouse
                // position), moved through the others and released at the last.
                var points = line.Substring(command.Length).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(point => point.Split(','))
                    .Select(xy => xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                                  && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y) ? new Vector2(x, y) : (Vector2?)null).ToList();
                if (points.Contains(null)) Console.WriteLine("stroke takes screen points x,y");
                else Stroke(points.Select(point => point.Value).ToList());
                return true;
            }
            if (parts.Length < 2 || (command != "click" && command != "type" && command != "show"))
            {
                Console.WriteLine(Help);
                return true;
            }

            // click and show take the rest of the line as the name (menu rows are named by paths with spaces).
            if (command != "type") parts = new[] { command, line.Substring(command.Length).Trim() };
            var element = Screen.Find(parts[1]);
            if (element == null)
            {
                Console.WriteLine($"no element named {parts[1]}");
                return true;
            }
            switch (command)
            {
                case "click":
                    UIInput.Click(element);
                    break;
                case "type":
                    if (!UIInput.Type(element, parts.Length > 2 ? parts[2] : "")) Console.WriteLine($"{parts[1]} takes no typing");
                    break;
                case "show":
                    Console.Write(Screen.Show(element));
                    return true;
            }
            RunFrames(1);
            return true;
        }

        /// <summary>
        /// The pointer enters the control and presses what the hover brought up for dragging (the topmost element that the
        /// hover moved and that lies on top at its new place, else the control), moves into the 3D view
        /// (the first point from the screen's centre, row by row, where no UI document picks an element but the Center's
        /// Screen, which the view shows through) and releases there; the mouse's button is held meanwhile.
        /// </summary>
        private static void DragIntoView(VisualElement control)
        {
            var document = UIToolkitQueries.UIDocuments.Values.First(d => d.rootVisualElement.panel == control.panel);
            float scale = document.panelSettings.scale * UnityEngine.Screen.dpi / document.panelSettings.referenceDpi;
            Vector2 ToScreen(Vector2 point) => new Vector2(point.x * scale, UnityEngine.Screen.height - point.y * scale);
            var elements = control.panel.visualTree.Query<VisualElement>().ToList();
            var before = elements.Select(element => element.worldBound).ToList();
            InputFeed.MoveMouse(ToScreen(control.worldBound.center));
            UIInput.Enter(control);
            RunFrames(2);
            var handle = elements.Where((element, i) => element.worldBound != before[i] && element.visible && element.pickingMode == PickingMode.Position
                                                        && element.panel?.Pick(element.worldBound.center) is { } picked && element.Contains(picked)).LastOrDefault() ?? control;
            UIInput.Press(handle);
            InputFeed.PressKey(KeyCode.Mouse0);
            RunFrames(1);
            Vector2 size = control.panel.visualTree.worldBound.size;
            Vector2 view = Enumerable.Range(0, (int)size.y / 40).SelectMany(row => Enumerable.Range(0, (int)size.x / 40).Select(column =>
                    size / 2 + new Vector2(column, row) * 20))
                .FirstOrDefault(point => Screen.Roots.All(root => root.panel.Pick(point) is var picked && (picked == null || picked.name == "Screen")));
            UIInput.Move(handle, view);
            InputFeed.MoveMouse(ToScreen(view));
            RunFrames(5);
            UIInput.Release(handle, view);
            InputFeed.ReleaseKey(KeyCode.Mouse0);
            RunFrames(1);
        }

        /// <summary>
        /// The mouse moved to the first point, resting there while the program sees it leave the UI, and pressed; moved
        /// through the others and released at the last, frames running at each.
        /// </summary>
        private static void Stroke(List<Vector2> points)
        {
            InputFeed.MoveMouse(points[0]);
            RunFrames(5);
            InputFeed.PressKey(KeyCode.Mouse0);
            RunFrames(2);
            foreach (Vector2 point in points.Skip(1))
            {
                InputFeed.MoveMouse(point);
                RunFrames(2);
            }
            InputFeed.ReleaseKey(KeyCode.Mouse0);
            RunFrames(1);
        }

        /// <summary>Points the program at the stand-in servers named in the state file of stubs/servers.sh.</summary>
        public static void UseServers(string stateFile)
        {
            var values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(stateFile))
            {
                int equals = line.IndexOf('=');
                if (equals > 0) values[line.Substring(0, equals)] = line.Substring(equals + 1);
            }
            NetworkData.Host = values["GATEWAY_URL"];
            CosmosInterface.Endpoint = values["COSMOS_ENDPOINT"];
            CosmosInterface.Key = values["COSMOS_KEY"];
            GeoModelingAPI.ComputeUrl = values["GEOMODEL_COMPUTE_URL"];
            ServerAllocator.ServicesUrl = values["UNITY_SERVICES_URL"];
            ServerAllocator.MultiplayUrl = values["MULTIPLAY_URL"];
        }

        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!args[i].StartsWith("--")) throw new ArgumentException($"unknown argument {args[i]}");
                options[args[i].Substring(2)] = args[i + 1];
            }
            return options;
        }

        /// <summary>The Assets folder of the repository: from the working folder or the program's folder upwards.</summary>
        private static string FindAssets()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    if (File.Exists(Path.Combine(d.FullName, "MelveNex.csproj"))) return Path.Combine(d.FullName, "Assets");
                }
            }
            throw new DirectoryNotFoundException("Assets/ not found; pass --assets <folder>");
        }
    }
}
