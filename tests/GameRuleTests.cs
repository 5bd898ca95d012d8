// Rule tests: the growth and skill rules, the enemies' choices, hits and falls, the end of a round,
// the skill and back-key guards, the name, the map and the spawns, driven as the host drives them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameRuleTests : GameTest
{
    /// <summary>
    /// Enemies currently taken from the pool; a killed enemy leaves this list and returns to
    /// listEnemy.
    /// </summary>
    static List<GameObject> Used
    {
        get { return Manager.enemyPool.listUsed; }
    }

    static Infomation Info(GameObject ball)
    {
        return ball.GetComponent<Infomation>();
    }

    /// <summary>
    /// Zeroing the velocity makes the next frame start from rest, so knockback and falls depend
    /// only on the placement.
    /// </summary>
    static void Place(GameObject ball, float x, float z)
    {
        ball.transform.position = new Vector3(x, 0.5f, z);
        ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    static string TextOf(string name)
    {
        return Get<Text>(name).text;
    }

    [Fact]
    public void Infomation_GrowsByLevelAndKeepsGrowthMadeDuringSkill()
    {
        Play();
        GameObject enemy = Used[0];
        // Kinematic, the enemy is not pushed by others while its numbers and scale are checked.
        enemy.GetComponent<Rigidbody>().isKinematic = true;
        Infomation info = Info(enemy);
        // Size 0.75 should give speed 1.5 plus three steps of 0.09166667 (about 1.775), attack 5.5
        // and inertia 3.375, and grow the ball to a scale of 1.75 over about half a second of game
        // time.
        info.UpdateInformation(0.75f);
        Assert.Equal(1, info.countKill);
        Assert.Equal(1.5f + 3 * 0.09166667f, info.normalSpeed, 4);
        Assert.Equal(5.5f, info.atackPower, 4);
        Assert.Equal(3.375f, info.inertiaPower, 4);
        // Mid-tween the scale lies between 1.2 and 1.55; 0.28 seconds later it has reached 1.75 on
        // both x and z.
        Run("wait 0.24");
        Assert.InRange(enemy.transform.localScale.x, 1.2f, 1.55f);
        Run("wait 0.28");
        Assert.Equal(1.75f, enemy.transform.localScale.x, 4);
        Assert.Equal(1.75f, enemy.transform.localScale.z, 4);

        // While the skill runs, the 0.5 update leaves the skill's 8, 10 and 3 in place; when the
        // skill ends after about 0.5 s the kept growth applies: kill count 2, speed 1.5 plus two
        // steps, attack 5 + 1/3 and inertia 3.25.
        info.SkillActive();
        info.UpdateInformation(0.5f);
        Assert.Equal(new[] { 8f, 10f, 3f }, new[] { info.normalSpeed, info.atackPower, info.inertiaPower });
        Run("wait 0.48");
        Assert.True(info.activeSkill);
        Run("wait 0.06");
        Assert.False(info.activeSkill);
        Assert.Equal(2, info.countKill);
        Assert.Equal(1.5f + 2 * 0.09166667f, info.normalSpeed, 4);
        Assert.Equal(5f + 1 / 3f, info.atackPower, 4);
        Assert.Equal(3.25f, info.inertiaPower, 4);
    }

    [Fact]
    public void Enemy_ChasesOnlyOthersAndTheLastOneLeftChasesThePlayer()
    {
        Play();
        // RandomStrategy is private, so it is called by reflection to draw many choices without
        // waiting for frames.
        MethodInfo choose = typeof(EnemyMovement).GetMethod("RandomStrategy", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (GameObject enemy in Used.ToArray())
        {
            EnemyMovement movement = enemy.GetComponent<EnemyMovement>();
            for (int i = 0; i < 10; i++)
            {
                choose.Invoke(movement, null);
                if (movement.strategy == EnemyMovement.Strategy.STRATEGY_OBJ)
                    Assert.True(movement.objTarget != enemy && (movement.objTarget == Player || Used.Contains(movement.objTarget)));
            }
        }
        // With one enemy left every chase must target the player, and 40 draws must include both
        // chases and point moves.
        foreach (GameObject other in Used.Skip(1).ToArray())
            Manager.enemyPool.KillEnemy(other);
        Assert.Single(Used);
        EnemyMovement last = Used[0].GetComponent<EnemyMovement>();
        int chases = 0;
        for (int i = 0; i < 40; i++)
        {
            choose.Invoke(last, null);
            if (last.strategy == EnemyMovement.Strategy.STRATEGY_OBJ)
            {
                Assert.Same(Player, last.objTarget);
                chases++;
            }
        }
        Assert.InRange(chases, 1, 39);

        // A chase with no target falls back to a go-target.
        int from = Log.Length;
        // Log length is taken first so only exceptions from this frame count.
        last.objTarget = null;
        last.strategy = EnemyMovement.Strategy.STRATEGY_OBJ;
        Run("wait 0.02");
        Assert.DoesNotContain("NullReferenceException", Log.Substring(from));
        Assert.Equal(EnemyMovement.Strategy.STRATEGY_POINT, last.strategy);
    }

    [Fact]
    public void Enemy_KnockbackIsFullPowerFromSkillElsePowerMinusOwnInertia()
    {
        Play();
        // Four enemies stay, placed on the x axis as two touching pairs 0.9 apart.
        foreach (GameObject other in Used.Skip(4).ToArray())
            Manager.enemyPool.KillEnemy(other);
        GameObject a = Used[0], b = Used[1], c = Used[2], d = Used[3];
        Place(a, -2.45f, 0);
        Place(b, -1.55f, 0);
        Place(c, 1.55f, 0);
        Place(d, 2.45f, 0);
        // b hits a with the skill's full power 10, so a moves at -10; a hits b with 5 less b's
        // inertia 3, giving 2; d hits c with 5 less the inertia 4 set here, giving -1; c hits d
        // with 5 less 3, giving 2.
        Info(b).SkillActive();
        Info(c).inertiaPower = 4;
        Run("wait 0.02");
        Assert.Equal(-10f, a.GetComponent<Rigidbody>().velocity.x, 2);
        Assert.Equal(2f, b.GetComponent<Rigidbody>().velocity.x, 2);
        Assert.Equal(-1f, c.GetComponent<Rigidbody>().velocity.x, 2);
        Assert.Equal(2f, d.GetComponent<Rigidbody>().velocity.x, 2);
    }

    [Fact]
    public void Enemy_FallingWithoutHitterKillsItselfAndGoesBackToPoolAtBaseScale()
    {
        Play();
        GameObject enemy = Used[0];
        // Clearing lastHitObject leaves the fall with no hitter to credit.
        typeof(EnemyMovement).GetField("lastHitObject", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(enemy.GetComponent<EnemyMovement>(), null);
        int count = Used.Count;
        enemy.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // x = 9 is off the platform, so the enemy falls; 1.5 s is enough for it to die.
        Place(enemy, 9, 0);
        Run("wait 1.5");
        // The dead enemy is back at base scale, inactive in listEnemy, and no ball's kill count
        // rose.
        Assert.Equal(Vector3.one, enemy.transform.localScale);
        Assert.Contains(enemy.GetInstanceID() + " Enemy kill Itself", Log);
        Assert.Equal(count - 1, Used.Count);
        Assert.Contains(enemy, Manager.enemyPool.listEnemy);
        Assert.False(enemy.activeSelf);
        Assert.All(Engine.objects.Select(go => go.GetComponent<Infomation>()).Where(i => i != null), i => Assert.Equal(0, i.countKill));
        Assert.Equal(0.25f, Info(Player).size);
    }

    [Fact]
    public void Scene_NoWinInDemoAndSkillBlockedBeforePlayAndFill()
    {
        // Before Play, ActiveSkill does nothing, and killing all enemies in the demo neither wins
        // nor opens the end screen.
        Run("wait 0.1", "send SceneController ActiveSkill");
        Assert.False(Info(Player).activeSkill);
        Manager.KillAllEnemy();
        Run("wait 0.1");
        Assert.False(Scene.isWin);
        Assert.False(Find("UiGameEnd").activeSelf);

        Play();
        // After 8.8 s the fill is near 0.9, short of full, so ActiveSkill is refused and the speed
        // stays 1.5; kinematic keeps the player from being knocked off meanwhile.
        Player.GetComponent<Rigidbody>().isKinematic = true;
        Run("wait 8.8", "send SceneController ActiveSkill");
        Assert.False(Info(Player).activeSkill);
        Assert.Equal(1.5f, Info(Player).normalSpeed);
        Assert.InRange(Get<Image>("Fill").fillAmount, 0.85f, 0.95f);
    }

    [Fact]
    public void Scene_GameOverRankIsEnemiesLeftPlusOne()
    {
        Play();
        // Of 11 enemies 3 are killed and the player falls off, leaving 8, so the rank is 8 + 1 =
        // 9.
        foreach (GameObject enemy in Used.Take(3).ToArray())
            Manager.enemyPool.KillEnemy(enemy);
        Place(Player, 9, 0);
        Run("wait 1.5");
        Assert.True(Scene.isGameOver);
        Assert.Equal((Used.Count + 1).ToString(), TextOf("Top"));
        Assert.Equal("9", TextOf("Top"));
    }

    [Fact]
    public void Scene_SecondBackAfterTwoSecondsOnlyToastsAgain()
    {
        // Backs 2.1 s apart each show the toast and neither quits, unlike two backs about 1 s
        // apart.
        Run("wait 0.1", "back", "wait 2.1", "back", "wait 0.1");
        Assert.Equal(2, Log.Split("Toast: Press back again to quit").Length - 1);
        Assert.DoesNotContain("Phone: quit", Log);
        Assert.False(Game.Over);
    }

    [Fact]
    public void Name_FieldSavedAtStartAndEmptiedFieldGivesNoName()
    {
        // The field saves as soon as it is typed; "type" with no text empties it, which deletes
        // the key, and Play then shows "No Name".
        Run("type Bob", "wait 0.02");
        Assert.Equal("Bob", PlayerPrefs.GetString("player_name"));
        Run("type Ann", "type");
        Assert.False(PlayerPrefs.HasKey("player_name"));
        Play();
        Assert.Equal("No Name", Find("PlayerName").transform.GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void Ground_NeverSameMapTwiceAndShrinkStopsAtFour()
    {
        Run("wait 0.02");
        GroundController ground = Manager.GetComponent<GroundController>();
        // With two maps, each GetRandomMap picks the other index and leaves exactly that map
        // active.
        for (int i = 0; i < 20; i++)
        {
            int last = Scene.indexMap;
            ground.GetRandomMap();
            Assert.NotEqual(last, Scene.indexMap);
            Assert.Equal(new[] { Scene.indexMap }, Enumerable.Range(0, 2).Where(m => ground.Map[m].gameObject.activeSelf));
        }
        Play();
        // A scale just above 4 is shrunk to exactly 4, needScale drops, and the next 0.2 s leave
        // it there.
        Transform map = (Transform)Field(ground, "MapPlay");
        map.localScale = new Vector3(4.01f, 1, 4.01f);
        Run("wait 0.2");
        Assert.Equal(new Vector3(4, 1, 4), map.localScale);
        Assert.False((bool)Field(ground, "needScale"));
        Run("wait 0.2");
        Assert.Equal(new Vector3(4, 1, 4), map.localScale);
    }

    [Fact]
    public void Round_EnemiesGetDistinctSpawnPointsAndNames()
    {
        // The spawn rules are checked in the demo and again after Play respawns the round.
        Run("wait 0.02");
        AssertDistinctSpawnsAndNames();
        Run("send SceneController Play");
        AssertDistinctSpawnsAndNames();
    }

    void AssertDistinctSpawnsAndNames()
    {
        // 11 enemies get 11 distinct points, stand more than 1.5 apart, and carry 11 distinct
        // non-empty names, each label following an enemy in use.
        Assert.Equal(11, Used.Count);
        Assert.Equal(11, Manager.targetPoint.listPoint.Distinct().Count());
        foreach (GameObject a in Used)
            foreach (GameObject b in Used)
                Assert.True(a == b || (a.transform.position - b.transform.position).magnitude > 1.5f);
        EnemyName[] labels = Enumerable.Range(0, 11).Select(i => Manager.enemyName.transform.GetChild(i).GetComponent<EnemyName>()).ToArray();
        Assert.Equal(11, labels.Select(n => n.transform.GetChild(0).GetComponent<Text>().text).Where(n => n != "").Distinct().Count());
        Assert.Equal(11, labels.Select(n => n.enemyTarget.parent.gameObject).Intersect(Used).Count());
    }
}
