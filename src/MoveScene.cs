/*
 * Runs a loading screen. Half a second after Start it preloads scene 1 with activation held back
 * and asks NetManager for the web version. activateScene then fades to black and waits for Google
 * sign-in (up to 10 seconds) and the version check before letting the scene activate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class MoveScene : MonoBehaviour
{
    public ScreenScript BlackScreen;

    private AsyncOperation _asyncOperation;

    public bool GetVersion;

    public void Awake()
    {
        Application.targetFrameRate = 60;
    }

    public void Start()
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() => { StartCoroutine("loadScene"); });

    }

    IEnumerator loadScene()
    {
        _asyncOperation = SceneManager.LoadSceneAsync(1);
        // While activation is held, isDone stays false, so the loop below waits until
        // loginAndActivate sets allowSceneActivation.
        _asyncOperation.allowSceneActivation = false;
        yield return null;
        NetManager.Instance.GetWebVersion((status) => { GetVersion = status; });
        while (!_asyncOperation.isDone)
        {
            yield return null;
        }
        yield return _asyncOperation;
    }


    public void activateScene()
    {
        StartCoroutine("loginAndActivate");
    }

    IEnumerator loginAndActivate()
    {
        Sequence _loading = DOTween.Sequence();
        _loading.Append(BlackScreen.BlackScreen.DOFade(1f, 0.3f));
        _loading.AppendCallback(() =>
        {
            BlackScreen.LoadingBullet.StartAnimation();
            if (!GoogleAPIManager.Instance.ProcessDone)
            {
                GoogleAPIManager.Instance.Authentication();
            }
        });

        float timeSinceStart = 0f;
        while (!GoogleAPIManager.Instance.ProcessDone)
        {
            yield return null;
            timeSinceStart += Time.unscaledDeltaTime;
            // Stops waiting on successful authentication or after 10 seconds of unscaled time,
            // whichever comes first.
            if (GoogleAPIManager.Instance.HaveAuthenticated || timeSinceStart >= 10f)
            {
                break;
            }
        }

        // There is no time limit here. The loop ends because getVersion reports true whenever it
        // finishes.
        while(!GetVersion)
        {
            yield return null;
        }

        BlackScreen.LoadingBullet.StopAnimation();
        yield return new WaitForSeconds(0.1f);
        BlackScreen.FadeIn();
        Time.timeScale = 0f;
         _asyncOperation.allowSceneActivation = true;
    }


}
