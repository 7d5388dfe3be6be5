using UnityEngine;
using Firebase.Analytics;

/// <summary>
/// 아날리틱스 매니저
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// 싱글톤 본체
    /// </summary>
    private static AnalyticsManager _instance;

    /// <summary>
    /// 인스턴스
    /// </summary>
    public static AnalyticsManager Instance
    {
        // Finds or creates the manager on first use, so callers never get null.
        get
        {
            // 인스턴스에 없으면
            if (_instance == null)
            {
                // 인스턴스를 찾아보고
                _instance = FindObjectOfType<AnalyticsManager>();
            }

            // 그래도 없으면
            if (_instance == null)
            {
                // 생성해서
                var g = new GameObject("Analytics Manager");
                // AddComponent runs Awake at once, so a manager made here also logs open_game and
                // survives scene loads.
                _instance = g.AddComponent<AnalyticsManager>();
            }

            // 인스턴스를 반환
            return _instance;
        }
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public void Awake()
    {
        // 씬 전환에도 파괴되지 않게 만들기
        DontDestroyOnLoad(this);

        // 이벤트 전송
        FirebaseAnalytics.LogEvent("open_game");
    }

    /// <summary>
    /// 스테이지에서 나갈 때 
    /// </summary>
    public void AddStageEvent(int hintCount, int undoCount, int restartCount, long duration, bool star)
    {
        // 모드와 스테이지 번호, 별 획득 여부는 문자열로 치환해서
        string mode = string.Empty;
        // Both branches below overwrite mode and stage.
        string stage = string.Empty;
        string isStar = string.Empty;

        // 별 획득 여부를 따지면
        if (star) isStar = "Yes";
        else isStar = "No";

        // 스테이지 번호가 -1인 경우는 데일리
        if (DataManager.Instance.CurrentStage == -1)
        {
            // 모드와 스테이지 번호 지정
            mode = "DAILY";
            // Daily stages all share one ID and report under the event name DAILY.
            stage = "STAGE000";
        }
        // 그 밖에는
        else
        {
            // 모드와 스테이지 번호 지정
            mode = string.Format("MODE{0:00}", (int)DataManager.Instance.StageData.StageMode);
            // For example, StageMode 2 and stage 7 give "MODE02" and "STAGE007". The format only
            // pads, so stage 1234 gives "STAGE1234".
            stage = string.Format("STAGE{0:000}", DataManager.Instance.CurrentStage);
        }

        // 파라미터들 전송
        Parameter[] parameters = {
            new Parameter("ModeID", mode),
            new Parameter("StageID", stage),
            new Parameter("Get_star", isStar),
            new Parameter("Duration", duration),
            new Parameter("Undo_Count", undoCount),
            new Parameter("Hint_Count", hintCount),
            new Parameter("Restart_Count", restartCount)
        };

        // The mode string is also the event name, so each mode logs as its own event.
        FirebaseAnalytics.LogEvent(mode, parameters);
    }

    /// <summary>
    /// 스테이지 내에서 썼을 때
    /// </summary>
    public void AddUndoEvent()
    {
        // 데일리가 아닐 때만
        if (DataManager.Instance.CurrentStage != -1)
        {
            // 모드와 스테이지 번호 계산
            string mode = string.Format("UNDO{0:00}", (int)DataManager.Instance.StageData.StageMode);
            // For example, "UNDO02" is logged with Undo_Count set to the stage string "STAGE007",
            // not to a number. Daily stages are never logged.
            string stage = string.Format("STAGE{0:000}", DataManager.Instance.CurrentStage);

            // 이벤트 전송
            FirebaseAnalytics.LogEvent(mode, "Undo_Count", stage);
        }
    }

    /// <summary>
    /// 스테이지 내에서 썼을 때
    /// </summary>
    public void AddHintEvent()
    {
        // 데일리가 아닐 때만
        if (DataManager.Instance.CurrentStage != -1)
        {
            // 모드와 스테이지 번호 계산
            string mode = string.Format("HINT{0:00}", (int)DataManager.Instance.StageData.StageMode);
            // Same shape as the undo event, with a HINT prefix and a Hint_Count parameter.
            string stage = string.Format("STAGE{0:000}", DataManager.Instance.CurrentStage);

            // 이벤트 전송
            FirebaseAnalytics.LogEvent(mode, "Hint_Count", stage);
        }
    }

    /// <summary>
    /// 스테이지 내에서 썼을 때
    /// </summary>
    public void AddRestartEvent()
    {
        // 데일리가 아닐 때만
        if (DataManager.Instance.CurrentStage != -1)
        {
            // 모드와 스테이지 번호 계산
            string mode = string.Format("RESTART{0:00}", (int)DataManager.Instance.StageData.StageMode);
            // Same shape as the undo event, with a RESTART prefix and a Restart_Count parameter.
            string stage = string.Format("STAGE{0:000}", DataManager.Instance.CurrentStage);

            // 이벤트 전송
            FirebaseAnalytics.LogEvent(mode, "Restart_Count", stage);
        }
    }

    /// <summary>
    /// 광고 보고 언두 얻어갔을 때
    /// </summary>
    public void AddWatchUndoAdsEvent()
    {
        FirebaseAnalytics.LogEvent("ads_undo");
    }

    /// <summary>
    /// 광고 보고 리롤 했을 때
    /// </summary>
    public void AddWatchRerollAdsEvent()
    {
        FirebaseAnalytics.LogEvent("ads_gachaReroll");
    }

    /// <summary>
    /// 광고 보고 힌트 얻어갔을 때
    /// </summary>
    public void AddWatchHintAdsEvent()
    {
        FirebaseAnalytics.LogEvent("ads_hint");
    }

    /// <summary>
    /// 광고 보고 별 넣었을 때
    /// </summary>
    public void AddWatchStarAdsEvent()
    {
        FirebaseAnalytics.LogEvent("ads_star");
    }

    /// <summary>
    /// 플레이 타임 측정 시작
    /// </summary>
    public void StartCountingPlayTime()
    {
        // 스탑워치 시작
        _playTime = System.Diagnostics.Stopwatch.StartNew();
    }

    /// <summary>
    /// 퇴장 이벤트 발생시키기
    /// </summary>
    public void AddExitEvent()
    {
        // 스탑워치 끄기
        _playTime.Stop();

        // 게임 시작부터 끝까지 시간 전송
        FirebaseAnalytics.LogEvent("exit_game", "Duration", _playTime.ElapsedMilliseconds);
    }

    /// <summary>
    /// Sends the exit event when the game quits; play time counts from the main menu, so a game
    /// quit before it sends none.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (_playTime != null)
        {
            AddExitEvent();
        }
    }

    /// <summary>
    /// 플레이 타임 스탑워치
    /// </summary>
    private System.Diagnostics.Stopwatch _playTime;
}
