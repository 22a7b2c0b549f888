// Stand-in for Unity's renderers, sprites, textures, materials and shaders (the Unity engine is not here): they hold their state and draw nothing; renderers track their visibility to the main camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        Material _material;

        // Reading .material gives this renderer its own copy of the material it shares, made once.
        public Material material
        {
            get
            {
                if (_material == null || _material.owner != this)
                {
                    Material source = _material ?? new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
                    _material = new Material(source) { name = source.name + " (Instance)", owner = this };
                }
                return _material;
            }
            set => _material = value;
        }

        // World-space box around what the renderer shows: its local box carried through the transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 c = local.center, e = local.extents;
                Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                Vector3 max = -min;
                for (int i = 0; i < 4; i++)
                {
                    Vector3 p = transform.TransformPoint(new Vector3(c.x + (i % 2 == 0 ? -e.x : e.x), c.y + (i < 2 ? -e.y : e.y), c.z));
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);

        static HashSet<Renderer> _visible = new HashSet<Renderer>();

        // Once a frame: which enabled renderers overlap Camera.main's view; the ones that changed
        // get OnBecameVisible / OnBecameInvisible.
        internal static void UpdateVisibilityAll()
        {
            var now = new HashSet<Renderer>();
            Camera cam = Camera.main;
            if (cam != null)
            {
                Rect view = cam.ViewRect();
                foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
                {
                    if (!r.enabled || (cam.cullingMask & (1 << r.gameObject.layer)) == 0) continue;
                    Bounds b = r.bounds;
                    if (b.max.x >= view.xMin && b.min.x <= view.xMax && b.max.y >= view.yMin && b.min.y <= view.yMax)
                        now.Add(r);
                }
            }
            HashSet<Renderer> before = _visible;
            _visible = now;
            foreach (Renderer r in before)
            {
                if (now.Contains(r) || r == null) continue;
                r.gameObject.SendMessage("OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
            }
            foreach (Renderer r in now)
            {
                if (before.Contains(r) || r == null) continue;
                r.gameObject.SendMessage("OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds localBounds => sprite != null ? sprite.bounds : base.localBounds;
    }

    public class Sprite : Object
    {
        Vector2 _pivot;   // in pixels from the rect's bottom-left

        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        Sprite() { }

        // Local box in world units around the pivot.
        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2 - _pivot.x) / pixelsPerUnit, (rect.height / 2 - _pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        // pivot is normalised (0..1) over the rect, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                name = "",
                rect = rect,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    // Old Unity's video texture: nothing plays here.
    public class MovieTexture : Texture
    {
        public bool loop { get; set; }
        public void Play() { }
        public void Stop() { }
    }

    public class Shader : Object
    {
        Shader() { }

        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        [NonSerialized] internal Renderer owner;   // the renderer this copy was made for by Renderer.material

        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }

        public bool SetPass(int pass) => true;
    }
}
