// The language job: choosing a shipped language relabels (and redraws) the menus at once and is kept for the next
// start; a language whose file does not ship is refused and leaves the choice as it was.
using System;
using UnityEngine;
using Xunit;

public class LanguageTests : GameTest
{
    static string Label(string button) { return GameObject.Find(button).GetComponentInChildren<FText>().text; }

    // Each test's engine starts its clock at zero: Escape's close waits after the last one.
    public LanguageTests() { ClosePopupWithEsc.lastTimePopupClose = -1f; }

    [Fact]
    public void ChoosingPortugueseRelabelsTheMenuAndIsKeptForTheNextStart()
    {
        Load("SplashScreenScene");
        Seconds(7);
        Press(KeyCode.Return);
        Seconds(6);
        Assert.Equal("Play", Label("PlayButton"));
        try
        {
            // Options, its language list, the second language (Portuguese): the list closes, Options shows again.
            foreach (var k in new[] { KeyCode.DownArrow, KeyCode.Return, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return })
            {
                Press(k);
                Seconds(0.5f);
            }
            Assert.Equal("Idioma - Português", Label("LanguageButton"));
            Press(KeyCode.Escape);
            Seconds(2);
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

    // The translators' table exported again from the English file keeps each row's translation, also for two options
    // of one question that share a key (no event or p to tell them apart).
    [Fact]
    public void AnExportedTableKeepsEachOptionsTranslation()
    {
        string folder = System.IO.Path.Combine(Application.dataPath, "Resources", "Languages");
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "testTable.csv"),
            "Key,English Reference,Portuguese\n\"Dialogue|Npc|1|question|\",\"Yes\",\"Sim\"\n\"Dialogue|Npc|1|question|\",\"No\",\"Não\"\n");
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "testEnglish.xml"),
            "<LanguageData><Dialogue><Npc><dialogue1><question><option>Yes</option><option>No</option></question></dialogue1></Npc></Dialogue></LanguageData>");
        var export = new GameObject("Export").AddComponent<ExportLanguageDataToCSV>();
        export.translatedTable = Resources.Load<TextAsset>("Languages/testTable");
        export.referenceEnglishXml = Resources.Load<TextAsset>("Languages/testEnglish");
        export.languageList = new[] { Languages.Portuguese };

        try
        {
            export.ExportLanguagesCsvButton();
            var lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(folder, "languagesTable.csv"));
            Assert.Equal("\"Dialogue|Npc|1|question|\",\"Yes\",\"Sim\"", lines[1]);
            Assert.Equal("\"Dialogue|Npc|1|question|\",\"No\",\"Não\"", lines[2]);
        }
        finally
        {
            foreach (var file in new[] { "testTable.csv", "testEnglish.xml", "languagesTable.csv" })
                System.IO.File.Delete(System.IO.Path.Combine(folder, file));
        }
    }
}
