// Stand-in for the Unity components and assets that the game uses (UnityEngine, UnityEngine.UI,
// UnityEngine.Tilemaps, UnityEngine.EventSystems, URP's Light2D, TextMesh Pro): plain holders of
// their values, with no rendering. The host program sets what the scene files would hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Screen size is fixed at 1280 by 720 and the scale at 32 pixels per unit. Both
        /// conversions below ignore the real window and the camera's orthographic size or field of
        /// view, which Unity uses. Example: screen point (672, 360) maps to the camera position
        /// plus 1 unit on x.
        /// </summary>
        public static readonly Vector2 ScreenSize = new Vector2(1280, 720);
        public float pixelsPerUnit = 32f;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main => Engine.Objects.Where(go => !go.destroyed && go.activeInHierarchy && go.tag == "MainCamera")
            .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>Orthographic: camera position plus the offset from the screen centre in units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - ScreenSize.x / 2) / pixelsPerUnit, c.y + (p.y - ScreenSize.y / 2) / pixelsPerUnit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            // The screen z is always 0 here, whereas Unity returns the point's distance from the
            // camera in world units.
            return new Vector3((w.x - c.x) * pixelsPerUnit + ScreenSize.x / 2, (w.y - c.y) * pixelsPerUnit + ScreenSize.y / 2, 0);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
        public int sortingOrder;
    }

    public class Rigidbody2D : Component { }
    public class Collision2D { }
    public class Collider2D : Behaviour { }
    public class Grid : Behaviour { }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        double playedAt = double.NegativeInfinity;
        public void Play() { playedAt = Engine.Now; }
        /// <summary>
        /// isPlaying turns false once duration has passed since Play, ignoring looping, Stop and
        /// child systems, which Unity's version takes into account.
        /// </summary>
        public bool isPlaying => Engine.Now < playedAt + duration;
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return state == name; }
    }

    /// <summary>
    /// States as the host gives them (name, the bool that selects it, clip length; the first is the
    /// default). The current state is the one whose bool was set true most recently and is still
    /// true, else the default.
    /// </summary>
    public class Animator : Behaviour
    {
        public List<(string state, string parameter, float length)> states = new List<(string, string, float)>();
        Dictionary<string, int> trueSince = new Dictionary<string, int>();
        int order;
        string current;
        double enteredAt;

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Animator)base.CloneFor(owner);
            copy.trueSince = new Dictionary<string, int>(trueSince);
            return copy;
        }

        public void SetBool(string name, bool value)
        {
            if (!value) trueSince.Remove(name);
            else if (!trueSince.ContainsKey(name)) trueSince[name] = ++order;
            Settle();
        }

        public void Rebind()
        {
            trueSince.Clear();
            Settle();
        }

        void Settle()
        {
            var chosen = states.Where(s => trueSince.ContainsKey(s.parameter)).OrderByDescending(s => trueSince[s.parameter]).Select(s => s.state).FirstOrDefault()
                ?? states.Select(s => s.state).FirstOrDefault();
            if (chosen != current) { current = chosen; enteredAt = Engine.Now; }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null) Settle();
            var length = states.FirstOrDefault(s => s.state == current).length;
            return new AnimatorStateInfo { state = current, normalizedTime = length > 0 ? (float)((Engine.Now - enteredAt) / length) : 0 };
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
        public TileBase(string name) { this.name = name; }
    }

    public class Tilemap : Behaviour
    {
        Dictionary<Vector3Int, TileBase> cells = new Dictionary<Vector3Int, TileBase>();

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Tilemap)base.CloneFor(owner);
            copy.cells = new Dictionary<Vector3Int, TileBase>(cells);
            return copy;
        }

        public bool HasTile(Vector3Int position) { return cells.ContainsKey(position); }
        public TileBase GetTile(Vector3Int position) { return cells.TryGetValue(position, out var t) ? t : null; }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) cells.Remove(position);
            else cells[position] = tile;
        }

        /// <summary>Bounds over the cells that hold a tile; the max values are exclusive.</summary>
        public BoundsInt cellBounds => cells.Count == 0 ? new BoundsInt() : new BoundsInt
        {
            xMin = cells.Keys.Min(p => p.x), xMax = cells.Keys.Max(p => p.x) + 1,
            yMin = cells.Keys.Min(p => p.y), yMax = cells.Keys.Max(p => p.y) + 1,
        };
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1f;
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            /// <summary>
            /// Listeners run only when the host calls Invoke. Unlike Unity's event, there is no
            /// RemoveListener or RemoveAllListeners.
            /// </summary>
            public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        float min, max = 1f, current;
        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Math.Clamp(value, min, Math.Max(min, max)); }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float pointLightOuterRadius = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public RaycastResult pointerCurrentRaycast;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        void OnEnable() { current = this; }
        /// <summary>The host's clicks are world clicks, never over a UI object.</summary>
        public bool IsPointerOverGameObject() { return false; }
    }
}

namespace UnityEngine.UIElements { internal static class Placeholder { } }
namespace UnityEngine.Animations { internal static class Placeholder { } }

namespace TMPro
{
    using UnityEngine;
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }

    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
