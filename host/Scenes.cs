// The engine's part of loading: builds the objects of scene 0, scene 1 and the two prefabs, with the
// components, tags, layers and field values that the scripts look up. No art: materials, sprites and
// clips are named blank placeholders.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Register runs before any scene loads. Scene0 and Scene1 run when SceneManager loads those
/// indices, and Scene1 uses the templates that Register made.
/// </summary>
static class Scenes
{
    /// <summary>
    /// The layer numbers for the floors and dead zone, and for the player and enemy balls.
    /// </summary>
    const int Ground = 8, Balls = 9;
    /// <summary>
    /// Two maps, each with 12 spawn points and 8 go-targets under AllPoint.
    /// </summary>
    const int MapCount = 2, SpawnPoints = 12, GoTargets = 8;
    static GameObject enemyPrefab, enemyNamePrefab;

    public static void Register()
    {
        GameObject holder = Make("Prefabs", null);
        // The holder is inactive, so both templates are inactive in the hierarchy and Game.Show
        // skips them; they exist from Register on, before either scene loads.
        holder.SetActive(false);
        enemyPrefab = Enemy(holder.transform);
        // Child order matters: Game.Show reads child 0 of a name label as its Text and child 1 as
        // its cooldown Image.
        enemyNamePrefab = Make("EnemyName", holder.transform);
        enemyNamePrefab.AddComponent<EnemyName>();
        Make("Name", enemyNamePrefab.transform).AddComponent<Text>();
        Make("Cooldown", enemyNamePrefab.transform).AddComponent<Image>();
        // Loading scene 0 or 1 runs the builder at that index.
        SceneManager.builders[0] = Scene0;
        SceneManager.builders[1] = Scene1;
    }

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent);
        // The position is set after parenting, so it is local: Make("Crown", player.transform, 0,
        // 0.7f, 0) lies 0.7 above the player. Scale is reset to one.
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localScale = Vector3.one;
        return go;
    }

    // Sets a field as Unity's scene loader does, private [SerializeField] fields included.
    static void Set(object target, string field, object value)
    {
        // Private fields are found only when declared on the target's own type. A private field of
        // a base class, or a wrong name, gives a null FieldInfo, and SetValue then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static T[] Named<T>(Func<string, T> make, params string[] names)
    {
        // Makes one object per name, in the given order: Named(n => new Material(n), "red",
        // "green", "yellow") gives red, green and yellow at indices 0 to 2.
        return Array.ConvertAll(names, n => make(n));
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Group(string name, Transform parent, int count, bool active)
    {
        GameObject group = Make(name, parent);
        // Children are named by index: Group("FunnyEffect", t, 3, false) gives FunnyEffect0 to
        // FunnyEffect2, each inactive under an active group.
        for (int i = 0; i < count; i++)
            Make(name + i, group.transform).SetActive(active);
        return group;
    }

    static GameObject Enemy(Transform parent)
    {
        GameObject enemy = Make("Enemy", parent);
        // Game.Show reports objects tagged Enemy as enemy balls.
        enemy.tag = "Enemy";
        enemy.layer = Balls;
        enemy.AddComponent<Rigidbody>();
        enemy.AddComponent<SphereCollider>();
        enemy.AddComponent<NavMeshAgent>();
        EnemyMovement movement = enemy.AddComponent<EnemyMovement>();
        Infomation info = enemy.AddComponent<Infomation>();
        // Set reaches the private enemyMesh field, here the renderer of a Model child.
        Set(movement, "enemyMesh", Make("Model", enemy.transform).AddComponent<MeshRenderer>());
        info.funnyEffect = Group("FunnyEffect", enemy.transform, 3, false);
        Make("NameAnchor", enemy.transform, 0, 0.8f, 0);
        return enemy;
    }

    static void Scene0()
    {
        GameObject ads = Make("AdsManager", null);
        AdsManager manager = ads.AddComponent<AdsManager>();
        // The ads manager is added disabled, and both ad loaders share it.
        manager.enabled = false;
        manager.showBannerAtBottom = true;
        ads.AddComponent<AdmobLoadAds>().adsManager = manager;
        ads.AddComponent<FacebookLoadAds>().adsManager = manager;

        GameObject rate = Make("RateMeNow", null);
        rate.AddComponent<RateMeNow>();
        // RateMeNow.ActiveRate shows child 0, so this panel must be RateMeNow's first child; it
        // starts hidden.
        GameObject panel = Make("RatePanel", rate.transform);
        Label("RateText", panel.transform, "Rate us");
        panel.SetActive(false);

        // Parked at -1000 on every axis. Its children are Trailer, Part1 to Part3, Tagline and
        // Title, in that order, and only Tagline and Title carry a Text.
        GameObject video = Make("StreamVideo", null, -1000, -1000, -1000);
        StreamVideo stream = video.AddComponent<StreamVideo>();
        video.AddComponent<VideoPlayer>();
        stream.image = Make("Trailer", video.transform).AddComponent<RawImage>();
        for (int i = 1; i < 6; i++)
        {
            GameObject child = Make(i == 4 ? "Tagline" : i == 5 ? "Title" : "Part" + i, video.transform);
            if (i >= 4)
                child.AddComponent<Text>();
        }
        // All six children start inactive, Trailer included.
        foreach (Transform child in video.transform)
            child.gameObject.SetActive(false);

        Make("AppstoreHandler", null).AddComponent<AppstoreHandler>();
        Make("Fps", null).AddComponent<Fps>();
    }

    static void Scene1()
    {
        GameObject root = Make("SceneController", null);
        // SceneController sits on the root, so CameraController.Awake can find it with
        // GetComponentInParent from the camera below.
        SceneController scene = root.AddComponent<SceneController>();
        UIManager ui = root.AddComponent<UIManager>();
        AudioController audio = root.AddComponent<AudioController>();
        root.AddComponent<ListName>();
        audio.musicBackground = new AudioClip("music");
        // The order must match the indices listed in AudioController's soundClips comment.
        audio.soundClips = Named(n => new AudioClip(n), "hit", "gameover", "win", "kill", "skill");

        GameObject cameraObject = Make("Main Camera", root.transform);
        // The MainCamera tag is what lets Camera.main find this camera in Game.Show.
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraController>();

        // The game: its manager, the pool, the player, the maps and their points, effects and floors.
        GameObject game = Make("GameManager", root.transform);
        GameManager manager = game.AddComponent<GameManager>();
        GroundController ground = game.AddComponent<GroundController>();
        TargetPoint targets = game.AddComponent<TargetPoint>();
        NavMeshSurface surface = game.AddComponent<NavMeshSurface>();
        manager.numOfEnemy = 11;
        manager.targetPoint = targets;
        manager.enemyMat = Named(n => new Material(n), "red", "green", "yellow");
        manager.playerMat = Named(n => new Material(n), "cat", "dog", "panda");
        manager.MatMap = Named(n => new Material(n), "grass", "sand", "snow");
        // The pool gets the inactive enemy template through its private enemyPrefab field.
        Set(Make("EnemyPool", game.transform).AddComponent<EnemyPool>(), "enemyPrefab", enemyPrefab);
        manager.enemyParent = Make("Enemies", game.transform);

        GameObject player = Make("Player", game.transform, 0, 0.5f, 0);
        // Tagged ballPlayer, so Game.Show lists it as the player.
        player.tag = "ballPlayer";
        player.layer = Balls;
        player.AddComponent<Rigidbody>();
        player.AddComponent<SphereCollider>();
        Infomation info = player.AddComponent<Infomation>();
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        MeshRenderer model = Make("Model", player.transform).AddComponent<MeshRenderer>();
        // One renderer serves as both the ball model transform and the private catMesh.
        movement.ballModel = model.transform;
        Set(movement, "catMesh", model);
        info.funnyEffect = Group("FunnyEffect", player.transform, 3, false);
        Make("Shadow", player.transform);
        Make("Trail", player.transform);
        GameObject crown = Make("Crown", player.transform, 0, 0.7f, 0);
        crown.SetActive(false);
        Set(movement, "crown", crown);
        manager.Player = player;

        GameObject mapGround = Make("MapGround", game.transform);
        ground.Map = new Transform[MapCount];
        for (int i = 0; i < MapCount; i++)
        {
            GameObject map = Make("Map" + i, mapGround.transform);
            // Each map is scaled 10 by 1 by 10. Its Ground child sits 0.5 below it on the Ground
            // layer, with a box collider.
            map.transform.localScale = new Vector3(10, 1, 10);
            GameObject floor = Make("Ground", map.transform, 0, -0.5f, 0);
            floor.layer = Ground;
            floor.AddComponent<MeshRenderer>();
            floor.AddComponent<BoxCollider>();
            ground.Map[i] = map.transform;
        }
        ground.MapGround = mapGround;
        ground.navMeshSurface = surface;
        ground.point = Make("point", game.transform);
        // GroundController and TargetPoint both get the scene controller through a private field
        // of the same name.
        Set(ground, "sceneController", scene);
        Set(targets, "sceneController", scene);

        // AllPoint: per map, spawn points on a ring (map positions) and go-targets in unit space.
        GameObject allPoint = Make("AllPoint", ground.point.transform);
        GameObject spawns = Make("TargetObj", allPoint.transform), goTargets = Make("GotargetObj", allPoint.transform);
        for (int m = 0; m < MapCount; m++)
        {
            GameObject spawnGroup = Make("Map" + m, spawns.transform), goGroup = Make("Map" + m, goTargets.transform);
            for (int i = 0; i < SpawnPoints; i++)
            {
                // Spawn i of map m sits at angle 2π(i + m/2)/12 on a ring of radius 3.5, so map 1
                // is turned by half a step. Spawn 0 is at (3.5, 0.5, 0) in map 0 and about (3.38,
                // 0.5, 0.91) in map 1, 15 degrees on.
                double angle = 2 * Math.PI * (i + 0.5 * m) / SpawnPoints;
                Make("Spawn" + i, spawnGroup.transform, (float)(3.5 * Math.Cos(angle)), 0.5f, (float)(3.5 * Math.Sin(angle)));
            }
            for (int i = 0; i < GoTargets; i++)
            {
                // Same pattern with 8 points on radius 0.25, so map 1 turns by 22.5 degrees.
                // Go-target 2 of map 0 is at about (0, 0.5, 0.25).
                double angle = 2 * Math.PI * (i + 0.5 * m) / GoTargets;
                Make("GoTarget" + i, goGroup.transform, (float)(0.25 * Math.Cos(angle)), 0.5f, (float)(0.25 * Math.Sin(angle)));
            }
        }
        // Every parent above these points sits at the origin with scale one, so their local
        // positions are also world positions until something moves point.
        ground.AllPoint = allPoint;
        targets.TargetObj = spawns;
        targets.GotargetObj = goTargets;

        manager.hitEffect = Make("HitEffect", game.transform);
        manager.speedUpEffect = Make("SpeedUpEffect", game.transform);
        // Three particle systems in each group; Game.Show lists the ones that are playing.
        for (int i = 0; i < 3; i++)
        {
            Make("Hit" + i, manager.hitEffect.transform).AddComponent<ParticleSystem>();
            Make("SpeedUp" + i, manager.speedUpEffect.transform).AddComponent<ParticleSystem>();
        }
        manager.deadEffect = Make("DeadEffect", game.transform);
        // The group is renamed Coins after its children are made, so they stay Coin0 to Coin11.
        // Game.Show describes a mark by position when its parent is named Coins.
        Group("Coin", manager.deadEffect.transform, 12, false).name = "Coins";

        // The 40 by 40 trigger zone tagged dead lies 1.5 below the origin. It is above the larger
        // destroyenemy plane at -3, which isn't set as a trigger, so a falling ball reaches the
        // dead zone first.
        GameObject deadZone = Make("DeadZone", game.transform, 0, -1.5f, 0);
        deadZone.tag = "dead";
        deadZone.layer = Ground;
        BoxCollider zone = deadZone.AddComponent<BoxCollider>();
        zone.size = new Vector3(40, 1, 40);
        zone.isTrigger = true;
        GameObject destroyPlane = Make("DestroyPlane", game.transform, 0, -3, 0);
        destroyPlane.tag = "destroyenemy";
        destroyPlane.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);

        // The canvas: buttons, panels, labels, the name field and the enemies' name labels.
        GameObject canvas = Make("Canvas", root.transform);
        // Game.Show lists active direct children of Canvas, UiButton and StartButtons as panels,
        // so Play and ReplayQuit show up by name.
        GameObject buttons = Make("UiButton", canvas.transform);
        GameObject startButtons = Make("StartButtons", buttons.transform);
        Make("Play", startButtons.transform);
        Make("ReplayQuit", startButtons.transform);
        Make("GameButtons", buttons.transform);
        scene.UiButton = buttons;
        scene.UIStartGame = Make("UIStartGame", canvas.transform);
        scene.CanvasMove = Make("CanvasMove", canvas.transform);
        scene.SettingObj = Make("Setting", canvas.transform);
        // Game.Show reports the last trigger of this Animator.
        Make("SettingPanel", scene.SettingObj.transform).AddComponent<Animator>();

        scene.UiGamePlay = Make("UiGamePlay", canvas.transform);
        ui.KillNumber = Label("KillNumber", scene.UiGamePlay.transform).gameObject;
        ui.btn_activeSkill = Make("SkillButton", scene.UiGamePlay.transform);
        ui.btn_activeSkill.AddComponent<Animator>();
        // Game.Show reports this image's fill, since it has no sprite.
        Make("Fill", ui.btn_activeSkill.transform).AddComponent<Image>();
        // SkillGlow is a mark in Game.Show; with no named ball above it, it shows by its bare
        // name.
        ui.effectBtnSkill = Make("SkillGlow", scene.UiGamePlay.transform);

        GameObject gameEnd = Make("UiGameEnd", canvas.transform);
        GameObject endPanel = Make("EndPanel", gameEnd.transform);
        Label("Title", endPanel.transform, "Game end");
        Label("Top", endPanel.transform);
        Label("Kills", endPanel.transform);
        // The same end screen goes to SceneController's UiGameEnd and to UIManager's UIGameEnd.
        Set(scene, "UiGameEnd", gameEnd);
        Set(ui, "UIGameEnd", gameEnd);

        scene.btnMusic = Make("Music", canvas.transform);
        scene.btnMusic.AddComponent<Image>();
        scene.btnSound = Make("Sound", canvas.transform);
        scene.btnSound.AddComponent<Image>();
        Set(scene, "musiscSprite", Named(n => new Sprite(n), "music_on", "music_off"));
        Set(scene, "soundSprite", Named(n => new Sprite(n), "sound_on", "sound_off"));

        // Game's type command finds this field by the name InputName.
        GameObject inputName = Make("InputName", canvas.transform);
        inputName.AddComponent<InputField>();
        Set(ui, "inputName", inputName);
        ui.debugText = Label("DebugText", canvas.transform).gameObject;

        GameObject playerName = Make("PlayerName", canvas.transform);
        // The player's label: Game.Show reads the Text of its child 0 as the player's name.
        playerName.AddComponent<PlayerName>().Player = player;
        Label("Label", playerName.transform);

        GameObject enemyNames = Make("EnemyNames", canvas.transform);
        // GenarateEnemyName gets the inactive name template through its private EnemyNamePrefab
        // field.
        Set(enemyNames.AddComponent<GenarateEnemyName>(), "EnemyNamePrefab", enemyNamePrefab);
        manager.enemyName = enemyNames;
        scene.Player = player;
    }
}
