// Stand-in for Unity's built-in components (renderers, Animator, ParticleSystem, AudioSource, CanvasGroup, Camera): they keep state and draw or play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private List<Vector3> m_Positions = new List<Vector3>();

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                while (m_Positions.Count < value)
                {
                    m_Positions.Add(Vector3.zero);
                }
                if (m_Positions.Count > value)
                {
                    m_Positions.RemoveRange(value, m_Positions.Count - value);
                }
            }
        }

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float widthMultiplier { get; set; } = 1f;

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();

        public void SetInteger(string name, int value) => m_Integers[name] = value;

        public int GetInteger(string name) => m_Integers.TryGetValue(name, out var value) ? value : 0;
    }

    /// <summary>
    /// Play, Stop and Pause do nothing here and keep no playing state, whereas Unity's
    /// ParticleSystem starts, stops and pauses emission.
    /// </summary>
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Pause()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        /// <summary>
        /// Here this stays true after Play until Stop or Pause, even for a clip that does not loop,
        /// whereas in Unity it turns false once the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        // How many times PlayOneShot was called.
        public int OneShotCount { get; private set; }

        private bool m_Paused;

        public void Play()
        {
            isPlaying = true;
            m_Paused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                isPlaying = true;
                m_Paused = false;
            }
        }

        public void PlayOneShot(AudioClip clip) => OneShotCount++;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    // An orthographic camera looking along +z from its transform position (rotation ignored).
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // This returns the first enabled camera and ignores tags, whereas Unity's
                // Camera.main looks only at cameras tagged MainCamera.
                foreach (var found in Engine.FindAll(typeof(Camera)))
                {
                    if (((Camera)found).enabled)
                    {
                        return (Camera)found;
                    }
                }
                return null;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var center = transform.position;
            return new Vector3(center.x + (position.x - 0.5f) * 2f * orthographicSize * aspect, center.y + (position.y - 0.5f) * 2f * orthographicSize, center.z + position.z);
        }
    }
}
