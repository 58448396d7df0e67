// The host plays Unity's part: boots the game on the engine stand-in and drives it from commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Instance members of any visibility, so reflection can reach private fields such as
	/// boardCells and isPaused, and private click handlers.
	/// </summary>
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// What PrintChanges saw last time: the open views, each label's text, the music line and the
	/// orientation. Each call compares against these and then replaces them.
	/// </summary>
	static UIView[] views = new UIView[0];
	static Dictionary<UILabel, string> labels = new Dictionary<UILabel, string>();
	static string music, orientation;

	/// <summary>
	/// Arguments are "--data dir" (default "save"), "--seed n" (default 1) and a script path; any
	/// other argument counts as the script path, and a later one replaces an earlier one.
	/// </summary>
	public static int Main(string[] args)
	{
		string data = "save", script = null;
		int seed = 1;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data")
			{
				data = args[++i];
			}
			else if (args[i] == "--seed")
			{
				seed = int.Parse(args[++i]);
			}
			else
			{
				script = args[i];
			}
		}
		// A fixed 640x960 portrait screen is set before the game boots, so layout and cell
		// positions are the same on every run.
		Screen.width = 640;
		Screen.height = 960;
		Application.persistentDataPath = Path.GetFullPath(data);
		Directory.CreateDirectory(Application.persistentDataPath);
		UnityEngine.Random.InitState(seed);
		Console.WriteLine("data " + Application.persistentDataPath + ", seed " + seed);
		// Boots the game, switches to MapView and runs one frame so the switch takes effect. The
		// first PrintChanges then lists everything as new, which gives a baseline for later diffs.
		Director.CreateAndLoadSynchronous();
		Director.Views.FadeAndSwitchView<MapView>();
		Step();
		PrintChanges();
		TextReader input = script != null ? new StreamReader(script) : Console.In;
		for (string line; (line = input.ReadLine()) != null;)
		{
			// Text after '#' is dropped and words are split on spaces. A blank or comment-only
			// line is skipped without being echoed.
			string[] w = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
			{
				continue;
			}
			Console.WriteLine("> " + string.Join(" ", w));
			if (w[0] == "quit")
			{
				break;
			}
			// A failing command prints its exception type, message and first stack line, and the
			// loop goes on. PrintChanges still runs, so the output shows what the command changed
			// before it failed.
			try
			{
				Execute(w);
			}
			catch (Exception e)
			{
				Console.WriteLine("error " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
			}
			PrintChanges();
		}
		return 0;
	}

	static void Execute(string[] w)
	{
		switch (w[0])
		{
			case "wait":
				// Seconds become 60 frames each, rounded: "wait 0.5" gives 30 steps, "wait 0.01"
				// gives 1 and "wait" gives 60. A negative value runs no steps.
				for (int i = (int)Math.Round((w.Length > 1 ? float.Parse(w[1], CultureInfo.InvariantCulture) : 1f) * 60); i > 0; i--)
				{
					Step();
				}
				break;
			case "click":
				Click(w[1], w.Length > 2 ? w[2] : null);
				Step();
				break;
			case "drag":
				// Drag runs its own frames, so no Step follows it here.
				Drag(w.Skip(1).Select(int.Parse).ToArray());
				break;
			case "tap":
				Input.mousePosition = CellScreenPosition(int.Parse(w[1]));
				Input.PressMouseButton(0);
				Step();
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				Step();
				break;
			case "resume":
				ActivityManager.RaiseResume();
				Step();
				break;
			case "focus":
				ActivityManager.RaiseWindowFocusChanged(true);
				Step();
				break;
			case "screen":
				Screen.width = int.Parse(w[1]);
				Screen.height = int.Parse(w[2]);
				Step();
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown command " + w[0]);
				break;
		}
	}

	/// <summary>
	/// One frame of a fixed 1/60 s, matching the 60 steps per second that "wait" assumes.
	/// </summary>
	static void Step()
	{
		Engine.Step(1f / 60f);
	}

	static UIView[] OpenViews()
	{
		return UnityEngine.Object.FindObjectsOfType<UIView>();
	}

	/// <summary>Calls the handler on the topmost open view (highest layer) that has it.</summary>
	static void Click(string handler, string name)
	{
		// OrderByDescending is a stable sort, so after Reverse, views on the same layer are tried
		// in reverse of the order FindObjectsOfType returned them.
		foreach (UIView view in OpenViews().Reverse().OrderByDescending(v => v.gameObject.layer))
		{
			MethodInfo m = null;
			// The search climbs base types with DeclaredOnly so it also finds private handlers
			// declared on a base class; the most derived declaration wins.
			for (Type t = view.GetType(); m == null && t != null; t = t.BaseType)
			{
				m = t.GetMethod(handler, Members | BindingFlags.DeclaredOnly);
			}
			if (m != null)
			{
				// With no name the view itself is the sender. Otherwise the sender is the first
				// transform with that name under the view, the view's own transform included. If
				// the name is missing, the method throws and does not try the next view.
				GameObject sender = name == null ? view.gameObject : view.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;
				if (sender == null)
				{
					throw new ArgumentException("no " + name + " in " + view.GetType().Name);
				}
				// DoNotWrapExceptions lets a handler's own exception reach the catch in Main
				// directly, instead of wrapped in a TargetInvocationException.
				m.Invoke(view, BindingFlags.DoNotWrapExceptions, null, new object[] { new UIEvent { sender = sender } }, null);
				return;
			}
		}
		throw new ArgumentException("no open view has " + handler);
	}

	static GameBoard Board()
	{
		return UnityEngine.Object.FindObjectsOfType<GameBoard>().FirstOrDefault() ?? throw new InvalidOperationException("no board");
	}

	/// <summary>The board's cells in index order (index = x * 9 + y, x the column).</summary>
	static List<Hex> Cells(GameBoard board)
	{
		return (List<Hex>)typeof(GameBoard).GetField("boardCells", Members).GetValue(board);
	}

	static Vector2 CellScreenPosition(int cell)
	{
		return Director.Views.GetCamera().WorldToScreenPoint(Cells(Board())[cell].transform.position);
	}

	/// <summary>
	/// Presses on the first cell, then sends one OnDrag per further cell with the screen delta from
	/// the previous cell, then releases, running a frame after each. For example, "drag 0 1" runs 3
	/// frames.
	/// </summary>
	static void Drag(int[] cells)
	{
		GameBoard board = Board();
		UICamera.currentTouch.pos = CellScreenPosition(cells[0]);
		board.SendMessage("OnPress", true);
		Step();
		foreach (int cell in cells.Skip(1))
		{
			Vector2 from = UICamera.currentTouch.pos;
			UICamera.currentTouch.pos = CellScreenPosition(cell);
			board.SendMessage("OnDrag", UICamera.currentTouch.pos - from);
			Step();
		}
		board.SendMessage("OnPress", false);
		Step();
	}

	static void Show()
	{
		foreach (UIView view in OpenViews())
		{
			Console.WriteLine("view " + view.GetType().Name);
			foreach (UILabel label in view.GetComponentsInChildren<UILabel>())
			{
				Console.WriteLine("  " + PathOf(label.transform) + ": " + label.text);
			}
		}
		GameBoard board = UnityEngine.Object.FindObjectsOfType<GameBoard>().FirstOrDefault();
		if (board != null)
		{
			GameSession session = Director.Session;
			Level level = session.Level;
			// For a honey goal the board shows the current slime count instead of the fixed goal
			// amount.
			Console.WriteLine("board " + (session.IsTimerLevel ? "time " + (int)session.SecondsLeft : "moves " + session.MovesLeft)
				+ ", points " + session.Points + ", goal " + level.goalType + " " + (level.goalType == GoalType.RemoveHoney ? level.GetNumberOfSlime() : level.goalAmount)
				+ (session.HasReachedGoal ? " reached" : ""));
			Console.WriteLine("     " + string.Concat(Enumerable.Range(0, Level.NUM_CELLS_X).Select(x => ("x" + x).PadRight(7))) + "(cell = x*9+y, y0 at the bottom; # trapped, ~N honey)");
			List<Hex> cells = Cells(board);
			// Rows are printed from y8 down to y0 so that y0 comes out at the bottom.
			for (int y = 8; y >= 0; y--)
			{
				var row = new StringBuilder(("y" + y).PadRight(5));
				for (int x = 0; x < Level.NUM_CELLS_X; x++)
				{
					row.Append(Token(cells[x * Level.NUM_CELLS_Y + y]).PadRight(7));
				}
				Console.WriteLine(row.ToString().TrimEnd());
			}
		}
		Console.WriteLine("music " + Music());
	}

	/// <summary>A larva is its colour's initial, another piece the first two letters of its kind (+ colour); +Sp, +Sl, +Go a creature on the cell.</summary>
	static string Token(Hex cell)
	{
		if (cell.Disabled)
		{
			return "x";
		}
		Piece p = cell.piece;
		string token = p == null ? "." : (p.Type == PieceType.Normal ? "" : p.Type.ToString().Substring(0, 2)) + (p.Type.HasColor() ? p.PieceColor.ToString().Substring(0, 1) : "");
		foreach (Piece c in UnityEngine.Object.FindObjectsOfType<Piece>())
		{
			if ((c as WebSpider)?.currentCell == cell || (c as Slug)?.currentCell == cell || (c as Golem)?.currentCell == cell)
			{
				token += "+" + c.Type.ToString().Substring(0, 2);
			}
		}
		return token + (cell.Trapped ? "#" : "") + (cell.Slimed > 0 ? "~" + cell.Slimed : "");
	}

	static string Music()
	{
		AudioSource source = Director.Instance.BackgroundMusic;
		// isPaused is a private field; a clip that is playing reports "playing" even if that flag
		// is also set.
		bool paused = (bool)typeof(AudioSource).GetField("isPaused", Members).GetValue(source);
		// Volume is printed with up to two decimals: 0.5 prints as "0.5" and 1 prints as "1".
		return (source.clip == null ? "none" : source.clip.name) + ", volume " + source.volume.ToString("0.##", CultureInfo.InvariantCulture)
			+ ", " + (source.isPlaying ? "playing" : paused ? "paused" : "stopped");
	}

	/// <summary>
	/// Climbs to the nearest ancestor that has a UIView, which is written as its type name, or else
	/// to the root's name. For example, label Title under Panel under a MapView gives
	/// "MapView/Panel/Title".
	/// </summary>
	static string PathOf(Transform t)
	{
		UIView view = t.GetComponent<UIView>();
		return view != null ? view.GetType().Name : t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	/// <summary>Prints the views opened and closed, the active labels that appeared or changed, music and orientation.</summary>
	static void PrintChanges()
	{
		UIView[] open = OpenViews();
		// Views are matched by reference: "-" marks a view closed since the last call and "+" one
		// newly open.
		foreach (UIView view in views.Where(v => !open.Any(o => ReferenceEquals(o, v))))
		{
			Console.WriteLine("- " + view.GetType().Name);
		}
		foreach (UIView view in open.Where(v => !views.Any(o => ReferenceEquals(o, v))))
		{
			Console.WriteLine("+ " + view.GetType().Name);
		}
		views = open;
		// Labels are keyed by reference, so two labels with equal values stay apart. Labels that
		// have gone are dropped from the snapshot, and a label that appears again prints as new.
		var now = new Dictionary<UILabel, string>(ReferenceEqualityComparer.Instance);
		// The points that drift up from every cleared cell are left out: dozens a turn.
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => !PathOf(l.transform).Contains("DriftingLabel")))
		{
			now[label] = label.text;
			if (!labels.TryGetValue(label, out string old) || old != label.text)
			{
				Console.WriteLine("  " + PathOf(label.transform) + ": " + label.text);
			}
		}
		labels = now;
		string m = Music(), o = Screen.orientation.ToString();
		// Music and orientation print only when their text changes. Both fields start null, so the
		// first call prints both.
		if (m != music)
		{
			Console.WriteLine("music " + m);
		}
		if (o != orientation)
		{
			Console.WriteLine("orientation " + o);
		}
		music = m;
		orientation = o;
	}
}
