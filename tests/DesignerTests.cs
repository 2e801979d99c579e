using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The level designer's tools, in the build made with Constants.withCreator: the creator panel on the UI canvas,
// and the "LevelCreator" scene the host builds when the panel's edit button loads it, with its editor: the palette
// (LevelCreator), the staggered grid BlockPlacer edits, the seed generator and the seed explorer. The level server
// is the stand-in server.
public class DesignerTests : GameTest, IDisposable
{
    const string Panel = "CreatorUI/Main-Content/";

    public DesignerTests()
    {
        Constants.withCreator = true;
    }

    public new void Dispose()
    {
        Environment.SetEnvironmentVariable(LevelDesignerFiles.FolderSetting, null);
        Environment.SetEnvironmentVariable(Amazon.DynamoDBv2.InMemoryTables.FolderSetting, null);
        base.Dispose();
    }

    // ---- The creator panel ----

    [Fact]
    public void TheCreatorPanelOpensTheTypedLevelInTheDesigner()
    {
        OpenPanel();
        Assert.Equal(UserProfile.CurrentLevel.ToString(), Field(Panel + "txtLev").text);

        Play("type " + Panel + "txtLev 12_H", "pick " + Panel + "LevelType 4");
        Tap(Panel + "btn-edit");

        Assert.Equal(12, UserProfile.CurrentLevel);
        Assert.Equal("_H", Constants.level_adder);
        Assert.Equal("LevelCreator", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("UICanvas"));
        Assert.True(LevelCreator.instance != null);
    }

    [Fact]
    public void TheLevelArrowsStepThroughTheLevelsDownToLevelOne()
    {
        OpenPanel();
        InputField level = Field(Panel + "txtLev");

        Play("type " + Panel + "txtLev 12_H");
        Tap(Panel + "btn-next");
        Assert.Equal("13", level.text);
        Play("type " + Panel + "txtLev 12_H");
        Tap(Panel + "btn-prev");
        Assert.Equal("11", level.text);
        Play("type " + Panel + "txtLev 2");
        Tap(Panel + "btn-prev");
        Tap(Panel + "btn-prev");
        Assert.Equal("1", level.text);
    }

    [Fact]
    public void PlayOpensTheTypedLevelsBoosterScreen()
    {
        OpenPanel();

        Play("type " + Panel + "txtLev 12_H", "pick " + Panel + "LevelType 4");
        Tap(Panel + "btn-play");
        EngineLoop.Run(3f);

        Assert.Equal(12, UserProfile.CurrentLevel);
        Assert.Equal("_H", Constants.level_adder);
        Assert.Equal("Boost", Top);
    }

    // The panel's button shows and hides it, and each press sets the type list to the type of the level in play.
    [Fact]
    public void ThePanelsButtonShowsTheTypeOfTheLevelInPlay()
    {
        OpenPanel();
        Dropdown type = Scene.Canvas.Find(Panel + "LevelType").GetComponent<Dropdown>();
        Play("pick " + Panel + "LevelType 3");
        Tap(Panel + "btn-play");
        Play("pick " + Panel + "LevelType 0");

        Tap("CreatorUI/btn-creator");
        Assert.False(Scene.Canvas.Find("CreatorUI/Main-Content").gameObject.activeSelf);
        Tap("CreatorUI/btn-creator");

        Assert.True(Scene.Canvas.Find("CreatorUI/Main-Content").gameObject.activeSelf);
        Assert.Equal(3, type.value);
    }

    [Fact]
    public void TestLevelsArePulledFromTheLevelServerIntoTheDataFolder()
    {
        string served = Path.Combine(DataPath, "server");
        Directory.CreateDirectory(Path.Combine(served, "BetaTesting"));
        foreach (string name in new[] { "Level-3", "Level-3_H", "Level-4_SPL" })
            File.WriteAllText(Path.Combine(served, "BetaTesting", name + ".xml"), "<Level><Name>" + name + "</Name></Level>");
        Environment.SetEnvironmentVariable(LevelDesignerFiles.FolderSetting, served);
        StartServer();
        OpenPanel();

        Play("type " + Panel + "txtFrom 3");
        Play("type " + Panel + "txtTo 4");
        Tap(Panel + "btn-pull");
        EngineLoop.Run(1f);

        string[] pulled = Directory.GetFiles(DataPath, "Level-*.xml").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        Assert.Equal(new[] { "Level-3.xml", "Level-3_H.xml", "Level-4_SPL.xml" }, pulled);
        Assert.Equal("<Level><Name>Level-3_H</Name></Level>", File.ReadAllText(Path.Combine(DataPath, "Level-3_H.xml")));
        Assert.Equal("4", Field(Panel + "txtFrom").text);
    }

    // ---- Placing blocks on the grid ----

    [Fact]
    public void APalettePieceTappedOntoTheGridTakesThatCell()
    {
        Designer();

        Press("ObjectsContent/Obj-5");
        Press(Cell(3, 9));
        Press(Cell(4, 10));

        Assert.Equal(5, Block(Cell(3, 9)).typeID);
        Assert.Equal(5, Block(Cell(4, 10)).typeID);
        Assert.Same(Editor.Find("ObjectsContent/Obj-5").GetComponent<Image>().sprite, Editor.Find(Cell(4, 10)).GetComponent<Image>().sprite);
        Assert.Equal(2, Editor.Find("Level").GetComponentsInChildren<Block>().Count(b => b.typeID == 5));
    }

    [Theory]
    [InlineData(false, 0, "circle-64")]
    [InlineData(true, 31, "random-bubble")]
    public void AFrobbleCoversTheTwoCellsBelowAndFreesThemWhenReplaced(bool random, int freedID, string freedSprite)
    {
        Designer();
        if (random) Press("RandomToggle");
        Press("ObjectsContent/Obj-1");
        Press(Cell(3, 4));
        Press(Cell(3, 5));

        Press("ObjectsContent/Obj-34");
        Press(Cell(2, 5));

        Transform frobble = Editor.Find(Cell(2, 5) + "/Frobble(Clone)");
        Assert.NotNull(frobble);
        Assert.Equal(34, Block(Cell(2, 5)).typeID);
        Assert.False(Editor.Find(Cell(2, 5)).GetComponent<Image>().enabled);
        foreach (string covered in new[] { Cell(3, 4), Cell(3, 5) })
        {
            Assert.False(Editor.Find(covered).GetComponent<Image>().enabled);
            Assert.Equal(0, Block(covered).typeID);
        }
        Assert.True(Editor.Find(Cell(3, 6)).GetComponent<Image>().enabled);

        Press("ObjectsContent/Obj-1");
        Press(Cell(2, 5));

        Assert.Null(Editor.Find(Cell(2, 5) + "/Frobble(Clone)"));
        Assert.True(Editor.Find(Cell(2, 5)).GetComponent<Image>().enabled);
        Assert.Equal(1, Block(Cell(2, 5)).typeID);
        foreach (string freed in new[] { Cell(3, 4), Cell(3, 5) })
        {
            Assert.True(Editor.Find(freed).GetComponent<Image>().enabled);
            Assert.Equal(freedID, Block(freed).typeID);
            Assert.Equal(freedSprite, Editor.Find(freed).GetComponent<Image>().sprite.name);
        }
    }

    // A Frobble needs the two cells below its anchor: from an even row (columns 0-10) the row below (0-9) has no
    // column -1 or 10, and nothing lies below the last row of the level's row count.
    [Theory]
    [InlineData(2, 1, true)]
    [InlineData(3, 9, true)]
    [InlineData(3, 0, true)]
    [InlineData(2, 0, false)]
    [InlineData(2, 10, false)]
    [InlineData(0, 5, false)]
    [InlineData(5, 4, false)]
    public void AFrobbleIsPlacedOnlyWhereItsCellsFitTheStaggeredGrid(int row, int column, bool placed)
    {
        Designer();
        TypeIn("txtRowCount", "6");

        Press("ObjectsContent/Obj-34");
        Press(Cell(row, column));

        Assert.Equal(placed ? 34 : 0, Block(Cell(row, column)).typeID);
        Assert.Equal(placed, Editor.Find(Cell(row, column) + "/Frobble(Clone)") != null);
        Assert.Equal(!placed, Editor.Find(Cell(row, column)).GetComponent<Image>().enabled);
    }

    // A boss covers cells down to two rows below its anchor, so neither boss goes on the level's last two rows: Boss 1
    // on an odd row above the last, Boss 2 on an even last row.
    [Theory]
    [InlineData(51, 5)]
    [InlineData(52, 6)]
    public void ABossIsNotPlacedOnTheLevelsLastTwoRows(int boss, int row)
    {
        Designer();
        TypeIn("txtRowCount", "7");

        Press("ObjectsContent/Obj-" + boss);
        Press(Cell(row, 4));

        Assert.Equal(0, Block(Cell(row, 4)).typeID);
        Assert.True(Editor.Find(Cell(row, 4)).GetComponent<Image>().enabled);
    }

    // A seed picked in the explorer is stamped with its first row on the tapped cell; tapped on an odd row, the
    // seed's rows that land on even rows move one column right to keep the stagger.
    [Theory]
    [InlineData(2, 3, new[] { 2, 3, 5, 2, 4, 0, 2, 5, 5, 3, 3, 5, 3, 4, 5, 4, 3, 6, 5, 3, 0, 5, 4, 6 })]
    [InlineData(3, 2, new[] { 3, 2, 5, 3, 3, 0, 3, 4, 5, 4, 3, 5, 4, 4, 5, 5, 2, 6, 6, 3, 0, 6, 4, 6 })]
    public void ASeedPickedInTheExplorerIsStampedOntoTheGrid(int row, int column, int[] expected)
    {
        StartServer().LevelFiles.StoreSeedLibrary(Library(Seed(4, 1, "5,0,5", "5,5", "6", "0,6")));
        Designer();
        Press("ObjectsContent/Obj-1");
        for (int i = 0; i < expected.Length; i += 3) Press(Cell(expected[i], expected[i + 1]));

        Press("SeedExplorer/btn-show");
        Press("SeedExplorer/Objects-Root/Objects-Content/Seed-Content(Clone)");
        Press(Cell(row, column));

        Assert.Equal(4, SeedExplorer.instance.currentSelectedSeedId);
        for (int i = 0; i < expected.Length; i += 3)
            Assert.Equal(expected[i + 2], Block(Cell(expected[i], expected[i + 1])).typeID);
        Assert.Equal(6, Editor.Find("Level").GetComponentsInChildren<Block>().Count(b => b.typeID != 0));
    }

    // A boss pin (Boss2Pin3) covers the cells either side of its own, so it does not go on an edge column; tapped
    // with another piece selected, it gives its cell to that piece and frees the two.
    [Fact]
    public void ABossPinCoversItsRowNeighboursUntilReplaced()
    {
        Designer();
        Press("ObjectsContent/Obj-1");
        Press(Cell(2, 4));
        Press(Cell(2, 6));
        Press("ObjectsContent/Obj-198");
        Press(Cell(2, 0));
        Press(Cell(2, 5));

        Assert.Equal(0, Block(Cell(2, 0)).typeID);
        Assert.Equal(198, Block(Cell(2, 5)).typeID);
        foreach (string covered in new[] { Cell(2, 4), Cell(2, 6) })
        {
            Assert.False(Editor.Find(covered).GetComponent<Image>().enabled);
            Assert.Equal(0, Block(covered).typeID);
        }

        Press("ObjectsContent/Obj-2");
        Press(Cell(2, 5) + "/Boss2Pin3(Clone)");

        Assert.Null(Editor.Find(Cell(2, 5) + "/Boss2Pin3(Clone)"));
        Assert.Equal(2, Block(Cell(2, 5)).typeID);
        Assert.True(new[] { Cell(2, 4), Cell(2, 5), Cell(2, 6) }.All(c => Editor.Find(c).GetComponent<Image>().enabled));
    }

    // ---- The seed generator ----

    // The library is kept in the server folder, so the next session's server lists the seed.
    [Fact]
    public void ASavedSeedIsAddedToTheLibraryKeptOnTheLevelServer()
    {
        Environment.SetEnvironmentVariable(Amazon.DynamoDBv2.InMemoryTables.FolderSetting, Path.Combine(DataPath, "Server"));
        StartServer();
        Designer();
        TypeIn("SeedGenerator/txtRowCount", "3");
        TypeIn("SeedGenerator/txtMaxColumnCount", "4");
        Press("SeedGenerator/btn-generate");
        Press("ObjectsContent/Obj-5");
        Press(SeedCell(0, 1));
        Press("ObjectsContent/Obj-6");
        Press(SeedCell(1, 2));
        Press("ObjectsContent/Obj-1");
        Press(SeedCell(2, 0));
        TypeIn("SeedGenerator/txtSeedID", "7");
        Play("pick LevelCreator/SeedGenerator/ddSeedType 2");

        Press("SeedGenerator/btn-save");
        EngineLoop.Run(0.2f);
        Server.Stop();
        StartServer();
        Press("SeedExplorer/btn-show");

        Assert.Equal(new[] { "7" }, Listed());
        XDocument library = ServedLibrary();
        XElement seed = Assert.Single(library.Root.Elements("Seed"));
        Assert.Equal("7", seed.Attribute("ID").Value);
        Assert.Equal("2", seed.Attribute("TYPE").Value);
        Assert.Equal(new[] { "0,5,0,0", "0,0,6", "1,0,0,0" }, seed.Element("Blocks").Elements("Row").Select(r => r.Value));
    }

    [Fact]
    public void SavingASeedUnderAnIdInUseReplacesThatSeed()
    {
        StartServer().LevelFiles.StoreSeedLibrary(Library(Seed(7, 1, "1,1", "1"), Seed(9, 1, "2,2", "2")));
        Designer();
        TypeIn("SeedGenerator/txtRowCount", "1");
        TypeIn("SeedGenerator/txtMaxColumnCount", "3");
        Press("SeedGenerator/btn-generate");
        Press("ObjectsContent/Obj-4");
        Press(SeedCell(0, 2));
        TypeIn("SeedGenerator/txtSeedID", "7");

        Press("SeedGenerator/btn-save");
        EngineLoop.Run(0.2f);

        XDocument library = ServedLibrary();
        Assert.Equal(new[] { "9", "7" }, library.Root.Elements("Seed").Select(s => s.Attribute("ID").Value));
        Assert.Equal(new[] { "0,0,4" }, library.Root.Elements("Seed").Last().Element("Blocks").Elements("Row").Select(r => r.Value));
    }

    [Fact]
    public void EditingASeedLaysItsRowsOnTheBoard()
    {
        StartServer().LevelFiles.StoreSeedLibrary(Library(Seed(3, 1, "1,1", "1"), Seed(7, 2, "0,5,0,0", "0,0,6", "1,0,0,0")));
        Designer();
        TypeIn("SeedGenerator/txtSeedID", "5");
        Press("SeedGenerator/btn-edit");
        Assert.EndsWith("Seed 5 not found", Editor.Find("SeedGenerator/txtLog").GetComponent<Text>().text);
        TypeIn("SeedGenerator/txtSeedID", "7");

        Press("SeedGenerator/btn-edit");

        Assert.Equal("3", Editor.Find("SeedGenerator/txtRowCount").GetComponent<InputField>().text);
        Assert.Equal("4", Editor.Find("SeedGenerator/txtMaxColumnCount").GetComponent<InputField>().text);
        Assert.Equal(2, Editor.Find("SeedGenerator/ddSeedType").GetComponent<Dropdown>().value);
        Transform board = Editor.Find("SeedGenerator/LevelContent/BlockContent");
        Assert.Equal(new[] { "0,5,0,0", "0,0,6", "1,0,0,0" }, Enumerable.Range(0, 3).Select(r => BoardRow(board, r)));
        Assert.Same(Editor.Find("ObjectsContent/Obj-6").GetComponent<Image>().sprite, Editor.Find(SeedCell(1, 2)).GetComponent<Image>().sprite);
    }

    // ---- The seed explorer ----

    [Fact]
    public void TheExplorerListsTheSeedsOfATypeAndDeletesTheSelectedOne()
    {
        StartServer().LevelFiles.StoreSeedLibrary(Library(Seed(8, 2, "5,5", "5"), Seed(3, 1, "1,1", "1"), Seed(5, 2, "6,0,6", "6,6")));
        Designer();
        Play("pick LevelCreator/SeedExplorer/ddSeedType 2");

        Press("SeedExplorer/btn-show");

        Assert.Equal(new[] { "5", "8" }, Listed());
        Transform list = Editor.Find("SeedExplorer/Objects-Root/Objects-Content");
        Assert.Equal(new[] { "6,0,6", "6,6" }, new[] { BoardRow(list.GetChild(0), 0), BoardRow(list.GetChild(0), 1) });

        Press("SeedExplorer/Objects-Root/Objects-Content/Seed-Content(Clone)");
        Press("SeedExplorer/btn-delete");
        EngineLoop.Run(0.2f);

        Assert.Equal(5, SeedExplorer.instance.currentSelectedSeedId);
        Assert.Equal(new[] { "8", "3" }, ServedLibrary().Root.Elements("Seed").Select(s => s.Attribute("ID").Value));
        Assert.Equal(new[] { "3", "8" }, Listed());
    }

    // The count filter lists the seeds whose row count, column count or ID is that number.
    [Fact]
    public void TheExplorersCountFilterMatchesRowsColumnsOrId()
    {
        StartServer().LevelFiles.StoreSeedLibrary(Library(
            Seed(3, 1, "1,1,1,1", "1,1,1"), Seed(4, 1, "1,1,1,1", "1,1,1", "1,1,1,1"), Seed(5, 1, "1,1,1", "1,1"), Seed(6, 1, "1,1", "1")));
        Designer();
        TypeIn("SeedExplorer/txtFilter", "3");

        Press("SeedExplorer/btn-show");

        Assert.Equal(new[] { "3", "4", "5" }, Listed());
    }

    // The player starts the creator build and opens the creator panel on the episode map.
    static void OpenPanel()
    {
        Launch();
        Tap("CreatorUI/btn-creator");
    }

    // The player opens a level in the designer, whose scene the host builds when the game loads it.
    static void Designer()
    {
        OpenPanel();
        Play("type " + Panel + "txtLev 5");
        Tap(Panel + "btn-edit");
    }

    static InputField Field(string path)
    {
        return Scene.Canvas.Find(path).GetComponent<InputField>();
    }

    // The designer's canvas, which holds the editor.
    static Transform Editor { get { return LevelCreator.instance.transform; } }

    static string Cell(int row, int column)
    {
        return "Level/Row-" + row.ToString("D3") + "/Row-Content/block-" + column;
    }

    static string SeedCell(int row, int column)
    {
        return "SeedGenerator/LevelContent/BlockContent/Row-" + row.ToString("D3") + "/Row-Content/block-" + column;
    }

    static Block Block(string path)
    {
        return Editor.Find(path).GetComponent<Block>();
    }

    // The player types into a box of the designer's scene.
    static void TypeIn(string path, string text)
    {
        Play("type LevelCreator/" + path + " " + text);
    }

    // The player taps the designer's object: the click goes to its control, else to BlockPlacer on the editor's
    // canvas, with the pointer where the object lies.
    static void Press(string path)
    {
        Assert.True(Editor.Find(path) != null && Editor.Find(path).gameObject.activeInHierarchy, "no active " + path);
        Play("tap LevelCreator/" + path);
    }

    static string BoardRow(Transform board, int row)
    {
        Transform content = board.Find("Row-" + row.ToString("000") + "/Row-Content");
        return string.Join(",", content.Cast<Transform>().Select(c => c.GetComponent<Block>().typeID));
    }

    static string[] Listed()
    {
        return Editor.Find("SeedExplorer/Objects-Root/Objects-Content").Cast<Transform>().Select(e => e.Find("txtSeedID").GetComponent<Text>().text).ToArray();
    }

    XDocument ServedLibrary()
    {
        return XDocument.Parse(Encoding.UTF8.GetString(Server.LevelFiles.Get(LevelDesignerFiles.SeedLibraryPath)));
    }

    static string Library(params XElement[] seeds)
    {
        return new XElement("SeedLibrary", seeds).ToString();
    }

    static XElement Seed(int id, int type, params string[] rows)
    {
        return new XElement("Seed", new XAttribute("ID", id), new XAttribute("TYPE", type),
            new XElement("Blocks", rows.Select(r => new XElement("Row", r))));
    }
}
