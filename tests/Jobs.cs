/*
 * Plays the game end to end through Host, sending one command string at a time and checking the
 * text that each screen prints. Start gives each test its own temporary PlayerPrefs file seeded
 * with chosen keys, and Restart reads that file again to show what the game itself saved.
 * PlayerPrefs and Camera.main are static, so every Host shares them, which is why parallel runs
 * are turned off. Most tests seed th=1; the tutorial test, which does not, is the only one that
 * sees the teach texts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scene that example/ builds, from an empty PlayerPrefs file, as a player would.
public class Jobs
{
    /// <summary>
    /// GetTempFileName creates an empty file, so Prefs reads it as an empty dictionary. Setting the
    /// path clears the cache and must come before the seeding SetInt calls. Save must come before
    /// Restart, or a fresh read would lose the seeds.
    /// </summary>
    static Host Start(params (string key, int value)[] prefs)
    {
        PlayerPrefs.path = Path.GetTempFileName();
        foreach ((string key, int value) in prefs) PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
        return new Host();
    }
    /// <summary>
    /// Setting the path to itself drops the cached dictionary. Anything set with SetInt but never
    /// saved is lost, so only what the game wrote with Save survives the restart.
    /// </summary>
    static Host Restart() // the same PlayerPrefs file, read afresh
    {
        PlayerPrefs.path = PlayerPrefs.path;
        return new Host();
    }

    [Fact]
    public void StartsOnTheTitlePageWithNoStars()
    {
        Host host = Start();
        // Carriage returns are removed so that the exact comparison holds whether the screen ends
        // its lines with \r\n or \n.
        Assert.Equal("menu page 0\nplayButton \"开始\" | settingsButton \"设置\" | quitButton \"退出\"", host.Screen().Replace("\r", ""));
        Assert.Contains("starText \"0* \"", host.Do("Menu.Play"));
    }

    [Fact]
    public void MenuMovesBetweenPagesAndRemembersTheChapter()
    {
        Host host = Start();
        Assert.StartsWith("menu page 1", host.Do("Menu.Play"));
        Assert.StartsWith("menu page 2", host.Do("Menu.Right"));
        Assert.StartsWith("menu page 3", host.Do("swipe -700"));
        Assert.StartsWith("menu page 2", host.Do("Menu.Left"));
        Assert.StartsWith("menu page 3", host.Do("swipe -400"));
        Assert.DoesNotContain("backButton", host.Do("Menu.Back"));
        // The restarted game opens on page 3, so the last chapter reached was saved to the file
        // and not only kept in memory.
        Assert.StartsWith("menu page 3", Restart().Do("Menu.Play"));
    }

    [Fact]
    public void ChaptersUnlockByStarsAndEntriesShowBests()
    {
        Host host = Start(("b0", 2), ("b1", 99));
        // Each page lists 15 letters, one for each level. With only b0 and b1 seeded, the first
        // two letters differ from the rest.
        Assert.Contains("menu page 1 levels WGDDDDDDDDDDDDD", host.Do("Menu.Play"));
        Assert.StartsWith("menu page 2 locked", host.Do("Menu.Right"));
        // The 15th level is the first level of page 2, and the game refuses to start it while that
        // page is locked.
        Assert.Equal("that chapter is locked", host.Do("MainGame.Temp 15"));
        host = Start(Enumerable.Range(0, 10).Select(i => ("b" + i, 99)).ToArray());
        host.Do("Menu.Play");
        Assert.StartsWith("menu page 2 levels DDDDDDDDDDDDDDD", host.Do("Menu.Right"));
        Assert.Contains("starText \"10* \"", host.Screen());
    }

    [Fact]
    public void LanguageSwitchChangesEveryLabelAndIsKept()
    {
        Host host = Start();
        Assert.Contains("languageButton \"语言 中文\" | closeButton \"返回\"", host.Do("Menu.Setting"));
        string english = host.Do("Setting.SetLanguage");
        Assert.Contains("playButton \"Play\" | settingsButton \"Settings\" | quitButton \"Quit\" | languageButton \"Language English\" | closeButton \"Back\"", english);
        Assert.DoesNotContain("languageButton", host.Do("Setting.Quit"));
        host = Restart();
        Assert.Contains("playButton \"Play\"", host.Screen());
        // After a restart the level screen labels the move counter in English, so the language
        // choice was read from the saved file.
        Assert.Contains("Moves 0", host.Do("MainGame.Temp 1"));
        host = Restart();
        host.Do("Menu.Setting");
        host.Do("Setting.SetLanguage");
        host.Do("Menu.Play");
        host.Do("Menu.Right");
        // The switch back to Chinese is also kept across a restart, after two menu steps.
        Assert.Contains("playButton \"开始\"", Restart().Screen());
    }

    [Fact]
    public void LoadingALevelShowsItsSurfaceBallsVorticesWallsAndTitle()
    {
        string screen = Start(("th", 1)).Do("MainGame.Temp 0");
        // Grid rows print top to bottom, from y=3 down to 0. A digit marks a ball, o marks a
        // vortex and # marks a wall. For example, row 0 "1.#o" holds ball 1 at (0,0), a wall at
        // (2,0) and vortex 2 at (3,0), and this agrees with the balls and vortices line that
        // follows.
        Assert.Contains("Cylinder 4x4, camera at (0.00, 0.00, -10.00) facing 0 degrees\n  3 o..2\n  2 ....\n  1 ....\n  0 1.#o\n", screen);
        Assert.Contains("balls 1@(0,0) 2@(3,3)\nvortices 1@(0,3) 2@(3,0)\nmoveText \"步数 0\" | scheduleText \"进度\" | icon none | icon none", screen);
        Assert.EndsWith("title \"Alpha - 1\"", screen);
    }

    [Fact]
    public void ABallSlidesUntilAWallABallOrAnEdge()
    {
        Host host = Start(("th", 1));
        host.Do("MainGame.Temp 0");
        // Ball 1 moves right from (0,0) and stops at (1,0), next to the wall at (2,0). It then
        // slides up to the top edge at (1,3).
        Assert.Contains("balls 1@(1,0) 2@(3,3)", host.Do("drag ball 0 1 0"));
        Assert.Contains("balls 1@(1,3) 2@(3,3)", host.Do("drag ball 0 0 1"));
        string screen = host.Do("drag ball 1 -1 0");
        Assert.Contains("balls 1@(1,3) 2@(0,3)", screen);
        Assert.Contains("步数 3", screen);
        screen = host.Do("drag ball 0 0 1");
        // A ball already at the top edge does not move when dragged up, and the count stays at 3:
        // a drag that moves nothing is not counted.
        Assert.Contains("balls 1@(1,3) 2@(0,3)", screen);
        Assert.Contains("步数 3", screen);
        host.Do("MainGame.QuitLevel");
        host.Do("MainGame.Temp 4");
        Assert.Contains("balls 1@(1,3) 1@(1,2)", host.Do("drag ball 0 0 1"));
        host.Do("MainGame.QuitLevel");
        // a wall on the first cell
        Camera.main.GetComponent<MainGame>().Load("#a44 10203 w00 *1");
        Assert.Contains("balls 1@(0,1)", host.Do("drag ball 0 0 -1"));
    }

    [Fact]
    public void IconsShowTheBallsThatRestOnTheirVortices()
    {
        Host host = Start(("th", 1));
        host.Do("MainGame.Temp 0");
        // Ball 1 now sits on vortex 1 at (0,3), so the first icon shows it. Dragging the ball back
        // off clears the icon.
        Assert.Contains("icon ball 1 | icon none", host.Do("drag ball 0 0 1"));
        Assert.Contains("icon none | icon none", host.Do("drag ball 0 0 -1"));
    }

    [Fact]
    public void WinningShowsGameOverAndSavesTheBest()
    {
        Host host = Start(("th", 1));
        host.Do("MainGame.Temp 0");
        host.Do("drag ball 0 0 1");
        // Two drags put each ball on the vortex with its number, which wins in 2 moves. That
        // equals the minimum, so the third star is gold.
        Assert.Contains("star_3 gold | moves \"步数 2\" | best \"最佳 2\" | minimum \"最少 2\"", host.Do("drag ball 1 0 -1"));
        host = Restart();
        // The best of level 0 is stored under "b0" and saved, so a fresh read of the file finds
        // it.
        Assert.Equal(2, PlayerPrefs.GetInt("b0"));
        host.Do("MainGame.Temp 0");
        foreach (string drag in new[] { "drag ball 0 0 1", "drag ball 0 0 -1", "drag ball 0 0 1" }) Assert.DoesNotContain("star_3", host.Do(drag));
        // A win in 4 moves gives a white third star and keeps the best at 2.
        Assert.Contains("star_3 white | moves \"步数 4\" | best \"最佳 2\"", host.Do("drag ball 1 0 -1"));
        host.Do("GameOver.Button1");
        // one of a pair stops on a vortex as the other leaves one
        Camera.main.GetComponent<MainGame>().Load("#a44 10002 12121 w03 *1");
        Assert.DoesNotContain("star_3", host.Do("drag ball 0 0 1"));
    }

    [Fact]
    public void GameOverButtonsGoToTheMenuReplayOrNext()
    {
        Host host = Start(("th", 1));
        host.Do("Menu.Play");
        // Button1 returns to page 1, where level 0 now counts its star. Button2 reloads the same
        // level from its start. Button3 loads the next level. Each pass wins level 0 again with
        // the same two drags.
        foreach ((string button, string shown) in new[] { ("GameOver.Button1", "menu page 1 levels WDDDDDDDDDDDDDD\nbackButton | leftButton | rightButton | starText \"1* \""), ("GameOver.Button2", "balls 1@(0,0) 2@(3,3)"), ("GameOver.Button3", "title \"Alpha - 2\"") })
        {
            host.Do("MainGame.Temp 0");
            host.Do("drag ball 0 0 1");
            host.Do("drag ball 1 0 -1");
            string screen = host.Do(button);
            Assert.Contains(shown, screen);
            Assert.DoesNotContain("star_3", screen);
            host.Do("MainGame.QuitLevel");
        }
    }

    [Fact]
    public void UndoAndRestartTakeMovesBack()
    {
        Host host = Start(("th", 1));
        host.Do("MainGame.Temp 0");
        host.Do("drag ball 0 1 0");
        host.Do("drag ball 0 0 1");
        // Undo takes back only the last drag: ball 1 returns from (1,3) to (1,0), and the count
        // drops from 2 to 1.
        Assert.Contains("balls 1@(1,0) 2@(3,3)", host.Do("MainGame.Undo"));
        Assert.Contains("步数 1", host.Screen());
        host.Do("drag ball 1 0 -1");
        // Ball 2 goes from (3,0) to (0,0). Going through (2,0) would cross the wall and ball 1, so
        // it must cross the row's wrap from x=3 to x=0.
        Assert.Contains("balls 1@(1,0) 2@(0,0)", host.Do("drag ball 1 -1 0"));
        host.Do("drag background 30");
        string screen = host.Do("MainGame.Restart");
        // Restart also puts back the camera that the background drag turned.
        Assert.Contains("camera at (0.00, 0.00, -10.00) facing 0 degrees", screen);
        Assert.Contains("balls 1@(0,0) 2@(3,3)", screen);
        Assert.Contains("步数 0", screen);
    }

    [Fact]
    public void TutorialLeadsOneBallAtATime()
    {
        Host host = Start();
        Assert.Contains("teachA \"向上拖动这个球\"", host.Do("MainGame.Temp 0"));
        // During the tutorial, dragging the ball it does not point at changes nothing.
        Assert.Contains("balls 1@(0,0) 2@(3,3)", host.Do("drag ball 1 0 -1"));
        Assert.Contains("teachB \"向下拖动那个球\"", host.Do("drag ball 0 0 1"));
        // Dragging the led ball back down is refused too. Only the next step that the tutorial
        // shows is allowed.
        Assert.Contains("balls 1@(0,3) 2@(3,3)", host.Do("drag ball 0 0 -1"));
        string screen = host.Do("drag ball 1 0 -1");
        Assert.DoesNotContain("teach", screen);
        Assert.Contains("star_3", screen);
        // The finished tutorial is saved, so a restarted game loads level 0 without it.
        Assert.DoesNotContain("teach", Restart().Do("MainGame.Temp 0"));
    }

    [Fact]
    public void DraggingTheBackgroundTurnsTheCamera()
    {
        Host host = Start(("th", 1));
        host.Do("MainGame.Temp 0");
        // A background drag of 30 turns the camera a quarter turn about the vertical axis. Its
        // position (0,0,-10) becomes (-10,0,0).
        Assert.Contains("camera at (-10.00, 0.00, 0.00) facing 90 degrees", host.Do("drag background 30"));
    }

    [Fact]
    public void EscapeAndQuitEndTheGame()
    {
        Host host = Start();
        Assert.Equal("Application.Quit: the game ends", host.Do("escape"));
        Assert.True(host.quit);
        Assert.Equal("Application.Quit: the game ends", Start().Do("Menu.Quit"));
    }
}
