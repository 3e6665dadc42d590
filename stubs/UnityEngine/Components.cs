// Stand-in for Unity's rendering, audio, animation, camera and canvas components: they keep the state the game sets and reads back; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;
        [NonSerialized] bool own;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        // As Unity: the first read makes this renderer its own copy of the material.
        public Material material
        {
            get
            {
                if (!own)
                {
                    m_Material = m_Material is null ? new Material((Shader)null) : new Material(m_Material);
                    own = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                own = false;
            }
        }

        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        List<Vector3> points = new List<Vector3>();
        Color startColor = Color.white, endColor = Color.white;
        float startWidth = 1f, endWidth = 1f;

        public int positionCount
        {
            get => points.Count;
            set
            {
                while (points.Count < value)
                {
                    points.Add(Vector3.zero);
                }
                points.RemoveRange(value, points.Count - value);
            }
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= points.Count)
            {
                positionCount = index + 1;
            }
            points[index] = position;
        }

        public Vector3 GetPosition(int index) => points[index];
    }

    public sealed class Camera : Behaviour
    {
        static Camera cam;

        // A camera that always exists, outside the scenes; screen pixels are world units.
        public static Camera main
        {
            get
            {
                if (!cam)
                {
                    cam = new GameObject("Main Camera", null, false) { tag = "MainCamera" }.AddComponent<Camera>();
                }
                return cam;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => playing;

        public void Play()
        {
            playing = true;
            paused = false;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which plays the clip once on this source without
        /// replacing clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop() => playing = paused = false;

        public void Pause()
        {
            paused = playing;
            playing = false;
        }

        public void UnPause()
        {
            playing |= paused;
            paused = false;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        [SerializeField] string state = "";

        public string LastTrigger { get; private set; }

        /// <summary>
        /// Only the state name is kept here; layer and normalizedTime are ignored, unlike Unity,
        /// which starts the state on that layer at that time.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => state = stateName;
        /// <summary>
        /// Only the last trigger name is remembered; no transition follows, whereas Unity's state
        /// machine can change state on a trigger.
        /// </summary>
        public void SetTrigger(string name) => LastTrigger = name;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public sealed class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
