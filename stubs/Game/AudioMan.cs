// Stand-in for the game's AudioMan (not the game): the audio manager with its sound effect mixer group.
using UnityEngine;
using UnityEngine.Audio;

public class AudioMan : MonoBehaviour
{
    public static AudioMan instance;

    public AudioMixerGroup m_sfxGroup;

    public void Awake()
    {
        instance = this;
        if (m_sfxGroup == null) m_sfxGroup = new AudioMixerGroup { name = "SFX" };
    }
}
