// The start: boots the two scenes, runs fixed frames and carries out the player's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Firebase.RemoteConfig;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Static front end over Engine and SceneManager; Boot must run once before Run or Wait, since
/// send, type and show look up objects of the loaded scenes.
/// </summary>
static class Game
{
    /// <summary>
    /// Shown once by Program at start, and again by Run for any unknown first word.
    /// </summary>
    public const string Commands = "wait SECONDS | send OBJECT METHOD [ARG] | drag X Y | back | type [TEXT] | network on|off | show | quit";

    // Loads scene 0 and then scene 1 additively and runs the first frame, as the phone starts the
    // game: every Start has run before anything can be pressed.
    public static void Boot()
    {
        Engine.Reset();
        // Register has to come before the two loads, because it puts the builders for scenes 0 and
        // 1 into SceneManager.builders.
        Scenes.Register();
        SceneManager.LoadScene(0);
        SceneManager.LoadScene(1, LoadSceneMode.Additive);
        Engine.Step();
    }

    public static bool Over
    {
        get { return Engine.quit; }
    }

    // Runs frames of game time. A remote-config fetch in flight gets real time to land first, as on
    // a phone, where a frame takes real time.
    public static void Wait(float seconds)
    {
        // The frame count is the time divided by the frame step, rounded. With a step of 0.02 s,
        // wait 1 runs 50 frames and wait 0.005 runs none. A quit during the wait ends it at the
        // next check.
        for (int frames = (int)Math.Round(seconds / Time.deltaTime); frames > 0 && !Engine.quit; frames--)
        {
            // This blocks real time, not game time: the next frame waits until every fetch started
            // by FetchAsync has completed and dropped its count.
            while (FirebaseRemoteConfig.inFlight > 0)
                Thread.Sleep(1);
            Engine.Step();
        }
    }

    // Carries out one command line. Commands pass no game time, except `wait`.
    public static void Run(string line)
    {
        // Splits into at most four words, so a send argument keeps its inner spaces ("send Panel
        // SetText hi there" passes "hi there"). Runs of spaces between the first words count as
        // one separator.
        string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        if (words[0] == "wait")
        {
            // Parsed with the invariant culture, so 0.5 means half a second whatever the machine's
            // locale.
            Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
            return;
        }
        switch (words[0])
        {
            case "send":
                GameObject target = GameObject.Find(words[1]);
                if (target == null)
                    Debug.Log("No active object named " + words[1]);
                else
                    target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                break;
            case "drag":
                // A drag starts at the screen centre and ends offset by (X, Y). On a 1080 by 1920
                // screen, drag 100 -50 goes from (540, 960) to (640, 910). Only the one On_Drag
                // event fires, with no begin or end.
                Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
                Vector2 by = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                EasyTouch.Drag(new Gesture { startPosition = centre, position = new Vector2(centre.x + by.x, centre.y + by.y) });
                break;
            case "back":
                Input.backPressed = true;
                break;
            case "type":
                // Takes the text after the word type and one space: "type Ann Lee" sets "Ann Lee",
                // and a bare "type" clears the field. An object named InputName must exist.
                GameObject.Find("InputName").GetComponent<InputField>().text = line.Trim().Length > 4 ? line.Trim().Substring(5) : "";
                break;
            case "network":
                // Only the word off cuts the network; on or any other word makes it reachable by
                // local network.
                Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                // Over then becomes true, which ends Program's read loop and stops Wait at its
                // next frame check.
                Engine.quit = true;
                break;
            default:
                Debug.Log("Commands: " + Commands);
                break;
        }
    }

    // The screen: visible panels, texts, images, the name field, GUI labels, effects and each active ball.
    public static string Show()
    {
        List<string> lines = new List<string>();
        List<string> panels = new List<string>(), texts = new List<string>(), images = new List<string>(), effects = new List<string>();
        List<GameObject> marks = new List<GameObject>();
        Dictionary<Transform, string> names = new Dictionary<Transform, string>(), cooldowns = new Dictionary<Transform, string>();
        string field = "";
        // Formats a fill with up to three decimals: 0.25 gives "0.25", 1 gives "1" and 0.3333
        // gives "0.333".
        Func<Image, string> fill = image => image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture);
        foreach (GameObject go in Engine.objects.ToArray())
        {
            // activeInHierarchy also drops the children of inactive parents, such as the templates
            // under the inactive Prefabs holder.
            if (!go.activeInHierarchy)
                continue;
            string parent = go.transform.parent is null ? "" : go.transform.parent.name;
            // A panel is any active direct child of one of these five parents.
            if (parent == "Canvas" || parent == "UiButton" || parent == "StartButtons" || parent == "RateMeNow" || parent == "StreamVideo")
                panels.Add(go.name);
            Text text = go.GetComponent<Text>();
            if (text != null && text.text != "")
                texts.Add(go.name + "=" + text.text);
            if (go.GetComponent<ParticleSystem>() is ParticleSystem effect && effect.isPlaying)
                effects.Add(go.name);
            if (go.GetComponent<Animator>() is Animator animator && animator.lastTrigger != null)
                effects.Add(go.name + " trigger " + animator.lastTrigger);
            // Images inside an enemy's name label are left out here; their fill appears as that
            // enemy's cooldown instead.
            if (go.GetComponent<Image>() is Image image && go.transform.parent.GetComponent<EnemyName>() == null)
                images.Add(go.name + "=" + (image.sprite != null ? image.sprite.name : fill(image)));
            // If several input fields are active, the last one in object order wins.
            if (go.GetComponent<InputField>() is InputField input)
                field = input.text;
            // Marks are only gathered here and described after the loop, because the name of the
            // ball that owns one may come from a label later in the object list.
            if (go.name == "Crown" || go.name == "SkillGlow" || parent == "FunnyEffect" || parent == "Coins")
                marks.Add(go);
            if (go.GetComponent<EnemyName>() is EnemyName label && label.enemyTarget != null)
            {
                // Child 0 of the label is its name Text and child 1 its cooldown Image, as Scenes
                // builds the template. Both are keyed by the parent of the label's target, the
                // transform the ball lines look up.
                names[label.enemyTarget.parent] = go.transform.GetChild(0).GetComponent<Text>().text;
                cooldowns[label.enemyTarget.parent] = fill(go.transform.GetChild(1).GetComponent<Image>());
            }
            if (go.GetComponent<PlayerName>() is PlayerName playerName)
                names[playerName.Player.transform] = go.transform.GetChild(0).GetComponent<Text>().text;
        }
        // The owner is the mark's grandparent. FunnyEffect1 under the FunnyEffect group of a ball
        // named Ann reads "FunnyEffect1 on Ann". A child of Coins reads "Coin3 at" its world
        // position, and any other mark gives its bare name.
        foreach (GameObject mark in marks)
            effects.Add(mark.name + (names.TryGetValue(mark.transform.parent.parent, out string owner) ? " on " + owner
                : mark.transform.parent.name == "Coins" ? " at " + mark.transform.position : ""));
        lines.Add("frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, scenes " + SceneManager.sceneCount);
        lines.Add("ui: " + string.Join(", ", panels));
        lines.Add("texts: " + string.Join(" | ", texts));
        lines.Add("images: " + string.Join(", ", images));
        lines.Add("name field: " + field);
        lines.Add("gui: " + string.Join(" | ", Engine.labels));
        lines.Add("effects: " + string.Join(", ", effects));
        // Camera.main is null when no camera is tagged MainCamera, and the camera line is then
        // left out.
        if (Camera.main != null)
            lines.Add("camera: fov " + Camera.main.fieldOfView + " at " + Camera.main.transform.position);
        // A second pass over the objects, run once names and cooldowns are complete.
        foreach (GameObject go in Engine.objects.ToArray())
            if (go.activeInHierarchy && (go.tag == "ballPlayer" || go.tag == "Enemy"))
            {
                // A ball without a label gets an empty name, because TryGetValue leaves name null.
                names.TryGetValue(go.transform, out string name);
                Rigidbody body = go.GetComponent<Rigidbody>();
                lines.Add((go.tag == "ballPlayer" ? "player " : "enemy ") + name + " at " + go.transform.position + " facing " + go.transform.forward
                    + " moving " + body.velocity + " scale " + go.transform.localScale.x.ToString("0.00", CultureInfo.InvariantCulture)
                    + (cooldowns.TryGetValue(go.transform, out string cooldown) ? " cooldown " + cooldown : ""));
            }
        // Ends with a newline, so Run writes it with Console.Write.
        return string.Join(Environment.NewLine, lines) + Environment.NewLine;
    }
}
