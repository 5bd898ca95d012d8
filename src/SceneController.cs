/*
 * Runs the game flow for one loaded level. At Start it either shows an attract demo, with the
 * player hidden and the map regenerating, or starts a round at once, depending on the static
 * isReset flag that survives scene reloads. During a round, Update watches for a win (no enemy
 * children left), fills the skill cooldown bar and handles a double back-press to quit;
 * PlayerMovement calls GameOver when the ball falls. Replaying unloads scene 1 and reloads it
 * additively, so each round starts from a fresh scene. It also drives the settings panel, the
 * music and sound buttons, analytics events and the rating prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Analytics;
using System;

public class SceneController : MonoBehaviour
{
    private bool isSetting = false;
    /// <summary>
    /// Static, so mute choices persist when the level scene is reloaded; Awake only redraws the
    /// buttons from them.
    /// </summary>
    public static bool isMuteSound;
    public static bool isMuteMusic;
    // -----------------------State-----------------------------------------------------
    public bool isPLay = false;
    public bool isGameOver = false;
    public bool isDemo = false;
    public bool isWin = false;
    /// <summary>
    /// Static, so it outlives the scene reload. It is false on first launch, which shows the demo,
    /// and Play sets it true so every later load starts a round directly.
    /// </summary>
    private static bool isReset = false;

    [Header("Game Object")]
    public GameObject Player;
    private Infomation playerInfor;
    private GameManager gameManager;
    private UIManager uiManager;
    private AudioController audioController;
    private CameraController cameraController;
    public GameObject UiButton;
    public GameObject UIStartGame;
    public GameObject CanvasMove;
    public GameObject SettingObj;
    public GameObject UiGamePlay;
    [SerializeField] private GameObject UiGameEnd;
    private GroundController groundController;
    /// <summary>
    /// Seconds accumulated toward the skill cooldown, clamped at maxTimeWaitActiveSkill.
    /// </summary>
    private float waitTimeSkillActive = 0.0f;
    private float maxTimeWaitActiveSkill = 10;
    private bool quitBool = false;
    /// <summary>
    /// Seconds left in which a second back press quits.
    /// </summary>
    private float delayShowMss = 2;
    private bool blockActiveSkill = false;
    public int indexMap;

    [Header("Sound & Music")]
    public GameObject btnMusic;
    public GameObject btnSound;
    [SerializeField] private Sprite[] musiscSprite;
    [SerializeField] private Sprite[] soundSprite;

    private AdsManager ads;
    private RateMeNow ratenow;

    private string rate_id_android = "YOUR_ANDROID_PACKAGE_ID";
    private string rate_id_ios = "YOUR_IOS_APP_ID";

    private void Awake()
    {
        gameManager = GetComponentInChildren<GameManager>();
        groundController = GetComponentInChildren<GroundController>();
        playerInfor = Player.GetComponent<Infomation>();
        uiManager = GetComponent<UIManager>();
        cameraController = GetComponentInChildren<CameraController>();
        audioController = GetComponent<AudioController>();

        MusicController(true);
        SoundController(true);

        UiGamePlay.SetActive(false);
        UiGameEnd.SetActive(false);

        UiButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(false); // DIS ACTIVE REPLAY BUTTON AND QUIT BUTTON

        // GameObject.Find needs objects named AdsManager and RateMeNow in a loaded scene,
        // otherwise GetComponent is called on null.
        ads = GameObject.Find("AdsManager").GetComponent<AdsManager>();

        ratenow = GameObject.Find("RateMeNow").GetComponent<RateMeNow>();
    }

    void Start()
    {

        if (!isReset)
        {
            DemoMap();
        } else
        {
            Play();
        }

        DetectError();
    }

    private void ActiveAds()
    {
        // With no connection the scene reloads at once. If the ads component is disabled, it is
        // enabled and the scene reloads. Otherwise only the interstitial is shown, and this method
        // does no reload.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            LoadScene();
        }
        else
        {
            if (!ads.isActiveAndEnabled)
            {
                ads.enabled = true;
                LoadScene();
            }
            else
            {
                ads.ShowInter();
            }

        }
    }

    private void DetectError()
    {
        // More than two loaded scenes counts as an error, and everything is replaced by scene 0 in
        // single mode.
        if (SceneManager.sceneCount > 2)
        {
            SceneManager.LoadScene(0);
            print("error");
        }
    }

    //---------------------------------Demo Map------------------------------------------

    private void DemoMap()
    {
        isDemo = true;
        // The demo hides the player and the movement canvas, then builds a map with enemies for
        // the camera to watch.
        Player.SetActive(false);
        CanvasMove.SetActive(false);
        UiButton.transform.GetChild(1).gameObject.SetActive(false);
        groundController.GetRandomMap();
        gameManager.targetPoint.SetDefaultTargetAndGoTarget();
        gameManager.getEnemy();
        gameManager.GetComponent<GroundController>().ActiveScale();

        // Polls every 5 seconds while isDemo stays true; Play ends it with StopAllCoroutines.
        StartCoroutine(GenForeverDemo(5));
        cameraController.ChangeDemoTarget();
    }

    private IEnumerator GenForeverDemo(float t)
    {
        while (isDemo)
        {
            yield return new WaitForSeconds(t);
            // Once at most one enemy remains in use, the demo clears them and builds a fresh
            // random map with new enemies.
            if (gameManager.enemyPool.listUsed.Count <= 1)
            {
                gameManager.KillAllEnemy();
                groundController.GetRandomMap();
                gameManager.targetPoint.SetDefaultTargetAndGoTarget();
                gameManager.getEnemy();
                gameManager.GetComponent<GroundController>().ActiveScale();
                Resources.UnloadUnusedAssets();
            }
        }
    }

    private void Update()
    {
        QuitGame();
        CountTimeToActiveSkill();
        DetectWin();

    }

    private void QuitGame()
    {
        // Counts down every frame; once it drops below zero the pending quit is cancelled, so two
        // presses must fall within 2 seconds.
        delayShowMss -= Time.deltaTime;
        if (delayShowMss < 0)
        {
            quitBool = false;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {

            if (quitBool)
            {
                Application.Quit();
                print("App quit");
            }
            else
            {
                // The first press arms the quit and restarts the 2-second window.
                ToastPlugin.ToastHelper.ShowToast("Press back again to quit", false);
                delayShowMss = 2;
                quitBool = true;
            }
        }
    }
    //--------------------------- Button Click --------------------------------------------------

    public void PlayAgain()
    {
        ActiveAds();
    }

    public void LoadScene()
    {
        // Unloads the level scene and loads it again additively, keeping the scene that loaded it.
        // The static isReset then makes Start call Play.
        SceneManager.UnloadSceneAsync(1);

        SceneManager.LoadScene(1, LoadSceneMode.Additive);
    }

    public void Play()
    {
        FirebaseAnalytics.LogEvent("Click_Play", "Play", 1);
        audioController.PlayMusicBackground();

        // Stops the demo loop before clearing its enemies and building the round's map, targets
        // and enemies.
        StopAllCoroutines();
        gameManager.KillAllEnemy();
        groundController.GetRandomMap();
        gameManager.targetPoint.SetDefaultTargetAndGoTarget();
        gameManager.getEnemy();
        UiButton.transform.GetChild(0).gameObject.SetActive(false);
        UiButton.transform.GetChild(1).gameObject.SetActive(true);
        CanvasMove.SetActive(true);
        isDemo = false;
        isWin = false;
        isGameOver = false;
        Player.SetActive(true);
        UIStartGame.SetActive(false);
        // Restores the physics that DetectWin turns off when a round is won.
        Player.GetComponent<Rigidbody>().isKinematic = false;

        // Movement starts only after a one-second delay, when AllowEnemyMove flips isPLay.
        StartCoroutine(AllowEnemyMove(1));
        Resources.UnloadUnusedAssets();

        Player.transform.GetChild(4).gameObject.SetActive(false); // DIS ACTIVE CRW
        isReset = true;
        UiGamePlay.SetActive(true);
        uiManager.UpdateCoundKill(0);


        // Refreshes the name label in case the name changed on the start screen.
        GetComponentInChildren<PlayerName>().UpdateName();

        
    }

    private IEnumerator AllowEnemyMove(float time)
    {
        yield return new WaitForSeconds(time);
        gameManager.GetComponent<GroundController>().ActiveScale();
        // Toggles rather than sets; starting from the false of a fresh scene load, this turns play
        // on.
        isPLay = !isPLay;
    }

    //-----------------------------------End Game ---------------------------------------------
    private bool DetectWin()
    {
        // A win needs the player active, no earlier win this round, and no children left under
        // enemyParent.
        if (Player.activeSelf && !isWin &&  gameManager.enemyParent.transform.childCount == 0)
        {
            // Freezes the player's physics so the winning ball stays in place.
            Player.GetComponent<Rigidbody>().isKinematic = true;
            isWin = true;
            audioController.StopBgMusic();
            audioController.PlayOneHit(2);
            
            Player.transform.GetChild(4).gameObject.SetActive(true); // ACTIVE CRW
            UiGameEnd.SetActive(true);
            CanvasMove.SetActive(false);
            UiGamePlay.SetActive(false);

            Player.transform.localRotation = Quaternion.Euler(0, 180, 0);

            UiButton.transform.GetChild(0).gameObject.SetActive(true);
            UiButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(true); // ACTIVE REPLAY BUTTON AND QUIT BUTTON

            UiButton.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            UiButton.transform.GetChild(1).gameObject.SetActive(false);

            // A win always reports rank 1 together with the player's kill count.
            uiManager.UpdateUiGameEnd(1, Player.GetComponent<Infomation>().countKill);

            FirebaseAnalytics.LogEvent("Player_top", "top", 1);
            FirebaseAnalytics.LogEvent("Player_kill", "kill", Player.GetComponent<Infomation>().countKill);
            ratenow.ActiveRate();
            print("adas");
        }
        return false;
    }

    public void GameOver()
    {
        isGameOver = true;
        audioController.StopBgMusic();
        audioController.PlayOneHit(1, true);
        Handheld.Vibrate();
        UiGameEnd.SetActive(true);
        CanvasMove.SetActive(false);
        UiButton.transform.GetChild(0).gameObject.SetActive(true);
        UiButton.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        UiButton.transform.GetChild(1).gameObject.SetActive(false);
        UiButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(true); // ACTIVE REPLAY BUTTON AND QUIT BUTTON
        // Rank counts the enemies still in use plus the player; for example, three enemies left
        // gives rank 4.
        uiManager.UpdateUiGameEnd(gameManager.enemyPool.listUsed.Count + 1, Player.GetComponent<Infomation>().countKill);
        FirebaseAnalytics.LogEvent("Player_top", "top", gameManager.enemyPool.listUsed.Count + 1);
        FirebaseAnalytics.LogEvent("Player_kill", "kill", Player.GetComponent<Infomation>().countKill);
        UiGamePlay.SetActive(false);
    }

    //-----------------------------UI Setting Manager ----------------------------------------

    private void CountTimeToActiveSkill()
    {
        // The cooldown only runs during an active round.
        if (!isPLay || isGameOver || isWin)
            return;
        waitTimeSkillActive += Time.deltaTime;
        if (waitTimeSkillActive < maxTimeWaitActiveSkill)
            blockActiveSkill = true;
        else
        {
            // At the maximum the value is clamped and the skill is unblocked.
            waitTimeSkillActive = maxTimeWaitActiveSkill;
            blockActiveSkill = false;
        }
        // Maps the wait time onto 0 to 100. With the 10-second maximum, 4 seconds gives 4 * 10 =
        // 40, so the button fill reads 0.4.
        float time = waitTimeSkillActive * (100 / maxTimeWaitActiveSkill);
        uiManager.UpdateTimeActiveSkill(time);
    }

    public void ActiveSkill()
    {
        // Fires only once the cooldown is full and play has started; resetting the wait time
        // restarts the cooldown bar.
        if (!blockActiveSkill && isPLay)
        {
            playerInfor.SkillActive();
            waitTimeSkillActive = 0;
            audioController.PlayOneHit(4);
        }
    }

    public void btnSetting()
    {
        if(!isSetting)
        {
            // The panel animator gets the active or disactive trigger depending on the current
            // state, and then the flag flips.
            SettingObj.transform.GetChild(0).GetComponent<Animator>().SetTrigger("active");
        }
        else
        {
            SettingObj.transform.GetChild(0).GetComponent<Animator>().SetTrigger("disactive");
        }
            
        isSetting = !isSetting;
    }

    public void RateUs()
    {
        // Opens the Android store listing for rate_id_android; this method has no platform check.
        Application.OpenURL("market://details?id=" + rate_id_android);
    }

    public void MusicController(bool isStart)
    {
        // isStart false is a button press: the sprite is set for the new state and then the flag
        // flips. isStart true only redraws, using sprite 0 for unmuted and sprite 1 for muted.
        if (!isStart)
        {

            if (!isMuteMusic)
            {
                // Example: pressing while unmuted shows sprite 1 and sets isMuteMusic true, which
                // matches the redraw rule.
                btnMusic.GetComponent<Image>().sprite = musiscSprite[1];
            }
            else
            {
                btnMusic.GetComponent<Image>().sprite = musiscSprite[0];
            }

            isMuteMusic = !isMuteMusic;
        }
        else
        {
            if (!isMuteMusic)
            {
                btnMusic.GetComponent<Image>().sprite = musiscSprite[0];
            }
            else
            {
                btnMusic.GetComponent<Image>().sprite = musiscSprite[1];
            }
        }
    }
    public void SoundController(bool isStart)
    {
        // Same toggle-or-redraw logic as MusicController, using soundSprite and isMuteSound.
        if (!isStart)
        {

            if (!isMuteSound)
            {
                btnSound.GetComponent<Image>().sprite = soundSprite[1];
            }
            else
            {
                btnSound.GetComponent<Image>().sprite = soundSprite[0];
            }

            isMuteSound = !isMuteSound;
        }
        else
        {
            if (!isMuteSound)
            {
                btnSound.GetComponent<Image>().sprite = soundSprite[0];
            }
            else
            {
                btnSound.GetComponent<Image>().sprite = soundSprite[1];
            }
        }
    }
}
