/*
 * Builds a preview of the seeds in an XML seed library and lets the selected seed be deleted. The
 * library is read either from a file under the persistent data path or from a remote URL, chosen
 * by isSeedLibraryLocal, and each loader below fetches and parses it again on its own.
 * DisplaySeedLibrary visits the Seed elements in numeric ID order. For each one, LoadSeed turns
 * its comma-separated Row texts into a grid of numbers, GenerateBoard lays out a UI board of
 * alternating wide and narrow rows, and the numbers then set each cell's typeID and sprite or
 * place a larger prefab over several cells. Deleting removes one Seed element, saves the file or
 * posts the document to a server, then destroys the children of Objects-Root/Objects-Content and
 * rebuilds the display.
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
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class SeedExplorer : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, assigned by the first instance to run Awake.
    /// </summary>
    public static SeedExplorer instance;
    /// <summary>
    /// UI text that SetLog appends messages to.
    /// </summary>
    public Text txtLog;
    /// <summary>
    /// Prefab instantiated for even-numbered rows (0, 2, 4…); GenerateBoard trims or pads these to
    /// ColumnCount cells.
    /// </summary>
    public GameObject Row1Template;
    /// <summary>
    /// Prefab instantiated for odd-numbered rows; GenerateBoard trims or pads these to ColumnCount
    /// - 1 cells.
    /// </summary>
    public GameObject Row2Template;
    /// <summary>
    /// Prefab cloned once per displayed seed; it must have a child named txtSeedID, and
    /// GenerateBoard adds its rows under it.
    /// </summary>
    public GameObject BlockContent_Template;
    /// <summary>
    /// Cell prefab that GenerateBoard adds to a row that has fewer cells than it needs.
    /// </summary>
    public GameObject EmptyBlock;
    /// <summary>
    /// Parent under which each seed's board is placed.
    /// </summary>
    public GameObject BlockRoot;

    /// <summary>
    /// Filled in Awake as the persistent data path plus "/SeedLibrary.xml"; used by every loader
    /// whenever isSeedLibraryLocal is true.
    /// </summary>
    public static string seedLibraryPathLocal = string.Empty;

    /// <summary>
    /// Remote library address, read by every loader whenever isSeedLibraryLocal is false.
    /// </summary>
    public static string seedLibraryPath = @"http://192.168.0.242/Test-Levels/BubbleShooter/Tester/SeedLibrary.xml";

    /// <summary>
    /// Static switch read by every load and by delete: true means the local file is read and
    /// written, false means the remote URL is read and changes are uploaded.
    /// </summary>
    public static bool isSeedLibraryLocal = false;

    /// <summary>
    /// ID of the Seed element that OnDeleteSeedButtonPressed removes; it is compared as text with
    /// each Seed's ID attribute.
    /// </summary>
    public int currentSelectedSeedId;

    /// <summary>
    /// Keeps one live instance: the first one registers itself, and any later copy destroys its own
    /// GameObject. Both branches set the same local path, so the static value is identical
    /// whichever instance runs last.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            seedLibraryPathLocal = Application.persistentDataPath + "/SeedLibrary.xml";
        }
        else
        {
            seedLibraryPathLocal = Application.persistentDataPath + "/SeedLibrary.xml";
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Entry point for drawing the library. With isFilter false every seed is shown. With isFilter
    /// true a seed is shown only if its row count, its column count or its ID equals filterCount. A
    /// nonzero filterSeedType also requires the Seed's TYPE attribute to match.
    /// </summary>
    public void DisplaySeedLibrary(bool isFilter = false, int filterCount = 0, int filterSeedType = 0)
    {
        // Only checks that a document can be loaded and logs "Missing seed library" if not;
        // LoadSeedHandler then loads the document again.
        CreateSeedLibrary();
        LoadSeedHandler(isFilter, filterCount, filterSeedType);
    }

    /// <summary>
    /// Loads the library through LoadSeedLibrary. When that returns null it writes a message to the
    /// log; a loaded document is not kept.
    /// </summary>
    private void CreateSeedLibrary()
    {
        XDocument document = LoadSeedLibrary();
        if (document != null)
        {
        }
        else
        {
            SetLog("Missing seed library");
        }
    }

    /// <summary>
    /// Returns the parsed library, or null when the local file does not exist or the remote path is
    /// empty. The local branch checks File.Exists before reading, so an absent file gives null
    /// rather than a read error.
    /// </summary>
    private XDocument LoadSeedLibrary()
    {
        if (isSeedLibraryLocal)
        {
            if (File.Exists(seedLibraryPathLocal))
            {
                XDocument document = XDocument.Parse(File.ReadAllText(seedLibraryPathLocal).ToString());
                return document;
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(seedLibraryPath))
            {
                XDocument document = XDocument.Parse(new WWW(seedLibraryPath).text);
                return document;
            }
        }
        return null;
    }

    /// <summary>
    /// Appends a new line, a space and the message to the log. For example, "A" followed by
    /// SetLog("B") gives "A\n B".
    /// </summary>
    public void SetLog(string log)
    {
        txtLog.text = txtLog.text + "\n " + log;
    }

    /// <summary>
    /// Reads every Seed's ID attribute and sorts the IDs as integers, so "10" comes after "9"
    /// rather than before "2" as a text sort would put it. It then calls LoadSeed once per ID in
    /// that order, and each call loads the library again.
    /// </summary>
    void LoadSeedHandler(bool isFilter = false, int filterCount = 0, int filterSeedType = 0)
    {
        XDocument document = null;
        if (isSeedLibraryLocal)
        {
            document = XDocument.Load(seedLibraryPathLocal.ToString());
        }
        else
        {
            document = XDocument.Parse(new WWW(seedLibraryPath.ToString()).text);
        }

        // int.Parse throws on an ID that is not a whole number, so every Seed in the library needs
        // a numeric ID attribute.
        var seedElements = document.Root.Elements("Seed")
                              .Attributes("ID")
                              .OrderBy(o => int.Parse(o.Value))
                              .ToList();

        foreach (XAttribute element in seedElements)
        {

            LoadSeed(int.Parse(element.Value), isFilter, filterCount, filterSeedType);
        }

    }

    /// <summary>
    /// Draws one seed. It reloads the library, finds the Seed whose ID matches (and whose TYPE
    /// matches when filterSeedType is nonzero), and parses each Row text into a list of ints. If
    /// the seed passes the filter, it clones BlockContent_Template, has GenerateBoard build the
    /// grid, and walks the rows and cells to apply each number. A seed with no match under the type
    /// filter leaves rowNodes null and draws nothing.
    /// </summary>
    void LoadSeed(int SeedID, bool isFilter = false, int filterCount = 0, int filterSeedType = 0)
    {
        int RowCount = 0;
        int ColumnCount = 0;

        XDocument document = null;
        if (isSeedLibraryLocal)
        {
            document = XDocument.Load(seedLibraryPathLocal.ToString());
        }
        else
        {
            document = XDocument.Parse(new WWW(seedLibraryPath.ToString()).text);
        }

        // Only when document is null does this fall back to the resource named Seed-Template.
        if (document == null)
        {
            document = XDocument.Parse(Resources.Load("Seed-Template").ToString());
        }

        List<List<int>> blockNumbers = new List<List<int>>();
        List<XElement> rowNodes = null;

        // A filterSeedType of 0 selects by ID alone and expects the ID to exist, because Element
        // is called straight on the Find result.
        if (filterSeedType == 0)
        {
            rowNodes = document.Root.Elements("Seed").ToList()
                .Find(o => o.Attribute("ID").Value == string.Empty + SeedID)
                .Element("Blocks")
                .Elements("Row")
                .ToList();
        }
        else
        {
            // IDs and TYPE are compared as text, so an attribute written as "07" does not match 7.
            XElement matchedXmlElement = document.Root.Elements("Seed").ToList()
                .Find(o => (o.Attribute("ID").Value == string.Empty + SeedID && o.Attribute("TYPE").Value == string.Empty + filterSeedType));
            if (matchedXmlElement != null)
            {
                rowNodes = matchedXmlElement
                .Element("Blocks")
                .Elements("Row")
                .ToList();
            }
        }

        if (rowNodes != null)
        {
            foreach (XElement rowNode in rowNodes)
            {
                // Each Row holds comma-separated numbers. tryParseInt turns a blank or non-numeric
                // entry into 0, so "3,,5" becomes [3, 0, 5].
                blockNumbers.Add(rowNode.Value.Split(',').Select(block => tryParseInt(block)).ToList());
            }
            // The first row's length sets the column count. Every row must have Row-### children
            // in the board, so RowCount equals the number of Row elements.
            if (blockNumbers.Count > 0)
            {
                RowCount = tryParseInt(blockNumbers.Count.ToString());
                ColumnCount = tryParseInt(blockNumbers[0].Count.ToString());
            }


            GameObject blockContent = null;
            // Filter example: with filterCount 8, a seed with 8 rows, 8 columns or ID 8 is shown.
            // When isFilter is false every seed passes. The same test guards each of the three
            // steps below, so they run together or not at all.
            if (!isFilter || (isFilter && (RowCount == filterCount || ColumnCount == filterCount || SeedID == filterCount)))
            {
                blockContent = (GameObject)Instantiate(BlockContent_Template);
                blockContent.transform.SetParent(BlockRoot.transform);
                blockContent.transform.localScale = Vector3.one;
                blockContent.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
                // Writes the seed ID into the child text named txtSeedID.
                blockContent.transform.Find("txtSeedID").GetComponent<Text>().text = SeedID.ToString();
            }


            if (blockNumbers.Count > 0)
            {
                // An empty Blocks element gives a board with no rows.
                if (!isFilter || (isFilter && (RowCount == filterCount || ColumnCount == filterCount || SeedID == filterCount)))
                {
                    GenerateBoard(blockContent, RowCount, ColumnCount);
                }
            }

            // Counts Row- children in sibling order. GenerateBoard adds rows with SetAsLastSibling
            // in index order, so this counter lines up with blockNumbers and with the Row-###
            // names used below.
            int blockNumberRowCounter = 0;
            if (!isFilter || (isFilter && (RowCount == filterCount || ColumnCount == filterCount || SeedID == filterCount)))
            {
                // Only children whose names start with "Row-" count. Other children of the
                // template, such as txtSeedID, are skipped.
                foreach (Transform row in blockContent.transform)
                {
                    if (row.name.StartsWith("Row-"))
                    {
                        if (row.Find("Row-Content") != null)
                        {
                            // Row data for the row currently being walked, matched by position
                            // rather than by name.
                            List<int> blockNumberPerRow = blockNumbers[blockNumberRowCounter];
                            int blockCounter = 0;

                            // blockCounter advances for every child of Row-Content, including
                            // children without a Block component, so the data index follows child
                            // position.
                            foreach (Transform block in row.Find("Row-Content"))
                            {
                                if (block.GetComponent<Block>() != null)
                                {
                                    // Turns off raycast hits so that preview cells do not take
                                    // pointer input.
                                    block.GetComponent<Image>().raycastTarget = false;
                                    int b = -1;
                                    // Stops filling this row once its data runs out. Cells past
                                    // the data length keep their prefab look.
                                    if (blockCounter >= blockNumberPerRow.Count) break;
                                    b = blockNumberPerRow[blockCounter];

                                    Transform tempBlock1 = null;
                                    Transform tempBlock2 = null;
                                    Transform tempBlock3 = null;
                                    Transform tempBlock4 = null;
                                    Transform tempBlock5 = null;
                                    Transform tempBlock6 = null;
                                    Transform tempBlock7 = null;
                                    Transform tempBlock8 = null;


                                    GameObject frobble = null;

                                    // Value 0 dims the cell to white at 10% alpha. It then still
                                    // reaches the default case below, which sets its typeID and
                                    // sprite, and the dimmed colour remains.
                                    if (b == 0)
                                    {
                                        Color tempColor = new Color(1, 1, 1, 0.1f);
                                        block.GetComponent<Image>().color = tempColor;
                                    }

                                    switch (b)
                                    {
                                        // Places the Frobble prefab inside this cell, hides the
                                        // cell's own image, and hides two cells in the next row
                                        // that the larger prefab covers.
                                        case 34:

                                            frobble = (GameObject)Instantiate(Resources.Load("Frobble"));
                                            frobble.transform.SetParent(block, false);
                                            block.GetComponent<Image>().enabled = false;

                                            // Odd rows have one cell fewer and are shifted half a
                                            // cell, so the neighbour index depends on row parity.
                                            // Cell c in an even row touches c-1 and c of the next
                                            // row, and in an odd row it touches c and c+1. For
                                            // example, row 2, cell 4 hides cells 3 and 4 of
                                            // Row-003.
                                            if (blockNumberRowCounter % 2 == 0)
                                            {

                                                // Row names use three-digit padding ("D3"), matching
                                                // the "000" format GenerateBoard uses, so row 3 is
                                                // "Row-003".
                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));

                                            }
                                            else
                                            {
                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));

                                            }

                                            tempBlock1.GetComponent<Image>().enabled = false;
                                            tempBlock2.GetComponent<Image>().enabled = false;

                                            // Only the anchor cell receives the type number; the
                                            // hidden neighbours keep their own values.
                                            block.GetComponent<Block>().typeID = b;

                                            break;
                                        // Places Frobble3 and hides six neighbours: two in the row
                                        // above, two in the row below (using the same parity
                                        // offsets), and the left and right cells of this row.
                                        case 37:
                                            frobble = (GameObject)Instantiate(Resources.Load("Frobble3"));
                                            frobble.transform.SetParent(block, false);
                                            block.GetComponent<Image>().enabled = false;

                                            if (blockNumberRowCounter % 2 == 0)
                                            {
                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));

                                                tempBlock4 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                                tempBlock5 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                            }
                                            else
                                            {
                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));

                                                tempBlock4 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock5 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));
                                            }

                                            tempBlock3 = blockContent.transform.Find("Row-" + (blockNumberRowCounter).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                            tempBlock6 = blockContent.transform.Find("Row-" + (blockNumberRowCounter).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));

                                            tempBlock1.GetComponent<Image>().enabled = false;
                                            tempBlock2.GetComponent<Image>().enabled = false;
                                            tempBlock4.GetComponent<Image>().enabled = false;
                                            tempBlock5.GetComponent<Image>().enabled = false;
                                            tempBlock3.GetComponent<Image>().enabled = false;
                                            tempBlock6.GetComponent<Image>().enabled = false;

                                            block.GetComponent<Block>().typeID = b;
                                            break;
                                        // Places Frobble4 and hides two cells in the next row plus
                                        // three cells (c-1, c, c+1) two rows down, covering a
                                        // downward-spreading area.
                                        case 38:
                                            frobble = (GameObject)Instantiate(Resources.Load("Frobble4"));
                                            frobble.transform.SetParent(block, false);
                                            block.GetComponent<Image>().enabled = false;

                                            if (blockNumberRowCounter % 2 == 0)
                                            {

                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));

                                            }
                                            else
                                            {
                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));
                                            }

                                            // The row two below always uses c-1, c and c+1
                                            // whatever the parity. Rows two apart share the same
                                            // parity, so these are the cells directly below and to
                                            // each side.
                                            tempBlock3 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                            tempBlock4 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                            tempBlock5 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));

                                            tempBlock1.GetComponent<Image>().enabled = false;
                                            tempBlock2.GetComponent<Image>().enabled = false;
                                            tempBlock3.GetComponent<Image>().enabled = false;
                                            tempBlock4.GetComponent<Image>().enabled = false;
                                            tempBlock5.GetComponent<Image>().enabled = false;

                                            block.GetComponent<Block>().typeID = b;
                                            break;
                                        // Places Frobble5 and hides the two cells of the row above
                                        // that touch this cell, using the parity offsets.
                                        case 39:
                                            frobble = (GameObject)Instantiate(Resources.Load("Frobble5"));
                                            frobble.transform.SetParent(block, false);
                                            block.GetComponent<Image>().enabled = false;

                                            if (blockNumberRowCounter % 2 == 0)
                                            {

                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));

                                            }
                                            else
                                            {
                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));
                                            }

                                            tempBlock1.GetComponent<Image>().enabled = false;
                                            tempBlock2.GetComponent<Image>().enabled = false;

                                            block.GetComponent<Block>().typeID = b;
                                            break;
                                        // Places the boss prefab and hides two cells in the next
                                        // row plus cell c two rows down.
                                        case 51:
                                            GameObject boss = (GameObject)Instantiate(Resources.Load("boss"));
                                            boss.transform.SetParent(block, false);
                                            block.GetComponent<Image>().enabled = false;

                                            if (blockNumberRowCounter % 2 == 0)
                                            {

                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock3 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter));

                                            }
                                            else
                                            {
                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));
                                                tempBlock3 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                            }

                                            tempBlock1.GetComponent<Image>().enabled = false;
                                            tempBlock2.GetComponent<Image>().enabled = false;
                                            tempBlock3.GetComponent<Image>().enabled = false;

                                            block.GetComponent<Block>().typeID = b;
                                            break;
                                        // Places boss2 and hides eight cells around this one: two
                                        // in each adjacent row, cell c two rows above and two rows
                                        // below, and the left and right cells in the same row.
                                        case 52:
                                            GameObject boss2 = (GameObject)Instantiate(Resources.Load("boss2"));
                                            boss2.transform.SetParent(block, false);
                                            block.GetComponent<Image>().enabled = false;

                                            if (blockNumberRowCounter % 2 == 0)
                                            {

                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock3 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter));

                                                tempBlock4 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                                tempBlock5 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock6 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter));

                                            }
                                            else
                                            {
                                                tempBlock1 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock2 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));
                                                tempBlock3 = blockContent.transform.Find("Row-" + (blockNumberRowCounter + 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter));

                                                tempBlock4 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                                tempBlock5 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 1).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));
                                                tempBlock6 = blockContent.transform.Find("Row-" + (blockNumberRowCounter - 2).ToString("D3")).Find("Row-Content/block-" + (blockCounter));
                                            }

                                            tempBlock7 = blockContent.transform.Find("Row-" + (blockNumberRowCounter).ToString("D3")).Find("Row-Content/block-" + (blockCounter - 1));
                                            tempBlock8 = blockContent.transform.Find("Row-" + (blockNumberRowCounter).ToString("D3")).Find("Row-Content/block-" + (blockCounter + 1));

                                            tempBlock1.GetComponent<Image>().enabled = false;
                                            tempBlock2.GetComponent<Image>().enabled = false;
                                            tempBlock3.GetComponent<Image>().enabled = false;
                                            tempBlock4.GetComponent<Image>().enabled = false;
                                            tempBlock5.GetComponent<Image>().enabled = false;
                                            tempBlock6.GetComponent<Image>().enabled = false;
                                            tempBlock7.GetComponent<Image>().enabled = false;
                                            tempBlock8.GetComponent<Image>().enabled = false;

                                            block.GetComponent<Block>().typeID = b;
                                            break;

                                        // Any other value, 0 included, is stored as the cell's
                                        // typeID, and its sprite comes from LevelCreator's ID
                                        // lookup.
                                        default:

                                            block.GetComponent<Block>().typeID = b;
                                            block.GetComponent<Image>().sprite = LevelCreator.instance.getBlockSpriteFromID(blockNumberPerRow[blockCounter]);
                                            break;
                                    }
                                    
                                }
                                
                                blockCounter++;
                            }
                        }
                        // Advances for every Row- child, including one without Row-Content, so it
                        // stays aligned with the row's position.
                        blockNumberRowCounter++;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Height in UI units between rows. It is also the per-row unit for the board's total height.
    /// </summary>
    float RowHeight = 56;
    /// <summary>
    /// Builds or resizes the rows Row-000 to Row-(RowCount-1) under BlockContent. An existing row
    /// with that name is reused; otherwise the even or odd template is cloned. Even rows end up
    /// with ColumnCount cells and odd rows with ColumnCount - 1. Each row is stacked RowHeight
    /// lower than the one before, the container height is set, and higher-numbered rows left over
    /// from an earlier build are destroyed.
    /// </summary>
    public void GenerateBoard(GameObject BlockContent, int RowCount, int ColumnCount)
    {
        float posY = 0;

        for (int j = 0; j < RowCount; j++)
        {
            string RowName = "Row-" + j.ToString("000");

            GameObject row = null;
            if (BlockContent.transform.Find(RowName) != null)
            {
                row = BlockContent.transform.Find(RowName).gameObject;
            }
            else
            {
                // Even rows use Row1Template and odd rows use Row2Template. A -15 spacing only on
                // newly created rows makes neighbouring cells overlap slightly.
                row = (GameObject)Instantiate(j % 2 == 0 ? Row1Template : Row2Template);
                row.transform.GetChild(0).GetComponent<HorizontalLayoutGroup>().spacing = -15f;
            }

            // Assumes a row's first child holds its cells.
            int ActualBlockCount = row.transform.GetChild(0).childCount;

            if (j % 2 == 0)
            {
                int j2 = 0;
                // Trims extra cells. The first ColumnCount children are kept and later ones
                // destroyed. Destroy is deferred until the end of the frame, so removing while
                // iterating does not upset the loop.
                if (ActualBlockCount > ColumnCount)
                {

                    foreach (Transform a in row.transform.GetChild(0))
                    {
                        ++j2;
                        if (j2 > ColumnCount)
                        {
                            Destroy(a.gameObject);
                        }

                    }
                }
                else
                        if (ActualBlockCount < ColumnCount)
                {
                    // Pads with empty cells, naming them so they continue the existing numbering.
                    // For example, 6 existing and ColumnCount 8 adds block-6 and block-7, the
                    // names LoadSeed looks up.
                    int HowManyExtra = ColumnCount - ActualBlockCount;
                    print("Doing Stuff.." + HowManyExtra);

                    for (int i = 0; i < HowManyExtra; i++)
                    {
                        GameObject newBlock = (GameObject)Instantiate(EmptyBlock);
                        newBlock.transform.SetParent(row.transform.GetChild(0));
                        newBlock.name = "block-" + (i + ActualBlockCount).ToString();
                        newBlock.transform.localScale = Vector3.one;
                    }
                }
            }
            else
            {
                int j2 = 0;
                // Odd rows keep ColumnCount - 1 cells. For example, with ColumnCount 10 the tenth
                // and later children are destroyed.
                if (ActualBlockCount > ColumnCount - 1)
                {

                    foreach (Transform a in row.transform.GetChild(0))
                    {
                        ++j2;
                        if (j2 > ColumnCount - 1)
                        {
                            Destroy(a.gameObject);
                        }

                    }
                }
                else
                        if (ActualBlockCount < ColumnCount)
                {
                    // Odd-row padding adds ColumnCount - 1 - ActualBlockCount cells. For example,
                    // ColumnCount 10 with 6 present adds block-6 to block-8.
                    int HowManyExtra = ColumnCount - 1 - ActualBlockCount;

                    for (int i = 0; i < HowManyExtra; i++)
                    {
                        GameObject newBlock = (GameObject)Instantiate(EmptyBlock);
                        newBlock.transform.SetParent(row.transform.GetChild(0));
                        newBlock.name = "block-" + (i + ActualBlockCount).ToString();
                        newBlock.transform.localScale = Vector3.one;
                    }
                }

            }

            row.name = RowName;
            row.transform.SetParent(BlockContent.transform);
            row.transform.localScale = Vector3.one;
            // Row j sits at y = -j × RowHeight: row 0 at 0, row 1 at -56, row 2 at -112.
            row.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, posY, 0);
            posY -= RowHeight;
            // Moving each row to the end in index order keeps sibling order equal to row order,
            // which LoadSeed's row counter depends on.
            row.transform.SetAsLastSibling();
            row.SetActive(true);

        }

        // Height is 56 per row plus an 8-unit margin. For example, 5 rows give 288.
        BlockContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, RowCount * RowHeight + 8);

        // Removes leftover rows numbered from RowCount up to the current child count. For example,
        // RowCount 5 with 9 children checks Row-005 through Row-009 and destroys whichever exist.
        for (int i = BlockContent.transform.childCount, j = RowCount; j <= i; j++)
        {
            string RowName = "Row-" + j.ToString("000");
            if (BlockContent.transform.Find(RowName) != null)
            {
                Destroy(BlockContent.transform.Find(RowName).gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the parsed integer. int.TryParse writes 0 to its out value when parsing fails, so
    /// text that is not a number gives 0.
    /// </summary>
    int tryParseInt(string parsingData, int defaultValue = 0)
    {
        int parsedData = defaultValue;
        int.TryParse(parsingData, out parsedData);
        return parsedData;
    }




    /// <summary>
    /// Loads the library, removes the first Seed whose ID equals currentSelectedSeedId (if there is
    /// one), and writes the result back. A local library is saved and redrawn at once. A remote one
    /// is uploaded by a coroutine, which redraws only after the upload succeeds.
    /// </summary>
    public void OnDeleteSeedButtonPressed()
    {
        XDocument document = LoadSeedLibrary2();

        // IDs are compared as text against the int's ToString, so an ID written as "007" does not
        // match 7.
        XElement rowToDelete = document.Descendants("Seed").Where(x => x.Attribute("ID").Value == currentSelectedSeedId.ToString()).FirstOrDefault();
        if (rowToDelete != null)
        {
            rowToDelete.Remove();
        }


        if (isSeedLibraryLocal)
        {
            // The file is written even when no matching Seed was found, in which case it is
            // unchanged.
            document.Save(seedLibraryPathLocal);
            // Destroys every child under Objects-Root/Objects-Content before DisplaySeedLibrary
            // builds the seeds again.
            Transform t = transform.Find("Objects-Root/Objects-Content");
            foreach (Transform child in t)
            {
                Destroy(child.gameObject);
            }
            DisplaySeedLibrary();
        }
        else
        {
            StartCoroutine(UploadFileCo2(document));
        }
    }

    /// <summary>
    /// Returns the library from the source chosen by isSeedLibraryLocal. The local branch does not
    /// check whether the file exists.
    /// </summary>
    private XDocument LoadSeedLibrary2()
    {
       XDocument document=null;
        if (isSeedLibraryLocal)
        {
            document = XDocument.Load(seedLibraryPathLocal);
        }
        else
        {
            document = XDocument.Parse(new WWW(seedLibraryPath).text);
        }
        return document;
    }

    /// <summary>
    /// Posts the whole edited library as the form field var1, UTF-8 encoded, to a server upload
    /// script, and waits for the request to finish. An error is logged and ends the coroutine
    /// without touching the display. Otherwise it destroys the children of
    /// Objects-Root/Objects-Content and redraws the library.
    /// </summary>
    IEnumerator UploadFileCo2(XDocument text)
    {
        string temp = GetDocumentAsString(text);
        WWWForm form = new WWWForm();
        form.AddField("var1", temp, System.Text.Encoding.UTF8);


        WWW localFile = new WWW("http://192.168.0.242/Test-Levels/BubbleShooter/Tester/upload1.php", form);

        yield return localFile;
        // The error text is copied out before Dispose, so the message is still available for the
        // log after the request is released.
        string uploadError = localFile.error;
        localFile.Dispose();
        if (!string.IsNullOrEmpty(uploadError))
        {
            SetLog("Seed delete failed: " + uploadError);
            yield break;
        }
        Transform t = transform.Find("Objects-Root/Objects-Content");
        foreach (Transform child in t)
        {
            Destroy(child.gameObject);
        }

        DisplaySeedLibrary();

    }

    /// <summary>
    /// Serialises the document to UTF-8 text. It writes into a MemoryStream, flushes the writer so
    /// all bytes reach the stream, then reads them back as a string.
    /// </summary>
    private static string GetDocumentAsString(XDocument document)
    {
        MemoryStream mstream = new MemoryStream();

        using (XmlWriter writer = new XmlTextWriter(mstream, Encoding.UTF8))
        {
            document.Save(writer);
            writer.Flush();

            StreamReader reader = new StreamReader(mstream);
            // Writing leaves the stream position at the end, so it is rewound to the start;
            // otherwise ReadToEnd would return an empty string.
            mstream.Seek(0, SeekOrigin.Begin);
            {

                return reader.ReadToEnd();
            }
        }
    }
}
