// Stand-in for the DragonBones Unity runtime (not DragonBones): an armature knows its animations'
// names and lengths, set by whoever builds it; playing advances with the frame step and sends
// "loopComplete" after each loop and "complete" after the last; an unknown name plays nothing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DragonBones
{
    public class EventObject
    {
        public string type;
        public string animationName;
    }

    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class UnityArmatureComponent : MonoBehaviour
    {
        public List<string> animationNames = new List<string>();
        public List<float> animationLengths = new List<float>();
        public int sortingOrder;
        Animation armatureAnimation;
        readonly Dictionary<string, List<ListenerDelegate<EventObject>>> listeners = new Dictionary<string, List<ListenerDelegate<EventObject>>>();

        public Animation animation => armatureAnimation ?? (armatureAnimation = new Animation(this));

        public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            if (!listeners.TryGetValue(type, out var list)) listeners[type] = list = new List<ListenerDelegate<EventObject>>();
            list.Add(listener);
        }

        public void RemoveDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            if (listeners.TryGetValue(type, out var list)) list.Remove(listener);
        }

        internal void Dispatch(string type, string animationName)
        {
            if (!listeners.TryGetValue(type, out var list)) return;
            var e = new EventObject { type = type, animationName = animationName };
            foreach (var l in list.ToArray()) Engine.Safe(() => l(type, e));
        }

        void Update() => animation.Advance(Time.deltaTime);
    }

    public class Animation
    {
        readonly UnityArmatureComponent armature;
        string current;
        float time, length;
        int playTimes, loopsDone;
        bool playing, completed = true;

        internal Animation(UnityArmatureComponent armature) { this.armature = armature; }

        public bool isPlaying => playing;
        public bool isCompleted => completed;
        public bool HasAnimation(string animationName) => armature.animationNames.Contains(animationName);

        /// <summary>playTimes 0 or less loops for ever.</summary>
        public void Play(string animationName, int playTimes = -1)
        {
            // Play returns nothing here, where the DragonBones runtime returns the AnimationState
            // it starts; a playTimes of -1 loops for ever here, whereas the runtime uses the play
            // count stored with the animation.
            int i = armature.animationNames.IndexOf(animationName);
            if (i < 0) return;
            current = animationName;
            length = armature.animationLengths[i];
            this.playTimes = playTimes;
            time = 0; loopsDone = 0;
            playing = true; completed = false;
        }

        public void Stop(string animationName)
        {
            if (animationName == null || animationName == current) playing = false;
        }

        internal void Advance(float dt)
        {
            if (!playing) return;
            time += dt;
            while (playing && time >= length)
            {
                time -= length;
                loopsDone++;
                string name = current;
                bool finished = playTimes > 0 && loopsDone >= playTimes;
                if (finished) { playing = false; completed = true; }
                armature.Dispatch("loopComplete", name);
                if (finished) { armature.Dispatch("complete", name); break; }
                if (length <= 0) break;
            }
        }
    }

    public class UnityUGUIDisplay : RawImage
    {
        public Material material;
    }
}
