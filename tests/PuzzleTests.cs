// Puzzles 1-3 (rotation, unravel, lights out) played through the player's scenes with the keys and mouse a player
// gives: a limit opens the puzzle, the carried balls are dragged in from the HUD, the puzzle's own rules are played,
// solving opens its door and saves, and leaving gives control back.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PuzzleTests
{
    static Escenario Esc => Escenario.instance;
    static IntefaceJuego Hud => MainController.instance.interfaceJuego;
    static Camera Cam => CameraPuzzle.instance.camara;
    static int Balls => MainController.instance.userGameData.balls;

    /// <summary>A save as the player's own would be: walked to z carrying the balls, the earlier puzzles solved.</summary>
    static void PlayFrom(float z, int balls, params string[] solved) => Game.PlayFrom(z, () =>
    {
        foreach (string id in solved) Esc.GetPuzzleData(id).solved = true;
        MainController.instance.userGameData.balls = balls;
    });

    /// <summary>Walks forward into the puzzle's limit and waits for the puzzle to take the mouse.</summary>
    static void WalkIntoPuzzle()
    {
        Game.HoldUntil(KeyCode.W, () => Esc._currentPuzzle != null, 30f);
        Game.Seconds(2.5f);
    }

    static Vector3 OnScreen(Component c) => OnScreen(c.gameObject);
    static Vector3 OnScreen(GameObject go) => Cam.WorldToScreenPoint(go.transform.position);

    /// <summary>Mouse down on the HUD's ball slot (bottom left), a quick drag to the screen point, let go.</summary>
    static void DragBall(Vector3 to)
    {
        Input.SetMousePosition(new Vector3(10f, 10f, 0f));
        Game.Frames(1);
        Input.SetMouseButton(0, true);
        Game.Frames(1);
        Input.SetMousePosition(to);
        Game.Frames(2);
        Input.SetMouseButton(0, false);
        Game.Frames(40);
    }

    /// <summary>Mouse down in the middle of the screen, a move by delta pixels, held a second, let go.</summary>
    static void Turn(Vector2 delta)
    {
        Vector3 from = new Vector3(960f, 540f, 0f);
        Input.SetMousePosition(from);
        Game.Frames(1);
        Input.SetMouseButton(0, true);
        Game.Frames(1);
        for (int i = 1; i <= 20; i++) { Input.SetMousePosition(from + (Vector3)(delta * (i / 20f))); Game.Frames(1); }
        Game.Seconds(1f);
        Input.SetMouseButton(0, false);
        Game.Frames(1);
    }

    // The mouse moves a drag's target angles 1.2° a pixel from (yaw 200, pitch 215): to pose 1 (0, 0, 0) and from
    // there to pose 2 (180, 180, 0).
    static void TurnToBothPoses()
    {
        Turn(new Vector2(-133.3f, 120.8f));
        Game.Seconds(1.5f);
        Turn(new Vector2(150f, -150f));
    }

    static void Tap(Vector3 at)
    {
        Input.SetMousePosition(at);
        Game.Frames(1);
        Input.SetMouseButton(0, true);
        Game.Frames(2);
        Input.SetMouseButton(0, false);
        Game.Frames(2);
    }

    static ObjetoPuerta Door(string name) => UnityEngine.Object.FindObjectsOfType<ObjetoPuerta>().First(d => d.name == name);

    static void AssertSolvedAndBack(string puzzle, string door)
    {
        Game.Until(() => Esc._currentPuzzle == null, 20f);
        Assert.True(Esc.GetPuzzleData(puzzle).solved);
        Assert.True(Esc.GetObjectState(door));
        Assert.False(Door(door).Cerrada);
        Assert.False(Cam.enabled);
        Assert.True(Esc.personaja.ButtonsEnabled);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Puzzle1_RotationFromTheStart_BallsDraggedIn_BothPosesOpenTheDoorAndSave()
    {
        Game.StartPlaying();
        WalkIntoPuzzle();                              // the poles on the way give the two balls
        PuzzleRotation puzzle = Esc._currentPuzzle.GetComponent<PuzzleRotation>();
        Assert.Equal("puzzle_1", Esc._currentPuzzle.name);
        Assert.True(Cam.enabled);
        Assert.False(Esc.personaja.ButtonsEnabled);
        Assert.Equal(2, Balls);

        DragBall(OnScreen(puzzle.bolas[0]));
        DragBall(OnScreen(puzzle.bolas[1]));
        PuzzleData data = Esc.GetPuzzleData("puzzle_1");
        Assert.True(puzzle.colocado1 && puzzle.colocado2);
        Assert.Equal(0, Balls);
        Assert.Equal(2, data.ballsPositioned);

        Turn(new Vector2(-133.3f, 120.8f));            // one pose is not the solution
        Game.Seconds(1.5f);
        Assert.True(data.solved1 && !data.solved2 && !data.solved);
        Turn(new Vector2(150f, -150f));
        AssertSolvedAndBack("puzzle_1", "PUERTA_7");
        float z = Esc.personaja.z;

        Game.StartPlaying(keepSaves: true);                          // the save: solved, balls spent, door open, limit lets by
        Assert.Equal(z, Esc.personaja.z, 2);
        Assert.True(Esc.GetPuzzleData("puzzle_1").solved);
        Assert.Equal(2, Esc.GetPuzzleData("puzzle_1").ballsPositioned);
        Assert.Equal(0, Balls);
        Assert.False(Door("PUERTA_7").Cerrada);
        Game.HoldUntil(KeyCode.W, () => Esc.personaja.z > 27.5f, 10f);
        Assert.Null(Esc._currentPuzzle);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Puzzle1_ABallDropsOnlyOnAnEmptyBall_TheTurnWaitsForBoth_LeavingKeepsThePlacedBall()
    {
        PlayFrom(23f, 2);
        WalkIntoPuzzle();
        PuzzleRotation puzzle = Esc._currentPuzzle.GetComponent<PuzzleRotation>();
        PuzzleData data = Esc.GetPuzzleData("puzzle_1");

        DragBall(new Vector3(600f, 300f, 0f));          // dropped beside the balls: nothing placed
        Assert.False(puzzle.colocado1 || puzzle.colocado2 || Hud.dragging);
        Assert.Equal(2, Balls);
        DragBall(OnScreen(puzzle.bolas[0]));
        DragBall(OnScreen(puzzle.bolas[0]));            // on the placed ball again: not counted twice
        Assert.True(puzzle.colocado1 && !puzzle.colocado2);
        Assert.Equal(1, Balls);
        Assert.Equal(1, data.ballsPositioned);
        Assert.Equal(1, Hud.interfaceBolas.transform.childCount);

        Transform shape = CameraPuzzle.instance.transform.Find("puzzle_1(Clone)");
        Quaternion before = shape.localRotation;
        Turn(new Vector2(-133.3f, 120.8f));            // one ball placed: the shape does not turn
        Assert.Equal(0f, Quaternion.Angle(before, shape.localRotation), 3);

        Game.Press(KeyCode.S);                          // leave unsolved: back to walking, door shut
        Game.Until(() => Esc._currentPuzzle == null, 5f);
        Assert.False(Cam.enabled);
        Assert.True(Esc.personaja.ButtonsEnabled);
        Assert.Equal(Personaja.POSICION.FRENTE, Esc.personaja.Posicion);
        Assert.False(data.solved);
        Assert.True(Door("PUERTA_7").Cerrada);

        WalkIntoPuzzle();                               // back in: the first ball is still placed, one slot left
        puzzle = Esc._currentPuzzle.GetComponent<PuzzleRotation>();
        Assert.True(puzzle.colocado1 && !puzzle.colocado2);
        Assert.Equal(1, Hud.interfaceBolas.transform.childCount);
        DragBall(OnScreen(puzzle.bolas[1]));
        Assert.True(puzzle.colocado2);
        Assert.Equal(0, Balls);
        Assert.Equal(2, data.ballsPositioned);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Puzzle2_UnravelFromASave_BallsSpent_BothPosesOpenTheDoor()
    {
        PlayFrom(71f, 2, "puzzle_1");
        WalkIntoPuzzle();
        PuzzleUnravel puzzle = Esc._currentPuzzle.GetComponent<PuzzleUnravel>();
        Assert.Equal("puzzle_2", Esc._currentPuzzle.name);

        DragBall(OnScreen(puzzle.bolas[0]));
        DragBall(OnScreen(puzzle.bolas[1]));
        Assert.True(puzzle.colocado1 && puzzle.colocado2);
        Assert.Equal(0, Balls);                         // the placed balls leave the player's count
        Assert.Equal(2, Esc.GetPuzzleData("puzzle_2").ballsPositioned);

        TurnToBothPoses();
        AssertSolvedAndBack("puzzle_2", "PUERTA_PUZZLE_2");
    }

    static string Lights(PuzzleLightsOut p) =>
        string.Concat((int[])typeof(PuzzleLightsOut).GetField("bolasStatus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p));

    static BoxCollider[] Tiles => CameraPuzzle.instance.GetComponentsInChildren<BoxCollider>();

    static Vector3 Slot(string name) => OnScreen(Tiles.First(t => t.name == name));

    [Fact]
    public void Puzzle3_LightsOutFromASave_ThreeBallsIn_AllLightsOffOpensTheDoor()
    {
        PlayFrom(149f, 3, "puzzle_1", "puzzle_2");
        WalkIntoPuzzle();
        PuzzleLightsOut puzzle = Esc._currentPuzzle.GetComponent<PuzzleLightsOut>();
        Assert.Equal("puzzle_3", Esc._currentPuzzle.name);
        Assert.Equal(new string('1', 12) + "0" + new string('1', 12), Lights(puzzle));   // all lit but the middle
        Assert.All(Tiles.Select((t, i) => (t, i)), x => Assert.Equal(   // lit blue, dark white, the balls' slots grey
            x.t.name.StartsWith("ball") ? "bola_gris_puzzle3" : x.i == 12 ? "bola_blanca_puzzle3" : "bola_azul_puzzle3",
            x.t.GetComponent<SpriteRenderer>().sprite.name));

        foreach (string slot in new[] { "ball1", "ball2", "ball3" }) DragBall(Slot(slot));
        Assert.Equal(0, Balls);
        Assert.Equal(3, Esc.GetPuzzleData("puzzle_3").ballsPositioned);
        // Letting go of the last ball taps its tile (ball3, tile 1); the taps that put out the lit board, plus tile 1.
        Assert.Equal("0001110111110111111111111", Lights(puzzle));
        foreach (int i in new[] { 1, 5, 6, 7, 8, 9, 10, 14, 15, 16, 17, 18, 19 }) Tap(OnScreen(Tiles[i]));
        Assert.Equal(new string('0', 25), Lights(puzzle));
        AssertSolvedAndBack("puzzle_3", "PUERTA_PUZZLE_3");
    }

    [Fact]
    public void Puzzle3_TapsWaitForAllBalls_PlacedBallsCountOnReturn_ATapFlipsACrossWithoutWrapping()
    {
        PlayFrom(149f, 3, "puzzle_1", "puzzle_2");
        WalkIntoPuzzle();
        PuzzleLightsOut puzzle = Esc._currentPuzzle.GetComponent<PuzzleLightsOut>();
        string start = Lights(puzzle);
        Tap(OnScreen(Tiles[12]));
        DragBall(Slot("ball3"));
        DragBall(Slot("ball2"));
        Tap(OnScreen(Tiles[12]));
        Assert.Equal(start, Lights(puzzle));            // no tap counts before the third ball
        Assert.Equal(1, Balls);

        Game.Press(KeyCode.S);
        Game.Until(() => Esc._currentPuzzle == null, 5f);
        Assert.Equal(2, Esc.GetPuzzleData("puzzle_3").ballsPositioned);
        Assert.True(Door("PUERTA_PUZZLE_3").Cerrada);

        WalkIntoPuzzle();                               // two placed: one empty slot, "ball1"
        puzzle = Esc._currentPuzzle.GetComponent<PuzzleLightsOut>();
        Assert.Equal(new[] { "ball1" }, Tiles.Select(t => t.name).Where(n => n.StartsWith("ball")));
        DragBall(Slot("ball1"));
        Assert.Equal(0, Balls);

        foreach (int tile in new[] { 5, 9 })            // left and right edge: the row's neighbour only, no wrap
        {
            string before = Lights(puzzle);
            Tap(OnScreen(Tiles[tile]));
            string after = Lights(puzzle);
            int[] flipped = Enumerable.Range(0, 25).Where(i => before[i] != after[i]).ToArray();
            Assert.Equal(tile == 5 ? new[] { 0, 5, 6, 10 } : new[] { 4, 8, 9, 14 }, flipped);
        }
        Assert.Empty(EngineLoop.Exceptions);
    }
}
