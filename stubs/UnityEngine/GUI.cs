// Stand-in for the Unity engine (not Unity itself): the immediate-mode GUI, gizmos, the legacy
// GUITexture/GUIText, and UnityEngine.UI / EventSystems. Rendering is not rebuilt: what GUI and
// Gizmos are asked to draw is recorded in Host.GUI and Host.Gizmos so that it can be read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One recorded drawing call: its kind and what it was given.</summary>
    public class Drawn
    {
        public string kind;
        public Rect rect, texCoords;
        public Texture texture;
        public string text;
        public GUIStyle style;
        public Matrix4x4 matrix;
        public Color color;
        public Vector3 from, to, size;
        public float radius;
    }

    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public static GUIStyle none { get { return new GUIStyle(); } }

        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle { name = "label" };
        public GUIStyle[] customStyles = new GUIStyle[0];

        public GUIStyle GetStyle(string styleName)
        {
            if (styleName == "label") return label;
            foreach (GUIStyle s in customStyles) if (s.name == styleName) return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return GUIStyle.none;
        }
    }

    public static class GUI
    {
        static readonly GUISkin s_Default = new GUISkin { name = "default" };
        static GUISkin s_Skin;
        public static int depth;
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin { get { return s_Skin ?? s_Default; } set { s_Skin = value; } }

        internal static void Reset() { matrix = Matrix4x4.identity; color = Color.white; s_Skin = null; depth = 0; }

        static void Record(string kind, Rect rect, Texture texture, string text, GUIStyle style, Rect texCoords)
        {
            Host.GUI.Add(new Drawn { kind = kind, rect = rect, texture = texture, text = text, style = style, texCoords = texCoords, matrix = matrix, color = color });
        }

        public static void DrawTexture(Rect position, Texture image) { Record("DrawTexture", position, image, null, null, new Rect(0, 0, 1, 1)); }
        /// <summary>
        /// alphaBlend is ignored here; Unity uses it to choose whether the texture is
        /// alpha-blended.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend)
        {
            Record("DrawTextureWithTexCoords", position, image, null, null, texCoords);
        }
        public static void Label(Rect position, string text) { Record("Label", position, null, text, skin.label, default(Rect)); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, null, text, style, default(Rect)); }
        /// <summary>
        /// Box records no style, where Unity draws it with GUI.skin.box; this GUISkin has only
        /// label and customStyles.
        /// </summary>
        public static void Box(Rect position, string text) { Record("Box", position, null, text, null, default(Rect)); }
    }

    public static class GUIUtility
    {
        /// <summary>Rotates what GUI draws next by angle degrees around pivot (screen points).</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x, pivotPoint.y, 0);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        static void Record(string kind, Vector3 from, Vector3 to, Vector3 size, float radius)
        {
            Host.Gizmos.Add(new Drawn { kind = kind, from = from, to = to, size = size, radius = radius, color = color });
        }

        public static void DrawLine(Vector3 from, Vector3 to) { Record("Line", from, to, Vector3.zero, 0); }
        public static void DrawCube(Vector3 center, Vector3 size) { Record("Cube", center, center, size, 0); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Record("WireCube", center, center, size, 0); }
        public static void DrawSphere(Vector3 center, float radius) { Record("Sphere", center, center, Vector3.zero, radius); }
    }

    public class GUIElement : Behaviour { }

    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
    }

    public class GUIText : GUIElement
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> m_Calls = new List<Action<T0>>();
        public void AddListener(Action<T0> call) { m_Calls.Add(call); }
        public void Invoke(T0 arg) { foreach (Action<T0> a in m_Calls.ToArray()) a(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    /// <summary>Setting isOn to a new value fires onValueChanged, as a wired toggle does.</summary>
    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        /// <summary>The UI object under the pointer, that the host sets while a UI element is pressed.</summary>
        public GameObject currentSelectedGameObject;

        void OnEnable() { current = this; }
    }
}
