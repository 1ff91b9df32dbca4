using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The player's touches: a tap on a button, and a press, drag or release at a screen point, at a
	/// board cell or at an object (a UI object gets the pointer events its EventTrigger handles; a
	/// world object is turned into a screen point through the camera). The scripts read the result
	/// through the Input stand-in and Physics.Raycast, as on a device.
	/// </summary>
	internal static class Touch
	{
		/// <summary>Frames run after each touch, so the scripts see a press as "down" and react to it.</summary>
		const int FramesAfter = 2;

		/// <summary>How far the finger moves in a frame while it drags, in screen pixels.</summary>
		const float DragStep = 40f;

		static GameObject s_Pressed;
		static bool s_Dragging;

		internal static void Register()
		{
			Commands.Add("tap", "PATH - presses the button at that object path (the last names of the path are enough)", a => Tap(Find(a[0])));
			Commands.Add("press", "POINT - puts a finger down at X Y (screen pixels), at cell X Z (the match board), at map X Z (the mining map) or at an object PATH", a => Press(a));
			Commands.Add("drag", "POINT - moves the finger that is down to the point, in steps, a frame each", a => Drag(a));
			Commands.Add("release", "[POINT] - lifts the finger, where it is or at the point", a => Release(a));
			Commands.Add("touch", "POINT - a press and a release at the point", a => { Press(a); Release(new string[0]); });
			Commands.Add("key", "KEY - presses and releases a key (Tab, Escape, ...)", a =>
			{
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), a[0], true);
				Input.SetKey(key, true);
				Program.Skip(FramesAfter * Program.FrameTime);
				Input.SetKey(key, false);
			});
		}

		/// <summary>The active object at the path: the whole path from a root, else the object whose path ends with it;
		/// PATH#N is the Nth of the objects at that path (objects made from one prefab share a name).</summary>
		internal static GameObject Find(string path)
		{
			int hash = path.LastIndexOf('#'), index;
			if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out index)) index = 1;
			else path = path.Substring(0, hash);
			var objects = UnityEngine.SceneManagement.SceneManager.AllLoadedObjects().Where(g => g.activeInHierarchy).ToList();
			var found = objects.Where(g => View.Path(g.transform) == path).ToList();
			if (found.Count == 0) found = objects.Where(g => View.Path(g.transform).EndsWith("/" + path)).ToList();
			if (found.Count < index) throw new ArgumentException("nothing on screen at " + path + (index > 1 ? "#" + index : ""));
			return found[index - 1];
		}

		static void Tap(GameObject target)
		{
			var button = target.GetComponent<Button>();
			if (button != null)
			{
				if (!button.Click()) Console.WriteLine("! " + target.name + " cannot be pressed now");
			}
			else
			{
				Press(target, ((Vector3)target.transform.position));
				Release(new string[0]);
				return;
			}
			Program.Skip(FramesAfter * Program.FrameTime);
		}

		/// <summary>The screen point a POINT argument names, and the UI object at it, if any.</summary>
		static Vector3 Point(string[] a, out GameObject uiObject)
		{
			uiObject = null;
			float x, y;
			if (a.Length >= 2 && float.TryParse(a[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				return new Vector3(x, y, 0);
			}
			if (a[0] == "map")
			{
				int mapX = int.Parse(a[1]), mapZ = int.Parse(a[2]);
				var mapCell = UnityEngine.Object.FindObjectsOfType<MiningMapCell>().FirstOrDefault(c => c.CellX == mapX && c.CellZ == mapZ);
				if (mapCell == null) throw new ArgumentException("no cell " + a[1] + " " + a[2] + " on the mining map in view");
				return ScreenPoint(mapCell.transform.position, mapCell.MapView.m_CameraController.GetCamera);
			}
			if (a[0] == "cell")
			{
				var cell = GameBoard.s_Instance.GetCell(int.Parse(a[1]), int.Parse(a[2]));
				if (cell == null) throw new ArgumentException("no cell " + a[1] + " " + a[2] + " on the board");
				return ScreenPoint(cell.transform.position);
			}
			var target = Find(a[0]);
			if (target.transform is RectTransform)
			{
				uiObject = target;
				return target.transform.position;
			}
			return ScreenPoint(target.transform.position);
		}

		static Vector3 ScreenPoint(Vector3 world, Camera camera = null)
		{
			camera = camera ?? Camera.main ?? UnityEngine.Object.FindObjectOfType<Camera>();
			var p = camera.WorldToScreenPoint(world);
			return new Vector3(p.x, p.y, 0);
		}

		static void Press(string[] a)
		{
			GameObject uiObject;
			var point = Point(a, out uiObject);
			Press(uiObject, point);
		}

		static void Press(GameObject uiObject, Vector3 point)
		{
			Input.mousePosition = point;
			Input.SetMouseButton(0, true);
			s_Pressed = uiObject;
			s_Dragging = false;
			if (EventSystem.current != null) EventSystem.current.m_PointerOverGameObject = uiObject != null;
			Send<IPointerDownHandler>(h => h.OnPointerDown(EventData()));
			Program.Skip(FramesAfter * Program.FrameTime);
		}

		static void Drag(string[] a)
		{
			GameObject uiObject;
			var point = Point(a, out uiObject);
			// The drag begins where the finger is down, then the finger moves there in steps, a frame each,
			// passing the points between as a real finger does.
			if (!s_Dragging) Send<IBeginDragHandler>(h => h.OnBeginDrag(EventData()));
			s_Dragging = true;
			Vector3 from = Input.mousePosition;
			int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, point) / DragStep));
			for (int i = 1; i <= steps; i++)
			{
				Input.mousePosition = Vector3.Lerp(from, point, (float)i / steps);
				Send<IDragHandler>(h => h.OnDrag(EventData()));
				Program.Skip(Program.FrameTime);
			}
			Program.Skip(FramesAfter * Program.FrameTime);
		}

		static void Release(string[] a)
		{
			GameObject uiObject;
			if (a.Length > 0) Input.mousePosition = Point(a, out uiObject);
			Input.SetMouseButton(0, false);
			Send<IPointerUpHandler>(h => h.OnPointerUp(EventData()));
			if (s_Dragging) Send<IEndDragHandler>(h => h.OnEndDrag(EventData()));
			else Send<IPointerClickHandler>(h => h.OnPointerClick(EventData()));
			s_Pressed = null;
			s_Dragging = false;
			Program.Skip(FramesAfter * Program.FrameTime);
			if (EventSystem.current != null) EventSystem.current.m_PointerOverGameObject = false;
		}

		static PointerEventData EventData()
		{
			return new PointerEventData(EventSystem.current) { position = Input.mousePosition };
		}

		/// <summary>Hands the event to the pressed object, or the nearest parent that handles it, as the event system does.</summary>
		static void Send<T>(Action<T> handle)
		{
			for (Transform t = s_Pressed != null ? s_Pressed.transform : null; t != null; t = t.parent)
			{
				var handlers = t.GetComponents<T>();
				if (handlers.Length == 0) continue;
				foreach (var h in handlers) handle(h);
				return;
			}
		}
	}
}
