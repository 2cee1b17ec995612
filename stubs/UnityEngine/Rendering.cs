// Stand-in for the Unity engine: part of the plain stand-in that lets the game's scripts run
// without Unity; renders nothing. Renderers, materials and sprites only keep what they are given;
// the camera maps between screen and world as an orthographic camera does.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LineTextureMode
    {
        Stretch,
        Tile
    }

    public sealed class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name)
        {
            this.name = name;
        }

        public void SetColor(string propertyName, Color color) => colors[propertyName] = color;

        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.white;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }
    }

    public class Renderer : Component
    {
        Material assigned;

        public bool enabled { get; set; } = true;

        // The renderer's own material; a blank one is made when none was given.
        public Material material
        {
            get { return assigned ?? (assigned = new Material("Default-Material")); }
            set { assigned = value; }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, Vector3.forward };
        Gradient gradient = new Gradient();

        public LineTextureMode textureMode { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetVertexCount(int count) => positionCount = count;

        public Vector3 GetPosition(int index) => positions[index];

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        // The start and end colours are the two ends of the colour gradient, as in Unity.
        public void SetColors(Color start, Color end)
        {
            gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
        }

        public Gradient colorGradient
        {
            get { return gradient.Copy(); }
            set { gradient = value.Copy(); }
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public sealed class AudioSource : Behaviour
    {
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static bool fullScreen { get; set; } = true;
    }

    // Always orthographic, looking along +z from its transform.
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;

        float WorldPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (screen.x - Screen.width * 0.5f) * WorldPerPixel,
                c.y + (screen.y - Screen.height * 0.5f) * WorldPerPixel, c.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 c = transform.position;
            return new Vector3((world.x - c.x) / WorldPerPixel + Screen.width * 0.5f,
                (world.y - c.y) / WorldPerPixel + Screen.height * 0.5f, world.z - c.z);
        }

        // As in Unity, the ray starts on the near clip plane whatever the screen point's z.
        public Ray ScreenPointToRay(Vector3 screen)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(screen.x, screen.y, nearClipPlane)), Vector3.forward);
        }
    }
}
