using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Puzzles 4 (PuzzleStopAtTime) and 5 (PuzzleRotateBall), reached from a save a few poles before their
/// limit and played with the keys and mouse their code reads.</summary>
public class PuzzleBallTests
{
    static Escenario Esc => Escenario.instance;
    static IntefaceJuego Hud => MainController.instance.interfaceJuego;
    static Camera Cam => CameraPuzzle.instance.camara;

    /// <summary>A player's save with the earlier puzzles solved, standing at z before the three poles of the puzzle;
    /// the program restarts from it and the player walks on (picking the balls) until the puzzle opens.</summary>
    static PuzzleData WalkIntoPuzzle(int number, float z)
    {
        Game.PlayFrom(z, () => { for (int i = 1; i < number; i++) Esc.GetPuzzleData("puzzle_" + i).solved = true; });
        return OpenPuzzle(number);
    }

    static PuzzleData OpenPuzzle(int number)
    {
        Game.HoldUntil(KeyCode.W, () => Esc._currentPuzzle != null, 30f);
        Assert.Equal("puzzle_" + number, Esc._currentPuzzle.name);
        Assert.True(Cam.enabled);
        Assert.False(Esc.personaja.ButtonsEnabled);
        Game.Seconds(3.5f);   // the puzzle's fade-in, before it takes the mouse
        return Esc.GetPuzzleData("puzzle_" + number);
    }

    static Transform Part(string name) => CameraPuzzle.instance.GetComponentsInChildren<Transform>().First(t => t.name == name);

    /// <summary>Mouse down on the HUD's ball slot, straight over the target on screen, let go.</summary>
    static void DragBall(string target)
    {
        Grab(Cam.WorldToScreenPoint(Part(target).position));
        Input.SetMouseButton(0, false);
        Game.Frames(40);
    }

    /// <summary>Mouse down on the HUD's ball slot and over the screen point, held.</summary>
    static void Grab(Vector3 to)
    {
        Input.SetMousePosition(new Vector3(10f, 10f, 0f));
        Input.SetMouseButton(0, true);
        Game.Frames(1);
        Input.SetMousePosition(to);
        Game.Frames(5);
    }

    static void Click()
    {
        Input.SetMousePosition(new Vector3(1280f, 720f, 0f));
        Input.SetMouseButton(0, true);
        Game.Frames(1);
        Input.SetMouseButton(0, false);
        Game.Frames(1);
    }

    /// <summary>Leaves with the back key; the character walks back and takes the keys again.</summary>
    static void LeaveUnsolved()
    {
        Game.Press(KeyCode.S);
        Game.Until(() => Esc._currentPuzzle == null, 3f);
        Assert.False(Cam.enabled);
        Assert.True(Esc.personaja.ButtonsEnabled);
        Assert.Equal(Personaja.POSICION.FRENTE, Esc.personaja.Posicion);
        Game.Seconds(1f);
    }

    /// <summary>After a solve: the door opens, the flashback plays, the camera goes and control comes back; the
    /// character walks through, and the save holds the solve.</summary>
    static void AssertSolvedExit(string id, string door, float z)
    {
        PuzzleData pd = Esc.GetPuzzleData(id);
        Assert.True(pd.solved);
        Game.Until(() => Esc.GetObjectState(door), 5f);
        Assert.False(Esc.GetComponentsInChildren<ObjetoPuerta>().First(d => d.name == door).Cerrada);
        Game.Until(() => Hud.flashback.activeSelf, 4f);
        Game.Until(() => Esc._currentPuzzle == null, 5f);
        Assert.False(Cam.enabled);
        Assert.True(Esc.personaja.ButtonsEnabled);
        Assert.True(File.Exists(Path.Combine(Game.SavePath, "data", "datap.json")));
        Game.Hold(KeyCode.W, 4f);
        Assert.True(Esc.personaja.z > z);
        Assert.Empty(EngineLoop.Exceptions);

        Game.StartPlaying(keepSaves: true);
        Assert.True(Esc.GetPuzzleData(id).solved);
        Assert.Equal(3, Esc.GetPuzzleData(id).ballsPositioned);
        Assert.True(Esc.GetObjectState(door));
    }

    // ---- 4. PuzzleStopAtTime ----

    static Transform Grid => CameraPuzzle.instance.transform.Find("FondoCuadricula");

    /// <summary>The grid's ball at row r, column c (after the 30 + 30 links).</summary>
    static SpriteRenderer GridBall(int r, int c) => Grid.GetChild(60 + r * 6 + c).GetComponent<SpriteRenderer>();

    static bool RowBlue(int r) => Enumerable.Range(0, 6).All(c => GridBall(r, c).sprite.name.Contains("azul"));

    /// <summary>Waits for the row to light all blue and taps.</summary>
    static void HitRow(int r)
    {
        Game.Until(() => RowBlue(r), 3f);
        Click();
    }

    [Fact]
    public void StopAtTimeFromTheLevelTakesTheCarriedBallsAndSolvingOpensItsDoor()
    {
        PuzzleData pd = WalkIntoPuzzle(4, 182f);
        Assert.Equal(3, MainController.instance.userGameData.balls);
        foreach (string n in new[] { "ball1", "ball2", "ball3" }) DragBall(n);
        Assert.Equal(3, pd.ballsPositioned);
        Assert.Equal(0, MainController.instance.userGameData.balls);
        Assert.Equal(0, Hud.interfaceBolas.transform.childCount);

        for (int r = 0; r < 6; r++) HitRow(r);
        AssertSolvedExit("puzzle_4", "PUERTA_PUZZLE_4", 194f);
    }

    [Fact]
    public void StopAtTimeKeepsPlacedBallsWhenLeftAndAWrongTapRestartsFromRowZero()
    {
        PuzzleData pd = WalkIntoPuzzle(4, 185.5f);
        DragBall("ball2");
        DragBall("ball2");   // a placed target takes no second ball
        Assert.Equal(1, pd.ballsPositioned);
        Assert.Equal(2, MainController.instance.userGameData.balls);
        Assert.Null(Part("ball2").GetComponent<Collider>());
        LeaveUnsolved();
        Assert.False(pd.solved);
        Assert.Equal(1, pd.ballsPositioned);

        // Back in and out again before the puzzle takes the mouse: its start does not run outside it.
        Game.HoldUntil(KeyCode.W, () => Esc._currentPuzzle != null, 30f);
        Game.Seconds(0.5f);
        LeaveUnsolved();
        Game.Seconds(1f);
        Assert.False(MainController.instance.cursor.gameObject.activeSelf);

        // Back in: the placed ball stays placed, two white targets wait, and the sweep starts with the third ball.
        pd = OpenPuzzle(4);
        Assert.Equal(2, Hud.interfaceBolas.transform.childCount);
        Assert.Equal(new[] { "ball1", "ball2" }, Grid.GetComponentsInChildren<BoxCollider>().Select(b => b.name).OrderBy(n => n));
        Vector3 off = new Vector3(1280f, 200f, 0f);
        Grab(off);                                        // let go off the targets, grabbed again on its way back,
        Input.SetMouseButton(0, false);                   // held off them past its return, then over a target
        Game.Seconds(0.2f);
        Grab(off);
        Game.Seconds(0.5f);
        DragBall("ball1");
        Assert.Equal(2, pd.ballsPositioned);
        Assert.Equal(1, Hud.interfaceBolas.transform.childCount);
        Assert.False(RowBlue(0));
        Game.Seconds(1f);
        Assert.False(RowBlue(0));
        DragBall("ball2");
        Assert.Equal(3, pd.ballsPositioned);

        HitRow(0);
        Game.Until(() => GridBall(1, 5).sprite.name.Contains("gris"), 1f);
        Click();   // while the gap runs through row 1
        Assert.True(Enumerable.Range(0, 36).All(i => GridBall(i / 6, i % 6).sprite.name.Contains("gris")));
        Game.Seconds(1.3f);
        Assert.False(RowBlue(1));
        HitRow(0);
        for (int r = 1; r < 6; r++)
        {
            Assert.False(pd.solved);
            HitRow(r);
        }
        Assert.True(pd.solved);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- 5. PuzzleRotateBall ----

    static readonly string[] Bolicas = { "bolica_6", "bolica_7", "bolica_4" };

    static Transform Sphere => CameraPuzzle.instance.GetComponentInChildren<PlanetaGravedad>().transform;

    static RecuerdoGravedad Ball(string n) => Sphere.Find(n).GetComponent<RecuerdoGravedad>();

    static Collider Zone(string n) => Sphere.Find("zona_" + n).GetComponent<Collider>();

    /// <summary>The physics engine's part, which the stand-in does not run: a ball rolling into or out of a magnet
    /// zone gets the trigger message with the zone's collider.</summary>
    static void Roll(string ball, string into, bool enter = true) =>
        Ball(ball).gameObject.SendMessage(enter ? "OnTriggerEnter" : "OnTriggerExit", Zone(into));

    /// <summary>Mouse down and a drag across the sphere: the torque the code gives the sphere's Rigidbody.</summary>
    static void Turn()
    {
        Input.SetMousePosition(new Vector3(1280f, 720f, 0f));
        Input.SetMouseButton(0, true);
        Game.Frames(1);
        for (int i = 1; i <= 20; i++) { Input.SetMousePosition(new Vector3(1280f + 10f * i, 720f - 5f * i, 0f)); Game.Frames(1); }
        Input.SetMouseButton(0, false);
        Game.Frames(2);
    }

    [Fact]
    public void RotateBallFromTheLevelTakesTheCarriedBallsAndSolvingOpensItsDoor()
    {
        PuzzleData pd = WalkIntoPuzzle(5, 199f);
        Assert.Equal(3, MainController.instance.userGameData.balls);
        foreach (string n in Bolicas)
        {
            Assert.Equal("materialBolaMal", Part(n).GetComponent<Renderer>().material.name);
            DragBall(n);
        }
        Assert.Equal(3, pd.ballsPositioned);
        Assert.Equal(0, MainController.instance.userGameData.balls);
        Assert.All(Sphere.GetComponentsInChildren<ZonaGravedadRecuerdo>(), z => Assert.True(z.enabled));

        Turn();
        foreach (string n in Bolicas)
        {
            Assert.False(pd.solved);
            Roll(n, n);
            Game.Seconds(1f);
            Assert.True((Sphere.Find(n).position - Zone(n).transform.position).magnitude < 0.1f);   // the zone holds it
        }
        Assert.Equal("bolaPuzzle5Bien", Sphere.GetComponent<Renderer>().material.name);
        AssertSolvedExit("puzzle_5", "PUERTA_PUZZLE_5", 212f);
    }

    [Fact]
    public void RotateBallZonesHoldOneBallEachAndAFullyPlacedPuzzleStartsTurningAtOnce()
    {
        PuzzleData pd = WalkIntoPuzzle(5, 199f);
        foreach (string n in Bolicas) DragBall(n);
        LeaveUnsolved();
        Assert.Equal(3, pd.ballsPositioned);

        // Back in with all three placed: the magnet zones are on and every ball is loose.
        OpenPuzzle(5);
        Assert.All(Sphere.GetComponentsInChildren<ZonaGravedadRecuerdo>(), z => Assert.True(z.enabled));
        Assert.All(Bolicas, n => Assert.False(Ball(n).colocada));

        Roll("bolica_6", "bolica_6");
        Roll("bolica_7", "bolica_6");   // an occupied zone takes no second ball
        Assert.False(Ball("bolica_7").colocada);
        Roll("bolica_7", "bolica_6", enter: false);   // nor does a passing ball free it
        Assert.True(Ball("bolica_6").colocada);
        Roll("bolica_7", "bolica_7");
        Roll("bolica_6", "bolica_6", enter: false);   // the held ball rolls out: the zone is free again
        Assert.False(Ball("bolica_6").colocada);
        Assert.Equal("materialBolaMal", Part("bolica_6").GetComponent<Renderer>().material.name);
        Roll("bolica_4", "bolica_4");
        Game.Seconds(0.5f);
        Assert.False(pd.solved);
        Roll("bolica_6", "bolica_6");
        Game.Frames(2);
        Assert.True(pd.solved);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
