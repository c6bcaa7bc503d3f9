// The title menu, walking, jumping, buttons, sidesteps and turns, lights and doors, played
// through the player's scenes on the shipped level with the keys a player gives.
using System.Linq;
using BrireTec.Textos;
using UnityEngine;
using Xunit;

public class PlayWalkTests
{
    /// <summary>
    /// Evaluated on every access, so after a restart or PlayFrom it reads whichever character the
    /// current scene singleton holds, never one cached from an earlier run.
    /// </summary>
    static Personaja Pj => Escenario.instance.personaja;

    /// <summary>
    /// Searches the scene's children by GameObject name on each call; First throws when no child
    /// matches, so a renamed object ends the test with an exception rather than a failed assertion.
    /// </summary>
    static ObjetoBoton Boton(string name) =>
        Escenario.instance.GetComponentsInChildren<ObjetoBoton>().First(b => b.name == name);

    static ObjetoPuerta Puerta(string name) =>
        Escenario.instance.GetComponentsInChildren<ObjetoPuerta>().First(p => p.name == name);

    /// <summary>
    /// Reads the scene's recorded state for a named object, not the component's live flag, so tests
    /// can check what gets stored as well as what is shown.
    /// </summary>
    static bool Status(string name) => Escenario.instance.GetObjectState(name);

    /// <summary>Walks forward onto the named tile and lets go of the key while on it.</summary>
    static void StepOn(string name, float maxSeconds = 5f)
    {
        // maxSeconds caps the hold, so a tile that never reports pressed ends the wait instead of
        // hanging.
        Game.HoldUntil(KeyCode.W, () => Boton(name).Pulsado, maxSeconds);
        // The pause after letting go checks that the tile stays pressed once the character has
        // stopped on it, not only at the moment of contact.
        Game.Seconds(0.3f);
        Assert.True(Boton(name).Pulsado);
    }

    /// <summary>
    /// Control counts as back only when buttons are enabled and the character can move; the 20 s
    /// limit leaves room for camera shows and scene turns.
    /// </summary>
    static void WaitControl() => Game.Until(() => Pj.ButtonsEnabled && Pj.CanMove, 20f);

    /// <summary>Once control is back, waits for the opened door, then walks on and gets past z.</summary>
    static void WalkOnPast(float z, float wait, float walk)
    {
        WaitControl();
        // The wait comes before walking because the door is still moving when control returns;
        // walking at once could stop against it.
        Game.Seconds(wait);
        Game.Hold(KeyCode.W, walk);
        Assert.True(Pj.z > z);
    }

    [Fact]
    public void TitleMenuWaitsForAKeyThenOpensTheEyesZoomsInStartsTheGameAndStopsTheMenuMusic()
    {
        Game.Start();
        MenuPrincipal menu = null;
        // The assignment inside the lambda keeps the menu for the rest of the test, and the &&
        // keeps it from reading menuPrincipal while MainController.instance is still null.
        Game.Until(() => MainController.instance != null && (menu = MainController.instance.menuPrincipal).textoAnyKey.activeSelf, 20f);
        // A key while the loader still covers the menu is not taken.
        Game.Press(KeyCode.Space);
        // The animator flag still being false shows the Space press during loading was ignored.
        Assert.False(menu.animatorOjos.GetBool("ABRIR"));
        Game.Until(() => !MainController.instance.loader.activeSelf, 5f);
        Assert.True(menu.textoAnyKey.activeSelf);
        Assert.False(Pj.ButtonsEnabled);
        AudioSource music = SoundManager.instance.sourceMusica;
        Assert.True(music.isPlaying);

        Game.Press(KeyCode.Return);
        Assert.True(menu.animatorOjos.GetBool("ABRIR"));
        Assert.False(menu.textoAnyKey.activeSelf);
        Game.Seconds(4f);
        // After 4 s the face must have grown past 1.5 in x, while buttons stay off until the menu
        // object goes inactive below.
        Assert.True(menu.careto.transform.localScale.x > 1.5f);
        Assert.False(Pj.ButtonsEnabled);

        Game.Until(() => !menu.gameObject.activeSelf, 5f);
        Assert.True(Pj.ButtonsEnabled);
        Assert.True(CameraController.instance.zoomEnabled);
        Assert.True(MenuIngame.instance.MenuIngameEnabled);
        Game.Seconds(1f);
        // The volume already below 0.7 one second in shows the music fading, and it must have
        // stopped 9.5 s later.
        Assert.True(music.volume < 0.7f);
        Game.Seconds(9.5f);
        Assert.False(music.isPlaying);
        // Every test ends on this check, so an exception raised inside the game fails it even when
        // every other assertion passed.
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Checks the eight recycled backgrounds against the character's z; the numbers are traced
    /// below.
    /// </summary>
    static void AssertRing()
    {
        FondoEscenario[] ring = Escenario.instance.GetComponentsInChildren<FondoEscenario>();
        Assert.Equal(8, ring.Length);
        // The first background's Orden is floor(z / 2) + 1; at z 10.3 that is floor(5.15) + 1 = 6.
        Assert.Equal(Mathf.FloorToInt(Pj.z / 2f) + 1, ring[0].Orden);
        // Each next Orden is the previous one mod 170 plus one, so numbering wraps from 170 back
        // to 1; at z 330 the ring reads 166, 167, 168, 169, 170, 1, 2, 3.
        for (int i = 1; i < 8; i++) Assert.Equal(ring[i - 1].Orden % 170 + 1, ring[i].Orden);
        // The exponent is z mod 2 for positive z, so front runs from 4 up to just under 16; at z
        // 10.3 it is 4 * 2^0.3, about 4.92.
        float front = 4f * Mathf.Pow(2f, Pj.z - Mathf.Floor(Pj.z / 2f) * 2f);
        // Only the first three are checked: each must be a quarter the scale of the one before,
        // within 2%, so at z 10.3 they are about 4.92, 1.23 and 0.31.
        for (int i = 0; i < 3; i++) Assert.InRange(ring[i].transform.localScale.x * Mathf.Pow(4f, i) / front, 0.98f, 1.02f);
    }

    [Fact]
    public void WalkingForwardAndBackRecyclesTheRingZoomsTheCameraAndStopsAtTheStartOfTheLevel()
    {
        Game.StartPlaying();
        float z0 = Pj.z;
        Game.Hold(KeyCode.W, 4f);
        Assert.InRange(Pj.z, z0 + 4f, z0 + 4.8f);
        Assert.Equal(Personaja.POSICION.ESPALDAS, Pj.Posicion);
        AssertRing();
        // Walking away the camera zoom is 5; walking towards the camera it is 7, checked below.
        Assert.Equal(5f, CameraController.instance.Zoom);

        // Back: the character turns round first, then walks towards the camera, zoomed out.
        float z1 = Pj.z;
        Game.Hold(KeyCode.S, 0.5f);
        Assert.Equal(Personaja.POSICION.FRENTE, Pj.Posicion);
        // The arrow key is used here to show it drives the backward walk as S does.
        Game.Hold(KeyCode.DownArrow, 2f);
        Assert.True(Pj.z < z1 - 1f);
        AssertRing();
        Assert.Equal(7f, CameraController.instance.Zoom);
        Assert.True(CameraController.instance.camara.orthographicSize > 6.5f);

        Game.HoldUntil(KeyCode.S, () => !Escenario.instance.CanMoveBackwards, 6f);
        // The extra half second pushes against the start, so the exact z 0.1 and zero speed prove
        // the limit holds under a held key.
        Game.Hold(KeyCode.S, 0.5f);
        Assert.Equal(0.1f, Pj.z);
        Assert.Equal(0f, Pj.Speed);
        Game.Press(KeyCode.Space);   // no jump where the way is shut
        Assert.False(Pj.Saltando);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheEndOfTheLevelStopsThePlayerAndTheRingWrapsPastTheLastBackground()
    {
        Game.PlayFrom(326.5f);
        Game.HoldUntil(KeyCode.W, () => !Escenario.instance.CanMoveForward, 5f);
        Game.Hold(KeyCode.W, 0.5f);
        // Exact equality: pushing on past the point where forward movement is refused must leave z
        // at 330, and AssertRing then covers the 170-to-1 wrap.
        Assert.Equal(330f, Pj.z);
        AssertRing();
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AClosedDoorAndALimitFacingThePlayerStopIt()
    {
        Game.PlayFrom(25.3f);
        Game.HoldUntil(KeyCode.W, () => !Escenario.instance.CanMoveForward, 3f);   // PUERTA_7, closed, at z 27
        Game.Hold(KeyCode.W, 0.5f);
        Assert.InRange(Pj.z, 27f, 27.1f);
        Assert.True(Puerta("PUERTA_7").EnPuerta);
        // Limite_12_0 (sentido DELANTE, starts puzzle_1) at z 24.5: walked through backwards, it stops the walk forwards.
        Game.Hold(KeyCode.S, 4.5f);
        Assert.True(Pj.z < 23.8f);
        Game.HoldUntil(KeyCode.W, () => !Escenario.instance.CanMoveForward, 4f);
        Game.Hold(KeyCode.W, 0.5f);
        // Walking forwards again, the same limit stops the character between 24 and 24.6 and opens
        // the puzzle.
        Assert.InRange(Pj.z, 24f, 24.6f);
        Assert.Equal(0f, Pj.Speed);
        Assert.NotNull(Escenario.instance._currentPuzzle);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AJumpMovesThePlayerOnThroughTheClipEventsAndClearsAButton()
    {
        Game.PlayFrom(12f);
        Assert.False(Boton("boton_1").Pulsado);
        Game.Press(KeyCode.Space);
        Assert.True(Pj.Saltando);
        Assert.Equal(Personaja.ANIMACIONES.ANIM_SALTAR_ESPALDAS, Pj.currentAnimation);
        // Speed stays zero until the clip's first event; then 1.65 during the flight, 0.15 after
        // landing and zero once the jump completes, each read at the delays below.
        Assert.Equal(0f, Pj.Speed);
        Game.Seconds(0.3f);                          // OnBeginSalto
        Assert.Equal(1.65f, Pj.Speed);
        Game.Seconds(0.6f);                          // OnEndSalto
        Assert.Equal(0.15f, Pj.Speed);
        Game.Until(() => !Pj.Saltando, 1f);          // OnComplete
        Assert.Equal(0f, Pj.Speed);
        // Starting at z 12, the jump covers 1 to 1.2, landing past boton_1.
        Assert.InRange(Pj.z, 13f, 13.2f);
        Game.Seconds(0.2f);
        Assert.False(Boton("boton_1").Pulsado);      // jumped over

        // Facing the camera the jump goes back.
        Game.Hold(KeyCode.S, 0.1f);
        WaitControl();
        float z = Pj.z;
        Game.Press(KeyCode.Space);
        Assert.Equal(Personaja.ANIMACIONES.ANIM_SALTAR_FRENTE, Pj.currentAnimation);
        Game.Until(() => !Pj.Saltando, 2f);
        // Facing the camera the same jump lands 1 to 1.2 behind where it started.
        Assert.InRange(Pj.z, z - 1.2f, z - 1f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ButtonsOfEachKindArePressedAndReleasedByWalkingRunTheirActionsAndKeepTheirStates()
    {
        Game.PlayFrom(11.5f);
        Assert.False(Status("PALO_2"));
        // Pressing boton_1 sets its own state and also PALO_2's.
        Game.HoldUntil(KeyCode.W, () => Boton("boton_1").Pulsado, 3f);
        Assert.True(Status("boton_1"));
        Assert.True(Status("PALO_2"));                                   // TURN_ON
        Game.HoldUntil(KeyCode.W, () => Boton("interruptor_1").Pulsado, 3f);
        Game.Seconds(0.5f);
        // Compared with the text looked up by key, so the check does not depend on the subtitle's
        // wording.
        Assert.Equal(Textos.getText("subtitle_4"), SoundManager.instance.text.text);   // PLAY_OFF_VOICE 4
        Assert.False(MainController.instance.userGameData.tutoAndar);
        Game.HoldUntil(KeyCode.W, () => Boton("loseta_1").Pulsado, 3f);
        Game.HoldUntil(KeyCode.W, () => TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_AVANZAR_RETROCEDER, 1f);
        Game.Hold(KeyCode.W, 0.5f);                                      // CHECK_TUTORIAL 1 shown, walking marks it done
        Assert.True(MainController.instance.userGameData.tutoAndar);
        // The tile lets go once the character walks off it, and its state goes false, while the
        // switch keeps its state.
        Assert.False(Boton("loseta_1").Pulsado);                         // LOSETA lets go too
        Assert.False(Status("loseta_1"));
        Assert.True(Status("interruptor_1"));
        Assert.Empty(EngineLoop.Exceptions);

        // States kept: the game's save, then a restart.
        Escenario.instance.SaveJSONEscenario();
        Game.StartPlaying(keepSaves: true);
        // After the restart, walking back below z 13 passes over both buttons, which must already
        // read pressed from the loaded save.
        Game.HoldUntil(KeyCode.S, () => Pj.z < 13f, 8f);
        Assert.True(Boton("boton_1").Pulsado && Boton("interruptor_1").Pulsado);
        Assert.True(Status("PALO_2"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ATileAllowingASidestepTakesThePlayerToTheSideAndBack()
    {
        Game.PlayFrom(43.8f);
        StepOn("loseta_derecha");                                        // CAN_MOVE_RIGHT
        Assert.True(Pj.can_move_right);
        Assert.False(Pj.can_move_left);
        // Only the right step is allowed on this tile, so a held A leaves x at 0.
        Game.Hold(KeyCode.A, 0.3f);                                      // not allowed: nothing
        Assert.Equal(0f, Pj.transform.localPosition.x);

        Game.Press(KeyCode.D);
        Assert.Equal(Personaja.ANIMACIONES.ANIM_PASITO_DERECHA_ESPALDAS, Pj.currentAnimation);
        // The step goes out to about x 2.5, where the tile reads released, then comes back to
        // exactly 0 and presses it again.
        Game.Until(() => Pj.transform.localPosition.x >= 2.49f, 1f);
        Assert.False(Boton("loseta_derecha").Pulsado);
        Game.Until(() => Pj.transform.localPosition.x == 0f, 2f);
        Game.Seconds(0.3f);
        Assert.True(Boton("loseta_derecha").Pulsado && Pj.can_move_right);    // back on the tile
        Assert.True(MainController.instance.userGameData.tutoLados);
        Assert.Empty(EngineLoop.Exceptions);

        // A new game chosen in the pause menu mid-step: the new run starts in the middle and takes the keys.
        Game.Press(KeyCode.D);
        Game.Seconds(0.3f);
        Game.PauseMenu(1);
        Game.Press(KeyCode.Return);                                      // Ok
        Game.Until(() => MainController.instance.menuPrincipal.gameObject.activeSelf && !MainController.instance.loader.activeSelf, 10f);
        Game.Press(KeyCode.Space);
        Game.Until(() => Pj.ButtonsEnabled, 20f);
        // The new run starts with x back at 0 even though the step never finished.
        Assert.Equal(0f, Pj.transform.localPosition.x);
        Game.Hold(KeyCode.W, 1f);
        Assert.True(Pj.z > UserGameData.START_Z + 0.5f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ASidestepOntoASideButtonOpensTheScalingDoorAhead()
    {
        Game.PlayFrom(129.8f);
        Assert.True(Puerta("Puerta_Ojo").Cerrada);
        StepOn("loseta_lados");                                          // CAN_MOVE_SIDES
        Assert.True(Pj.can_move_left && Pj.can_move_right);
        Game.Press(KeyCode.LeftArrow);
        Game.Until(() => Boton("boton_ojo").Pulsado, 1.5f);
        // A left step beyond x -1 is what brings the character onto the side button.
        Assert.True(Pj.transform.localPosition.x < -1f);
        Assert.False(Puerta("Puerta_Ojo").Cerrada);                      // TURN_ON, CIERRE.ESCALA
        WalkOnPast(134f, 2f, 3.5f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TurningTheSceneAtARotateTileReachesAButtonOnTheWallThatOpensTheDoor()
    {
        Game.PlayFrom(111.5f);
        StepOn("loseta_giro");                                           // CAN_ROTATE_BOTH
        Assert.True(Pj.can_rotate_left && Pj.can_rotate_right);
        Game.Press(KeyCode.A);
        // The turn takes the buttons away until it completes.
        Assert.False(Pj.ButtonsEnabled);
        WaitControl();
        Assert.Equal(BotonData.ROT_POS.IZQUIERDA, Escenario.instance.GetRotation());
        Game.Seconds(0.2f);
        Assert.True(Boton("boton_giro").Pulsado);                        // a button placed at 90
        Assert.False(Puerta("PUERTA_GIRO").Cerrada);                     // CIERRE.ROTACION
        // At the left rotation a different tile is underfoot: it allows turning back right only,
        // and the first tile reads released.
        Assert.True(Boton("loseta_giro_izq").Pulsado && Pj.can_rotate_right && !Pj.can_rotate_left);
        Assert.False(Boton("loseta_giro").Pulsado);
        WaitControl();

        Game.Press(KeyCode.D);
        WaitControl();
        Game.Seconds(0.2f);
        Assert.Equal(BotonData.ROT_POS.NORMAL, Escenario.instance.GetRotation());
        Assert.True(Boton("loseta_giro").Pulsado);
        Assert.True(MainController.instance.userGameData.tutoGiro);
        Game.Hold(KeyCode.W, 3.5f);
        Assert.True(Pj.z > 116f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TurningABackgroundBringsItsButtonUnderfootAndOpensTheSlidingDoor()
    {
        Game.PlayFrom(119.8f);
        StepOn("loseta_escenario");                                      // TURN_SCENERY 61
        // While on the tile the scene keeps the id of the background to turn; leaving the tile
        // empties it.
        Assert.Equal("61", Escenario.instance.turn_target);
        FondoEscenario fondo61 = Escenario.instance.GetComponentsInChildren<FondoEscenario>().First(f => f.Id == "61");
        Game.Press(KeyCode.A);
        WaitControl();
        Assert.Equal(FondoData.ROT_POS.IZQUIERDA, fondo61.Data.rotation);
        // Turning the background moves the button underfoot, yet the button's own rotation stays
        // NORMAL.
        Assert.Equal(BotonData.ROT_POS.NORMAL, Boton("boton_escenario").Rotacion);
        Assert.True(Puerta("PUERTA_ESCENARIO").Cerrada);
        Game.HoldUntil(KeyCode.W, () => Boton("boton_escenario").Pulsado, 3f);
        Assert.Equal("", Escenario.instance.turn_target);                // left the tile
        Assert.False(Puerta("PUERTA_ESCENARIO").Cerrada);                // TURN_ON, CIERRE.LADOS
        WalkOnPast(126f, 2.5f, 3.5f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]   // a save whose door was opened once before: no camera show, the stages go on all the same
    public void TurningTheRingThroughItsFourStagesOpensTheDoorOfItsController(bool openedBefore)
    {
        // The lambda edits the save before play starts, setting the first-opened flag of the first
        // door in scene data 32.
        Game.PlayFrom(59.6f, () => Escenario.instance.GetEscenarioData(32).puerta[0].abriertaPrimeraVez = openedBefore);
        StepOn("loseta_aro");                                            // TURN_ARO
        Assert.Equal("aros_cara/aro_cara1", Escenario.instance.turn_aro);
        ObjetoAro aro = Escenario.instance.GetComponentsInChildren<ObjetoAro>().First();
        ObjetoPuerta puerta = Puerta("PuertaPulpo");
        // Four triggers, one per stage; only the first is active at the start.
        TriggerData[] t = Enumerable.Range(1, 4).Select(i => Escenario.instance.GetTriggerData("trigger_CarasPerro_" + i)).ToArray();
        Assert.True(t[0].active && !t[1].active);

        // Left and right turns alternate, one per stage.
        KeyCode[] turns = { KeyCode.A, KeyCode.D, KeyCode.A, KeyCode.D };   // IZQUIERDA, DERECHA, ... as the stages ask
        for (int stage = 0; stage < 4; stage++)
        {
            Game.Press(turns[stage]);
            Game.Seconds(2.1f);
            Assert.True(t[stage].triggered);
            Assert.False(t[stage].active);
            // Stage indices 0 and 1 give true, so the door is still closed; at index 2 the
            // comparison gives false and the door must be open, and it stays open at index 3.
            Assert.Equal(stage < 2, puerta.Cerrada);                     // the third stage opens it
            Game.Seconds(4f);
            WaitControl();
            // Each stage, once done, activates the next one's trigger after control returns.
            if (stage < 3) Assert.True(t[stage + 1].active);
        }
        Assert.True(aro.Inactive);
        Assert.True(Status("PerrosEnded"));
        Game.Hold(KeyCode.W, 2f);
        Assert.True(Pj.z > 62f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LightSwitchesOfAGroupOpenTheirDoorAndGoInactive()
    {
        Game.PlayFrom(33.2f);
        Assert.True(Puerta("PUERTA_LUCES").Cerrada);
        Game.HoldUntil(KeyCode.W, () => Boton("luz_1a").Pulsado, 2f);
        Assert.True(Status("luz_1a"));
        // One light out of the two leaves the door closed.
        Assert.True(Puerta("PUERTA_LUCES").Cerrada);                     // one of two
        Game.HoldUntil(KeyCode.W, () => Boton("pulsador_luces").Pulsado, 2f);
        Assert.True(Boton("luz_1b").Pulsado && Status("luz_1b"));        // CHANGE_STATE switched it on
        // With both lights on, both switches go inactive and the door opens.
        Assert.True(Boton("luz_1a").Inactive && Boton("luz_1b").Inactive);   // the group is done
        Assert.False(Puerta("PUERTA_LUCES").Cerrada);                    // TRIGGER_PUERTA, CIERRE.ARRIBA
        WaitControl();                                                   // the camera shows the door and comes back
        // The character stays between 34.5 and 35 while the camera shows the door and comes back.
        Assert.InRange(Pj.z, 34.5f, 35f);
        Game.Hold(KeyCode.W, 5f);
        Assert.True(Pj.z > 40f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheTriangleLampsOpenTheirDoorWhenTheRightOneIsLitAndTheOtherDark()
    {
        Game.PlayFrom(101.5f);
        ObjetoPuerta puerta = Puerta("PUERTA_86");
        // The door carries the triangle controller that decides when it opens.
        Assert.NotNull(puerta.GetComponent<ObjetoControladorTriangulos>());
        Game.HoldUntil(KeyCode.W, () => Boton("1_TRIANG").Pulsado, 3f);
        Assert.True(puerta.transform.Find("LUZ_1_TRIANG").gameObject.activeSelf);
        Assert.True(puerta.Cerrada);
        // The door must open once 2_TRIANG reads released, with the first lamp dark by then.
        Game.HoldUntil(KeyCode.W, () => !Boton("2_TRIANG").Pulsado, 3f);   // stepping on the lit one puts it out
        Assert.False(puerta.Cerrada);
        Assert.False(puerta.transform.Find("LUZ_1_TRIANG").gameObject.activeSelf);
        // Door open, the character walks on past z 108.
        WalkOnPast(108f, 2f, 4f);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
