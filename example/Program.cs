/*
 * The start: the engine host's part and no more. It registers the scene builders and prefabs, loads
 * "InputSelect", feeds the input script (README.md) to the engine stand-in frame by frame and prints a
 * log a user can follow: scenes loaded, each menu page shown with the texts and images it draws, and
 * what a frame draws on a `screen` line. It stops at Application.Quit, the end of the script or the
 * frame limit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int code = Run(args, Console.Out);
			// the program closes: the engine sends OnApplicationQuit, which stops the camera's thread
			Application.Quit();
			EngineHost.Step();
			return code;
		}

		// every scene builder and prefab the code loads by name is registered here
		static void RegisterScenes()
		{
			MenuScenes.Register();
			ArenaScene.Register();
			XtrScenes.Register();
		}

		public static int Run(string[] args, TextWriter log)
		{
			string scriptPath = null;
			int maxFrames = 20000;
			System.Diagnostics.Stopwatch wallClock = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--frames" && i + 1 < args.Length)
				{
					maxFrames = int.Parse(args[++i], CultureInfo.InvariantCulture);
				}
				else if (args[i] == "--data" && i + 1 < args.Length)
				{
					Directory.CreateDirectory(args[++i]);
					EngineHost.PersistentDataPath = Path.GetFullPath(args[i]);
				}
				else if (args[i] == "--pose" && i + 1 < args.Length)
				{
					// the tracking stand-in plays this pose file from the camera's start, 30 lines a second
					Environment.SetEnvironmentVariable("DALTETOR_POSE_FILE", Path.GetFullPath(args[++i]));
					wallClock = System.Diagnostics.Stopwatch.StartNew();
				}
				else
				{
					scriptPath = args[i];
				}
			}
			if (scriptPath == null)
			{
				log.WriteLine("usage: Example.exe SCRIPT [--frames N] [--data DIR] [--pose FILE]");
				return 2;
			}
			List<string[]> script = ReadScript(File.ReadAllLines(scriptPath));

			int frame = 0;
			answering = false;
			answerKey = KeyCode.None;
			MonoBehaviour menu = null;
			Menu.MenuPageId page = Menu.MenuPageId.NONE;
			bool loaded = false;
			Action<string> onScene = name =>
			{
				log.WriteLine("[{0}] scene \"{1}\" loaded", frame, name);
				loaded = true;
			};
			Action<string> onLog = text => log.WriteLine("[{0}] log: {1}", frame, text);
			EngineHost.SceneLoaded += onScene;
			EngineHost.Log += onLog;
			try
			{
				RegisterScenes();
				EngineHost.LoadScene("InputSelect");

				int line = 0;
				int wait = 0;
				while (true)
				{
					// run the script's lines up to the next wait
					while (wait == 0 && line < script.Count)
					{
						wait = Execute(script[line++], frame, log);
					}
					if (EngineHost.QuitRequested)
					{
						log.WriteLine("[{0}] Application.Quit: the program ends", frame);
						break;
					}
					if (wait == 0)
					{
						log.WriteLine("[{0}] end of the input script", frame);
						break;
					}
					if (frame >= maxFrames)
					{
						log.WriteLine("[{0}] frame limit reached", frame);
						break;
					}
					frame++;
					loaded = false;
					// with a camera the frames keep the wall clock's pace, as the camera's frames do
					int ahead = wallClock == null ? 0 : (int)(frame * 20L - wallClock.ElapsedMilliseconds); // a frame is 1/50 s
					if (ahead > 0)
					{
						System.Threading.Thread.Sleep(ahead);
					}
					Answer();
					EngineHost.Step();
					wait--;
					MatchLog.Frame(log);
					if (loaded)
					{
						// this frame drew the scene before; the new one starts drawing next frame
						menu = null;
						continue;
					}

					// a menu page shown: print what this frame drew
					MonoBehaviour m = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ManagerMenu));
					if (m == null)
					{
						m = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ManagerMenu_xtr));
					}
					if (m != null)
					{
						Menu.MenuPageId p = m is ManagerMenu ? ((ManagerMenu)m).menuPageCurr : ((ManagerMenu_xtr)m).menuPageCurr;
						if (m != menu || p != page)
						{
							log.WriteLine("[{0}] page {1}", frame, p);
							PrintDraws(log);
						}
						page = p;
					}
					menu = m;
				}
			}
			finally
			{
				EngineHost.SceneLoaded -= onScene;
				EngineHost.Log -= onLog;
			}
			return 0;
		}

		// one command a line, words split on blanks; `click X Y` stands for move, press, one frame, release
		static List<string[]> ReadScript(string[] lines)
		{
			List<string[]> script = new List<string[]>();
			foreach (string l in lines)
			{
				string s = l;
				int hash = s.IndexOf('#');
				if (hash >= 0)
				{
					s = s.Substring(0, hash);
				}
				string[] w = s.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0)
				{
					continue;
				}
				if (w[0] == "click" && w.Length == 3)
				{
					script.Add(new string[] { "move", w[1], w[2] });
					script.Add(new string[] { "press" });
					script.Add(new string[] { "wait", "1" });
					script.Add(new string[] { "release" });
					continue;
				}
				script.Add(w);
			}
			return script;
		}

		// runs one script command; returns the frames to wait before the next one
		static int Execute(string[] w, int frame, TextWriter log)
		{
			switch (w[0])
			{
			case "move":
				// GUI pixels (origin top-left) to Input.mousePosition (origin bottom-left)
				EngineHost.SetMousePosition(Number(w[1]), Screen.height - Number(w[2]));
				return 0;
			case "press":
			case "release":
				if (w.Length >= 3)
				{
					EngineHost.SetMousePosition(Number(w[1]), Screen.height - Number(w[2]));
				}
				EngineHost.SetMouseButton(0, w[0] == "press");
				return 0;
			case "keydown":
			case "keyup":
				EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), w[0] == "keydown");
				return 0;
			case "wait":
				if (w[1].EndsWith("s"))
				{
					return Math.Max(1, (int)Math.Round(Number(w[1].TrimEnd('s')) / Time.fixedDeltaTime));
				}
				return Math.Max(1, int.Parse(w[1], CultureInfo.InvariantCulture));
			case "answer":
				answering = w.Length < 2 || w[1] != "off";
				return 0;
			case "screen":
				log.WriteLine("[{0}] screen", frame);
				PrintDraws(log);
				return 0;
			default:
				log.WriteLine("[{0}] unknown script command: {1}", frame, string.Join(" ", w));
				return 0;
			}
		}

		// `answer on`: the player answers what the match shows, holding the key (MouseGameInput's) of the first
		// gesture icon the last frame drew (ArenaScene names each icon after its gesture), and no key while none is
		// drawn; `answer off` lets go
		static readonly Dictionary<string, KeyCode> gestureKeys = new Dictionary<string, KeyCode>
		{
			{ "UNDERARM", KeyCode.A }, { "OVERHAND", KeyCode.S }, { "BLOCK", KeyCode.S },
			{ "ATTACK", KeyCode.D }, { "SERVE", KeyCode.D }, { "ATTACK_SUPER", KeyCode.Z },
		};
		static bool answering;
		static KeyCode answerKey;

		static void Answer()
		{
			KeyCode key = KeyCode.None;
			List<GuiDraw> draws = EngineHost.LastFrameDraws;
			for (int i = 0; answering && i < draws.Count; i++)
			{
				if (draws[i].Kind == "Texture" && gestureKeys.TryGetValue(draws[i].Text, out key))
				{
					break;
				}
			}
			if (key != answerKey)
			{
				if (answerKey != KeyCode.None)
				{
					EngineHost.SetKey(answerKey, false);
				}
				if (key != KeyCode.None)
				{
					EngineHost.SetKey(key, true);
				}
				answerKey = key;
			}
		}

		static float Number(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		// what the last frame drew on screen, without full-screen images (backgrounds, fades), empty
		// labels and the shadow copy the menus draw under each label; a label on an image shares its line
		static void PrintDraws(TextWriter log)
		{
			List<GuiDraw> all = EngineHost.LastFrameDraws;
			List<GuiDraw> draws = new List<GuiDraw>();
			for (int i = 0; i < all.Count; i++)
			{
				GuiDraw d = all[i];
				Rect r = d.Rect;
				if (!(d.Kind == "Label" && (string.IsNullOrEmpty(d.Text) || i + 1 < all.Count && all[i + 1].Kind == "Label" && all[i + 1].Text == d.Text)
					|| d.Kind == "Texture" && r.width >= Screen.width && r.height >= Screen.height
					|| r.xMax <= 0 || r.yMax <= 0 || r.x >= Screen.width || r.y >= Screen.height))
				{
					draws.Add(d);
				}
			}
			for (int i = 0; i < draws.Count; i++)
			{
				Rect r = draws[i].Rect;
				string text = draws[i].Kind + " \"" + draws[i].Text + "\"";
				while (i + 1 < draws.Count && draws[i + 1].Kind == "Label" && draws[i + 1].Rect.Equals(r))
				{
					text += " + \"" + draws[++i].Text + "\"";
				}
				log.WriteLine("    {0,-44} at x {1,4} y {2,4} size {3}x{4} (centre {5},{6})", text.Replace("\n", "\\n"),
					Mathf.RoundToInt(r.x), Mathf.RoundToInt(r.y), Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height),
					Mathf.RoundToInt(r.center.x), Mathf.RoundToInt(r.center.y));
			}
		}
	}
}
