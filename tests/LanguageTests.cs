// The language job: choosing a shipped language relabels (and redraws) the menus at once and is kept for the next
// start; a language whose file does not ship is refused and leaves the choice as it was.
using System;
using UnityEngine;
using Xunit;

public class LanguageTests : GameTest
{
    static string Label(string button) { return GameObject.Find(button).GetComponentInChildren<FText>().text; }

    [Fact]
    public void ChoosingPortugueseRelabelsTheMenuAndIsKeptForTheNextStart()
    {
        Load("SplashScreenScene");
        Seconds(4);
        Press(KeyCode.Return);
        Seconds(6);
        Assert.Equal("Play", Label("PlayButton"));
        try
        {
            // A language list as the Options popup opens it: the click switches, saves and closes the list.
            var list = Build.Prefab("LanguagePopup");
            list.AddComponent<PopupObject>();
            var choice = Build.Button(Build.Prefab("PortugueseButton", list.transform), "Portuguese");
            choice.startSelected = true;
            choice.gameObject.AddComponent<ChangeLanguageButton>().thisLanguage = Languages.Portuguese;
            PopupManager.instance.AddPopup(list, TEventSystem.instance.selectedObject);
            Seconds(1);
            Press(KeyCode.Return);
            Seconds(1);
            Assert.Equal("Jogar", Label("PlayButton"));
            Assert.Equal("Sair", Label("QuitButton"));
            Assert.Equal(5, GameObject.Find("PlayButton").GetComponentsInChildren<FontCharacterObject>().Length);
            Assert.Null(StubEngine.LastException);
            Assert.ThrowsAny<Exception>(() => TranslationSystem.UpdateLanguage(Languages.German));
            Assert.Equal(Languages.Portuguese, GlobalGameData.instance.currentData.language);

            StubEngine.Reset();
            Load("GlobalGameManagerScene");
            Assert.Equal(Languages.Portuguese, GlobalGameData.instance.currentData.language);
        }
        finally { TranslationSystem.UpdateLanguage(Languages.English); }
    }
}
