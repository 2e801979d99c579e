using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The level designer's tools, in the build made with Constants.withCreator: the creator panel on the UI canvas,
// and the "LevelCreator" scene's editor: its palette (LevelCreator), the staggered grid BlockPlacer edits, the
// seed generator and the seed explorer. The scene has no file here, so a test builds the objects the scripts
// find by path and their inspector references; the level server is the stand-in server.
public class DesignerTests : GameTest, IDisposable
{
    public DesignerTests()
    {
        Constants.withCreator = true;
    }

    public new void Dispose()
    {
        Environment.SetEnvironmentVariable(LevelDesignerFiles.FolderSetting, null);
        base.Dispose();
    }

    // ---- The creator panel ----

    [Fact]
    public void TheCreatorPanelOpensTheTypedLevelInTheEditor()
    {
        UserProfile.SetCurrentLevel(5);
        CreatorUI panel = Panel(null, out InputField level, out Dropdown type);
        EngineLoop.Step();
        Assert.Equal("5", level.text);

        level.text = "12_H";
        type.value = 4;
        panel.OnCreatorEditButtonPressed(level);

        Assert.Equal(12, UserProfile.CurrentLevel);
        Assert.Equal("_H", Constants.level_adder);
        Assert.Equal("LevelCreator", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData("12_H", true, "13")]
    [InlineData("12_H", false, "11")]
    [InlineData("2", false, "1")]
    [InlineData("1", false, "1")]
    public void TheLevelArrowsStepThroughTheLevelsDownToLevelOne(string typed, bool next, string shown)
    {
        CreatorUI panel = Panel(null, out InputField level, out _);
        level.text = typed;

        if (next) panel.OnCreatorNextButtonPressed(level);
        else panel.OnCreatorPrevButtonPressed(level);

        Assert.Equal(shown, level.text);
    }

    [Fact]
    public void PlayFromTheMainMenuOpensTheTypedLevelsBoosterScreen()
    {
        Scene.Launch();
        Transform canvas = Scene.Canvas;
        Node(canvas, "MainScreen");
        CreatorUI panel = Panel(canvas, out InputField level, out Dropdown type);
        EngineLoop.Step();

        level.text = "12_H";
        type.value = 4;
        panel.OnCreatorPlayButtonPressed(level);
        EngineLoop.Run(3f);

        Assert.Equal(12, UserProfile.CurrentLevel);
        Assert.Equal("_H", Constants.level_adder);
        Assert.Equal("Boost", Top);
        Assert.False(canvas.Find("MainScreen").gameObject.activeSelf);
    }

    [Theory]
    [InlineData("", 0)]
    [InlineData("_SPL", 1)]
    [InlineData("_MP", 3)]
    [InlineData("_H", 4)]
    public void OpeningThePanelShowsTheTypeOfTheLevelInPlay(string adder, int shownType)
    {
        CreatorUI panel = Panel(null, out _, out Dropdown type);
        type.value = 2;
        GameObject content = panel.transform.Find("Main-Content").gameObject;
        content.SetActive(false);
        Constants.level_adder = adder;

        panel.OnCreatorButtonPressed(content);

        Assert.True(content.activeSelf);
        Assert.Equal(shownType, type.value);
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
        CreatorUI panel = Panel(null, out _, out _);
        InputField from = panel.transform.Find("Main-Content/txtFrom").GetComponent<InputField>();
        from.text = "3";
        panel.transform.Find("Main-Content/txtTo").GetComponent<InputField>().text = "4";
        Dropdown folders = Part<Dropdown>(panel.transform, "Main-Content/Folders");
        folders.captionText = Part<Text>(panel.transform, "Main-Content/Folders/Label");
        folders.AddOptions(new List<string> { "BetaTesting" });
        folders.RefreshShownValue();

        panel.OnCreatorReplaceButtonPressed(folders);
        EngineLoop.Run(1f);

        string[] pulled = Directory.GetFiles(DataPath, "Level-*.xml").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        Assert.Equal(new[] { "Level-3.xml", "Level-3_H.xml", "Level-4_SPL.xml" }, pulled);
        Assert.Equal("<Level><Name>Level-3_H</Name></Level>", File.ReadAllText(Path.Combine(DataPath, "Level-3_H.xml")));
        Assert.Equal("4", from.text);
    }

    // ---- Placing blocks on the grid ----

    [Fact]
    public void APalettePieceClickedOntoTheGridTakesThatCell()
    {
        Editor editor = new Editor(6);

        editor.Pick(5);
        editor.Click(editor.Cell(3, 9));
        editor.Click(editor.Cell(4, 10));

        Assert.Equal(5, editor.Block(3, 9).typeID);
        Assert.Equal(5, editor.Block(4, 10).typeID);
        Assert.Same(editor.Palette.Find("Obj-5").GetComponent<Image>().sprite, editor.Cell(4, 10).GetComponent<Image>().sprite);
        Assert.Equal(2, editor.Grid.GetComponentsInChildren<Block>().Count(b => b.typeID == 5));
    }

    [Theory]
    [InlineData(false, 0, "empty-bubble")]
    [InlineData(true, 31, "random-bubble")]
    public void AFrobbleCoversTheTwoCellsBelowAndFreesThemWhenReplaced(bool random, int freedID, string freedSprite)
    {
        Editor editor = new Editor(6);
        editor.Creator.randomToggle.isOn = random;
        editor.Block(3, 4).typeID = 1;
        editor.Block(3, 5).typeID = 1;

        editor.Pick(34);
        editor.Click(editor.Cell(2, 5));

        Transform frobble = editor.Cell(2, 5).Find("Frobble(Clone)");
        Assert.NotNull(frobble);
        Assert.Equal(34, editor.Block(2, 5).typeID);
        Assert.False(editor.Cell(2, 5).GetComponent<Image>().enabled);
        foreach (Transform covered in new[] { editor.Cell(3, 4), editor.Cell(3, 5) })
        {
            Assert.False(covered.GetComponent<Image>().enabled);
            Assert.Equal(0, covered.GetComponent<Block>().typeID);
        }
        Assert.True(editor.Cell(3, 6).GetComponent<Image>().enabled);

        editor.Pick(1);
        editor.Click(editor.Cell(2, 5));
        EngineLoop.Step();

        Assert.Null(editor.Cell(2, 5).Find("Frobble(Clone)"));
        Assert.True(editor.Cell(2, 5).GetComponent<Image>().enabled);
        Assert.Equal(1, editor.Block(2, 5).typeID);
        foreach (Transform freed in new[] { editor.Cell(3, 4), editor.Cell(3, 5) })
        {
            Assert.True(freed.GetComponent<Image>().enabled);
            Assert.Equal(freedID, freed.GetComponent<Block>().typeID);
            Assert.Equal(freedSprite, freed.GetComponent<Image>().sprite.name);
        }
    }

    // A Frobble needs the two cells below its anchor: from an even row (columns 0-10) the row below (0-9) has no
    // column -1 or 10, and nothing lies below the last row.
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
        Editor editor = new Editor(6);

        editor.Pick(34);
        editor.Click(editor.Cell(row, column));

        Assert.Equal(placed ? 34 : 0, editor.Block(row, column).typeID);
        Assert.Equal(placed, editor.Cell(row, column).Find("Frobble(Clone)") != null);
        Assert.Equal(!placed, editor.Cell(row, column).GetComponent<Image>().enabled);
    }

    // A seed picked in the explorer is stamped with its first row on the clicked cell; clicked on an odd row, the
    // seed's rows that land on even rows move one column right to keep the stagger.
    [Theory]
    [InlineData(2, 3, new[] { 2, 3, 5, 2, 4, 0, 2, 5, 5, 3, 3, 5, 3, 4, 5 })]
    [InlineData(3, 2, new[] { 3, 2, 5, 3, 3, 0, 3, 4, 5, 4, 3, 5, 4, 4, 5 })]
    public void ASeedPickedInTheExplorerIsStampedOntoTheGrid(int row, int column, int[] expected)
    {
        Editor editor = new Editor(6);
        StartServer().LevelFiles.StoreSeedLibrary(Library(Seed(4, 1, "5,0,5", "5,5")));
        SeedExplorer explorer = Explorer();
        explorer.DisplaySeedLibrary();
        for (int i = 0; i < expected.Length; i += 3) editor.Block(expected[i], expected[i + 1]).typeID = 1;

        editor.Click(explorer.BlockRoot.transform.GetChild(0));
        editor.Click(editor.Cell(row, column));

        Assert.Equal(4, explorer.currentSelectedSeedId);
        for (int i = 0; i < expected.Length; i += 3)
            Assert.Equal(expected[i + 2], editor.Block(expected[i], expected[i + 1]).typeID);
        Assert.Equal(4, editor.Grid.GetComponentsInChildren<Block>().Count(b => b.typeID != 0));
    }

    // ---- The seed generator ----

    [Fact]
    public void ASavedSeedIsAddedToTheLibraryOnTheLevelServer()
    {
        StartServer();
        SeedGenerator generator = Generator();
        generator.txtRowCount.text = "3";
        generator.txtMaxColumnCount.text = "4";
        generator.GenerateBoard();
        SeedCell(generator, 0, 1).typeID = 5;
        SeedCell(generator, 1, 2).typeID = 6;
        SeedCell(generator, 2, 0).typeID = 1;
        generator.txtSeedID.text = "7";
        generator.ddSeedType.value = 2;

        generator.OnSaveLevelButtonPressed();
        EngineLoop.Run(0.2f);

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
        SeedGenerator generator = Generator();
        generator.txtRowCount.text = "1";
        generator.txtMaxColumnCount.text = "3";
        generator.GenerateBoard();
        SeedCell(generator, 0, 2).typeID = 4;
        generator.txtSeedID.text = "7";

        generator.OnSaveLevelButtonPressed();
        EngineLoop.Run(0.2f);

        XDocument library = ServedLibrary();
        Assert.Equal(new[] { "9", "7" }, library.Root.Elements("Seed").Select(s => s.Attribute("ID").Value));
        Assert.Equal(new[] { "0,0,4" }, library.Root.Elements("Seed").Last().Element("Blocks").Elements("Row").Select(r => r.Value));
    }

    [Fact]
    public void EditingASeedLaysItsRowsOnTheBoard()
    {
        StartServer().LevelFiles.StoreSeedLibrary(Library(Seed(3, 1, "1,1", "1"), Seed(7, 2, "0,5,0,0", "0,0,6", "1,0,0,0")));
        Editor editor = new Editor(0);
        SeedGenerator generator = Generator();
        generator.txtSeedID.text = "7";

        generator.OnEditLevelButtonPressed();

        Assert.Equal("3", generator.txtRowCount.text);
        Assert.Equal("4", generator.txtMaxColumnCount.text);
        Assert.Equal(2, generator.ddSeedType.value);
        Assert.Equal(new[] { "0,5,0,0", "0,0,6", "1,0,0,0" }, Enumerable.Range(0, 3).Select(r => BoardRow(generator.BlockContent.transform, r)));
        Assert.Same(editor.Palette.Find("Obj-6").GetComponent<Image>().sprite, SeedCell(generator, 1, 2).GetComponent<Image>().sprite);
    }

    // ---- The seed explorer ----

    [Fact]
    public void TheExplorerListsTheSeedsOfATypeAndDeletesTheSelectedOne()
    {
        StartServer().LevelFiles.StoreSeedLibrary(Library(Seed(8, 2, "5,5", "5"), Seed(3, 1, "1,1", "1"), Seed(5, 2, "6,0,6", "6,6")));
        new Editor(0);
        SeedExplorer explorer = Explorer();

        explorer.DisplaySeedLibrary(false, 0, 2);

        Assert.Equal(new[] { "5", "8" }, Listed(explorer));
        Transform seed5 = explorer.BlockRoot.transform.GetChild(0);
        Assert.Equal(new[] { "6,0,6", "6,6" }, new[] { BoardRow(seed5, 0), BoardRow(seed5, 1) });

        explorer.currentSelectedSeedId = 8;
        explorer.OnDeleteSeedButtonPressed();
        EngineLoop.Run(0.2f);

        Assert.Equal(new[] { "3", "5" }, ServedLibrary().Root.Elements("Seed").Select(s => s.Attribute("ID").Value));
        Assert.Equal(new[] { "3", "5" }, Listed(explorer));
    }

    // The count filter lists the seeds whose row count, column count or ID is that number.
    [Fact]
    public void TheExplorersCountFilterMatchesRowsColumnsOrId()
    {
        StartServer().LevelFiles.StoreSeedLibrary(Library(
            Seed(3, 1, "1,1,1,1", "1,1,1"), Seed(4, 1, "1,1,1,1", "1,1,1", "1,1,1,1"), Seed(5, 1, "1,1,1", "1,1"), Seed(6, 1, "1,1", "1")));
        new Editor(0);
        SeedExplorer explorer = Explorer();

        explorer.DisplaySeedLibrary(true, 3);

        Assert.Equal(new[] { "3", "4", "5" }, Listed(explorer));
    }

    // ---- The editor scene's objects ----

    // LevelCreator with the row count box, the random toggle, the log and the palette (an "Obj-<id>" Image with
    // its Block id per piece), the event system, and BlockPlacer over a grid of `rows` rows named as the editor
    // names them (Row-000/Row-Content/block-0…), even rows 11 cells and odd rows 10, laid out 100 units apart with
    // odd rows shifted half a cell. The preview the placer fills with a picked seed has three rows of 11 cells.
    class Editor
    {
        public readonly LevelCreator Creator;
        public readonly BlockPlacer Placer;
        public readonly Transform Palette;
        public readonly Transform Grid;

        public Editor(int rows)
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject creatorObject = new GameObject("LevelCreator");
            Creator = creatorObject.AddComponent<LevelCreator>();
            Creator.txtRowCount = Part<InputField>(creatorObject.transform, "txtRowCount");
            Creator.txtRowCount.text = rows.ToString();
            Creator.randomToggle = Part<Toggle>(creatorObject.transform, "RandomToggle");
            Creator.txtLog = Part<Text>(creatorObject.transform, "txtLog");
            Creator.emptyBlockSprite = Resources.Load<Sprite>("circle-64");
            Palette = Node(creatorObject.transform, "ObjectsContent");
            Creator.ObjectsContent = Palette;
            int[] ids = { 1, 4, 5, 6, 34 };
            for (int i = 0; i < ids.Length; i++)
            {
                Transform piece = Node(Palette, "Obj-" + ids[i]);
                piece.localPosition = new Vector3(-1000f, i * 100f, 0f);
                piece.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("piece-" + ids[i]);
                piece.gameObject.AddComponent<Block>().typeID = ids[i];
            }
            Creator.CurrentActiveContent = Node(creatorObject.transform, "SeedExplorer").gameObject;
            GameObject frobble = new GameObject("Frobble");
            frobble.AddComponent<Image>();
            Resources.Add("Frobble", frobble);

            Grid = new GameObject("Level").transform;
            for (int row = 0; row < rows; row++)
            {
                Transform content = Node(Node(Grid, "Row-" + row.ToString("D3")), "Row-Content");
                for (int column = 0; column < (row % 2 == 0 ? 11 : 10); column++)
                {
                    Transform cell = Node(content, "block-" + column);
                    cell.localPosition = new Vector3(column * 100f + (row % 2) * 50f, -row * 100f, 0f);
                    cell.gameObject.AddComponent<Image>().sprite = Creator.emptyBlockSprite;
                    cell.gameObject.AddComponent<Block>();
                }
            }

            GameObject placerObject = new GameObject("BlockPlacer");
            Placer = placerObject.AddComponent<BlockPlacer>();
            Placer.blockContainer = Grid;
            Placer.emptyBubble = Resources.Load<Sprite>("empty-bubble");
            Placer.randonBubble = Resources.Load<Sprite>("random-bubble");
            Placer.SeedMover = Node(placerObject.transform, "SeedMover").gameObject;
            for (int row = 0; row < 3; row++)
                for (int column = 0; column < 11; column++)
                    Part<Image>(Placer.SeedMover.transform, "Container/SubContainer/Row-" + row + "/block-" + column);
            Placer.SeedMover.SetActive(false);
        }

        public Transform Cell(int row, int column)
        {
            return Grid.Find("Row-" + row.ToString("D3") + "/Row-Content/block-" + column);
        }

        public Block Block(int row, int column)
        {
            return Cell(row, column).GetComponent<Block>();
        }

        // The designer clicks where the object is drawn.
        public void Click(Transform target)
        {
            Input.mousePosition = target.position;
            ((IPointerClickHandler)Placer).OnPointerClick(new PointerEventData(EventSystem.current));
        }

        public void Pick(int id)
        {
            Click(Palette.Find("Obj-" + id));
        }
    }

    // The generator panel: the seed's ID, row count, column count and colour boxes, the seed type list, the
    // board it composes on, and the row and cell templates.
    static SeedGenerator Generator()
    {
        GameObject panel = new GameObject("SeedGenerator");
        SeedGenerator generator = panel.AddComponent<SeedGenerator>();
        generator.txtSeedID = Part<InputField>(panel.transform, "txtSeedID");
        generator.txtRowCount = Part<InputField>(panel.transform, "txtRowCount");
        generator.txtMaxColumnCount = Part<InputField>(panel.transform, "txtMaxColumnCount");
        generator.txtColors = Part<InputField>(panel.transform, "txtColors");
        generator.ddSeedType = Part<Dropdown>(panel.transform, "ddSeedType");
        generator.ddSeedType.AddOptions(new List<string> { "0", "1", "2", "3" });
        generator.txtLog = Part<Text>(panel.transform, "txtLog");
        generator.LevelContent = Node(panel.transform, "LevelContent").gameObject;
        generator.BlockContent = Node(generator.LevelContent.transform, "BlockContent").gameObject;
        Templates(panel.transform, out generator.Row1Template, out generator.Row2Template, out generator.EmptyBlock);
        return generator;
    }

    // The explorer panel: its log, the list (Objects-Root/Objects-Content) it fills with a "Seed-Content" entry
    // per seed (an Image with the seed ID's label as first child), and the row and cell templates.
    static SeedExplorer Explorer()
    {
        GameObject panel = new GameObject("SeedExplorer");
        SeedExplorer explorer = panel.AddComponent<SeedExplorer>();
        explorer.txtLog = Part<Text>(panel.transform, "txtLog");
        explorer.BlockRoot = Node(panel.transform, "Objects-Root/Objects-Content").gameObject;
        explorer.BlockRoot.transform.localPosition = new Vector3(-2000f, -2000f, 0f);
        Transform templates = Templates(panel.transform, out explorer.Row1Template, out explorer.Row2Template, out explorer.EmptyBlock);
        Transform entry = Node(templates, "Seed-Content");
        entry.gameObject.AddComponent<Image>();
        Part<Text>(entry, "txtSeedID").raycastTarget = false;
        explorer.BlockContent_Template = entry.gameObject;
        return explorer;
    }

    // Templates lie under a switched-off holder: a row is a "Row-Content" holder with a layout group, a cell an
    // Image with a Block.
    static Transform Templates(Transform panel, out GameObject row1, out GameObject row2, out GameObject cell)
    {
        Transform templates = Node(panel, "Templates");
        templates.gameObject.SetActive(false);
        row1 = Node(templates, "Row1").gameObject;
        Part<HorizontalLayoutGroup>(row1.transform, "Row-Content");
        row2 = Node(templates, "Row2").gameObject;
        Part<HorizontalLayoutGroup>(row2.transform, "Row-Content");
        cell = Part<Image>(templates, "block").gameObject;
        cell.AddComponent<Block>();
        return templates;
    }

    static Block SeedCell(SeedGenerator generator, int row, int column)
    {
        return generator.BlockContent.transform.Find("Row-" + row.ToString("000") + "/Row-Content/block-" + column).GetComponent<Block>();
    }

    static string BoardRow(Transform board, int row)
    {
        Transform content = board.Find("Row-" + row.ToString("000") + "/Row-Content");
        return string.Join(",", content.Cast<Transform>().Select(c => c.GetComponent<Block>().typeID));
    }

    static string[] Listed(SeedExplorer explorer)
    {
        return explorer.BlockRoot.transform.Cast<Transform>().Select(e => e.Find("txtSeedID").GetComponent<Text>().text).ToArray();
    }

    // The creator panel under the canvas (a new one when none is given): the level box, the level type list
    // (plain, _SPL, _M, _MP, _H) and the from/to boxes of the test-level pull.
    static CreatorUI Panel(Transform canvas, out InputField level, out Dropdown type)
    {
        Transform panel = Node(canvas != null ? canvas : new GameObject("UICanvas").transform, "CreatorUI");
        level = Part<InputField>(panel, "Main-Content/txtLev");
        type = Part<Dropdown>(panel, "Main-Content/LevelType");
        type.AddOptions(new List<string> { "Normal", "SPL", "M", "MP", "H" });
        Part<InputField>(panel, "Main-Content/txtFrom");
        Part<InputField>(panel, "Main-Content/txtTo");
        return panel.gameObject.AddComponent<CreatorUI>();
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
