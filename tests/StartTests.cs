using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class StartTests
{
    [Fact]
    public void IntroPlaysThenTitleMenuWaitsThenAKeyStartsTheLevel()
    {
        Game.Start(intro: true);
        Assert.NotNull(Object.FindObjectOfType<VideoIntro>());
        Game.Until(() => MainController.instance != null, 20f);
        Assert.Null(Object.FindObjectOfType<VideoIntro>());

        Game.Until(() => MainController.instance.menuPrincipal.textoAnyKey.activeSelf, 20f);
        Game.Seconds(2f);
        Assert.False(Escenario.instance.personaja.ButtonsEnabled);

        Game.Press(KeyCode.Space);
        Game.Until(() => Escenario.instance.personaja.ButtonsEnabled, 20f);
        float z = Escenario.instance.personaja.z;
        Game.Hold(KeyCode.W, 3f);
        Assert.True(Escenario.instance.personaja.z > z + 1f);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
