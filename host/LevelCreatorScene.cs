// The "LevelCreator" scene's objects, the level designer's editor that the creator panel's edit button loads:
// built as the engine would load them when the game loads the scene by name (SceneManager.Builders). One canvas
// holds the editor's parts, so that a click on any of them reaches BlockPlacer, which finds what lies under the
// pointer: LevelCreator with the row count box, the random toggle, the log and the palette (an "Obj-<id>" Image
// with its Block id per piece); the level's grid (Row-000/Row-Content/block-0…, even rows 11 cells and odd rows 10,
// 100 units apart, odd rows shifted half a cell); the preview BlockPlacer fills with a picked seed; the seed
// generator and the seed explorer with their boxes, buttons, boards and row and cell templates. Nothing is drawn;
// the parts lie apart, the grid and the boards below the boxes.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class LevelCreatorScene
{
    // One more row than the deepest shipped level.
    const int Rows = 14;
    // The block ids of the shipped levels, and each piece BlockPlacer places by its own rule: the Frobbles (34,
    // 37-39) and bosses (51, 52), which cover cells around theirs, the warpers and miliniars (94-99), kept to a band
    // of the grid, and the boss pins (193-200).
    static readonly int[] Pieces = { 1, 2, 4, 5, 6, 7, 8, 9, 10, 11, 34, 35, 204, 205, 231, 260,
        37, 38, 39, 51, 52, 94, 95, 96, 97, 98, 99, 193, 194, 195, 196, 197, 198, 199, 200 };

    public static void Build()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        GameObject canvas = new GameObject("LevelCreator");
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>();
        LevelCreator creator = canvas.AddComponent<LevelCreator>();
        creator.txtRowCount = Field(canvas, "txtRowCount");
        creator.txtRowCount.text = Rows.ToString();
        creator.randomToggle = Child(canvas, "RandomToggle").AddComponent<Toggle>();
        creator.txtLog = Child(canvas, "txtLog").AddComponent<Text>();
        creator.emptyBlockSprite = Resources.Load<Sprite>("circle-64");
        GameObject palette = Child(canvas, "ObjectsContent");
        palette.transform.localPosition = new Vector3(-1000f, 0f, 0f);
        creator.ObjectsContent = palette.transform;
        for (int i = 0; i < Pieces.Length; i++)
        {
            GameObject piece = Child(palette, "Obj-" + Pieces[i]);
            piece.transform.localPosition = new Vector3(0f, -100f * i, 0f);
            piece.AddComponent<Image>().sprite = Resources.Load<Sprite>("piece-" + Pieces[i]);
            piece.AddComponent<Block>().typeID = Pieces[i];
        }

        GameObject grid = Child(canvas, "Level");
        grid.transform.localPosition = new Vector3(0f, -500f, 0f);
        for (int row = 0; row < Rows; row++)
        {
            GameObject content = Child(Child(grid, "Row-" + row.ToString("D3")), "Row-Content");
            for (int column = 0; column < (row % 2 == 0 ? 11 : 10); column++)
            {
                GameObject cell = Child(content, "block-" + column);
                cell.transform.localPosition = new Vector3(column * 100f + (row % 2) * 50f, -row * 100f, 0f);
                cell.AddComponent<Image>().sprite = creator.emptyBlockSprite;
                cell.AddComponent<Block>();
            }
        }

        BlockPlacer placer = canvas.AddComponent<BlockPlacer>();
        placer.blockContainer = grid.transform;
        placer.emptyBubble = creator.emptyBlockSprite;
        placer.randonBubble = Resources.Load<Sprite>("random-bubble");
        placer.SeedMover = Child(canvas, "SeedMover");
        GameObject preview = Child(Child(placer.SeedMover, "Container"), "SubContainer");
        // The rows of a seed that BlockPlacer previews: Row-0 to Row-8, as wide as the grid.
        for (int row = 0; row < 9; row++)
        {
            GameObject previewRow = Child(preview, "Row-" + row);
            for (int column = 0; column < 11; column++)
                Child(previewRow, "block-" + column).AddComponent<Image>().raycastTarget = false;
        }
        placer.SeedMover.SetActive(false);

        GameObject templates = Child(canvas, "Templates");
        GameObject row1 = Child(templates, "Row1");
        Child(row1, "Row-Content").AddComponent<HorizontalLayoutGroup>();
        GameObject row2 = Child(templates, "Row2");
        Child(row2, "Row-Content").AddComponent<HorizontalLayoutGroup>();
        GameObject block = Child(templates, "block");
        block.AddComponent<Image>().sprite = creator.emptyBlockSprite;
        block.AddComponent<Block>();
        templates.SetActive(false);

        GameObject generatorPanel = Child(canvas, "SeedGenerator");
        generatorPanel.transform.localPosition = new Vector3(2000f, 0f, 0f);
        SeedGenerator generator = generatorPanel.AddComponent<SeedGenerator>();
        generator.txtSeedID = Field(generatorPanel, "txtSeedID");
        generator.txtRowCount = Field(generatorPanel, "txtRowCount");
        generator.txtMaxColumnCount = Field(generatorPanel, "txtMaxColumnCount");
        generator.txtColors = Field(generatorPanel, "txtColors");
        generator.ddSeedType = SeedTypes(generatorPanel, "ddSeedType");
        generator.txtLog = Child(generatorPanel, "txtLog").AddComponent<Text>();
        generator.LevelContent = Child(generatorPanel, "LevelContent");
        generator.LevelContent.transform.localPosition = new Vector3(0f, -500f, 0f);
        generator.BlockContent = Child(generator.LevelContent, "BlockContent");
        generator.Row1Template = row1;
        generator.Row2Template = row2;
        generator.EmptyBlock = block;
        Button(generatorPanel, "btn-generate", generator.GenerateBoard);
        Button(generatorPanel, "btn-save", generator.OnSaveLevelButtonPressed);
        Button(generatorPanel, "btn-edit", generator.OnEditLevelButtonPressed);

        GameObject explorerPanel = Child(canvas, "SeedExplorer");
        explorerPanel.transform.localPosition = new Vector3(-2000f, -2000f, 0f);
        SeedExplorer explorer = explorerPanel.AddComponent<SeedExplorer>();
        explorer.txtLog = Child(explorerPanel, "txtLog").AddComponent<Text>();
        explorer.BlockRoot = Child(Child(explorerPanel, "Objects-Root"), "Objects-Content");
        explorer.BlockRoot.transform.parent.localPosition = new Vector3(0f, -500f, 0f);
        explorer.BlockRoot.AddComponent<VerticalLayoutGroup>();
        explorer.Row1Template = row1;
        explorer.Row2Template = row2;
        explorer.EmptyBlock = block;
        GameObject entry = Child(templates, "Seed-Content");
        entry.AddComponent<Image>();
        Child(entry, "txtSeedID").AddComponent<Text>().raycastTarget = false;
        explorer.BlockContent_Template = entry;
        creator.txtSeedFilter = Field(explorerPanel, "txtFilter");
        creator.ddSeedFilterType = SeedTypes(explorerPanel, "ddSeedType");
        Button(explorerPanel, "btn-show", creator.OnShowSeedsButtonPressed);
        Button(explorerPanel, "btn-delete", explorer.OnDeleteSeedButtonPressed);
        creator.CurrentActiveContent = explorerPanel;

        canvas.SetActive(true);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // An input box, with the Text that shows what is typed.
    static InputField Field(GameObject parent, string name)
    {
        GameObject box = Child(parent, name);
        InputField field = box.AddComponent<InputField>();
        field.textComponent = Child(box, "Text").AddComponent<Text>();
        return field;
    }

    // The seed types: 0 to 3.
    static Dropdown SeedTypes(GameObject parent, string name)
    {
        Dropdown list = Child(parent, name).AddComponent<Dropdown>();
        list.captionText = Child(list.gameObject, "Label").AddComponent<Text>();
        list.AddOptions(new System.Collections.Generic.List<string> { "0", "1", "2", "3" });
        list.RefreshShownValue();
        return list;
    }

    static void Button(GameObject parent, string name, UnityAction pressed)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<Image>();
        button.AddComponent<Button>().onClick.AddListener(pressed);
    }
}
