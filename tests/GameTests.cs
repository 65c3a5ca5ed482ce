/*
 * Plays the example level through Level.Play as the console host would, then checks the game
 * manager's fields, the player components and objects found by name. The constructor reloads the
 * level and steps one empty frame, so every behaviour has had Awake and Start. The engine, time,
 * input and quit flag are all static, so each test relies on that reload and on xUnit running one
 * class's tests one after another. Time is counted in frames of 0.02 s, so 50 frames make one
 * second.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test loads the example's level and plays it with typed input lines, as a player would.
public class GameTests
{
    public GameTests()
    {
        Level.Load();
        Level.Play("");
    }

    static GameManager Manager => GameManager.instance;
    static GameObject Rich => Manager.RichGuy;
    static GameObject Poor => Manager.PoorGuy;
    static PlayerControl Control(GameObject player) => player.GetComponent<PlayerControl>();
    static float X(GameObject g) => g.transform.position.x;
    static float CameraX => X(Manager.MainCameraObject);
    static string Banner(GameObject banner) => banner.activeInHierarchy ? banner.transform.GetChild(0).GetComponent<Text>().text : null;

    // Holds right until the player has finished (from the start, RichGuy takes both ground coins first).
    static void RunUntilFinished(GameObject player)
    {
        // The limit is 400 frames, or 8 s; one frame per call means finishing is checked after
        // every frame.
        for (int i = 0; i < 400 && !Control(player).finished; i++)
        {
            Level.Play("right");
        }
        Assert.True(Control(player).finished);
    }

    [Fact]
    public void WalkMovesBothPlayersOnTheFloorRichGuyFurther()
    {
        Level.Play("right 50");
        float rich = X(Rich), poor = X(Poor);
        Assert.True(rich - 1 > poor + 1 && poor > -1);
        // 0.5 of half height plus the 0.01 contact gap above the floor's top at 0.
        Assert.Equal(0.51f, Rich.transform.position.y, 2);
        Level.Play("left 50");
        Assert.True(X(Rich) < rich && X(Poor) < poor);
    }

    [Fact]
    public void JumpRisesFromTheFloorOnlyAfterTheCooldownAndNotInTheAir()
    {
        var sound = Rich.GetComponent<AudioSource>();
        // 20 frames are 0.4 s, under the 0.5 s jumpCooldown, so no jump sound is expected yet; the
        // next 10 frames pass 0.5 s.
        Level.Play("jump 20");
        Assert.Equal(0, sound.playCount);
        Level.Play("jump 10");
        Assert.Equal(1, sound.playCount);
        // Still in the air after 40 more frames, and no second sound: holding jump while airborne
        // gives no new jump.
        Level.Play("jump 40");
        Assert.True(Rich.transform.position.y > 1.5f);
        Assert.Equal(1, sound.playCount);
    }

    [Fact]
    public void TouchingACoinCountsItAndRemovesIt()
    {
        Level.Play("right 50");
        Assert.Equal("1 / 2", Control(Rich).CointCountText.text);
        Assert.Equal("0 / 2", Control(Poor).CointCountText.text);
        // Find returns the first active Coin, so the one at x 6 must be gone or inactive.
        Assert.Equal(7.5f, X(GameObject.Find("Coin")));
    }

    [Fact]
    public void FinishWithEnoughCoinsSendsTheOtherBackThenBothWin()
    {
        RunUntilFinished(Rich);
        // Rounded to whole numbers: PoorGuy is back at its start, x -1, and the camera back at 0.
        Assert.Equal(-1, X(Poor), 0);
        Assert.Equal(0, CameraX, 2);
        Assert.Equal("That was easy!", Banner(Manager.RichGuyMessage));
        Assert.Equal("You need to work harder! Get more coins!", Banner(Manager.PoorGuyMessage));
        foreach (var line in new[] { "right 170", "right jump 10", "right 80", "right jump 10", "right 150" })
        {
            Level.Play(line);
        }
        Assert.True(Manager.Won.gameObject.activeInHierarchy);
        Assert.False(Manager.Hud.gameObject.activeInHierarchy);
        // 3000 frames are 60 s, the length the month test ends at, yet no game over follows a win.
        Level.Play("3000");
        Assert.False(Manager.GameOver.gameObject.activeInHierarchy);
    }

    [Fact]
    public void FinishWithoutEnoughCoinsShowsOwnBannerThenTheOtherFinishesAndSendsItBack()
    {
        Level.Play("right 24");
        Level.Play("right jump 5");
        Level.Play("right 250");
        Assert.Equal("You need to work harder! Get more coins!", Banner(Manager.RichGuyMessage));
        Assert.False(Control(Rich).finished);
        Assert.Equal("2 / 2", Control(Poor).CointCountText.text);
        RunUntilFinished(Poor);
        Assert.Equal(1, X(Rich), 0);
        Assert.Equal("That was hard enough!", Banner(Manager.PoorGuyMessage));
    }

    [Fact]
    public void BannerHidesTimeoutSecondsAfterItShows()
    {
        RunUntilFinished(Rich);
        var timeout = Manager.RichGuyMessage.GetComponent<CloseTimeout>().Timeout;
        // One frame short of Timeout seconds; the next frame is the first at or past it.
        Level.Play((int)Math.Round(timeout / Time.fixedDeltaTime) - 1 + "");
        Assert.NotNull(Banner(Manager.RichGuyMessage));
        Level.Play("");
        Assert.Null(Banner(Manager.RichGuyMessage));
    }

    [Fact]
    public void MonthCountsDaysRoundedUpAndEndsAfterDay30()
    {
        // With the constructor's frame the clock reads 101 frames, or 2.02 s. The expected days
        // fit two seconds per day rounded up, so 1.01 days shows as day 2.
        Level.Play("100");
        Assert.Equal("Day of month: 2", Manager.TimerText.text);
        // The total is now 3000 frames, 60 s, which is exactly day 30; one more frame ends the
        // month.
        Level.Play("2899");
        Assert.Equal("Day of month: 30", Manager.TimerText.text);
        Assert.False(Manager.GameOver.gameObject.activeInHierarchy);
        Level.Play("");
        Assert.Equal("End of the month. Everybody needs to pay his rent or loan in time.", Manager.GameOverMessage.text);
        Assert.False(Rich.activeInHierarchy || Poor.activeInHierarchy);
    }

    [Fact]
    public void UnfinishedPlayerOutOfViewAfterTheFirstSecondStartsRiots()
    {
        // At x -20 PoorGuy is out of view: orthographic size 5 and aspect 16/9 give a half width
        // of about 8.9 around a camera near x 0.
        Poor.transform.position = new Vector3(-20, 0.5f, 0);
        // With the constructor's frame this reaches 50 frames, 1.0 s; riots are expected only on
        // the frame after.
        Level.Play("49");
        Assert.False(Manager.GameOver.gameObject.activeInHierarchy);
        Level.Play("");
        Assert.Equal("Riots in the streets! Don't let society drift apart.", Manager.GameOverMessage.text);
    }

    [Fact]
    public void FinishedPlayerOutOfViewStartsNoRiots()
    {
        RunUntilFinished(Rich);
        Level.Play("100");
        Assert.False(Manager.GameOver.gameObject.activeInHierarchy);
    }

    [Fact]
    public void DistanceAlertPlaysAboveTheFarTriggerAtMostOncePerInterval()
    {
        var alert = Manager.GetComponent<AudioSource>();
        Level.Play("right 200");
        Assert.Equal(0, alert.playCount);
        RunUntilFinished(Rich);
        Assert.Equal(1, alert.playCount);
        // No second alert within 490 frames (9.8 s) but one within 20 more, which bounds the
        // interval the test expects.
        Level.Play("490");
        Assert.Equal(1, alert.playCount);
        Level.Play("20");
        Assert.Equal(2, alert.playCount);
    }

    /// <summary>
    /// meanX is a function so the players' positions are read after the stepped frame.
    /// </summary>
    static void AssertCameraStep(Func<float> meanX)
    {
        float before = CameraX;
        var follower = Camera.main.GetComponent<Follower>();
        Level.Play("right");
        // The camera eases by deltaTime × smoothCam toward the greater of the players' target and
        // a minimum rightward step. With camera 0, mean 0, moveRightSpeed 2 and smoothCam 2, the
        // target is 0.04 and the camera moves 0.04 × 0.02 × 2 = 0.0016.
        Assert.Equal(before + (Math.Max(before + follower.moveRightSpeed * Time.deltaTime, meanX()) - before) * Time.deltaTime * follower.smoothCam, CameraX, 4);
    }

    [Fact]
    public void CameraEasesTowardTheUnfinishedPlayersAndKeepsMovingRight()
    {
        AssertCameraStep(() => (X(Rich) + X(Poor)) / 2);
        Level.Play("right 100");
        AssertCameraStep(() => (X(Rich) + X(Poor)) / 2);
        RunUntilFinished(Rich);
        Level.Play("right 100");
        // Once RichGuy has finished, only PoorGuy's x is the target.
        AssertCameraStep(() => X(Poor));
    }

    [Fact]
    public void ParallaxOffsetFollowsTheCameraPerLayer()
    {
        Level.Play("right 100");
        float cameraX = CameraX;
        Level.Play("right");
        var layers = GameObject.Find("Background").GetComponent<ParallaxBackground>().backgrounds;
        // The expected offsets use the camera x from before this frame, scaled by each layer's
        // modifier, 0.5 then 1.
        Assert.Equal(-cameraX * Time.fixedDeltaTime * 0.5f, layers[0].material.mainTextureOffset.x, 5);
        Assert.Equal(-cameraX * Time.fixedDeltaTime, layers[1].material.mainTextureOffset.x, 5);
    }

    [Fact]
    public void AnimationGetsMovementAndJumpAndFacingFollowsInput()
    {
        var animator = Rich.GetComponent<Animator>();
        Level.Play("left jump 3");
        // Moving left also gives 1, so the float carries speed but no direction; jump was held 3
        // frames, yet only one trigger is expected.
        Assert.Equal(1, animator.GetFloat("movement"));
        Assert.Single(animator.triggers);
        Assert.True(Rich.transform.localScale.x < 0);
        Level.Play("");
        Assert.Equal(0, animator.GetFloat("movement"));
        Assert.True(Rich.transform.localScale.x < 0);
        Level.Play("right");
        Assert.True(Rich.transform.localScale.x > 0);
    }

    [Fact]
    public void RestartReloadsTheLevel()
    {
        Level.Play("right 100");
        var old = Manager;
        // restart runs before the 101 frames, so the timer counts only frames after the reset: 101
        // frames is day 2, as in the month test.
        Level.Play("restart 101");
        Assert.NotSame(old, Manager);
        Assert.Equal("Day of month: 2", Manager.TimerText.text);
        Assert.Equal("0 / 2", Control(Rich).CointCountText.text);
        Assert.Equal(6, X(GameObject.Find("Coin")));
    }

    [Fact]
    public void LettingGoOfEscapeQuits()
    {
        Level.Play("esc");
        Assert.False(Application.quit);
        // Escape was held on the previous frame and not on this one, which Input counts as the key
        // being let go.
        Level.Play("");
        var quit = Application.quit;
        // Cleared before asserting, since the flag is static and while set, Play steps no frames
        // in later tests.
        Application.quit = false;
        Assert.True(quit);
    }
}
