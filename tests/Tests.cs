using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's scene is static: the tests run one at a time, each from an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests
{
    StageMenuManager menu;
    GameManager gm;

    public Tests()
    {
        // Objects, coroutines, scene loads, axes and the clock are all static and would otherwise
        // carry over from the previous fact.
        Engine.Clear();
        menu = Scene.Menu();
        Scene.Wait(0);
        gm = GameManager.Get;
    }

    int Shown() => menu.levels.Count(b => b.gameObject.activeInHierarchy);
    // The one demon shown.
    int Demon() => System.Array.IndexOf(menu.demons, menu.demons.Single(d => d.gameObject.activeSelf));

    // Plays the current minigame, or the next one to come, until it is won.
    void Win()
    {
        // The 500-frame cap (10 s of game time) stops a game that cannot be won. While no minigame
        // exists yet, the loop keeps going.
        for (int i = 0; i < 500 && !(gm.currentMinigame != null && gm.currentMinigame.state == Gamestate.won); i++) {
            if (gm.currentMinigame is LimpaChaoMinigame floor && floor.state == Gamestate.playing) {
                // Steers toward the first remaining spot, with each axis clamped to [-1,1]. A spot
                // at (4,0) with the mop at the origin gives (1,0).
                Vector3 d = floor.sujeira.First(s => s != null).position - floor.rc.transform.position;
                Input.SetAxis("Horizontal", Mathf.Clamp(d.x, -1, 1));
                Input.SetAxis("Vertical", Mathf.Clamp(d.y, -1, 1));
            }
            else
                Input.Press(i % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
            Scene.Wait(0);
        }
    }

    static void Press(KeyCode key, float seconds = 0)
    {
        Input.Press(key);
        Scene.Wait(seconds);
    }

    [Fact]
    public void AWonLevelAddsALevelAndReturnsToTheMenu()
    {
        Assert.Equal(1, Shown());
        gm.LoadMinigame("LavaPratos1");
        var game = (LavaPratosMinigame)gm.currentMinigame;
        // Play begins between 1.4 s and 1.6 s after loading.
        Scene.Wait(1.4f);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal(Gamestate.waiting, game.state);
        Scene.Wait(0.2f);
        Assert.Equal(Gamestate.playing, game.state);
        int Dirt() => game.sujeiras.Count(s => s.gameObject.activeSelf);
        Assert.Equal(10, Dirt());
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow, 0.3f);
        Assert.Equal(7, Dirt());
        Assert.Equal(game.pos2.position, game.esponja.position);
        Press(KeyCode.LeftArrow, 0.3f);
        Assert.Equal(5, Dirt());
        Assert.Equal(game.pos1.position, game.esponja.position);
        Press(KeyCode.RightArrow);
        Assert.Equal(2, Dirt());
        Press(KeyCode.LeftArrow);
        // The win raises currentLevel at once, from 1 to 2, and the menu comes back between 0.9 s
        // and 1.1 s later.
        Assert.Equal(Gamestate.won, game.state);
        Assert.Equal(2, gm.currentLevel);
        Scene.Wait(0.9f);
        Assert.False(menu.gameObject.activeSelf);
        Scene.Wait(0.2f);
        Assert.True(menu.gameObject.activeSelf);
        // True through Object's ==, because the minigame has been destroyed.
        Assert.True(game == null);
        Assert.Equal(2, Shown());
    }

    [Fact]
    public void AMinigameLoadsAsAScene()
    {
        gm._loadMinigameAsLevels = true;
        gm.currentLevel = 5;
        gm.LoadMinigame("LimpaChao1");
        Win();
        Assert.Equal(6, gm.currentLevel);
        // The demon rounds load theirs too, each in the frame after it is asked for.
        Scene.Wait(11);
        Win();
        Scene.Wait(1.1f);
        Assert.Equal(4, gm.devilLives);
    }

    [Fact]
    public void TheMopCleansTheFloor()
    {
        // Built outside GameManager: one frame cuts 99 down to 6, the number of spots built.
        var big = (GameObject)Object.Instantiate(Resources.Load("LimpaChao1"));
        big.GetComponent<LimpaChaoMinigame>().sujos = 99;
        Scene.Wait(0);
        Assert.Equal(6, big.GetComponent<LimpaChaoMinigame>().sujos);
        // Also destroys its spots, so they are not counted in the tag search below.
        Object.Destroy(big);

        gm.LoadMinigame("LimpaChao2");
        var floor = (LimpaChaoMinigame)gm.currentMinigame;
        Scene.Wait(1.6f);
        Assert.Equal(3, floor.sujos);
        // Matches LimpaChao2's count of n + 1 = 3.
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("sujo").Length);
        // A trigger that is not dirt leaves the count as it was.
        var bucket = new GameObject("Balde");
        // Built at the origin where the mop starts, so the next frame's Move reports it as a
        // trigger entered.
        bucket.AddComponent<Collider2D>().isTrigger = true;
        Scene.Wait(0);
        Assert.Equal(3, floor.sujos);
        Win();
        Assert.Equal(Gamestate.won, floor.state);
        Assert.Empty(GameObject.FindGameObjectsWithTag("sujo"));
    }

    [Fact]
    public void RunningOutOfTimeLoses()
    {
        gm.LoadMinigame("LavaPratos1");
        IMiniGame game = gm.currentMinigame;
        // The minigame is lost between 6.3 s and 6.7 s after loading, and a loss leaves
        // currentLevel at 1.
        Scene.Wait(6.3f);
        Assert.Equal(Gamestate.playing, game.state);
        Scene.Wait(0.4f);
        Assert.Equal(Gamestate.lost, game.state);
        Scene.Wait(1.1f);
        Assert.True(menu.gameObject.activeSelf);
        Assert.True(game == null);
        Assert.Equal(1, gm.currentLevel);
    }

    [Fact]
    public void FiveWinsSummonTheDemonAndFiveMoreBeatIt()
    {
        // Level 5, so this win is the fifth.
        gm.currentLevel = 5;
        gm.LoadMinigame("LavaPratos3");
        Win();
        Scene.Wait(1.1f);
        Assert.All(menu.levels, b => Assert.False(b.interactable));
        Scene.Wait(6.5f);
        Assert.True(menu.pentagram.gameObject.activeSelf);
        Assert.Equal(Color.black, menu.demons[0].color);
        Scene.Wait(3.4f);
        Assert.Equal(Color.white, menu.demons[0].color);

        Win();
        Scene.Wait(1.1f);
        Assert.Equal(4, gm.devilLives);
        Assert.Equal(1, Demon());
        // After 9 s, devilLives is back to 5 and demon 0 is shown again.
        Scene.Wait(9);
        Assert.Equal(5, gm.devilLives);
        Assert.Equal(0, Demon());
        for (int d = 1; d <= 5; d++) {
            Win();
            Scene.Wait(1.1f);
            Assert.Equal(d, Demon());
        }

        Transform demon = menu.demons[5].transform;
        // Demon 5 shrinks and turns, and is restored once the pentagram hides and the buttons
        // unlock.
        Scene.Wait(4);
        Assert.True(demon.localScale.x < 1);
        Assert.NotEqual(Quaternion.identity, demon.rotation);
        Scene.Wait(7);
        Assert.False(menu.pentagram.gameObject.activeSelf);
        Assert.Equal(Vector3.one, demon.localScale);
        Assert.Equal(Quaternion.identity, demon.rotation);
        Assert.All(menu.levels, b => Assert.True(b.interactable));
        Assert.Equal(5, gm.devilLives);
    }

    [Fact]
    public void GetMakesTheOnlyGameManager()
    {
        Engine.Clear();
        GameManager first = GameManager.Get;
        Assert.Equal("GameManager", first.gameObject.name);
        var copy = new GameObject("Copy");
        copy.AddComponent<GameManager>();
        // A second GameManager removes itself while its GameObject stays active.
        Assert.Null(copy.GetComponent<GameManager>());
        Assert.True(copy.activeInHierarchy);
        Assert.Same(first, GameManager.Get);
    }

    [Fact]
    public void FlickerSweepsAndRotatingTurns()
    {
        var flicker = Object.FindObjectOfType<FlickerColor>();
        var green = new List<float>();
        // 350 frames (7 s) give the sweep time to reach both colours: green runs from 0 (red) to 1
        // (white).
        for (int i = 0; i < 350; i++) {
            Scene.Wait(0);
            green.Add(flicker.im.color.g);
        }
        Assert.True(green.Min() < 0.01f && green.Max() > 0.99f);

        menu.pentagram.gameObject.SetActive(true);
        Scene.Wait(1);
        // 50 frames × 0.02 s × 30 degrees a second = 30 degrees, compared to three decimals.
        Assert.Equal(30, menu.pentagram.rotation.eulerAngles.z, 3);
    }

    [Fact]
    public void RigidCharRelaysACollision()
    {
        var body = new GameObject("Body");
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<Collider2D>();
        Collision2D hit = null;
        body.AddComponent<RigidChar>().OnCollide += c => hit = c;
        // Both objects sit at the origin with unit boxes, so they overlap. Because the wall is not
        // a trigger, the first Move sends OnCollisionEnter2D, which RigidChar passes on.
        var wall = new GameObject("Wall").AddComponent<Collider2D>();
        Scene.Wait(0);
        Assert.Same(wall, hit.collider);
    }
}
