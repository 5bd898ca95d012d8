/*
 * Plays looping background music and one-shot sounds on two audio sources that it adds to its own
 * object. Every frame it sets both sources' mute from SceneController's static mute flags.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public AudioClip musicBackground;

    // 0 player hit, 1 game over, 2 win, 3 kill, 4 skill
    public AudioClip[] soundClips;

    private AudioSource musicSource;
    private AudioSource soundSource;

    private void Awake()
    {
        musicSource = gameObject.AddComponent<AudioSource>();
        soundSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
    }

    // Follows the settings buttons, also while a sound is playing.
    private void Update()
    {
        musicSource.mute = SceneController.isMuteMusic;
        soundSource.mute = SceneController.isMuteSound;
    }

    public void PlayMusicBackground()
    {
        musicSource.mute = SceneController.isMuteMusic;
        musicSource.clip = musicBackground;
        musicSource.Play();
    }

    public void StopBgMusic()
    {
        musicSource.Stop();
    }

    public void PlayOneHit(int index, bool stopPlaying = false)
    {
        if (stopPlaying)
        {
            // Cuts any sounds still playing before the new one starts.
            soundSource.Stop();
        }
        soundSource.mute = SceneController.isMuteSound;
        soundSource.PlayOneShot(soundClips[index]);
    }
}
