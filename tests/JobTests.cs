// One short test for each job in shared/JOBS.md, driven as the host's commands drive the game.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class JobTests : GameTest
{
    static string Text(string name)
    {
        return Get<Text>(name).text;
    }

    static GameObject[] Enemies
    {
        // Every child of enemyParent, in child order.
        get { return Manager.enemyParent.transform.Cast<Transform>().Select(t => t.gameObject).ToArray(); }
    }

    // Keeps the player near the centre while game time passes, as a player steering would.
    void Survive(float seconds)
    {
        // The player is put back at the centre before each half-second wait, so 14 seconds take 28
        // waits; a remainder shorter than 0.5 still gets a full wait.
        for (float t = 0; t < seconds; t += 0.5f)
        {
            Player.transform.position = new Vector3(0, 0.5f, 0);
            Run("wait 0.5");
        }
    }

    // Starts a game and puts an enemy against the player, so that the two bump.
    GameObject Bump()
    {
        Play();
        GameObject enemy = Enemies[0];
        // The enemy starts 0.9 to the player's +x side, so after the bump the player moves toward
        // -x and the enemy toward +x.
        Player.transform.position = new Vector3(0, 0.5f, 0);
        enemy.transform.position = new Vector3(0.9f, 0.5f, 0);
        Run("wait 0.04");
        return enemy;
    }

    [Fact]
    public void Job01_LaunchAndDemo()
    {
        // After a second the demo runs: two scenes loaded, the player hidden, 11 enemies with 11
        // distinct names, and more than half of them moving over 0.5 in the next second.
        Run("wait 1");
        Assert.Equal(2, SceneManager.sceneCount);
        Assert.True(Scene.isDemo);
        Assert.False(Player.activeSelf);
        Assert.Equal(11, Enemies.Length);
        string[] names = Engine.objects.Where(go => go.GetComponent<EnemyName>() is EnemyName label && label.enemyTarget != null)
            .Select(go => go.transform.GetChild(0).GetComponent<Text>().text).ToArray();
        Assert.Equal(11, names.Distinct().Count());
        Vector3[] start = Enemies.Select(e => e.transform.position).ToArray();
        Run("wait 1");
        Assert.True(Enemies.Where((e, i) => (e.transform.position - start[i]).magnitude > 0.5f).Count() > Enemies.Length / 2);

        // Ten enemies are killed; within 5 s the demo is back to 11.
        foreach (GameObject enemy in Enemies.Skip(1))
            Manager.enemyPool.KillEnemy(enemy);
        Run("wait 5");
        Assert.Equal(11, Enemies.Length);
    }

    [Fact]
    public void Job02_Play()
    {
        // Play logs the click and the music and swaps the start UI for the game UI, but isPLay
        // turns true only after the 1.1 s wait, by which time the map is below a scale of 10.
        Run("wait 0.1", "send SceneController Play");
        Assert.Contains("Analytics: Click_Play Play=1", Log);
        Assert.Contains("Speaker: music", Log);
        Assert.True(Player.activeSelf);
        Assert.Equal("No Name", Text("Label"));
        Assert.Equal("0", Text("KillNumber"));
        Assert.False(Find("UIStartGame").activeSelf);
        Assert.True(Find("UiGamePlay").activeSelf);
        Assert.Equal(11, Enemies.Length);
        Assert.False(Scene.isPLay);
        Run("wait 1.1");
        Assert.True(Scene.isPLay);
        Assert.True(Find("Map" + Scene.indexMap).transform.localScale.x < 10);
    }

    [Fact]
    public void Job03_Steer()
    {
        Play();
        // A drag of (1, 0) turns the player to face +x; (0, -100) turns it to -z, and 0.2 s later
        // it has moved that way.
        Run("drag 1 0", "wait 0.02");
        Assert.True(Player.transform.forward.x > 0.99f);
        Vector3 start = Player.transform.position;
        Run("drag 0 -100", "wait 0.02");
        Assert.True(Player.transform.forward.z < -0.99f);
        Run("wait 0.2");
        Assert.True(Player.transform.position.z < start.z);
    }

    [Fact]
    public void Job04_EnemyAI()
    {
        Play();
        Run("wait 1");
        // At least 8 of the 11 enemies move faster than 1; a chasing enemy targets another ball
        // with Infomation, and any other enemy heads to a point within 0.5 of a goTarget.
        Assert.True(Enemies.Count(e => e.GetComponent<Rigidbody>().velocity.magnitude > 1) >= 8);
        foreach (EnemyMovement ai in Enemies.Select(e => e.GetComponent<EnemyMovement>()))
        {
            if (ai.strategy == EnemyMovement.Strategy.STRATEGY_OBJ)
                Assert.True(ai.objTarget != ai.gameObject && ai.objTarget.GetComponent<Infomation>() != null);
            else
                Assert.Contains(Manager.targetPoint.goTargetPos, t => (t.position - (Vector3)Field(ai, "target")).magnitude < 0.5f);
        }
        // Over 14 more seconds at least one enemy uses its skill.
        Survive(14);
        Assert.Contains(Enemies, e => e.GetComponent<EnemyMovement>().lastTimeActiveSkill > 0);
    }

    [Fact]
    public void Job05_Bump()
    {
        GameObject enemy = Bump();
        Assert.True(Player.GetComponent<Rigidbody>().velocity.x < 0);
        Assert.True(enemy.GetComponent<Rigidbody>().velocity.x > 0);
        Assert.Contains("Speaker: hit", Log);
        Assert.Contains(Manager.hitEffect.transform.Cast<Transform>(), t => t.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void Job06_KillAndGrow()
    {
        GameObject enemy = Bump();
        // Moved to x = 8 the enemy falls off and the player, as last hitter, gets the kill: one
        // kill, size 0.5, scale 1.5, higher speed, attack and inertia, the funny effect, a field
        // of view of 40 and the kill sound.
        enemy.transform.position = new Vector3(8, 0.5f, 0);
        Run("wait 2");
        Assert.False(enemy.activeSelf);
        Assert.Equal(10, Manager.enemyPool.listUsed.Count);
        Assert.Contains(Manager.deadEffect.transform.GetChild(0).Cast<Transform>(), coin => coin.gameObject.activeSelf);
        Infomation info = Player.GetComponent<Infomation>();
        Assert.Equal(1, info.countKill);
        Assert.Equal("1", Text("KillNumber"));
        Assert.Equal(0.5f, info.size);
        Assert.Equal(1.5f, Player.transform.localScale.x, 3);
        Assert.True(info.normalSpeed > 1.5f && info.atackPower > 5 && info.inertiaPower > 3);
        Assert.Contains(info.funnyEffect.transform.Cast<Transform>(), t => t.gameObject.activeSelf);
        Assert.Matches("effects: .*FunnyEffect. on No Name.*Coin0 at", Game.Show());
        Assert.Equal(40, Camera.main.fieldOfView);
        Assert.Contains("Speaker: kill", Log);
    }

    [Fact]
    public void Job07_Skill()
    {
        Play();
        // Ten seconds fill the skill bar to 1 and light the glow and the button's animation.
        Survive(10);
        Assert.Equal(1, Get<Image>("Fill").fillAmount);
        Assert.True(Find("SkillGlow").activeSelf);
        Assert.True(Get<Animator>("SkillButton").enabled);
        Assert.Matches("images: Fill=1,(.|\n)*SkillGlow(.|\n)*cooldown ", Game.Show());
        Infomation info = Player.GetComponent<Infomation>();
        float speed = info.normalSpeed;
        // The skill sets speed 8 and attack 10 for about half a second; after 0.6 s the speed is
        // back, the speed-up effect plays, the fill restarts from near 0 and the active cooldown
        // image shows a fraction between 0 and 1.
        Run("send SceneController ActiveSkill", "wait 0.02");
        Assert.Equal(8, info.normalSpeed);
        Assert.Equal(10, info.atackPower);
        Assert.Contains("Speaker: skill", Log);
        Run("wait 0.6");
        Assert.Equal(speed, info.normalSpeed);
        Assert.Contains(Manager.speedUpEffect.transform.Cast<Transform>(), t => t.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(Get<Image>("Fill").fillAmount < 0.1f);
        Image cooldown = Engine.objects.First(go => go.activeInHierarchy && go.name == "Cooldown").GetComponent<Image>();
        Assert.InRange(cooldown.fillAmount, 0, 1);
    }

    [Fact]
    public void Job08_ShrinkingPlatform()
    {
        Play();
        Transform map = Find("Map" + Scene.indexMap).transform;
        Transform goTarget = Manager.targetPoint.goTargetPos[0];
        // distance is the goTarget's horizontal distance from the origin.
        float scale = map.localScale.x, distance = new Vector3(goTarget.position.x, 0, goTarget.position.z).magnitude;
        Run("wait 2");
        // Frames last 0.02 s, so 2 s are 100 frames; at 0.0015 per frame the map loses 0.15 of
        // scale, and the goTarget moves in by the same ratio.
        Assert.Equal(scale - 0.0015f * 100, map.localScale.x, 3);
        Assert.Equal(distance * map.localScale.x / scale, new Vector3(goTarget.position.x, 0, goTarget.position.z).magnitude, 3);
        // The debug text shows the map scale as Vector3.ToString gives it.
        Assert.Equal(map.localScale.ToString(), Text("DebugText"));
        // Once all enemies are killed the round is won and the map stops shrinking: a second later
        // the scale has not changed.
        Player.transform.position = new Vector3(0, 0.5f, 0);
        Manager.KillAllEnemy();
        Run("wait 0.1");
        scale = map.localScale.x;
        Run("wait 1");
        Assert.Equal(scale, map.localScale.x);
    }

    [Fact]
    public void Job09_Win()
    {
        // Killing every enemy wins: the player's crown, child 4, appears, the end UI shows rank 1
        // and 0 kills, analytics record both, and the rate panel opens.
        Play();
        Manager.KillAllEnemy();
        Run("wait 0.04");
        Assert.True(Scene.isWin);
        Assert.True(Player.transform.GetChild(4).gameObject.activeSelf);
        Assert.Contains("Crown", Game.Show());
        Assert.Contains("Speaker: win", Log);
        Assert.True(Find("UiGameEnd").activeSelf);
        Assert.Equal("1", Text("Top"));
        Assert.Equal("0", Text("Kills"));
        Assert.True(Find("ReplayQuit").activeInHierarchy);
        Assert.Contains("Analytics: Player_top top=1", Log);
        Assert.Contains("Analytics: Player_kill kill=0", Log);
        Assert.True(Find("RatePanel").activeSelf);
    }

    [Fact]
    public void Job10_GameOver()
    {
        Play();
        // Moved to x = 9 the player falls: game over, hidden player, vibration, and a rank of the
        // enemies left plus one.
        Player.transform.position = new Vector3(9, 0.5f, 0);
        Run("wait 2");
        Assert.True(Scene.isGameOver);
        Assert.False(Player.activeSelf);
        Assert.Contains("Speaker: gameover", Log);
        Assert.Contains("Phone: vibrate", Log);
        Assert.Equal((Manager.enemyPool.listUsed.Count + 1).ToString(), Text("Top"));
        Assert.Contains("Analytics: Player_top top=", Log);
        Assert.True(Find("ReplayQuit").activeInHierarchy);
    }

    [Fact]
    public void Job11_PlayAgain()
    {
        Play();
        // With the network off PlayAgain logs a connection error and leaves the AdsManager
        // disabled, yet the round still restarts out of the demo.
        Run("network off", "send SceneController PlayAgain", "wait 0.02");
        Assert.Contains("Error. Check internet connection!", Log);
        Assert.False(Get<AdsManager>("AdsManager").enabled);
        Assert.False(Scene.isDemo);
        Assert.True(Player.activeSelf);

        // With the network on the ads config lands and after 3 s the Admob interstitial is loaded;
        // the next PlayAgain shows it on the spot, a new SceneController exists a frame later, and
        // the show time is stored.
        Run("network on", "send SceneController PlayAgain", "wait 0.04");
        Await("AdsLog: fbInterID");
        Run("wait 3");
        Assert.True(Get<AdsManager>("AdsManager").enabled);
        Assert.Contains("AdsLog: Admob Interstitial loaded", Log);
        SceneController before = Scene;
        Run("send SceneController PlayAgain");
        Assert.Contains("Screen: Admob interstitial admob-inter-1", Log);
        Run("wait 0.02");
        Assert.NotSame(before, Scene);
        Assert.True(PlayerPrefsX.GetLong("time_show_ads") > 0);
    }

    [Fact]
    public void Job12_PlayerName()
    {
        // Typing before Play saves Bob and shows it on the label at a positive height, with
        // Click_Play logged once; after Reset the field shows the saved name, and typing nothing
        // removes it.
        Run("type Bob", "send SceneController Play", "wait 0.1");
        Assert.Equal("Bob", PlayerPrefs.GetString("player_name"));
        Assert.Equal("Bob", Text("Label"));
        Assert.Single(Regex.Matches(Log, "Click_Play"));
        Assert.True(Get<Text>("Label").transform.position.y > 0);
        Reset();
        Assert.Contains("name field: Bob", Game.Show());
        Run("type");
        Assert.False(PlayerPrefs.HasKey("player_name"));
    }

    [Fact]
    public void Job13_SettingsMusicAndSound()
    {
        // The settings button alternates the panel's active and disactive triggers.
        Run("wait 0.1", "send SceneController btnSetting");
        Assert.Equal("active", Get<Animator>("SettingPanel").lastTrigger);
        Run("send SceneController btnSetting");
        Assert.Equal("disactive", Get<Animator>("SettingPanel").lastTrigger);
        // Muting music and sound switches the sprites to music_off and sound_off, and muted sound
        // keeps hits out of the log; a second MusicController call logs the music unmuted.
        Run("send SceneController Play", "send SceneController MusicController false", "wait 0.02");
        Assert.True(SceneController.isMuteMusic);
        Assert.Equal("music_off", Get<Image>("Music").sprite.name);
        Assert.Contains("Speaker: music muted", Log);
        Run("send SceneController SoundController false");
        Assert.True(SceneController.isMuteSound);
        Assert.Equal("sound_off", Get<Image>("Sound").sprite.name);
        Assert.Contains("Music=music_off, Sound=sound_off", Game.Show());
        Run("wait 1.1", "send SceneController MusicController false", "wait 0.02");
        Assert.Contains("Speaker: music unmuted", Log);
        Assert.DoesNotContain("Speaker: hit", Log);
    }

    [Fact]
    public void Job14_RateUs()
    {
        Run("wait 0.1", "send SceneController RateUs");
        Assert.Contains("Phone: open market://details?id=YOUR_ANDROID_PACKAGE_ID", Log);
    }

    [Fact]
    public void Job15_Quit()
    {
        // A back shows the toast; a second back one second later quits.
        Run("wait 0.1", "back", "wait 0.02");
        Assert.Contains("Toast: Press back again to quit", Log);
        Assert.False(Game.Over);
        Run("wait 1", "back", "wait 0.02");
        Assert.True(Game.Over);
        Assert.Contains("Phone: quit", Log);
    }

    [Fact]
    public void Job16_RemoteAdConfig()
    {
        // The sample config's FB interstitial ID is empty, as the logged line shows.
        Run("wait 0.1", "send SceneController PlayAgain", "wait 0.04");
        Await("AdsLog: fbInterID");
        Assert.Contains("Fetching data...", Log);
        Assert.Contains("AdsLog: fbbannerId fb-banner-1,adMobBannerId admob-banner-1", Log);
        Assert.Contains("AdsLog: fbInterID ,adMobInterID admob-inter-1", Log);
    }

    [Fact]
    public void Job17_Ads()
    {
        // With that empty ID the FB interstitial fails and the Admob one loads within 3 s; the FB
        // banner loads; the first reward click loads a video, the second shows it and rewards 1;
        // the interstitial click shows and closes the Admob ad.
        Run("wait 0.1", "send SceneController PlayAgain", "wait 0.04");
        Await("AdsLog: fbInterID");
        Run("wait 3");
        Assert.Contains("AdsLog: FB Interstitial failed to load with error", Log);
        Assert.Contains("AdsLog: Admob Interstitial loaded", Log);
        Run("send AdsManager BannerRequest", "wait 0.02");
        Assert.Contains("AdsLog: FB banner loaded", Log);
        Run("send AdsManager buttonRewardCLick", "wait 0.02");
        Assert.Contains("AdsLog: Admob HandleRewardBasedVideoLoaded event received", Log);
        Run("send AdsManager buttonRewardCLick");
        Assert.Contains("HandleRewardBasedVideoRewarded event received for 1 reward", Log);
        Run("send AdsManager buttonInterClick");
        Assert.Contains("Screen: Admob interstitial", Log);
        Assert.Contains("AdsLog: Admob Interstitial Closed", Log);
    }

    [Fact]
    public void Job18_Trailers()
    {
        // After the first trailers' reply the Video folder is emptied and a cache file for Color
        // Hop is made; rebooting with that app installed deletes it and downloads Ball Run.
        Await("StreamVideo: Get Detail Complete");
        Run("wait 0.1");
        string video = Path.Combine(dataPath, "Video"), cached = Path.Combine(video, "com.example.colorhop.mp4");
        Directory.Delete(video, true);
        Directory.CreateDirectory(video);
        File.WriteAllText(cached, "");
        Reboot("com.example.colorhop");
        Run("wait 0.1");
        Assert.False(File.Exists(cached));
        Assert.True(File.Exists(Path.Combine(video, "com.example.ballrun.mp4")));
        // Stopping moves the StreamVideo object to x = -1000 and the next title is Block Stack,
        // Color Hop being installed; opening it logs the app name with underscores and opens its
        // store page.
        Run("send StreamVideo StartingPlayVideo", "wait 0.1", "send StreamVideo PlayVideoOnReady");
        Assert.Equal("Ball Run", Text("Title"));
        Assert.Contains("Screen: trailer com.example.ballrun.mp4 playing", Log);
        Run("send StreamVideo StopVideo", "wait 0.1");
        Assert.Equal(-1000, Find("StreamVideo").transform.position.x);
        Assert.Equal("Block Stack", Text("Title"));
        Run("send StreamVideo OpenAppRef");
        Assert.Contains("Analytics: Open_ref_app_Block_Stack", Log);
        Assert.Contains("Phone: open http://play.google.com/store/apps/details?id=com.example.blockstack", Log);
    }

    [Fact]
    public void Job19_FpsLabel()
    {
        // Frames last 0.02 s, so the label reads 20.0 ms and 50 fps, and only the last frame's
        // single label is kept.
        Run("wait 3");
        Assert.Equal(new[] { "20.0 ms (50 fps)" }, Engine.labels);
    }

    [Fact]
    public void Job20_AppStoreHandler()
    {
        Run("send AppstoreHandler openAppInStore 123", "send AppstoreHandler appstoreClosed");
        Assert.Contains("AppstoreHandler:: Cannot open Appstore in Editor.", Log);
        Assert.Contains("AppstoreHandler:: Appstore closed.", Log);
    }

    [Fact]
    public void Job21_CountdownHelper()
    {
        // A 60 s countdown just started has 59 to 60 s left; moved to a start 75 s ago it is past
        // its end and TimeLeft stays at zero rather than going negative; currentTimeMillis is
        // within a second before the wall clock.
        GlobalCountDown.StartCountDown(TimeSpan.FromSeconds(60));
        Assert.InRange(GlobalCountDown.TimeLeft.TotalSeconds, 59, 60);
        GlobalCountDown.TimeStarted = DateTime.UtcNow.AddSeconds(-75);
        Assert.Equal(TimeSpan.Zero, GlobalCountDown.TimeLeft);
        Assert.InRange(GlobalCountDown.currentTimeMillis() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 0);
    }

    [Fact]
    public void Job22_SceneGuard()
    {
        Run("wait 0.1");
        // Loading scene 1 again as an additive scene ends with only scene 0 loaded and an error
        // logged.
        SceneManager.LoadScene(1, LoadSceneMode.Additive);
        Run("wait 0.04");
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.Equal(0, SceneManager.loaded[0].index);
        Assert.Contains("error", Log);
    }
}
