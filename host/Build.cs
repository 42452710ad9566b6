// Small builders the scene set-ups share: plain objects, UI pieces, blank placeholder art.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Build
    {
        /// <summary>A new object under parent (world root when null) at a local position.</summary>
        public static GameObject Obj(string name, Transform parent = null, Vector3 position = default, int layer = 0)
        {
            var go = new GameObject(name);
            if (parent) go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.layer = layer;
            return go;
        }

        public static GameObject Obj(string name, GameObject parent, Vector3 position = default, int layer = 0)
            => Obj(name, parent ? parent.transform : null, position, layer);

        public static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        // ---- UI: the canvas sits at the screen centre, so a UI object's position is its screen point.

        public static GameObject Canvas()
        {
            var canvas = Obj("Canvas", (Transform)null, new Vector3(StandInEngine.ScreenWidth / 2f, StandInEngine.ScreenHeight / 2f));
            canvas.AddComponent<CanvasScaler>();
            return canvas;
        }

        /// <summary>A UI object at screen point (x, y) under parent (whose own position is a screen point too).</summary>
        public static GameObject Ui(string name, GameObject parent, float x, float y)
        {
            var go = Obj(name, parent);
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }

        public static Text Text(string name, GameObject parent, float x, float y, string text = "")
        {
            var t = Ui(name, parent, x, y).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, GameObject parent, float x, float y, Sprite sprite = null)
        {
            var image = Ui(name, parent, x, y).AddComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        // ---- Placeholder art

        public static Texture2D Texture(int width, int height, Func<int, int, byte> grey = null, string name = "Texture")
        {
            var texture = new Texture2D(width, height) { name = name };
            var pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    byte g = grey == null ? (byte)255 : grey(x, y);
                    pixels[y * width + x] = new Color32(g, g, g, 255);
                }
            texture.SetPixels32(pixels);
            texture.Apply();
            return texture;
        }

        public static Sprite Sprite(string name, int size = 4)
        {
            var sprite = UnityEngine.Sprite.Create(Texture(size, size, null, name), new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), size);
            sprite.name = name;
            return sprite;
        }

        public static AudioClip Audio(string name, float seconds = 1f)
        {
            const int frequency = 8000;
            return AudioClip.Create(name, Mathf.Max(1, (int)(seconds * frequency)), 1, frequency, false);
        }

        public static AnimationClip Clip(string name, float seconds)
        {
            // The stand-in's clip has no curves, so its length is set (Unity measures it from the curves).
            var clip = new AnimationClip { name = name, legacy = true };
            StandInEngine.SetClipLength(clip, seconds);
            return clip;
        }

        /// <summary>An Animation with the named clips (1 s each unless given); the first is its default clip.</summary>
        public static Animation Animation(GameObject go, params (string name, float seconds)[] clips)
        {
            var animation = go.AddComponent<Animation>();
            animation.playAutomatically = false;
            foreach (var (name, seconds) in clips)
            {
                var clip = Clip(name, seconds);
                animation.AddClip(clip, name);
                if (!animation.clip) animation.clip = clip;
            }
            return animation;
        }

        public static Material Material(string name)
        {
            return new Material(Shader.Find("Standard")) { name = name };
        }

        public static MeshRenderer Renderer(GameObject go, Material material)
        {
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;
            return renderer;
        }

        static Material spriteMaterial;

        /// <summary>A SpriteRenderer showing a blank sprite of size x size world units.</summary>
        public static SpriteRenderer SpriteRenderer(GameObject go, float size = 1f)
        {
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sharedMaterial = spriteMaterial ? spriteMaterial : spriteMaterial = Material("Sprites-Default");
            renderer.sprite = Sprite(go.name);
            go.transform.localScale = Vector3.Scale(go.transform.localScale, new Vector3(size, size, 1));
            return renderer;
        }

        // ---- Colliders and bodies

        public static BoxCollider Box3D(GameObject go, Vector3 size, Vector3 center = default)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            return box;
        }

        public static BoxCollider2D Box2D(GameObject go, Vector2 size, bool trigger = false)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        public static CircleCollider2D Circle(GameObject go, float radius, bool trigger = true)
        {
            var circle = go.AddComponent<CircleCollider2D>();
            circle.radius = radius;
            circle.isTrigger = trigger;
            return circle;
        }

        public static Rigidbody2D Body2D(GameObject go, bool kinematic = false, float drag = 5f)
        {
            var body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            body.drag = drag;
            if (kinematic) body.isKinematic = true;
            return body;
        }

        public static Camera Camera(Vector3 position, float orthographicSize)
        {
            var go = Obj("Main Camera", (Transform)null, position);
            go.tag = "MainCamera";
            var camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = orthographicSize;
            return camera;
        }

        /// <summary>Marks a prefab: outside the scene, copied by Instantiate.</summary>
        public static GameObject Asset(GameObject prefab)
        {
            StandInEngine.MarkAsset(prefab);
            return prefab;
        }

        /// <summary>Sets a [SerializeField] private field, as the scene file would.</summary>
        public static void Set(object target, string field, object value)
        {
            var info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingFieldException(target.GetType().Name, field);
            info.SetValue(target, value);
        }

        /// <summary>
        /// The collision matrix of the project settings: layer 12 (the player's spawn ring) meets only 10 (meat),
        /// layer 13 (an enemy's sensor) meets only 8 (fruit) and 10.
        /// </summary>
        public static void IgnoreLayers()
        {
            for (int layer = 0; layer < 32; layer++)
            {
                Physics2D.IgnoreLayerCollision(12, layer, layer != 10);
                Physics2D.IgnoreLayerCollision(13, layer, layer != 8 && layer != 10);
            }
        }

        /// <summary>
        /// Each scene holds a Music object, as its scene file would; the first lives through scene loads
        /// (DontDestroyOnLoad in its Awake) and each later copy destroys itself there.
        /// </summary>
        public static void Music()
        {
            var go = Obj("Music");
            var source = go.AddComponent<AudioSource>();
            var music = go.AddComponent<Music>();
            var soundSource = Obj("SoundSource");
            soundSource.AddComponent<AudioSource>();
            Asset(soundSource);
            Set(music, "audioSource", source);
            Set(music, "menuMusic", Audio("Menu", 120));
            Set(music, "musics", new[] { Audio("Game1", 120), Audio("Game2", 120), Audio("Game3", 120) });
            Set(music, "audioSourceObject", soundSource);
            Set(music, "soundEffects", new[] { Audio("Babel", 0.5f) });
        }
    }

    /// <summary>
    /// What Unity's event system does for the scene's press handlers (EventTrigger PointerDown): a
    /// set-up registers an object and the call its press makes; the host's input (Play) fires it
    /// when the button goes down over the object while it is active. UI objects' positions are
    /// screen points, and an object covers a square of size pixels around its position.
    /// </summary>
    public static class Buttons
    {
        static readonly List<(GameObject go, float size, Action press)> presses = new List<(GameObject, float, Action)>();

        public static void Clear() => presses.Clear();

        public static void OnPress(GameObject go, Action press, float size = 120)
            => presses.Add((go, size, press));

        public static void Press(Vector2 screenPoint)
        {
            foreach (var (go, size, press) in presses.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                Vector2 position = go.transform.position;
                if (Mathf.Abs(position.x - screenPoint.x) <= size / 2 && Mathf.Abs(position.y - screenPoint.y) <= size / 2)
                    press();
            }
        }
    }
}
