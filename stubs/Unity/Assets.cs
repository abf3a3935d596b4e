// Stand-in for Unity's assets: AudioClip, Texture2D and Sprite (sizes and names, no pixels or samples).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public sealed class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary>
        /// The texture, rect and pivot are dropped here, whereas a Unity Sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }
}
