// Stand-in for the Unity engine's built-in components and assets: renderers and materials, textures, text
// and audio assets, silent audio sources, the orthographic camera, box colliders and the raycast.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        /// <summary>
        /// Every texture reports 512 by 512 here, whatever image it holds, where a real Texture
        /// reports its own size.
        /// </summary>
        public int width = 512;
        public int height = 512;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second unless length is set, where a real AudioClip's length comes
        /// from its audio.
        /// </summary>
        public float length = 1f;
    }

    public class Material
    {
        private readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();
        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = 2000;

        public Material() { }
        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, Vector2> pair in source.textureScales) textureScales[pair.Key] = pair.Value;
        }

        public void SetTextureScale(string propertyName, Vector2 scale) { textureScales[propertyName] = scale; }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;

        /// <summary>Where the ray enters the box, by a slab test in the box's own space.</summary>
        internal bool Intersect(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 scale = transform.lossyScale;
            if (scale.x == 0 || scale.y == 0 || scale.z == 0) return false;
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformVector(ray.direction);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9)
                {
                    if (Math.Abs(os[i]) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMax < tMin || tMax < 0) return false;
            // A ray that starts inside the box hits it at distance 0, whereas Unity's Raycast does
            // not detect a collider that contains the ray's origin.
            distance = Math.Max(tMin, 0);
            return true;
        }
    }

    public static class Physics
    {
        /// <summary>The enabled box collider of an active object that the ray meets nearest to its origin.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            bool found = false;
            // Only BoxColliders are tested, and layers and triggers play no part, unlike Unity's
            // Raycast, which meets every collider shape and takes a layer mask.
            foreach (GameObject go in Engine.objects)
            {
                BoxCollider box = go.GetComponent<BoxCollider>();
                float distance;
                if (box == null || !box.enabled || !go.activeInHierarchy || !box.Intersect(ray, out distance)) continue;
                if (distance > maxDistance || (found && distance >= hit.distance)) continue;
                found = true;
                hit = new RaycastHit { collider = box, distance = distance, point = ray.origin + ray.direction * distance };
            }
            return found;
        }
    }

    /// <summary>An orthographic camera looking along +z from its transform.</summary>
    public class Camera : Component
    {
        public float orthographicSize = 1f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                // Found by the object name Main Camera, whereas Unity's Camera.main is the first
                // enabled camera tagged MainCamera.
                GameObject go = GameObject.Find("Main Camera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        private float PixelWidth { get { return rect.width * Screen.width; } }
        private float PixelHeight { get { return rect.height * Screen.height; } }
        private float HalfWidth { get { return orthographicSize * PixelWidth / PixelHeight; } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(rect.x * Screen.width + (v.x / HalfWidth + 1) / 2 * PixelWidth,
                rect.y * Screen.height + (v.y / orthographicSize + 1) / 2 * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 v = new Vector3(((p.x - rect.x * Screen.width) / PixelWidth * 2 - 1) * HalfWidth,
                ((p.y - rect.y * Screen.height) / PixelHeight * 2 - 1) * orthographicSize, p.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.rotation * Vector3.forward);
        }
    }

    /// <summary>A silent audio source: it keeps the play position and state a real one would.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        private bool playing;
        private double startedAt;
        private float position;

        private float Length { get { return clip == null ? 0 : clip.length; } }
        private float Elapsed { get { return (float)(Engine.time - startedAt); } }

        public bool isPlaying { get { return playing && (loop || Elapsed < Length); } }

        public float time
        {
            get
            {
                if (!playing) return position;
                return loop && Length > 0 ? Elapsed % Length : Math.Min(Elapsed, Length);
            }
            set
            {
                position = value;
                if (playing) startedAt = Engine.time - value;
            }
        }

        public void Play()
        {
            float from = !playing ? position : (isPlaying ? time : 0);
            startedAt = Engine.time - from;
            playing = true;
        }

        public void Pause()
        {
            position = time;
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            position = 0;
        }
    }
}
