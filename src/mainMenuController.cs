/*
 * Keeps one music-playing object alive across scene loads and holds the current Player for other
 * scripts. Awake decides which instance survives, and Start then loops the playlist forever.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class mainMenuController : MonoBehaviour
{
    public Player player;
    [NonSerialized]
    public static bool store;
    [NonSerialized]
    public static bool gameOver;
    public AudioClip[] musicClip;
    public int track;

    public mainMenuController()
    {
        track = 1;
    }

    static mainMenuController()
    {
    }

    public virtual void Awake()
    {
        if (store)
        {
            UnityEngine.Object.DestroyImmediate(gameObject);
        }
        else
        {
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            // Unity's object-to-bool conversion is true for a live object, so this marks that a
            // surviving instance now exists, and later copies destroy themselves.
            store = (bool)this;
        }
    }

    public virtual IEnumerator Start()
    {
        yield return StartCoroutine(playPlaylist());
    }

    public virtual IEnumerator playPlaylist()
    {
        while (true)
        {
            var myAudioSource = GetComponent<AudioSource>();
            myAudioSource.clip = musicClip[track];
            myAudioSource.Play();
            yield return new WaitForSeconds(myAudioSource.clip.length);

            // Tracks run 1 through 6, then wrap to 0, so musicClip needs at least seven entries.
            if (track < 6)
            {
                track++;
            }
            else
            {
                track = 0;
            }
        }
    }

    public virtual void Update()
    {
    }

    public virtual void playerDetails(string name)
    {
        player = new Player(name,"new");
    }

    public virtual void Main()
    {
    }
}
