/*
 * Keeps a black screen alive across scene loads, waits until the MainMenu scene is active and
 * fully loaded, then fades the screen out. After the fade it restores normal time scale, destroys
 * itself, starts music and begins counting play time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenScript : MonoBehaviour
{
	public SpriteRenderer BlackScreen;
	public LoadingBulletScript LoadingBullet;

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public void FadeIn()
	{
		StartCoroutine("fadeInScreen");
	}

	IEnumerator fadeInScreen()
	{
		while (SceneManager.GetActiveScene().name != "MainMenu")
		{
			yield return null;
		}
		while (!SceneManager.GetActiveScene().isLoaded)
		{
			yield return null;
		}
		yield return new WaitForSecondsRealtime(0.5f);
		float time = 0.3f;
		float startTime = Time.unscaledTime;
		while (time > 0)
		{
			// Uses real time since the previous frame, so the fade runs even while Time.timeScale
			// is 0; alpha falls from 1 toward 0 over 0.3 seconds.
			float deltaTime = Time.unscaledTime - startTime;
			startTime = Time.unscaledTime;
			Color alpha = BlackScreen.color;
			alpha.a =time/0.3f;
			BlackScreen.color = alpha;
			time = time - deltaTime;
			yield return null;
		}
		Time.timeScale = 1;
		Destroy(BlackScreen.gameObject);
		Destroy(this.gameObject);
		AudioController.PlayMusic("BGM1");
		AnalyticsManager.Instance.StartCountingPlayTime();
		yield return null;
	}
}
