using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brivovel.Shared
{
    /// <summary>
    /// Routes the audio sources of the plugin's own objects into the game's sound-effects mixer
    /// group. Roots registered before the game's AudioMan is awake are routed when it wakes; later
    /// ones are routed at once.
    /// </summary>
    public static class AudioRoutingService
    {
        private static readonly List<GameObject> Roots = new List<GameObject>();
        private static Action<string> _logInfo;
        private static Action<string> _logWarning;
        private static Action<string> _logError;

        public static void ConfigureLogging(Action<string> info, Action<string> warning, Action<string> error)
        {
            _logInfo = info;
            _logWarning = warning;
            _logError = error;
        }

        /// <summary>
        /// Registers one root. Null roots are skipped, and a root registered twice is kept once.
        /// </summary>
        public static void Process(GameObject root)
        {
            if (root == null)
                return;

            if (!Roots.Contains(root))
                Roots.Add(root);

            if (AudioMan.instance != null)
            {
                int routed = Route(root, AudioMan.instance);
                if (routed > 0)
                    _logInfo?.Invoke("Audio routing: " + routed + " audio sources of " + root.name + " routed into the game's mixer.");
            }
        }

        public static void Process(IEnumerable<GameObject> roots)
        {
            if (roots == null)
                return;

            foreach (GameObject root in roots)
            {
                Process(root);
            }
        }

        /// <summary>
        /// Called from the AudioMan Awake postfix. Roots destroyed since they were registered are
        /// dropped.
        /// </summary>
        public static void OnAudioManAwake(AudioMan audioMan)
        {
            if (audioMan == null)
            {
                _logError?.Invoke("Audio routing: AudioMan is missing; nothing routed.");
                return;
            }

            Roots.RemoveAll(root => root == null);
            int routed = 0;
            foreach (GameObject root in Roots)
            {
                routed += Route(root, audioMan);
            }

            _logInfo?.Invoke("Audio routing: " + routed + " audio sources under " + Roots.Count + " roots routed into the game's mixer.");
        }

        /// <summary>
        /// Inactive children are included, so templates and hidden markers are routed as well.
        /// </summary>
        private static int Route(GameObject root, AudioMan audioMan)
        {
            if (audioMan.m_sfxGroup == null)
            {
                _logWarning?.Invoke("Audio routing: the game's AudioMan has no sound-effects mixer group.");
                return 0;
            }

            AudioSource[] sources = root.GetComponentsInChildren<AudioSource>(true);
            foreach (AudioSource source in sources)
            {
                source.outputAudioMixerGroup = audioMan.m_sfxGroup;
            }

            return sources.Length;
        }
    }
}
