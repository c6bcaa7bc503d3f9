// Stand-in for the Unity engine (UnityEngine): Camera, textures, Material, Sprite, renderers, SpriteMask, Gizmos. They keep their values; nothing is drawn.
using System;

namespace UnityEngine
{
    /// <summary>A plain orthographic camera looking along +z: screen pixels map linearly onto the box of half-height
    /// orthographicSize (half-width orthographicSize × aspect) around the camera's position; its rotation is ignored.</summary>
    public sealed class Camera : Behaviour
    {
        const float NearClipPlane = 0.3f;

        public float orthographicSize { get; set; } = 5f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged "MainCamera" (or, lacking one, the first enabled camera).</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        float halfHeight => orthographicSize;
        float halfWidth => orthographicSize * pixelWidth / Math.Max(1, pixelHeight);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                ((position.x - c.x) / halfWidth + 1f) * 0.5f * pixelWidth,
                ((position.y - c.y) / halfHeight + 1f) * 0.5f * pixelHeight,
                position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (position.x / pixelWidth * 2f - 1f) * halfWidth,
                c.y + (position.y / pixelHeight * 2f - 1f) * halfHeight,
                c.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 pos) =>
            new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, NearClipPlane)), new Vector3(0f, 0f, 1f));

        public void Render() { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() : this(100, 100) { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() : this(256, 256, 24) { }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public class Material : Object
    {
        internal Material() { }

        public Color color { get; set; } = Color.white;
    }

    /// <summary>A blank sprite: 100 × 100 pixels at 100 pixels per unit (1 × 1 units), centred pivot, unless made
    /// with Create.</summary>
    public sealed class Sprite : Object
    {
        const float PixelsPerUnit = 100f;

        Sprite() : this(new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f)) { }

        Sprite(Rect rect, Vector2 pivot)
        {
            float w = rect.width / PixelsPerUnit, h = rect.height / PixelsPerUnit;
            bounds = new Bounds(new Vector3((0.5f - pivot.x) * w, (0.5f - pivot.y) * h, 0f), new Vector3(w, h, 0f));
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite(rect, pivot);

        public Bounds bounds { get; }
    }

    public enum SpriteMaskInteraction { None }

    /// <summary>Keeps enabled, sortingOrder and material; bounds are the local shape (a unit cube here, the sprite
    /// in SpriteRenderer/SpriteMask) moved, scaled and rotated by the transform, as an axis-aligned box.</summary>
    public class Renderer : Component
    {
        Material mat;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>The renderer's own material: the first read makes a blank one.</summary>
        public Material material
        {
            get { if (mat == null) mat = new Material(); return mat; }
            set => mat = value;
        }

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, new Vector3(1f, 1f, 1f));

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 s = transform.lossyScale;
                Quaternion r = transform.rotation;
                Vector3 c = local.center, e = local.extents;
                Vector3 center = transform.position + r * new Vector3(c.x * s.x, c.y * s.y, c.z * s.z);
                Vector3 ax = r * new Vector3(e.x * s.x, 0f, 0f), ay = r * new Vector3(0f, e.y * s.y, 0f), az = r * new Vector3(0f, 0f, e.z * s.z);
                Vector3 ext = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(center, ext * 2f);
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public float alphaCutoff { get; set; } = 0.2f;

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    /// <summary>Editor drawing: nothing happens (OnDrawGizmos is never called here).</summary>
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
