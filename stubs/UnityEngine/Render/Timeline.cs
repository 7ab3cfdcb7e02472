// Stand-in for UnityEngine.Playables and UnityEngine.Timeline (Timeline package): directors keep their state, nothing is evaluated.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum DirectorWrapMode { Hold, Loop }
    public enum DirectorUpdateMode { DSPClock, GameTime }
    public enum PlayState { Paused, Playing }

    public struct PlayableBinding
    {
        public string streamName { get; set; }
        public Object sourceObject { get; set; }
    }

    public class PlayableAsset : ScriptableObject
    {
        public virtual IEnumerable<PlayableBinding> outputs => new PlayableBinding[0];
    }

    public sealed class PlayableDirector : Behaviour
    {
        readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();

        public PlayableAsset playableAsset { get; set; }
        public double time { get; set; }
        public double initialTime { get; set; }
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.Hold;
        public bool playOnAwake { get; set; } = true;
        public PlayState state { get; private set; }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key != null) m_Bindings[key] = value;
        }

        public void Play() => state = PlayState.Playing;
        public void Pause() => state = PlayState.Paused;
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : Playables.PlayableAsset { }
}
