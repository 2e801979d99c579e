/*
 * Runs a grid level editor: it builds rows of UI cells, loads a seed's block IDs from an XML seed
 * library, and writes the edited board back into that library. GenerateBoard reads the row and
 * column counts from input fields, then reuses or creates children of BlockContent named Row-000,
 * Row-001 and so on, giving even rows ColumnCount cells and odd rows one fewer. SaveLevel reads
 * each cell's Block.typeID in child order, builds a Seed element from the Seed-Template resource,
 * and replaces any seed that has the same ID. EditLevel clears the board, parses the seed's
 * comma-separated rows, sizes the fields and calls GenerateBoard, then fills the cells, with some
 * IDs spawning prefabs that cover neighbouring cells. The board's child order and names are the
 * state that these methods share, along with the SeedID, RowCount and ColumnCount fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SeedGenerator : MonoBehaviour
{
    public static LevelCreator instance;
    /// <summary>
    /// Parsed from txtSeedID by both SaveLevel and EditLevel. It is written as the Seed's ID
    /// attribute and used as the lookup key. Unparsable text makes it 0.
    /// </summary>
    private int SeedID;
    /// <summary>
    /// Holds the dropdown index, which SaveLevel writes as the TYPE attribute and EditLevel assigns
    /// back to ddSeedType.value.
    /// </summary>
    private int SeedType;
    public InputField txtSeedID;
    public InputField txtRowCount;
    public InputField txtMaxColumnCount;
    public InputField txtColors;
    public Dropdown ddSeedType;
    public GameObject LevelContent;
    public GameObject Row1Template;
    public GameObject Row2Template;
    public GameObject BlockContent;
    public GameObject EmptyBlock;
    public Text txtLog;
    /// <summary>
    /// RowCount and ColumnCount are overwritten by ValidateLevelInputData before each build.
    /// int.TryParse stores 0 on failure rather than keeping these defaults.
    /// </summary>
    private int RowCount = 5;
    private int ColumnCount = 5;
    /// <summary>
    /// Parsed in SaveLevel, where a 0 result from empty or unparsable text is replaced with 5.
    /// </summary>
    private int Colors = 6;
    /// <summary>
    /// The vertical step between rows in UI units. With 56, row 3 sits at y = -168.
    /// </summary>
    public float RowHeight = 56f;

    public void OnSaveLevelButtonPressed()
    {
        this.SaveLevel();
    }

    public void OnEditLevelButtonPressedFromExplorer(int seedId = 0)
    {
        // EditLevel reads its ID only from txtSeedID, so the explorer's selected ID is copied
        // there first.
        this.txtSeedID.text = string.Empty + SeedExplorer.instance.currentSelectedSeedId;
        this.EditLevel();
    }

    public void OnEditLevelButtonPressed()
    {
        this.EditLevel();
    }

    /// <summary>
    /// Reconciles BlockContent's children with RowCount and ColumnCount without rebuilding rows
    /// that already exist. Each row is trimmed or padded, positioned and activated, and any rows
    /// left over from a larger board are destroyed afterwards.
    /// </summary>
    public void GenerateBoard()
    {
        // This must run first, because the loop bounds come from the fields it sets. Invalid size
        // text gives 0 rows, and the board is emptied.
        this.ValidateLevelInputData();
        float height = 0f;
        for (int i = 0; i < this.RowCount; i++)
        {
            // Three-digit padding makes the names match the "D3" and "000" lookups used later. For
            // example, i = 7 gives "Row-007".
            string strRowId = "Row-" + i.ToString("000");
            GameObject rowGo = null;
            // A row found by name is reused, so its existing cells and their content survive a
            // resize.
            if (this.BlockContent.transform.Find(strRowId) != null)
            {
                rowGo = this.BlockContent.transform.Find(strRowId).gameObject;
            }
            else
            {
                // Even rows are built from Row1Template and odd rows from Row2Template. A reused
                // row keeps whichever template it was made from.
                rowGo = UnityEngine.Object.Instantiate<GameObject>((i % 2 == 0) ? this.Row1Template : this.Row2Template);
            }
            // Cells are reached here through the row's first child, while SaveLevel and EditLevel
            // find them by the name "Row-Content", so both must refer to the same object.
            int rowImageCount = rowGo.transform.GetChild(0).childCount;
            if (i % 2 == 0)
            {
                int _tempIndex = 0;
                // Cells past the first ColumnCount are destroyed. For example, 8 cells with
                // ColumnCount 5 loses its last three. Destroy is deferred to the end of the frame,
                // so enumerating the children while destroying them still visits each one.
                if (rowImageCount > this.ColumnCount)
                {
                    foreach (Transform block1 in rowGo.transform.GetChild(0))
                    {
                        _tempIndex++;
                        if (_tempIndex > this.ColumnCount)
                        {
                            UnityEngine.Object.Destroy(block1.gameObject);
                        }
                    }
                }
                else if (rowImageCount < this.ColumnCount)
                {
                    // Padding keeps cell names sequential. With 3 cells and ColumnCount 5, two
                    // cells named block-3 and block-4 are added, which EditLevel's "block-" +
                    // column lookups depend on.
                    int createitemCount3 = this.ColumnCount - rowImageCount;
                    MonoBehaviour.print("Doing Stuff.." + createitemCount3);
                    for (int j = 0; j < createitemCount3; j++)
                    {
                        GameObject tempEmptyBlock = UnityEngine.Object.Instantiate<GameObject>(this.EmptyBlock);
                        // SetParent keeps world position by default, so the scale is reset to one
                        // afterwards.
                        tempEmptyBlock.transform.SetParent(rowGo.transform.GetChild(0));
                        tempEmptyBlock.name = "block-" + (rowImageCount + j);
                        tempEmptyBlock.transform.localScale = Vector3.one;
                    }
                }
            }
            else
            {
                int _tempIndex2 = 0;
                // Odd rows hold one cell fewer. With ColumnCount 5 they keep 4 cells, and any cell
                // after the fourth is destroyed.
                if (rowImageCount > this.ColumnCount - 1)
                {
                    foreach (Transform block2 in rowGo.transform.GetChild(0))
                    {
                        _tempIndex2++;
                        if (_tempIndex2 > this.ColumnCount - 1)
                        {
                            UnityEngine.Object.Destroy(block2.gameObject);
                        }
                    }
                }
                else if (rowImageCount < this.ColumnCount)
                {
                    // Pads odd rows up to ColumnCount - 1. With 2 existing cells and ColumnCount
                    // 5, block-2 and block-3 are added.
                    int createitemCount3 = this.ColumnCount - 1 - rowImageCount;
                    for (int k = 0; k < createitemCount3; k++)
                    {
                        GameObject tempEmptyBlock2 = UnityEngine.Object.Instantiate<GameObject>(this.EmptyBlock);
                        tempEmptyBlock2.transform.SetParent(rowGo.transform.GetChild(0));
                        tempEmptyBlock2.name = "block-" + (rowImageCount + k);
                        tempEmptyBlock2.transform.localScale = Vector3.one;
                    }
                }
            }
            rowGo.name = strRowId;
            // Parenting a new row is needed before its anchored position means anything.
            // Re-parenting a reused row leaves it under the same parent.
            rowGo.transform.SetParent(this.BlockContent.transform);
            rowGo.transform.localScale = Vector3.one;
            // Rows stack downward from y = 0, so row i sits at -i * RowHeight. With RowHeight 56,
            // row 2 is at -112.
            rowGo.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, height, 0f);
            height -= this.RowHeight;
            // Moving each row last keeps sibling order equal to the row index. SaveLevel and
            // EditLevel iterate children in that order.
            rowGo.transform.SetAsLastSibling();
            rowGo.SetActive(true);
        }
        // The content height fits every row plus 8 units. For example, 5 rows of 56 give 288.
        this.BlockContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, (float)this.RowCount * this.RowHeight + 8f);
        int _rowChildCount = this.BlockContent.transform.childCount;
        // Destroys rows left over from a larger board, scanning names from RowCount up to the
        // current child count. For example, shrinking from 8 rows to 5 checks Row-005 through
        // Row-008 and destroys the ones that are found.
        for (int l = this.RowCount; l <= _rowChildCount; l++)
        {
            string strRowId2 = "Row-" + l.ToString("000");
            if (this.BlockContent.transform.Find(strRowId2) != null)
            {
                UnityEngine.Object.Destroy(this.BlockContent.transform.Find(strRowId2).gameObject);
            }
        }
    }
    /// <summary>
    /// Serialises the board into a Seed element, merges it into the loaded library in place of any
    /// seed with the same ID, then saves the library locally or uploads it.
    /// </summary>
    private void SaveLevel()
    {
        // The library is loaded before anything else, so a read failure stops the save before any
        // state changes.
        XDocument seedLibrary = this.LoadSeedLibrary();
        int.TryParse(this.txtSeedID.text, out this.SeedID);
        int.TryParse(this.txtColors.text, out this.Colors);
        // The dropdown index goes through a string into SeedType, and EditLevel restores it from
        // the TYPE attribute.
        int.TryParse(ddSeedType.value.ToString(), out this.SeedType);
        if (this.Colors == 0)
            this.Colors = 5;
        // The template resource supplies a root holding a Seed element with a Blocks child, and
        // that Seed element is filled and moved into the library.
        XDocument seedDocument = XDocument.Parse(Resources.Load("Seed-Template").ToString());
        XElement element = seedDocument.Root.Element("Seed");
        if (element != null)
        {
            // LINQ to XML throws if an attribute with the same name is added twice, so the
            // template's Seed must not already carry ID or TYPE.
            element.Add(new XAttribute("ID", this.SeedID));
            element.Add(new XAttribute("TYPE", this.SeedType));
        }
        XElement blocks = element.Element("Blocks");
        // Child order equals row order because GenerateBoard moves each row last, so the saved Row
        // elements come out in board order.
        foreach (Transform item in this.BlockContent.transform)
        {
            if (item.name.StartsWith("Row-") && item.Find("Row-Content") != null)
            {
                string strRowId = string.Empty;
                foreach (Transform cell in item.Find("Row-Content"))
                {
                    if (cell.GetComponent<Block>() != null)
                    {
                        // Builds a string such as "3,0,12," from each cell's typeID. Children
                        // without a Block component are skipped.
                        strRowId = strRowId + cell.GetComponent<Block>().typeID + ",";
                    }
                }
                // Drops the trailing comma, so "3,0,12," becomes "3,0,12". Every Row-Content needs
                // at least one Block, because Remove on an empty string throws.
                strRowId = strRowId.Remove(strRowId.Length - 1, 1);
                blocks.Add(new XElement("Row", strRowId));
            }
        }
        // Matches seeds by comparing ID text, so every Seed already in the library must have an ID
        // attribute for Value to be read.
        XElement seedAlreadyExists = (from x in seedLibrary.Descendants("Seed")
                                      where x.Attribute("ID").Value == SeedID.ToString()
                                      select x).FirstOrDefault<XElement>();
        if (seedAlreadyExists != null)
        {
            SetLog("Seed Already Exists, Overrighting current seed..");
            // The old seed is removed and the new one is appended, so an overwritten seed moves to
            // the end of the library.
            seedAlreadyExists.Remove();
        }
        // The element still belongs to the template document, so LINQ to XML adds a copy of it to
        // the library.
        seedLibrary.Root.Add(element);
        // A local save overwrites the file synchronously. A remote save starts a coroutine that
        // only logs when the request fails.
        if (SeedExplorer.isSeedLibraryLocal)
        {
            seedLibrary.Save(SeedExplorer.seedLibraryPathLocal);
        }
        else
        {
            StartCoroutine(UploadFileCo2(seedLibrary));
        }
    }

    /// <summary>
    /// Posts the whole serialised library as the form field var1, then waits for the request and
    /// logs any error text.
    /// </summary>
    IEnumerator UploadFileCo2(XDocument text)
    {
        string temp = GetDocumentAsString(text);

        WWWForm form = new WWWForm();
        form.AddField("var1", temp, System.Text.Encoding.UTF8);  // That's how u can add post data to ur request

        #region For New PHP

        string serverUrlTemp = @"http://levels.example/Test-Levels/BubbleShooter/Uploader/upload1.php";

        WWW localFile = new WWW(serverUrlTemp, form);

        #endregion

        // Yielding a WWW suspends the coroutine until the request finishes, so error is only read
        // after that.
        yield return localFile;
        if (!string.IsNullOrEmpty(localFile.error))
        {
            SetLog("Seed save failed: " + localFile.error);
        }
    }

    /// <summary>
    /// Writes the document as UTF-8 XML into memory and reads it back as text. The flush pushes the
    /// writer's buffered output into the stream, and the seek rewinds from the end so the reader
    /// sees everything.
    /// </summary>
    private static string GetDocumentAsString(XDocument document)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (XmlWriter xmlWriter = new XmlTextWriter(stream, Encoding.UTF8))
            {
                document.Save(xmlWriter);
                xmlWriter.Flush();

                StreamReader objReader = new StreamReader(stream);

                stream.Seek(0, SeekOrigin.Begin);

                return objReader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// Clears the board and finds the seed whose ID equals the text field. It sizes the board from
    /// the seed's rows and regenerates it, then writes each row's IDs into the cells in order.
    /// </summary>
    private void EditLevel()
    {
        // Clearing first makes GenerateBoard create fresh rows, instead of reusing cells that
        // still carry old prefabs or hidden images.
        this.resetSeedBoard();
        int.TryParse(this.txtSeedID.text, out this.SeedID);
        XDocument xDocument;
        if (SeedExplorer.isSeedLibraryLocal)
        {
            xDocument = XDocument.Load(SeedExplorer.seedLibraryPathLocal.ToString());
        }
        else
        {
            // The remote library is read from the text of a new WWW request without yielding.
            xDocument = XDocument.Parse(new WWW(SeedExplorer.seedLibraryPath.ToString()).text);
        }
        // Falls back to the Seed-Template resource when no document was produced.
        if (xDocument == null)
        {
            xDocument = XDocument.Parse(Resources.Load("Seed-Template").ToString());
        }
        // IDs are compared as text, so SeedID 12 matches ID="12" but not ID="012". When nothing
        // matches, the board stays cleared and a message is logged.
        if (xDocument.Root.Elements("Seed").ToList<XElement>().Find((XElement o) => o.Attribute("ID").Value == string.Empty + this.SeedID) == null)
        {
            SetLog("Seed " + this.SeedID + " not found");
            return;
        }
        List<List<int>> list = new List<List<int>>();
        // Collects the matching seed's Row elements in document order. Each one becomes a board
        // row.
        List<XElement> seedRows = ((from o in (from o in xDocument.Root.Elements("Seed")
                                               .ToList<XElement>()
                                               .Find((XElement o) => o.Attribute("ID").Value == string.Empty + this.SeedID)
                                               .Element("Blocks").Elements("Row")
                                               .ToList<XElement>()
                                               select o).ToList<XElement>()
                                    select o).ToList<XElement>());

        // TYPE is read as a string here and parsed to an int only when it is assigned to the
        // dropdown.
        string seedType = (from o in xDocument.Root.Elements("Seed").ToList<XElement>()
                           where o.Attribute("ID").Value == string.Empty + SeedID
                           select o).ToList<XElement>().Find((XElement o) => o.Attribute("ID").Value == string.Empty + this.SeedID)
                                 .Attribute("TYPE").Value;

        foreach (XElement xrow in seedRows)
        {
            // Each comma field goes through tryParseInt, so an empty or non-numeric field becomes
            // 0. For example, "5,,7" gives [5, 0, 7].
            list.Add((from block in xrow.Value.Split(new char[1] { ',' })
                      select this.tryParseInt(block)).ToList<int>());
        }
        // The row count comes from the number of Row elements and the column count from the first
        // row, which is even and so full width. Rows "1,2,3,4,5" and "1,2,3,4" give 2 rows,
        // ColumnCount 5, and an odd row of 4 cells.
        if (list.Count > 0)
        {
            this.txtRowCount.text = list.Count.ToString();
            this.txtMaxColumnCount.text = list[0].Count.ToString();
            ddSeedType.value = int.Parse(seedType);
            this.GenerateBoard();
        }
        // Counts Row- children in sibling order, so row is both the index into list and the number
        // in the row's name.
        int row = 0;
        foreach (Transform item in this.BlockContent.transform)
        {
            if (item.name.StartsWith("Row-") && item.Find("Row-Content") != null)
            {
                // GenerateBoard made exactly list.Count rows, so each Row- child has a matching
                // entry.
                List<int> blockRow = list[row];
                int column = 0;
                foreach (Transform cell in item.Find("Row-Content"))
                {
                    if (cell.GetComponent<Block>() != null)
                    {
                        int blockID = -1;
                        // Cells beyond the data for this row keep their template state.
                        if (column >= blockRow.Count)
                        {
                            break;
                        }
                        blockID = blockRow[column];
                        Transform secondElement = null;
                        Transform thirdElement = null;
                        Transform fourthElement = null;
                        Transform fifthElement = null;
                        Transform sixthElement = null;
                        Transform seventhElement = null;
                        Transform eightEelement = null;
                        Transform ninthElement = null;
                        Transform fourthUpElement = null;
                        Transform fourthDownElement = null;
                        GameObject bossLeft = null;
                        GameObject frobble = null;
                        // Some IDs put a prefab on the cell and hide the Image of neighbouring
                        // cells, so the prefab covers several slots. Neighbours depend on parity:
                        // from even row 2, column 3, the cells below are row 3's block-2 and
                        // block-3. From odd row 3, column 3, they are row 4's block-3 and block-4.
                        switch (blockID)
                        {
                            case 34:
                                // Passing false keeps the prefab's local transform, so it sits
                                // relative to the cell.
                                frobble = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Frobble"));
                                frobble.transform.SetParent(cell,false);
                                cell.GetComponent<Image>().enabled = false;

                                //adjacent block handling
                                if (row % 2 == 0)
                                {
                                    // Every neighbour row and cell used by these IDs must exist. A
                                    // missing one makes Find return null, and the chained call
                                    // throws.
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column - 1));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + column);
                                }
                                else
                                {
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + column);

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column + 1));
                                }

                                secondElement.GetComponent<Image>().enabled = false;
                                thirdElement.GetComponent<Image>().enabled = false;

                                // Cells in later rows reach the default branch, which sets their
                                // sprite but never re-enables their Image, so the hiding done here
                                // survives.
                                cell.GetComponent<Block>().typeID = blockID;
                                break;
                            case 37:
                                // ID 37 hides six neighbours: two in the row above, two in the row
                                // below, and the left and right cells in its own row.
                                frobble = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Frobble3"));
                                frobble.transform.SetParent(cell, false);
                                cell.GetComponent<Image>().enabled = false;

                                //adjacent block handling
                                if (row % 2 == 0)
                                {
                                    fourthElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column - 1));

                                    fifthElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column - 1));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));
                                }
                                else
                                {
                                    fourthElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    fifthElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column + 1));

                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column + 1));
                                }

                                //non scalable
                                seventhElement = this.BlockContent.transform.Find("Row-" + (row).ToString("D3"))
                                    .Find("Row-Content/block-" + (column - 1));

                                // The left and right cells come from the same row at column - 1
                                // and column + 1, whatever the row's parity.
                                eightEelement = this.BlockContent.transform.Find("Row-" + (row).ToString("D3"))
                                    .Find("Row-Content/block-" + (column + 1));

                                fourthElement.GetComponent<Image>().enabled = false;
                                fifthElement.GetComponent<Image>().enabled = false;
                                secondElement.GetComponent<Image>().enabled = false;
                                thirdElement.GetComponent<Image>().enabled = false;
                                seventhElement.GetComponent<Image>().enabled = false;
                                eightEelement.GetComponent<Image>().enabled = false;

                                cell.GetComponent<Block>().typeID = blockID;
                                break;
                            case 38:
                                frobble = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Frobble4"));
                                frobble.transform.SetParent(cell, false);
                                cell.GetComponent<Image>().enabled = false;

                                //adjacent block handling
                                if (row % 2 == 0)
                                {
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column - 1));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + column);
                                }
                                else
                                {
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + column);

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column + 1));
                                }

                                // ID 38 also hides three cells two rows down, at column - 1,
                                // column and column + 1. Because rows two apart share parity,
                                // these offsets are the same for even and odd rows.
                                fourthUpElement = this.BlockContent.transform.Find("Row-" + (row + 2).ToString("D3"))
                                    .Find("Row-Content/block-" + (column - 1));

                                fourthDownElement = this.BlockContent.transform.Find("Row-" + (row + 2).ToString("D3"))
                                    .Find("Row-Content/block-" + (column));

                                fifthElement = this.BlockContent.transform.Find("Row-" + (row + 2).ToString("D3"))
                                    .Find("Row-Content/block-" + (column + 1));

                                secondElement.GetComponent<Image>().enabled = false;
                                thirdElement.GetComponent<Image>().enabled = false;
                                fourthUpElement.GetComponent<Image>().enabled = false;
                                fourthDownElement.GetComponent<Image>().enabled = false;
                                fifthElement.GetComponent<Image>().enabled = false;

                                cell.GetComponent<Block>().typeID = blockID;
                                break;
                            case 39:
                                frobble = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Frobble5"));
                                frobble.transform.SetParent(cell, false);
                                cell.GetComponent<Image>().enabled = false;

                                //adjacent block handling
                                if (row % 2 == 0)
                                {
                                    // ID 39 hides only the two cells in the row above, picked by
                                    // the same parity rule.
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column - 1));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));
                                }
                                else
                                {
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column + 1));
                                }

                                secondElement.GetComponent<Image>().enabled = false;
                                thirdElement.GetComponent<Image>().enabled = false;

                                cell.GetComponent<Block>().typeID = blockID;
                                break;
                            case 51:
                                // ID 51 hides two cells below and the same column two rows down.
                                bossLeft = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("boss"));
                                bossLeft.transform.SetParent(cell, false);
                                cell.GetComponent<Image>().enabled = false;

                                //adjacent block handling
                                if ((row) % 2 == 0)
                                {
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column - 1));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    fourthElement = this.BlockContent.transform.Find("Row-" + (row + 2).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));
                                }
                                else
                                {
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column + 1));
                                    
                                    fourthElement = this.BlockContent.transform.Find("Row-" + (row + 2).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));
                                }

                                secondElement.GetComponent<Image>().enabled = false;
                                thirdElement.GetComponent<Image>().enabled = false;
                                fourthElement.GetComponent<Image>().enabled = false;

                                cell.GetComponent<Block>().typeID = blockID;
                                break;
                            case 52:
                                // ID 52 loads the same "boss" prefab but hides eight cells: two
                                // below, the same column two rows down, two above, the same column
                                // two rows up, and the left and right cells.
                                bossLeft = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("boss"));
                                bossLeft.transform.SetParent(cell, false);
                                cell.GetComponent<Image>().enabled = false;

                                //adjacent block handling
                                if ((row) % 2 == 0)
                                {
                                    
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column - 1));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    fourthElement = this.BlockContent.transform.Find("Row-" + (row + 2).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    fifthElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column - 1));

                                    sixthElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    seventhElement = this.BlockContent.transform.Find("Row-" + (row - 2).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));
                                }
                                else
                                {
                                    secondElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    thirdElement = this.BlockContent.transform.Find("Row-" + (row + 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column + 1));
                                    
                                    fourthElement = this.BlockContent.transform.Find("Row-" + (row + 2).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    fifthElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));

                                    sixthElement = this.BlockContent.transform.Find("Row-" + (row - 1).ToString("D3"))
                                        .Find("Row-Content/block-" + (column + 1));

                                    seventhElement = this.BlockContent.transform.Find("Row-" + (row - 2).ToString("D3"))
                                        .Find("Row-Content/block-" + (column));
                                }

                                //non scalable
                                eightEelement = this.BlockContent.transform.Find("Row-" + (row).ToString("D3"))
                                    .Find("Row-Content/block-" + (column - 1));

                                ninthElement = this.BlockContent.transform.Find("Row-" + (row).ToString("D3"))
                                    .Find("Row-Content/block-" + (column + 1));

                                secondElement.GetComponent<Image>().enabled = false;
                                thirdElement.GetComponent<Image>().enabled = false;
                                fourthElement.GetComponent<Image>().enabled = false;
                                fifthElement.GetComponent<Image>().enabled = false;
                                sixthElement.GetComponent<Image>().enabled = false;
                                seventhElement.GetComponent<Image>().enabled = false;
                                eightEelement.GetComponent<Image>().enabled = false;
                                ninthElement.GetComponent<Image>().enabled = false;

                                cell.GetComponent<Block>().typeID = blockID;
                                break;
                            default:
                                cell.GetComponent<Block>().typeID = blockID;
                                // Plain IDs only set typeID and take their sprite from
                                // LevelCreator.instance.
                                cell.GetComponent<Image>().sprite = LevelCreator.instance.getBlockSpriteFromID(blockRow[column]);
                                break;
                        }
                    }
                    // column advances for every child, including ones without a Block, so it
                    // tracks the child's position and lines up with the block-N names.
                    column++;
                }
            }
            // row advances for every Row- child, even one without Row-Content, so the count stays
            // in step with the row names.
            if (item.name.StartsWith("Row-"))
            {
                row++;
            }
        }
    }
    /// <summary>
    /// Destroy only takes effect at the end of the frame. DetachChildren removes the rows at once,
    /// so the same frame's GenerateBoard neither finds old rows by name nor counts them.
    /// </summary>
    private void resetSeedBoard()
    {
        foreach (Transform item in this.BlockContent.transform)
        {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        this.BlockContent.transform.DetachChildren();
    }
    /// <summary>
    /// int.TryParse writes 0 into result when parsing fails, so unparsable text returns 0 whatever
    /// defaultValue is.
    /// </summary>
    private int tryParseInt(string parsingData, int defaultValue = 0)
    {
        int result = defaultValue;
        int.TryParse(parsingData, out result);
        return result;
    }
    /// <summary>
    /// Only parses the two size fields into RowCount and ColumnCount. Unparsable text sets them to
    /// 0.
    /// </summary>
    private void ValidateLevelInputData()
    {
        int.TryParse(this.txtRowCount.text, out this.RowCount);
        int.TryParse(this.txtMaxColumnCount.text, out this.ColumnCount);
    }
    /// <summary>
    /// Reads the seed library from the local path or from the remote text, depending on
    /// SeedExplorer.isSeedLibraryLocal.
    /// </summary>
    private XDocument LoadSeedLibrary()
    {
        XDocument result;
        if (SeedExplorer.isSeedLibraryLocal)
        {
            result = XDocument.Load(SeedExplorer.seedLibraryPathLocal);
        }
        else
        {
            result = XDocument.Parse(new WWW(SeedExplorer.seedLibraryPath).text);
        }
        return result;
    }
    /// <summary>
    /// Appends each message on a new line with a leading space and never clears earlier entries.
    /// </summary>
    public void SetLog(string log)
    {
        Text text = this.txtLog;
        text.text = text.text + "\n " + log;
    }
}
