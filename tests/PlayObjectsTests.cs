// Teleports, balls, memory fragments and flashbacks, music and triple triggers, sound, tutorial
// hints, played through the player's scenes on the shipped level with the keys a player gives.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrireTec.Textos;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the level's objects with a player's keys from set start points, and also builds some
/// objects on the fly to drive their methods directly.
/// </summary>
public class PlayObjectsTests
{
    /// <summary>
    /// These are read anew on each use, so they point into the current game even after a test
    /// restarts it.
    /// </summary>
    static Personaja Pj => Escenario.instance.personaja;
    static UserGameData Ugd => MainController.instance.userGameData;
    static IntefaceJuego Hud => MainController.instance.interfaceJuego;

    /// <summary>
    /// Only active children are searched, and First throws if no component of that name exists.
    /// </summary>
    static T Find<T>(string name) where T : Component =>
        Escenario.instance.GetComponentsInChildren<T>().First(c => c.name == name);

    /// <summary>
    /// This is true once a clip of that name has played at any point in the run.
    /// </summary>
    static bool Played(string clip) => AudioSource.Played.Any(c => c.name == clip);

    /// <summary>
    /// This is null when the SoundManager's text object is unset or destroyed, which is how the
    /// tests see that no subtitle is shown.
    /// </summary>
    static string Subtitle => SoundManager.instance.text ? SoundManager.instance.text.text : null;

    static bool Achieved(PlatformManager.Achievement a)
    {
        Steamworks.SteamUserStats.GetAchievement(a.ToString(), out bool got);
        return got;
    }

    /// <summary>Which HUD slots show their ball, in slot order.</summary>
    static bool[] Lit(GameObject panel, string child) =>
        Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i).Find(child).gameObject.activeSelf).ToArray();

    /// <summary>
    /// The panel shows at 0 and has slid away at -180.
    /// </summary>
    static float PanelY(GameObject panel) => ((RectTransform)panel.transform).anchoredPosition.y;

    /// <summary>An object of the game built from data on the front background, as FondoEscenario builds them.</summary>
    static T Build<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        // The object is parented under the first FondoEscenario so that it lives in the scenario
        // like the level's own objects, before its Init is called.
        go.transform.SetParent(Escenario.instance.GetComponentInChildren<FondoEscenario>().transform);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// This action sets the named object's state on, which the tests read back with GetObjectState.
    /// </summary>
    static ActionData TurnOn(string target) => new ActionData { type = ActionData.ACTION_TYPE.TURN_ON, target = target };

    // ---- 7. Teleports ----

    [Fact]
    public void WalkingIntoASlowTeleportEntranceTakesThePlayerToItsExitSlowly()
    {
        Game.PlayFrom(165.2f);
        Game.HoldUntil(KeyCode.W, () => !Pj.ButtonsEnabled, 10f);
        Assert.True(Find<ObjetoEntradaTeletransporte>("entrada_1").dentro);
        // The shadow stays hidden for the whole jump and comes back at the exit.
        Assert.False(Pj.sombra.activeSelf);

        // A slow "sencillo" entrance travels at 4 a second instead of 12.
        Game.Until(() => Escenario.instance.Teletransporting, 3f);
        float z = Pj.z;
        Game.Seconds(1f);
        // Over one second the z advance is 4 ± 0.2, the slow rate.
        Assert.InRange(Pj.z - z, 3.8f, 4.2f);
        Game.Until(() => Pj.ButtonsEnabled, 15f);
        // Exit "1" is on background 89: 89 * 2 - 2.46, where the jump eases out just short of it.
        Assert.InRange(Pj.z, 175.4f, 175.54f);
        Assert.True(Pj.sombra.activeSelf);
        Assert.True(Find<ObjetoSalidaTeletransporte>("salida_1").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BASE_SALIR"));
        Assert.True(Played("sonidoTeleEntrar") && Played("sonidoTeleSalir"));
        Assert.Equal(Personaja.ANIMACIONES.ANIM_TELETRANSPORTE_SALIR_ESPALDAS, Pj.currentAnimation);
        Game.Hold(KeyCode.W, 1f);
        // Control returns after the exit, and walking carries the character past 176.
        Assert.True(Pj.z > 176f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnEntranceTakesTheFirstDestinationWhoseConditionsHold()
    {
        // Over the sidestep tile without the switch beside it: entrada_2 sends back to salida_2 on background 110.
        Game.PlayFrom(221f);
        Game.HoldUntil(KeyCode.W, () => !Pj.ButtonsEnabled, 10f);
        Game.Until(() => Pj.ButtonsEnabled, 15f);
        Assert.InRange(Pj.z, 217.54f, 217.6f);   // coming back, the jump eases out just past it

        // With the switch set the first destination holds: salida_3 on background 118.
        Game.HoldUntil(KeyCode.W, () => Find<ObjetoBoton>("loseta_tele").Pulsado, 8f);
        // The sidestep moves the character off the tile onto the switch beside it, which turns the
        // first destination's condition true.
        Game.Press(KeyCode.LeftArrow);
        Game.Until(() => Find<ObjetoBoton>("interruptor_tele").Pulsado, 1.5f);
        Game.HoldUntil(KeyCode.W, () => !Pj.ButtonsEnabled, 10f);
        Game.Until(() => Pj.ButtonsEnabled, 15f);
        // Background 118 gives 118 * 2 - 2.46 = 233.54, and the jump eases out just short of it.
        Assert.InRange(Pj.z, 233.4f, 233.54f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- 8. Balls ----

    [Fact]
    public void WalkingPastLitPolesPutsTheirBallsInTheHud()
    {
        Game.StartPlaying();
        GameObject panel = Hud.interfaceBolas;
        Game.HoldUntil(KeyCode.W, () => Ugd.balls == 1, 25f);
        Assert.True(Find<ObjetoPaloBola>("PALO_1").Data.recogido);
        // The slots fill from the last one, so the first ball lights only slot 2 of 2.
        Assert.Equal(new[] { false, true }, Lit(panel, "bola"));   // puzzle_1 wants 2; lit from the last slot
        Assert.True(Played("sonidoCogerItem"));

        // PALO_2 was lit by boton_1 on the way.
        Game.HoldUntil(KeyCode.W, () => Ugd.balls == 2, 5f);
        Assert.Equal(new[] { true, true }, Lit(panel, "bola"));
        Game.Seconds(1f);
        Assert.Equal(0f, PanelY(panel));
        Game.Seconds(5.5f);
        // The panel stays up for a while after the second ball, then slides away.
        Assert.Equal(-180f, PanelY(panel));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void HudBallSlotsFollowTheNextPuzzleAndAPoleGivesItsBallOnceWhenLit()
    {
        Game.StartPlaying();
        GameObject panel = Hud.interfaceBolas;
        PuzzleData puzzle = Escenario.instance.GetNextUnsolvedPuzzle();
        Ugd.balls = 1;
        puzzle.ballsPositioned = 1;
        Hud.CheckHuecos();
        // The next unsolved puzzle needs 2 balls and 1 is already positioned, which leaves one
        // slot, lit by the 1 ball held.
        Assert.Equal(new[] { true }, Lit(panel, "bola"));
        puzzle.ballsPositioned = 0;
        // At this z the section counts three slots; with none positioned the single ball lights
        // the last slot.
        Pj.z = 314.8f;   // the loop section always has three
        Hud.CheckHuecos();
        Assert.Equal(new[] { false, false, true }, Lit(panel, "bola"));
        // Moving back to the start makes the next slot count use the first puzzle again: two
        // slots, both lit once the balls reach 2.
        Pj.z = 0.2f;

        var pole = Build<ObjetoPaloBola>("PALO_T");
        pole.Init(new PaloData { name = "PALO_T", posZ = 1f }, 1);
        pole.PickBall("PALO_T");   // not lit: nothing to take
        Assert.Equal(1, Ugd.balls);
        Escenario.instance.SetObject("PALO_T", true);
        // A lit pole gives one ball, and the second pick on the same pole adds nothing, so the
        // count goes from 1 to 2.
        pole.PickBall("PALO_T");
        pole.PickBall("PALO_T");
        Game.Frames(1);   // the third slot goes at the end of the frame
        Assert.Equal(2, Ugd.balls);
        Assert.True(pole.Data.recogido);
        Assert.Equal(new[] { true, true }, Lit(panel, "bola"));

        // AddBola still raises the count when no empty slot is left.
        Hud.AddBola();   // every slot lit: counted, nothing more shown
        Assert.Equal(3, Ugd.balls);
        Assert.Equal(new[] { true, true }, Lit(panel, "bola"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- 9. Memory fragments and flashbacks ----

    [Fact]
    public void WalkingOverAMemoryFragmentFillsAMemorySlotAndTheVoiceSpeaks()
    {
        Game.PlayFrom(162f);
        GameObject panel = Hud.interfaceBolasRecuerdos;
        Game.HoldUntil(KeyCode.W, () => Ugd.recuerdos == 1, 8f);
        ObjetoFragmento fragment = Find<ObjetoFragmento>("fragmento_3");
        Assert.True(fragment.Inactive);
        // A taken fragment is made inactive and loses its sprite.
        Assert.Null(fragment.GetComponent<SpriteRenderer>().sprite);
        // The first of the seven memory slots fills first.
        Assert.Equal(new[] { true, false, false, false, false, false, false }, Lit(panel, "bolaRecuerdo"));
        Assert.True(Achieved(PlatformManager.Achievement.NEW_ACHIEVEMENT_1_6));
        Assert.Equal(Textos.getText("subtitle_27"), Subtitle);
        Game.Seconds(1f);
        Assert.Equal(0f, PanelY(panel));
        Assert.True(Played("sonidoCogerItem") && Played("27_1"));
        // The voice goes on to its next line within four seconds.
        Game.Until(() => Subtitle == Textos.getText("subtitle_28"), 4f);

        // Going back over it takes nothing more.
        Game.Hold(KeyCode.S, 2f);
        Assert.Equal(1, Ugd.recuerdos);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AFlashbackShowsUnlocksItsAchievementSpeaksAndSavesTheGame()
    {
        // Clearing -1 to 12 means that every unlock checked below comes from this test.
        for (int i = -1; i <= 12; i++) Steamworks.SteamUserStats.ClearAchievement(((PlatformManager.Achievement)i).ToString());
        Game.StartPlaying();
        PlatformManager.UnlockAchievement(-1);   // numbers outside 0–11 unlock nothing
        PlatformManager.UnlockAchievement(12);
        Assert.False(Achieved((PlatformManager.Achievement)(-1)) || Achieved((PlatformManager.Achievement)12));
        Game.Hold(KeyCode.W, 2f);
        // This count is set before the flashbacks, so the restart at the end shows it was saved.
        Ugd.recuerdos = 2;
        bool done = false;
        Hud.ShowFlashBack(1, () => done = true);
        // The flashback shows at once, and its first sound is the last clip played.
        Assert.True(Hud.flashback.activeSelf && SoundManager.instance.sonidoFlashBack[0] == AudioSource.Played.Last());
        Game.Seconds(2f);
        Assert.False(Achieved(PlatformManager.Achievement.NEW_ACHIEVEMENT_1_2));   // not before it ends
        Game.Seconds(0.4f);
        Assert.False(Hud.flashback.activeSelf);
        // Flashback 1 ends between 2 and 2.4 seconds in, and only then is its achievement
        // unlocked.
        Assert.True(Achieved(PlatformManager.Achievement.NEW_ACHIEVEMENT_1_2));
        Assert.Equal(Textos.getText("subtitle_11"), Subtitle);
        Assert.False(done);   // waits for the voice
        Game.Until(() => done, 3f);

        // Flashback 5 needs no voice; 1–6 unlock 2, 3, 4, 5, 7, 8 (6 is the first fragment's).
        done = false;
        Hud.ShowFlashBack(5, () => done = true);
        Game.Seconds(2.6f);
        // With no voice to wait for, the callback comes as soon as the flashback ends.
        Assert.True(done);
        foreach (int n in new[] { 2, 3, 4, 6 }) { Hud.ShowFlashBack(n, null); Game.Seconds(2.5f); }
        Assert.Equal("2 3 4 5 7 8", string.Join(" ", Enumerable.Range(0, 12).Where(i => Achieved((PlatformManager.Achievement)i))));
        Assert.Empty(EngineLoop.Exceptions);

        float z = Pj.z;
        Game.StartPlaying(keepSaves: true);
        Assert.Equal(2, Ugd.recuerdos);
        // Restarting from the files restores both the memory count and z, to two decimals.
        Assert.Equal(z, Pj.z, 2);
    }

    // ---- 10. Music and triple triggers ----

    [Fact]
    public void NotesPlayedInOrderAndThreeSwitchesOpenTheirDoors()
    {
        Game.PlayFrom(84.5f);
        Game.HoldUntil(KeyCode.W, () => Find<ObjetoMusicTrigger>("music_1").Data.triggered, 8f);
        // Firing the trigger turns all three note buttons inactive.
        Assert.True(new[] { "nota_1", "nota_2", "nota_3" }.All(n => Find<ObjetoBoton>(n).Inactive));
        Assert.True(Played("do") && Played("mi") && Played("sol"));
        Assert.False(Find<ObjetoPuerta>("PUERTA_MUSICA").Cerrada);

        Game.Until(() => Pj.ButtonsEnabled, 10f);
        Game.HoldUntil(KeyCode.W, () => !Find<ObjetoPuerta>("PUERTA_TRIPLE").Cerrada, 15f);
        Game.Until(() => Pj.ButtonsEnabled, 10f);
        // Walking beyond 98 proves that both the music door and the triple door let the character
        // through.
        Game.HoldUntil(KeyCode.W, () => Pj.z > 98f, 5f);   // through both doors
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AMusicTriggerFiresOnlyOnItsNotesInOrderAndOnce()
    {
        Game.StartPlaying();
        var music = Build<ObjetoMusicTrigger>("m");
        music.Init(new MusicTriggerData { name = "m", conditions = new[] { "a", "b", "c" }, actions = new[] { TurnOn("abierto") } }, 1);
        bool Fired() => Escenario.instance.GetObjectState("abierto");

        // A wrong note starts again; a wrong note that is the first one counts as the start.
        foreach (string n in new[] { "a", "c", "b", "c", "a", "b", "a", "b" }) music.SetTrigger(n, "");
        Assert.False(Fired());
        // The hint melody starts the player's attempt over.
        music.PlayTriggerMusic("boton");
        music.SetTrigger("c", "");
        Assert.False(Fired());
        foreach (string n in new[] { "a", "b", "c" }) music.SetTrigger(n, "");
        Assert.True(Fired() && music.Data.triggered);

        Escenario.instance.SetObjectState("abierto", false);
        // The trigger has already fired, so the same melody does nothing after its target is
        // turned off again.
        foreach (string n in new[] { "a", "b", "c" }) music.SetTrigger(n, "");
        Assert.False(Fired());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ATripleTriggerFiresOnceWhenItsThreeSendersHaveCome()
    {
        Game.StartPlaying();
        var triple = Build<ObjetoTripleTrigger>("t");
        triple.Init(new TripleTriggerData { name = "t", trigger1 = "x", trigger2 = "y", trigger3 = "z", actions = new[] { TurnOn("abierto") } }, 1);
        bool Fired() => Escenario.instance.GetObjectState("abierto");

        // An unknown sender is ignored and a repeated z counts once, so y is still missing.
        foreach (string s in new[] { "z", "other", "x", "z" }) Escenario.instance.SetTriggerTriple("t", s);
        Assert.False(Fired());
        Escenario.instance.SetTriggerTriple("t", "y");
        Assert.True(Fired());
        Escenario.instance.SetObjectState("abierto", false);
        // Once fired, a sender coming again does not fire it a second time.
        Escenario.instance.SetTriggerTriple("t", "x");
        Assert.False(Fired());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- 11. Sound ----

    [Fact]
    public void VoicesShowTheirSubtitlesAndStepsAndTheHeartbeatPlay()
    {
        Game.StartPlaying();
        Game.Until(() => Subtitle != null, 2f);
        Assert.Equal(Textos.getText("subtitle_1"), Subtitle);
        Game.Seconds(0.3f);
        // The first voice line and the heartbeat have both played shortly after the start.
        Assert.True(Played("1_1") && Played("sonidoLatido160"));
        Assert.True(SoundManager.instance.sourceVocesOff.isPlaying);
        Game.Until(() => Subtitle == Textos.getText("subtitle_2"), 4f);
        // The subtitle clears after the second voice line.
        Game.Until(() => Subtitle == null, 4f);

        Assert.False(Played("sonidoPasosEscenarioAbierto"));
        Game.Hold(KeyCode.W, 1.5f);
        // Walking in the open opening hall plays the open-hall steps.
        Assert.True(Played("sonidoPasosEscenarioAbierto"));
        Assert.True(SoundManager.instance.sourceShepardLoop.isPlaying);

        // A closed hall echoes otherwise.
        SoundManager.OnPaso(13, new FondoData { resonance = FondoData.HALL_RESONANCE.closed }, Personaja.STEP_TYPE.FORWARD);
        Assert.Equal("sonidoPasosEscenarioCerrado", AudioSource.Played.Last().name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ASoundZoneAndItsAreaLoopPlayAndFollowThePlayer()
    {
        Game.PlayFrom(54f);
        ObjetoSoundZone zone = Find<ObjetoSoundZone>("caras_23_murmullo");
        AudioSource source = zone.audioSource;
        // The zone's source plays the murmur clip in a loop.
        Assert.True(source.isPlaying && source.loop && source.clip.name == "murmullo");
        Assert.Equal(16f, source.maxDistance);
        Assert.Equal(AudioRolloffMode.Linear, source.rolloffMode);

        Game.Frames(1);
        float far = source.transform.position.z;
        // The source's z is (zone z - player z) * 5 + 5, so a zone 2 units ahead sits at 15.
        Assert.Equal((zone.GlobalZ - Pj.z) * 5f + 5f, far, 2);
        Game.Hold(KeyCode.W, 2f);
        Assert.Equal((zone.GlobalZ - Pj.z) * 5f + 5f, source.transform.position.z, 2);
        // Two seconds of walking bring the source more than 8 closer, which means the player moved
        // more than 1.6 units toward the zone.
        Assert.True(source.transform.position.z < far - 8f);
        Assert.Equal(0f, source.transform.position.x);
        Assert.True(Played("acLoopCaras"));
        Assert.Empty(EngineLoop.Exceptions);

        // On past the faces to the notes, picking a pole's ball: the faces loop and the pole give their sources back
        // once, so the pool never holds one twice for two users to share.
        Game.PlayFrom(64.5f, () => { foreach (string id in new[] { "puzzle_1", "puzzle_2" }) Escenario.instance.GetPuzzleData(id).solved = true; });
        Game.Hold(KeyCode.W, 15f);
        Assert.True(Played("acLoopNotasMusicales"));
        var pool = (List<AudioSource>)typeof(SoundManager).GetField("poolAvailableAudioSources", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // There are no duplicate entries in the pool, so no source was given back to it twice.
        Assert.Equal(pool.Count, pool.Distinct().Count());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- 12. Tutorial hints ----

    /// <summary>Plays past the title menu and waits for the first hint, the walk hint.</summary>
    static TutorialBase PlayUntilTheWalkHint()
    {
        Game.StartPlaying();
        TutorialBase tuto = TutorialBase.instance;
        Game.Until(() => tuto.CurrentTutorial == TutorialBase.TUTO_AVANZAR_RETROCEDER, 10f);
        return tuto;
    }

    [Fact]
    public void TheWalkHintShowsAfterTheVoicesAndHidesOnWalkingAndTheJumpHintHidesOnAJump()
    {
        TutorialBase tuto = PlayUntilTheWalkHint();
        // The walk hint's image is up as soon as it becomes current.
        Assert.True(tuto.imgTuto.gameObject.activeSelf);
        Game.Seconds(5f);   // the walk hint waits for the walk
        Assert.Equal(TutorialBase.TUTO_AVANZAR_RETROCEDER, tuto.CurrentTutorial);

        Game.Hold(KeyCode.W, 0.5f);
        // The flag is set as soon as the player walks, and the image goes within about two
        // seconds.
        Assert.True(Ugd.tutoAndar);
        Game.Seconds(2.1f);
        Assert.False(tuto.imgTuto.gameObject.activeSelf);

        // Background 5 asks for the jump hint.
        Game.HoldUntil(KeyCode.W, () => tuto.CurrentTutorial == TutorialBase.TUTO_SALTO, 15f);
        Game.Press(KeyCode.Space);
        // The jump sets the flag on the same press, and the hint image goes within 0.6 seconds.
        Assert.True(Pj.Saltando && Ugd.tutoSalto);
        Game.Seconds(0.6f);
        Assert.False(tuto.imgTuto.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OtherHintsHideThemselvesANewHintWaitsForTheOldAndADoneHintIsNotShownAgain()
    {
        TutorialBase tuto = PlayUntilTheWalkHint();
        tuto.ShowTuto(TutorialBase.TUTO_LADOS);
        // The new hint waits while the walk hint slides out, which takes about a second.
        Assert.Equal(TutorialBase.TUTO_NINGUNO, tuto.CurrentTutorial);   // the walk hint slides out first
        Game.Seconds(1.1f);
        Assert.Equal(TutorialBase.TUTO_LADOS, tuto.CurrentTutorial);
        Assert.Same(tuto.tuto3[0], tuto.imgTuto.sprite);
        Game.Seconds(0.5f);
        // The side hint swaps between its two sprites, the second showing half a second after the
        // first.
        Assert.Same(tuto.tuto3[1], tuto.imgTuto.sprite);
        Game.Seconds(4.5f);
        // The side hint hides on its own after about five seconds; it waits for no key.
        Assert.False(tuto.imgTuto.gameObject.activeSelf);

        Ugd.tutoSalto = true;
        // The jump is already done, so asking for its hint shows nothing.
        Pj.CheckTuto(TutorialBase.TUTO_SALTO);
        Game.Seconds(1f);
        Assert.Equal(TutorialBase.TUTO_NINGUNO, tuto.CurrentTutorial);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
