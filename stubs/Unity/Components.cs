// Stand-in for Unity's built-in components (renderers, Animator, ParticleSystem, AudioSource, CanvasGroup, Canvas, Camera): they keep state and draw or play nothing.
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
        public Vector2 size { get; set; } = Vector2.one;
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
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions)
        {
            for (var i = 0; i < positions.Length && i < m_Positions.Count; i++)
            {
                m_Positions[i] = positions[i];
            }
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        // The last state named in Play.
        public string CurrentState { get; private set; }

        public void SetInteger(string name, int value) => m_Parameters[name] = value;
        public int GetInteger(string name) => m_Parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
        public float GetFloat(string name) => m_Parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetTrigger(string name) => m_Triggers.Add(name);
        public void ResetTrigger(string name) => m_Triggers.Remove(name);
        public bool IsTriggerSet(string name) => m_Triggers.Contains(name);
        public void Play(string stateName) => CurrentState = stateName;
        public void Play(string stateName, int layer) => CurrentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => CurrentState = stateName;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isStopped => !isPlaying && !isPaused;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            isPlaying = true;
            isPaused = false;
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            isPlaying = false;
            isPaused = false;
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            if (isPlaying)
            {
                isPlaying = false;
                isPaused = true;
            }
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        // What PlayOneShot was asked to play.
        public int OneShotCount { get; private set; }
        public AudioClip LastOneShotClip { get; private set; }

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

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            OneShotCount++;
            LastOneShotClip = clip;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    // An orthographic camera looking along +z from its transform position (rotation ignored).
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var found in Engine.FindAll(typeof(Camera), false))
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
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var center = transform.position;
            return new Vector3(center.x + (position.x - 0.5f) * 2f * orthographicSize * aspect, center.y + (position.y - 0.5f) * 2f * orthographicSize, center.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var center = transform.position;
            return new Vector3((position.x - center.x) / (2f * orthographicSize * aspect) + 0.5f, (position.y - center.y) / (2f * orthographicSize) + 0.5f, position.z - center.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
    }
}
