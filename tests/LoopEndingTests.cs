using System.IO;
using System.Linq;
using BrireTec.Cookies;
using BrireTec.Utils;
using Steamworks;
using UnityEngine;
using Xunit;

public class LoopEndingTests
{
    /// <summary>A player's own save (the files SaveJSONEscenario writes): the progress file at z with the memories,
    /// and, with balls, the level file whose loop holds the three poles' balls; then the game started from it past
    /// the title menu (waiting for the menu to take keys).</summary>
    private static void PlayFromSave(float z, int recuerdos, bool loopBalls = false)
    {
        Game.Start();
        string dir = Path.Combine(Game.SavePath, "data");
        Directory.CreateDirectory(dir);
        UserGameData ugd = new UserGameData { lastZ = z, recuerdos = recuerdos, allBalls = loopBalls };
        DGCookie.SaveCookieToFile(Path.Combine(dir, "dataugd.json"), JsonUtility.ToJson(ugd), true, true, "YOUR_COOKIE_KEY");
        if (loopBalls)
        {
            FondoData[] level = JsonHelper.getJsonArray<FondoData>(Resources.Load<TextAsset>("Levels/dataf").text);
            LoopData loop = level.First(f => f.loopData.Length == 1).loopData[0];
            loop.ballsPicked = 3; loop.bola1 = loop.bola2 = loop.bola3 = true;
            DGCookie.SaveCookieToFile(Path.Combine(dir, "dataf.json"), JsonHelper.arrayToJson(level), true, true, "<save-data-key>");
        }
        Game.StartPlaying(keepSaves: true);
    }

    private static LevelLoopController Loop => Escenario.instance.escenarioLoop.GetComponent<LevelLoopController>();

    [Fact]
    public void WalkingIntoTheLoopRepeatsItUntilTheThreeMemoriesLetThePlayerOut()
    {
        // Walk in without memories: the loop closes behind, the far end sends z back two units, again and again.
        PlayFromSave(314f, 0);
        Escenario e = Escenario.instance;
        Game.HoldUntil(KeyCode.W, () => e.enLoop, 10f);
        Assert.True(e.personaja.z < 318f);
        Game.Seconds(2f);
        Assert.Equal(0, Loop.RecuerdosRecogidos);
        float top = 0;
        for (int lap = 0; lap < 2; lap++)
        {
            top = WalkUntilSentBack();
            Assert.InRange(top, 318.5f, 320f);
            Assert.InRange(e.personaja.z, top - 2.1f, top - 1.9f);
            Assert.True(e.enLoop);
        }
        // Turned back at the entrance in the dark: the back wall moves z two units on, short of the far end, which
        // still sends back.
        StepIntoTheEndWhen(top, () => !Loop.IsBlanco, () => !Loop.IsBlancoPropio);
        Game.HoldUntil(KeyCode.S, () => e.personaja.z > top - 1f, 3f);
        Assert.True(e.personaja.z < top);
        WalkUntilSentBack();
        Assert.True(e.enLoop);
        Assert.Empty(EngineLoop.Exceptions);

        // A save inside the loop with the three poles' balls: resumed in the loop, its far end lets the player out.
        PlayFromSave(317.5f, 0, loopBalls: true);
        e = Escenario.instance;
        Assert.True(e.enLoop);
        Assert.True(Loop.BolasRecogidas);
        Game.HoldUntil(KeyCode.W, () => !e.enLoop, 10f);
        Game.HoldUntil(KeyCode.W, () => e.personaja.z > 322f, 10f);
        Assert.False(e.enLoop);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheThreeBallsAreCollectedInTheLoopByPlayingItsFlashesThenTheLoopLetsThePlayerOutInTheLight()
    {
        SteamUserStats.ClearAchievement("NEW_ACHIEVEMENT_1_9");
        Game.PlayFrom(314f);
        Escenario e = Escenario.instance;
        Personaja p = e.personaja;
        MainController m = MainController.instance;
        Game.HoldUntil(KeyCode.W, () => e.enLoop, 10f);
        Game.Seconds(2f);
        float end = WalkUntilSentBack();   // past the three poles in the light: no button pressed, no ball
        Assert.Equal(0, Loop.RecuerdosRecogidos);
        Transform own = e.escenarioLoop.transform;

        for (int n = 1; n <= 3; n++)
        {
            // At the far end as the dark flash shows button n ahead: the loop turns dark with button n.
            GameObject ahead = e.GetNextEscenariosLoop()[0].transform.Find("PulsadorLoopBola" + n).gameObject;
            StepIntoTheEndWhen(end, () => !Loop.IsBlanco && ahead.activeSelf, () => !Loop.IsBlancoPropio);
            ObjetoBoton button = own.Find("PulsadorLoopBola" + n).GetComponent<ObjetoBoton>();
            Assert.True(button.gameObject.activeSelf);
            Assert.False(own.Find("PALO_LOOP_" + n).gameObject.activeSelf);
            Game.HoldUntil(KeyCode.W, () => button.Pulsado, 5f);
            Assert.Equal(n - 1, Loop.RecuerdosRecogidos);   // no pole in the dark
            // At the far end as the light flashes back: the loop is light again, its pole n holds the ball.
            StepIntoTheEndWhen(end, () => Loop.IsBlanco, () => Loop.IsBlancoPropio);
            Game.HoldUntil(KeyCode.W, () => Loop.RecuerdosRecogidos == n, 5f);
            Assert.False(own.Find("PALO_LOOP_" + n).GetChild(0).gameObject.activeSelf);   // the ball left the pole
        }

        // The third ball: the flashback plays with the character still, then the achievement and the controls.
        Assert.False(p.ButtonsEnabled);
        Game.Until(() => m.interfaceJuego.flashback.activeSelf, 10f);
        Game.Until(() => p.ButtonsEnabled, 30f);
        SteamUserStats.GetAchievement("NEW_ACHIEVEMENT_1_9", out bool got);
        Assert.True(got);
        Assert.True(m.userGameData.allBalls);

        // With the three balls the far end still sends back in a dark flash; in the light it lets out.
        StepIntoTheEndWhen(end, () => !Loop.IsBlanco, () => !Loop.IsBlancoPropio);
        Assert.True(e.enLoop);
        StepIntoTheEndWhen(end, () => Loop.IsBlanco, () => Loop.IsBlancoPropio);
        Game.HoldUntil(KeyCode.W, () => p.z > 322f, 10f);
        Assert.False(e.enLoop);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(7)]
    public void TheEndingPlaysItsTextOrImageThenTheCreditsThenGoesBackToTheTitleMenu(int recuerdos)
    {
        foreach (string a in new[] { "NEW_ACHIEVEMENT_1_10", "NEW_ACHIEVEMENT_1_11" }) SteamUserStats.ClearAchievement(a);
        PlayFromSave(324f, recuerdos);
        Escenario e = Escenario.instance;
        MainController m = MainController.instance;
        bool mnemosyne = recuerdos >= 7;

        // The ending background's art and its Lethe limit follow the memories.
        LevelGameEnd end1 = Object.FindObjectsOfType<LevelGameEnd>().First(g => g.GetComponent<FondoEscenario>().Id == "game_end_1");
        Assert.EndsWith(mnemosyne ? "game_end_1_M" : "game_end_1", end1.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(!mnemosyne, end1.transform.Find("Limite_163_1").gameObject.activeSelf);

        Game.HoldUntil(KeyCode.W, () => !e.personaja.ButtonsEnabled, 10f);
        Assert.Equal(mnemosyne ? 328f : 326f, e.personaja.z, 0);   // the Lethe end, or past it to the Mnemosyne end
        Game.Until(() => m.overlayEnd.activeSelf, 5f);
        Assert.Equal(!mnemosyne, m.textEnd.gameObject.activeSelf);
        Assert.Equal(mnemosyne, m.goImgMnemosyne.activeSelf);
        if (!mnemosyne) Assert.Equal(BrireTec.Textos.Textos.getText("txtEndLethe"), m.textEnd.text);
        SteamUserStats.GetAchievement(mnemosyne ? "NEW_ACHIEVEMENT_1_11" : "NEW_ACHIEVEMENT_1_10", out bool got);
        SteamUserStats.GetAchievement(mnemosyne ? "NEW_ACHIEVEMENT_1_10" : "NEW_ACHIEVEMENT_1_11", out bool other);
        Assert.True(got);
        Assert.False(other);

        RectTransform scroll = m.goCreditosEnd.GetComponent<CreditsCont>().container.GetComponent<RectTransform>();
        Game.Until(() => m.goCreditosEnd.activeSelf, 30f);
        Game.Until(() => scroll.anchoredPosition.y >= m.goCreditosEnd.GetComponent<CreditsCont>().textoScroll.preferredHeight, 60f);
        Game.Until(() => m.menuPrincipal.gameObject.activeSelf && !m.loader.activeSelf, 10f);
        Assert.False(m.overlayEnd.activeSelf);
        Assert.False(m.goCreditosEnd.activeInHierarchy);
        Assert.Equal(324f, e.personaja.z);   // reloaded from the save on disk, at the title menu
        Game.Press(KeyCode.Space);
        Game.Until(() => e.personaja.ButtonsEnabled, 20f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheMenuCreditsScrollAndStartAgain()
    {
        PlayFromSave(UserGameData.START_Z, 0);
        Game.Press(KeyCode.Escape);
        Game.Seconds(0.5f);
        for (int i = 0; i < 6 && Selected() != "Credits"; i++) Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.Return);
        CreditsCont credits = Object.FindObjectsOfType<CreditsCont>().First(c => c.gameObject.activeInHierarchy);
        RectTransform box = credits.container.GetComponent<RectTransform>();
        Assert.Equal(-500f, box.anchoredPosition.y, 0);
        Game.Seconds(1f);
        Assert.True(box.anchoredPosition.y > -500f);
        float y = box.anchoredPosition.y;
        Game.Until(() => box.anchoredPosition.y < y, 60f);   // past the text's height it starts again below
        Assert.Equal(-600f, box.anchoredPosition.y, 0);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Walks forward until z drops by more than a unit; returns the highest z reached.</summary>
    private static float WalkUntilSentBack()
    {
        Personaja p = Escenario.instance.personaja;
        float top = p.z;
        Game.HoldUntil(KeyCode.W, () => { bool back = p.z < top - 1f; top = Mathf.Max(top, p.z); return back; }, 10f);
        return top;
    }

    /// <summary>Walks up to just short of the loop's far end (reached at z = end), waits there until the state
    /// shows, then steps in; a step that came too late (sent back in the wrong state) is tried again.</summary>
    private static void StepIntoTheEndWhen(float end, System.Func<bool> shown, System.Func<bool> done)
    {
        Personaja p = Escenario.instance.personaja;
        for (int tries = 0; tries < 5; tries++)
        {
            Game.HoldUntil(KeyCode.W, () => p.z >= end - 0.085f, 10f);
            Game.Until(shown, 10f);
            float z = p.z;
            Game.HoldUntil(KeyCode.W, () => p.z < z - 1f, 2f);
            if (done()) return;
        }
        Assert.Fail("never stepped into the far end in time");
    }

    private static string Selected()
    {
        GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        return go == null ? null : go.name;
    }
}
