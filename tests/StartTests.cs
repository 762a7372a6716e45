using UnityEngine;
using Xunit;
using static Play;

public class StartTests
{
    [Fact]
    public void GameOpensOnTheStartMenuPausedWithItsMusic()
    {
        Start();
        Frames(2);
        Assert.True(UI.startMenu.activeSelf);
        Assert.False(UI.HUD.activeSelf);
        Assert.True(GSM.gameState.isPaused);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("openingMenuMusic", GSM.soundManager.currentMusicTrack.name);
        Assert.True(GSM.soundManager.currentMusicTrack.source.isPlaying);
        Assert.Empty(Engine.exceptions);

        // The kept manager runs on in a scene with no rooms, such as a menu scene.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Setting");
        Frames(3);
    }
}
