// A stand-in for the Unity engine, which can't run here: the components, art and sound that the
// scripts use. Art and sound are placeholders that carry only a name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);

        internal override string Shows()
        {
            return sprite is null ? null : "sprite \"" + sprite.name + "\" alpha " + Engine.Number(color.a);
        }
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return _bools.TryGetValue(name, out bool value) && value;
        }

        internal override string Shows()
        {
            return _bools.Count == 0 ? null : string.Join(" ", _bools.Select(b => b.Key + "=" + b.Value));
        }
    }

    /// <summary>
    /// Mass 1, no gravity and no collisions.
    /// </summary>
    public class Rigidbody2D : Component
    {
        private Vector2 _velocity;

        public void AddForce(Vector2 force)
        {
            _velocity = new Vector2(_velocity.x + force.x * Engine.FrameTime, _velocity.y + force.y * Engine.FrameTime);
        }

        internal void Step()
        {
            transform.position += new Vector2(_velocity.x * Engine.FrameTime, _velocity.y * Engine.FrameTime);
        }
    }

    /// <summary>
    /// The audio device's stand-in: playing a clip prints its name, and a source shows its clip as
    /// playing.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Console.WriteLine("Sound: " + clip.name);
        }

        internal override string Shows()
        {
            return "plays \"" + clip.name + "\"";
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;

        internal override string Shows()
        {
            return "text \"" + text + "\"";
        }
    }

    public class Slider : Component
    {
        public float value;

        internal override string Shows()
        {
            return "slider " + (int)value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the end of the frame; a name the host did not register loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.Scenes.ContainsKey(sceneName))
            {
                Engine.PendingScene = sceneName;
            }
            else
            {
                Console.WriteLine("Error: scene '" + sceneName + "' is not in the build, so nothing is loaded.");
            }
        }
    }
}
