// Stand-in for Unity's Camera and Animation components. The camera maps screen points to world
// points by its position alone; an animation's clips are named, each a second long, and play in
// simulated time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Only the camera's position is added, unlike Unity, which projects the point through
            // the camera's view and projection, with z as the distance from the camera.
            return position + transform.position;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position - transform.position;
        }
    }

    public class AnimationState
    {
        public string name;
        public float length = 1f;
        public float time;
        public float speed = 1f;
        internal bool mPlaying;

        public float normalizedTime
        {
            get { return time / length; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clip names, comma-separated, as a prefab sets them ("clips=open,close").
        public string clips = string.Empty;
        private List<AnimationState> mStates;

        private List<AnimationState> States
        {
            get
            {
                if (mStates == null)
                {
                    mStates = new List<AnimationState>();
                    foreach (string clip in clips.Split(','))
                        if (clip.Length > 0)
                            mStates.Add(new AnimationState { name = clip });
                }
                return mStates;
            }
        }

        public AnimationState this[string name]
        {
            get { return States.Find(s => s.name == name); }
        }

        public bool Play(string animation)
        {
            AnimationState state = animation == null ? (States.Count > 0 ? States[0] : null) : this[animation];
            if (state == null)
                return false;
            Stop();
            state.mPlaying = true;
            state.time = state.speed < 0 ? state.length : 0f;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States)
                s.mPlaying = false;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where it applies each animation state's current
        /// pose to the object.
        /// </summary>
        public void Sample()
        {
        }

        public bool isPlaying
        {
            get { return States.Exists(s => s.mPlaying); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.mPlaying;
        }

        public IEnumerator GetEnumerator()
        {
            return States.GetEnumerator();
        }

        void Update()
        {
            foreach (AnimationState s in States)
            {
                if (!s.mPlaying)
                    continue;
                s.time += Time.deltaTime * s.speed;
                if (s.time >= s.length || s.time <= 0f)
                    s.mPlaying = false;
            }
        }
    }
}
