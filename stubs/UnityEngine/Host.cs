// Stand-in for Unity's player: starts the first scene, runs frames and turns the player's input lines (click, tap, wait, show ...) into what Unity would do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static bool QuitRequested => Application.quit;

        // Everything anew: no objects (kept ones too), no contacts, input or cached assets, frame 0, Random seeded.
        public static void Start(string firstScene)
        {
            Engine.Reset();
            string seed = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
            // With UNITY_RANDOM_SEED set to an integer, every run draws the same random values;
            // otherwise the seed changes from run to run, as it does in Unity's player.
            Random.InitState(int.TryParse(seed, out int s) ? s : Environment.TickCount);
            SceneManager.LoadScene(firstScene);
            Focus(true);
        }

        public static void Frame() => Engine.Frame();

        // The application gains or loses the focus: OnApplicationFocus on every running behaviour.
        public static void Focus(bool focus) => Engine.SendAll("OnApplicationFocus", focus);

        // What the line prints, each line ending with a newline; "" when it prints nothing.
        public static string Run(string line)
        {
            string shown = Execute(line.Trim());
            return shown.Length == 0 || shown.EndsWith("\n") ? shown : shown + "\n";
        }

        static string Execute(string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return "";
            }
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "wait":
                        // Time passes here only in frames, 30 to each second of the wait, so "wait
                        // 0.5" runs 15 frames and "wait 0.01" rounds to none; Unity's player runs
                        // its frames on its own clock.
                        int n = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 30f);
                        for (int i = 0; i < n; i++)
                        {
                            Frame();
                        }
                        return "";
                    case "click":
                        return Click(arg);
                    case "set":
                        return Set(arg);
                    case "tap":
                        Pointer(arg, true, false);
                        return Pointer(arg, false, true);
                    case "press":
                        return Pointer(arg, true, false);
                    case "release":
                        return Pointer(arg, false, true);
                    case "back":
                        Input.keys.Add(KeyCode.Escape);
                        Frame();
                        return "";
                    case "show":
                        return Show(arg);
                    case "scene":
                        SceneManager.LoadScene(arg);
                        return "";
                }
            }
            catch (FormatException)
            {
                return "error: cannot read '" + line + "'";
            }
            return "error: unknown command '" + cmd + "' (wait, click, tap, press, release, set, back, show, scene)";
        }

        static string Pointer(string arg, bool down, bool up)
        {
            string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (xy.Length != 2)
            {
                throw new FormatException();
            }
            Input.mouse = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f);
            Input.down = down;
            Input.up = up;
            Input.held = down;
            Frame();
            return "";
        }

        // Runs the player's action inside a frame, as Unity's event system does, so that scene loads wait for the frame's end.
        static string Act(Action act)
        {
            Engine.inFrame = true;
            try
            {
                act();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                Engine.inFrame = false;
            }
            Frame();
            return "";
        }

        static string Why(string cmd, string path, GameObject g, Selectable s)
        {
            if (g is null)
            {
                return "error: " + cmd + " " + path + ": no such object";
            }
            if (!g.activeInHierarchy)
            {
                return "error: " + cmd + " " + path + ": not active";
            }
            if (s is null)
            {
                return "error: " + cmd + " " + path + ": nothing there to " + cmd;
            }
            return s.enabled && s.IsInteractable() ? null : "error: " + cmd + " " + path + ": not interactable";
        }

        static string Click(string path)
        {
            GameObject g = FindPath(path);
            Button b = g?.GetComponent<Button>();
            // The button is found by its path and its onClick is invoked directly, even if
            // something covers it on screen; Unity's event system finds what was clicked by
            // raycasting from the pointer position.
            return Why("click", path, g, b) ?? Act(() => b.onClick.Invoke());
        }

        static string Set(string arg)
        {
            int sp = arg.LastIndexOf(' ');
            if (sp < 0)
            {
                throw new FormatException();
            }
            string path = arg.Substring(0, sp).Trim(), value = arg.Substring(sp + 1);
            GameObject g = FindPath(path);
            Selectable s = g?.GetComponent<Slider>() ?? g?.GetComponent<Toggle>() ?? (Selectable)g?.GetComponent<Dropdown>();
            string why = Why("set", path, g, s);
            if (why != null)
            {
                return why;
            }
            switch (s)
            {
                case Slider slider:
                    float f = float.Parse(value, CultureInfo.InvariantCulture);
                    return Act(() => slider.value = f);
                case Toggle toggle:
                    // A value other than on, off, 1, 0, true or false makes bool.Parse throw
                    // before Act runs, so Execute answers "cannot read".
                    bool on = value == "on" || value == "1" || (value != "off" && value != "0" && bool.Parse(value));
                    return Act(() => toggle.isOn = on);
                default:
                    int i = int.Parse(value, CultureInfo.InvariantCulture);
                    return Act(() => ((Dropdown)s).value = i);
            }
        }

        // A path of names from a root; else the first active object whose path ends with it.
        static GameObject FindPath(string path)
        {
            string[] segs = path.Trim().Trim('/').Split('/');
            var found = new List<GameObject>();
            foreach (GameObject r in Engine.Roots())
            {
                Match(r, segs, 0, found);
            }
            GameObject first = found.Find(g => g.activeInHierarchy) ?? (found.Count > 0 ? found[0] : null);
            if (first is not null)
            {
                return first;
            }
            foreach (GameObject g in Engine.objects)
            {
                if (g.Live && g.activeInHierarchy && (g.m_Name == path || PathOf(g).EndsWith("/" + path)))
                {
                    return g;
                }
            }
            return null;
        }

        static void Match(GameObject g, string[] segs, int i, List<GameObject> found)
        {
            if (g.m_Name != segs[i])
            {
                return;
            }
            if (i == segs.Length - 1)
            {
                found.Add(g);
                return;
            }
            foreach (Transform k in g.tr.kids)
            {
                Match(k.go, segs, i + 1, found);
            }
        }

        static string PathOf(GameObject g) => g.tr.par is null ? g.m_Name : PathOf(g.tr.par.go) + "/" + g.m_Name;

        static string Show(string path)
        {
            var sb = new StringBuilder();
            if (path.Length == 0)
            {
                foreach (GameObject r in Engine.Roots())
                {
                    if (r.activeInHierarchy)
                    {
                        Print(r, 0, sb, false);
                    }
                }
                return sb.Length == 0 ? "(nothing to show)" : sb.ToString().TrimEnd('\n');
            }
            GameObject g = FindPath(path);
            if (g is null || !g.activeInHierarchy)
            {
                return "error: show " + path + (g is null ? ": no such object" : ": not active");
            }
            Print(g, 0, sb, true);
            return sb.ToString().TrimEnd('\n');
        }

        // One line an active object: its name and what a player sees on it; objects showing nothing, with nothing below, are left out.
        static void Print(GameObject g, int depth, StringBuilder sb, bool always)
        {
            var below = new StringBuilder();
            foreach (Transform k in g.tr.kids)
            {
                if (k.go.active)
                {
                    Print(k.go, depth + 1, below, false);
                }
            }
            string seen = Seen(g);
            if (always || seen.Length > 0 || below.Length > 0)
            {
                sb.Append(' ', depth * 2).Append(g.m_Name).Append(seen).Append('\n').Append(below);
            }
        }

        static string Seen(GameObject g)
        {
            var sb = new StringBuilder();
            foreach (Component c in g.comps)
            {
                if (c is Behaviour b && !b.enabled)
                {
                    continue;
                }
                switch (c)
                {
                    case Text t:
                        sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
                        break;
                    case Button button:
                        sb.Append(button.IsInteractable() ? " [button]" : " [button, disabled]");
                        break;
                    case Slider s:
                        sb.Append(" [slider ").Append(s.value.ToString("0.###", CultureInfo.InvariantCulture)).Append(']');
                        break;
                    case Toggle t:
                        sb.Append(t.isOn ? " [toggle on]" : " [toggle off]");
                        break;
                    case Dropdown d:
                        sb.Append(" [dropdown ").Append(d.value).Append(']');
                        break;
                    case Image i when i.sprite:
                        sb.Append(" [image ").Append(i.sprite.name).Append(']');
                        break;
                    case SpriteRenderer r when r.enabled && r.sprite:
                        sb.Append(" [sprite ").Append(r.sprite.name).Append(" at ").Append(Mathf.RoundToInt(r.transform.position.x)).Append(' ').Append(Mathf.RoundToInt(r.transform.position.y)).Append(']');
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
