/*
 * Checks the surface rules and the undo of moved pairs through the objects in the game's own
 * scene. xUnit builds a new Rules object for each test, so every test gets a fresh temporary
 * PlayerPrefs file with th set to 1, a new Host, and the surface that its MainGame holds. The
 * helpers pass coordinate pairs as two-element float arrays, the form that AskXY and ResetXYUV
 * take.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, through the game's own objects in the scene that example/ builds.
public class Rules
{
    readonly Host host;
    readonly ISpace space;

    public Rules()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        PlayerPrefs.SetInt("th", 1);
        host = new Host();
        space = Camera.main.GetComponent<MainGame>().space;
    }

    static float[] XY(float x, float y) => new float[] { x, y };
    int Ask(float x, float y, float u, float v) => space.AskXY(XY(x, y), XY(u, v));
    /// <summary>
    /// ResetXYUV writes its results back into the arrays it is given, so the values are read from
    /// them after the call.
    /// </summary>
    float[] Reset(float x, float y, float u, float v)
    {
        (float[] xy, float[] uv) = (XY(x, y), XY(u, v));
        space.ResetXYUV(xy, uv);
        return new float[] { xy[0], xy[1], uv[0], uv[1] };
    }

    [Fact]
    public void CylinderWrapsItsRowsAndStopsAtTopAndBottom()
    {
        // 4<<8|3 is 1027: width 4 in the high byte and height 3 in the low byte. GetXX8YY gives
        // the same value back.
        space.Set(0, 4 << 8 | 3);
        Assert.Equal(4 << 8 | 3, space.GetXX8YY());
        Assert.Equal(4, Ask(3.5f, 1.5f, 9, 0));
        Assert.Equal(7, Ask(0.5f, 1.5f, -9, 0));
        // The top and bottom rows have no neighbours beyond them, so the answer is -1.
        Assert.Equal(-1, Ask(1.5f, 2.5f, 0, 9));
        Assert.Equal(-1, Ask(1.5f, 0.5f, 0, -9));
        Assert.Equal(new float[] { 0.5f, 1.5f, 9, 0 }, Reset(4.5f, 1.5f, 9, 0));
        Assert.Equal(new float[] { 3.5f, 1.5f, -9, 0 }, Reset(-0.5f, 1.5f, -9, 0));
    }

    [Fact]
    public void Cone90FoldsItsRightEdgeOntoItsTopEdge()
    {
        space.Set(1, 0);
        Assert.Equal(32, Ask(5.5f, 2.5f, 9, 0));
        Assert.Equal(11, Ask(1.5f, 5.5f, 0, 9));
        Assert.Equal(-1, Ask(0.5f, 2.5f, -9, 0));
        Assert.Equal(-1, Ask(2.5f, 0.5f, 0, -9));
        // A point past the right edge on row 2 comes back in above the top edge at column 2, with
        // its direction turned from +x to -y.
        Assert.Equal(new float[] { 2.5f, 5.5f, 0, -9 }, Reset(6.5f, 2.5f, 9, 0));
        Assert.Equal(new float[] { 5.5f, 1.5f, -9, 0 }, Reset(1.5f, 6.5f, 0, 9));
    }

    [Fact]
    public void SkewCylinderClimbsTwoRowsARoundAndLetsBallsRunOff()
    {
        space.Set(2, 0);
        Assert.Equal(30, Ask(5.5f, 3.5f, 9, 0));
        Assert.Equal(11, Ask(0.5f, 3.5f, -9, 0));
        Assert.Equal(-1, Ask(0.5f, 1.5f, -9, 0));
        Assert.Equal(-2, Ask(2.5f, 0.5f, 9, 0));
        Assert.Equal(-2, Ask(2.5f, 17.5f, 0, 9));
        Assert.Equal(new float[] { 0.5f, 5.5f, 9, 0 }, Reset(6.5f, 3.5f, 9, 0));
        Assert.Equal(new float[] { 5.5f, 1.5f, -9, 0 }, Reset(-0.5f, 3.5f, -9, 0));
    }

    [Fact]
    public void Cone270FoldsAroundItsUnusedQuarter()
    {
        space.Set(3, 0);
        Assert.Equal(47, Ask(4.5f, 7.5f, 9, 0));
        Assert.Equal(74, Ask(7.5f, 4.5f, 0, 9));
        Assert.Equal(-1, Ask(9.5f, 2.5f, 9, 0));
        Assert.Equal(-1, Ask(6.5f, 6.5f, 9, 0));
        Assert.Equal(new float[] { 7.5f, 4.5f, 0, -9 }, Reset(5.5f, 7.5f, 9, 0));
        Assert.Equal(new float[] { 4.5f, 7.5f, -9, 0 }, Reset(7.5f, 5.5f, 0, 9));
        // A point inside the surface is left as it is.
        Assert.Equal(new float[] { 2.5f, 7.5f, 9, 0 }, Reset(2.5f, 7.5f, 9, 0));
    }

    [Fact]
    public void UndoTakesBackALinkedMoveWhole()
    {
        host.Do("MainGame.Temp 4");
        host.Do("drag ball 0 0 1");
        host.Do("drag ball 0 1 0");
        string screen = host.Do("MainGame.Undo");
        // Temp 4 has two balls both numbered 1, and they move together. One Undo takes back the
        // whole second drag of both, so the count goes from 2 to 1.
        Assert.Contains("balls 1@(1,3) 1@(1,2)", screen);
        Assert.Contains("步数 1", screen);
        Assert.Contains("balls 1@(1,1) 1@(1,0)", host.Do("MainGame.Undo"));
        Assert.Contains("步数 0", host.Do("MainGame.Undo"));
        host.Do("MainGame.QuitLevel");
        // a pair moved one cell in a chain, then taken back
        Camera.main.GetComponent<MainGame>().Load("#a44 10000 10101 22122 w03 w31 *2");
        host.Do("drag ball 0 0 1");
        host.Do("MainGame.Undo");
        Assert.Contains("balls 1@(0,0) 1@(0,1) 2@(1,1)", host.Do("drag ball 2 1 0"));
    }

    [Fact]
    public void AwakeReadsEachLevelsMinimumFromTheShippedFiles()
    {
        Assert.Equal(2, MenuItem.mins[0]);
        // Level 0's minimum of 2 matches the "minimum 2" on the game-over screen that the jobs
        // tests check.
        Assert.All(MenuItem.mins, m => Assert.InRange(m, 2, 12));
    }
}
