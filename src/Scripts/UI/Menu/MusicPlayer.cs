using UnityEngine;

#pragma warning disable 0649

public class MusicPlayer : MonoBehaviour
{
	public GameSettings GSData;
	
	public AudioSource asSingle;
	public AudioSource asLoop;
	
	public AudioClip[] acSeasonIntro;
	public AudioClip[] acSeasonLoop;
	public AudioClip[] acRandom;
	
	int playMode;
	int curTrack;
	float fadeTime;
	
	// Start dependant on season and currently set music type in settings
	// Fade time overrides the volume fade after Play is called, default 0 second is skip fade and play at full vol
	public void Play (float fadeInTime)
	{
		playMode = GSData.aMusType;
		fadeTime = fadeInTime;
		
		asSingle.Stop();
		asLoop.Stop();
		
		asSingle.loop = false;
		asLoop.loop = true;
		
		// A zero fade time starts at full volume; a positive one starts silent and fades in.
		asSingle.volume = (fadeTime > 0f) ? 0 : 1;
		asLoop.volume = (fadeTime > 0f) ? 0 : 1;
		
		switch (playMode)
		{
			// intro/loop in order by season
			case 0:
			default:
				// The season value indexes both clip arrays directly.
				curTrack = SolarController.SharedInstance.season;
		
				asSingle.clip = acSeasonIntro[curTrack];
				asLoop.clip = acSeasonLoop[curTrack];
				
				asSingle.Play();
				// The loop starts when the intro's length has elapsed, so it follows straight on
				// from the intro.
				asLoop.PlayDelayed(acSeasonIntro[curTrack].length);
				break;
				
			// intro plays once, random play list is cued
			case 1:
				// -1 makes the first Update step land on index 0 of the freshly shuffled list.
				curTrack = -1;
				
				ShufflePlaylist();
				break;
		}
	}

	// Input a fade out timing for quick starts or use default
	public void Stop (float fadeOutTime)
	{
		// A negative fadeTime marks a fade-out. While it is negative, Update neither advances
		// tracks nor restarts on a music-type change.
		fadeTime = -fadeOutTime;
	}

	void Update ()
	{
		if (fadeTime >= 0f)
		{
			// A music type changed in settings restarts playback with a 1 s fade-in.
			if (playMode != GSData.aMusType) Play(1f);
		
			// for shuffle only, start next track when current one ends
			if (playMode == 1 && !asSingle.isPlaying)
			{
				// Tracks do not advance while the app is unfocused, unless it runs in the
				// background.
				if (Application.isFocused || Application.runInBackground)
				{
					curTrack++;
						
					// Past the last track, the list is reshuffled and starts again from the top.
					if (curTrack < 0 || curTrack >= acRandom.Length)
					{
						curTrack = 0;
						
						ShufflePlaylist();
					}

					asSingle.clip = acRandom[curTrack];
				
					asSingle.Play();
				}
			}
		}
		
		// Fade in the audio channels if fading positive, else fade them out
		// If fading out, stop them when volume is 0
		if (fadeTime != 0)
		{
			if ((asSingle.volume < 1f && fadeTime > 0f) || (asSingle.volume > 0f && fadeTime < 0f))
				asSingle.volume += Time.unscaledDeltaTime / fadeTime;
				
			if ((asLoop.volume < 1f && fadeTime > 0f) || (asLoop.volume > 0f && fadeTime < 0f))
				asLoop.volume += Time.unscaledDeltaTime / fadeTime;
			
			if (asSingle.volume <= 0f && fadeTime < 0f && asSingle.isPlaying) asSingle.Stop();
			
			if (asLoop.volume <= 0f && fadeTime < 0f && asLoop.isPlaying) asLoop.Stop();
		}
	}
	
	void ShufflePlaylist ()
	{
		// In-place Fisher–Yates shuffle; j may equal i, so a clip can stay where it is.
		for (int i = acRandom.Length - 1; i > 0; i--)
		{
			AudioClip temp = acRandom[i];
			int j = Random.Range(0, i + 1);
			
			acRandom[i] = acRandom[j];
			
			acRandom[j] = temp;
		}
	}
}
