// Stand-in for Unity's built-in components and assets: an orthographic Camera, BoxCollider2D with Physics2D.Raycast,
// SpriteRenderer/Sprite/Texture2D (blank art with bounds), AudioSource/AudioClip (printing what they play),
// ParticleSystem (nothing to show) and UnityEngine.Audio.AudioMixer.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;
        public static Camera main => System.Linq.Enumerable.FirstOrDefault(Object.FindObjectsOfType<Camera>(), c => c.gameObject.tag == "MainCamera");

        /// <summary>
        /// Always the orthographic mapping, even when orthographic is false, and the camera's
        /// rotation is ignored; Unity uses a perspective projection for a non-orthographic camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (position.y / Screen.height * 2 - 1) * orthographicSize, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(((position.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width,
                ((position.y - c.y) / orthographicSize + 1) / 2 * Screen.height, position.z - c.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal virtual Vector2 Extent => Vector2.zero;

        public Bounds bounds
        {
            get
            {
                // The box is built from position, offset and lossy scale alone, so rotation is
                // ignored; Unity's bounds is the axis-aligned box around the rotated collider.
                Vector3 s = transform.lossyScale, e = Extent;
                return new Bounds(transform.position + Vector3.Scale(offset, s), new Vector3(Math.Abs(e.x * s.x), Math.Abs(e.y * s.y), 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 Extent => size;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        // A point test, as the game only casts with a zero direction: the first active collider whose bounds hold origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                Bounds b = c.bounds;
                if (origin.x >= b.min.x && origin.x <= b.max.x && origin.y >= b.min.y && origin.y <= b.max.y) return new RaycastHit2D { collider = c };
            }
            return new RaycastHit2D();
        }
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        Rect rect;
        Vector2 pivot;
        float pixelsPerUnit;

        // pivot is normalised (0.5, 0.5 = centre); size in units = rect size / pixelsPerUnit.
        public Bounds bounds
        {
            get
            {
                Vector3 size = rect.size * (1 / pixelsPerUnit);
                return new Bounds(Vector3.Scale(new Vector3(0.5f - pivot.x, 0.5f - pivot.y), size), size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = "" };
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        float playedBefore, resumedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }

        // True for the clip's length after Play (forever while looping), not while paused or after Stop.
        public bool isPlaying => playing && !paused && !(clip is null) && (loop || playedBefore + Time.time - resumedAt < clip.length);

        public void Play()
        {
            Say("Play");
            playing = true;
            paused = false;
            playedBefore = 0;
            resumedAt = Time.time;
        }

        public void Pause()
        {
            Say("Pause");
            if (!playing || paused) return;
            paused = true;
            playedBefore += Time.time - resumedAt;
        }

        public void UnPause()
        {
            Say("UnPause");
            if (!paused) return;
            paused = false;
            resumedAt = Time.time;
        }

        public void Stop()
        {
            Say("Stop");
            playing = paused = false;
        }

        void Say(string what) => Debug.Log(("[audio] " + what + " " + (clip is null ? "" : clip.name)).TrimEnd());
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Clear do nothing here, so no particles are ever emitted or removed, unlike
        /// Unity.
        /// </summary>
        public void Play() { }
        public void Clear() { }
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
    }
}
