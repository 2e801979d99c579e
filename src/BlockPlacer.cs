/*
 * Turns clicks on the editor's UI into edits of a staggered bubble grid, where even rows hold
 * columns 0 to 10 and odd rows hold columns 0 to 9. Each click is raycast through the event
 * system, and the topmost hit is dispatched by its GameObject name. A palette piece becomes the
 * current object. A grid cell receives that object or a stamp of the current seed. A spawned
 * multi-cell piece is replaced by the current object, which frees the cells it covered. A seed
 * entry becomes the current seed and fills the SeedMover preview, which Update then drags toward
 * the mouse. Cells are located only through row and column numbers parsed from names such as
 * Row-023 and block-7, and the row count is re-read from LevelCreator's text field on every check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Receives clicks through IPointerClickHandler, so the event system must route pointer clicks to
/// this object for any editing to happen. All grid changes run from the single click handler, and
/// Update only moves the seed preview. The only state kept between clicks is the two selection
/// fields and blockContainer.
/// </summary>
public class BlockPlacer : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Set by the first BlockPlacer to run Awake; later copies destroy themselves, so this always
    /// points at the surviving one.
    /// </summary>
    public static BlockPlacer instance;
    /// <summary>
    /// Parent of the Row-NNN objects, on which every neighbour lookup calls Find. The
    /// object-placement branch overwrites it with the clicked cell's great-grandparent. The seed
    /// and revert branches read whatever it last held, which is either the inspector value or the
    /// container of the last placement.
    /// </summary>
    public Transform blockContainer;
    /// <summary>
    /// Sprite given to cells freed by reverting a Frobble, Boss2Pin4, boss or Boss2Pin5 piece while
    /// LevelCreator's random toggle is on; those cells also get typeID 31.
    /// </summary>
    public Sprite randonBubble;
    /// <summary>
    /// Sprite for cells freed in every other revert; those cells get typeID 0.
    /// </summary>
    public Sprite emptyBubble;
    /// <summary>
    /// The palette piece chosen last, whose Image sprite and Block typeID are copied onto cells. It
    /// is cleared when a seed is selected. While it is set, object placement is tested before seed
    /// stamping, so one click never does both.
    /// </summary>
    GameObject CurrentSelectedObject;
    /// <summary>
    /// The Seed-Content entry chosen last. Its child 0 holds the seed id as Text, and its later
    /// children are rows, each with a Row-Content child of cells.
    /// </summary>
    GameObject CurrentSelectedSeed;

    /// <summary>
    /// Preview panel with Container/SubContainer/Row-N rows whose cells carry the same names as a
    /// seed's cells; it is filled on seed selection and shown only while Update drags it.
    /// </summary>
    public GameObject SeedMover;

    /// <summary>
    /// Keeps a single BlockPlacer. A later copy destroys its whole GameObject, not just the
    /// component, so anything else on that object goes with it.
    /// </summary>
    void Awake () {
        if (instance == null) instance = this;
        else Destroy (this.gameObject);

    }

    /// <summary>
    /// MEthod this implemented by IPointer API
    /// </summary>
    void IPointerClickHandler.OnPointerClick (PointerEventData eventData) {
        // Raycasts at the current Input.mousePosition rather than at the position carried in
        // eventData.
        GetTouchedObject (Input.mousePosition);

    }

    /// <summary>
    /// Gets the touched object, this method is called automatically by event subsystem
    /// </summary>
    /// <param name="pos">Position.</param>
    private void GetTouchedObject (Vector2 pos) {
        // RaycastAll needs a PointerEventData that carries the screen position, so one is built
        // for the current event system.
        PointerEventData pointer = new PointerEventData (EventSystem.current);
        pointer.position = pos;

        List<RaycastResult> raycastResults = new List<RaycastResult> ();
        // The event system sorts the results front to back, so index 0 is the element drawn on
        // top, such as a spawned piece lying over its anchor cell.
        EventSystem.current.RaycastAll (pointer, raycastResults);

        // A click that hits no UI changes nothing.
        if (raycastResults.Count > 0) {

            // This is the object that owns the Graphic that was hit, so for a covered cell it is
            // the spawned piece, not the cell beneath it.
            GameObject child_gameObject = raycastResults[0].gameObject;

            if (child_gameObject != null) {

                // Palette pieces are names that contain Obj- and have at most seven characters,
                // such as Obj-12. Selecting one leaves any selected seed in place, but because
                // this object is tested first, it takes priority on the next grid click.
                if (child_gameObject.name.Contains ("Obj-") && child_gameObject.name.Length <= 7) { //Object Selected
                    CurrentSelectedObject = child_gameObject;
                    // Selection only records the piece and logs it; no grid cell changes.
                    LevelCreator.instance.SetLog ("Selected placing Object : " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("block-") && child_gameObject.name.Length <= 8) { //Block between the bubbles
                    // Cells whose parent's name contains order take a direct copy of the selected
                    // piece, with none of the footprint or position rules below.
                    if (CurrentSelectedObject != null && child_gameObject.transform.parent.name.Contains ("order")) {
                        // Both the sprite and the typeID are copied, so the cell shows the palette
                        // piece and carries its id.
                        child_gameObject.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        child_gameObject.GetComponent<Block> ().typeID = CurrentSelectedObject.GetComponent<Block> ().typeID;
                    }

                    else if (CurrentSelectedObject != null) {
                        blockContainer = child_gameObject.transform.parent.parent.parent; //RE ASSIGN THE BLOCK CONTAINER TRANSFORM IN LEVERLCREATOR MANUALLY TO TOUCHED ONE

                        // The case is chosen by the palette piece's typeID, not by anything
                        // already in the clicked cell, so placing over an occupied cell simply
                        // overwrites it.
                        int typeID = CurrentSelectedObject.GetComponent<Block> ().typeID;
                        // The row number comes from the row object's name: Row-023 gives
                        // Substring(4,3) = 023, which parses as 23. A name that breaks this
                        // pattern makes int.Parse throw, which ends the whole click.
                        int row_number = int.Parse (child_gameObject.transform.parent.parent.name.Substring (4, 3));
                        // The column is everything after block-, so block-7 gives 7 and block-10
                        // gives 10.
                        int column_number = int.Parse (child_gameObject.transform.name.Substring (6));

                        // Each case clears placementAllowed when the anchor would put part of the piece
                        // outside the grid. A rejected placement changes nothing and logs no
                        // reason, though the closing placement log still runs.
                        bool placementAllowed = true;

                        // Every neighbour lookup follows the stagger. From even row r, column c,
                        // the two cells below are row r+1, columns c-1 and c; from an odd row they
                        // are columns c and c+1. The two cells above follow the same pattern in
                        // row r-1. Multi-cell cases hide the anchor's Image, parent a prefab to it
                        // and give typeID 0 to the covered cells, while single-cell cases only
                        // paint the sprite.
                        switch (typeID) {
                            // This two-cell piece covers the anchor and both cells below it. On an
                            // even row, column 0 would need block--1, and column 10 would need
                            // column 10 of an odd row, which ends at 9, so both are rejected. Row
                            // 0 is rejected on even rows, and the last row is always rejected
                            // because row+1 must exist.
                            case 34: //Left Frobble Block Creator
                                // The row count is parsed from txtRowCount on every check; with a
                                // count of 20, row 19 is the last row and is rejected here.
                                if ((row_number % 2 == 0 && (row_number == 0 || column_number == 0 || column_number == 10)) || row_number + 1 == int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    // The prefab is loaded by name from a Resources folder on each
                                    // placement. Unity names the copy Frobble(Clone), and the
                                    // revert branches find it again through that prefix with
                                    // StartsWith.
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Frobble"));
                                    // Passing false keeps the prefab's local layout relative to
                                    // the anchor cell. The revert branches reach the anchor again
                                    // through this parent link.
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    // Only the anchor's Image is hidden and its sprite is left as
                                    // it was; a revert re-enables the Image and then paints over
                                    // it.
                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;

                                    // Example: anchor Row-004 block-5 covers Row-005 block-4 and
                                    // block-5, while anchor Row-003 block-5 covers Row-004 block-5
                                    // and block-6.
                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    }

                                    // Find returns null for a row or cell that does not exist, so
                                    // these lines rely on the position checks above keeping every
                                    // neighbour inside the grid.
                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;

                                    // Covered cells get typeID 0, so only the anchor holds the
                                    // piece's id, while their hidden Images keep whatever sprite
                                    // they had.
                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;

                                    // The anchor is the only cell carrying the piece id, and it is
                                    // the cell a revert will later repaint.
                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This six-cell piece covers the anchor, both cells below, both cells
                            // above, and the left and right cells in its own row. It is rejected
                            // at columns 0 and 10, on rows 0 and 1, at column 9 of an odd row
                            // (where the right neighbour would be column 10), and on the last row.
                            case 37: //Middle Left Frobble Block Creator
                                if (column_number == 0 || column_number == 10 || row_number <= 1 || (row_number % 2 != 0 && column_number == 9 || row_number + 1 == int.Parse (LevelCreator.instance.txtRowCount.text))) {
                                    placementAllowed = false;
                                }

                                if (placementAllowed) {
                                    // The Frobble3 prefab is what the revert branch recognises
                                    // when it frees all six covered cells.
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Frobble3"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;
                                    Transform hiddenblock3 = null;
                                    Transform hiddenblock4 = null;
                                    Transform hiddenblock5 = null;
                                    Transform hiddenblock6 = null;

                                    // Example: anchor Row-004 block-5 covers Row-005 and Row-003
                                    // at block-4 and block-5, and Row-004 at block-4 and block-6.
                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock4 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock4 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    }

                                    // Same-row neighbours are one column either side whatever the
                                    // parity, which is why they are looked up outside the parity
                                    // test.
                                    hiddenblock5 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                    hiddenblock6 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                    hiddenblock3.GetComponent<Image> ().enabled = false;
                                    hiddenblock4.GetComponent<Image> ().enabled = false;
                                    hiddenblock5.GetComponent<Image> ().enabled = false;
                                    hiddenblock6.GetComponent<Image> ().enabled = false;

                                    // All six covered cells are given typeID 0 so that only the
                                    // anchor keeps the Frobble3 id.
                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;
                                    hiddenblock3.GetComponent<Block> ().typeID = 0;
                                    hiddenblock4.GetComponent<Block> ().typeID = 0;
                                    hiddenblock5.GetComponent<Block> ().typeID = 0;
                                    hiddenblock6.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece covers five cells: the two below the anchor and three in
                            // row r+2 at columns c-1, c and c+1. Because it needs two rows below,
                            // a row where row+2 reaches the count is rejected; with 20 rows, rows
                            // 18 and 19 fail. Row 0, columns 0 and 10, and column 9 of an odd row
                            // are also rejected.
                            case 38: //Middle Right Frobble Block Creator
                                if (column_number == 0 || column_number == 10 || row_number == 0 || (row_number % 2 != 0 && column_number == 9 || row_number + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text))) {
                                    placementAllowed = false;
                                }

                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Frobble4"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;
                                    Transform hiddenblock3 = null;
                                    Transform hiddenblock4 = null;
                                    Transform hiddenblock5 = null;

                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        // Row r+2 has the same parity as r, so its three cells sit
                                        // at the anchor column and one either side whatever the
                                        // parity; for example, anchor Row-003 block-4 covers
                                        // Row-005 block-3, block-4 and block-5.
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock4 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock5 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock4 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock5 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                    hiddenblock3.GetComponent<Image> ().enabled = false;
                                    hiddenblock4.GetComponent<Image> ().enabled = false;
                                    hiddenblock5.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;
                                    hiddenblock3.GetComponent<Block> ().typeID = 0;
                                    hiddenblock4.GetComponent<Block> ().typeID = 0;
                                    hiddenblock5.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece covers the two cells above the anchor. Rows 0 and 1 are
                            // rejected, as are columns 0 and 10 of an even row, where the upper
                            // pair would reach column -1 or column 10 of an odd row.
                            case 39: //Middle Right Frobble Block Creator
                                if ((row_number % 2 == 0 && (column_number == 0 || column_number == 10)) || (row_number == 0 || row_number == 1)) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Frobble5"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;

                                    // Example: anchor Row-006 block-3 covers Row-005 block-2 and
                                    // block-3, while anchor Row-005 block-3 covers Row-004 block-3
                                    // and block-4.
                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece covers three cells: both cells below the anchor and the
                            // cell two rows down in the anchor's column. An even anchor is
                            // rejected at row 0, at columns 0 and 10, or when row+2 reaches the
                            // count. An odd anchor is rejected only when row+2 reaches the count.
                            case 51: //For Boss 1
                                if (row_number % 2 == 0) {
                                    if (row_number == 0 || column_number == 0 || column_number == 10 || row_number + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                        placementAllowed = false;
                                    }
                                } else if (row_number + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                    placementAllowed = false;
                                }

                                if (placementAllowed) {
                                    // The boss prefab is matched by the lowercase boss prefix in
                                    // the revert branches, which is distinct from the capitalised
                                    // Boss2Pin names.
                                    var Boss = (GameObject) Instantiate (Resources.Load ("boss"));
                                    Boss.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;
                                    Transform hiddenblock3 = null;

                                    // Example: anchor Row-002 block-5 covers Row-003 block-4 and
                                    // block-5 plus Row-004 block-5.
                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                    hiddenblock3.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;
                                    hiddenblock3.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece covers eight cells: the case 51 shape below the anchor,
                            // its mirror above (two cells in row r-1 and one in r-2), and both
                            // same-row neighbours. Rows up to 2 are rejected on both parities, so
                            // rows r-1 and r-2 always exist. The edge columns are also rejected: 0
                            // and 10 on even rows, and 0 and 9 on odd rows.
                            case 52: //For Boss 2
                                if (row_number % 2 == 0) {
                                    if (row_number <= 2 || column_number == 0 || column_number == 10 || row_number + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                        placementAllowed = false;
                                    }
                                } else if (row_number <= 2 || column_number == 0 || column_number == 9 || row_number + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                    placementAllowed = false;
                                }

                                if (placementAllowed) {
                                    var Boss = (GameObject) Instantiate (Resources.Load ("boss2"));
                                    Boss.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;
                                    Transform hiddenblock3 = null;
                                    Transform hiddenblock4 = null;
                                    Transform hiddenblock5 = null;
                                    Transform hiddenblock6 = null;
                                    Transform hiddenblock7 = null;
                                    Transform hiddenblock8 = null;

                                    // Example: anchor Row-004 block-5 covers Row-005 and Row-003
                                    // at block-4 and block-5, Row-006 and Row-002 at block-5, and
                                    // Row-004 at block-4 and block-6.
                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock4 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock5 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock6 = blockContainer.Find ("Row-" + (row_number - 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock4 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock5 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                        hiddenblock6 = blockContainer.Find ("Row-" + (row_number - 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    }

                                    // The same-row pair completes the eight covered cells, and the
                                    // boss2 revert branch frees exactly this set again.
                                    hiddenblock7 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                    hiddenblock8 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                    hiddenblock3.GetComponent<Image> ().enabled = false;
                                    hiddenblock4.GetComponent<Image> ().enabled = false;
                                    hiddenblock5.GetComponent<Image> ().enabled = false;
                                    hiddenblock6.GetComponent<Image> ().enabled = false;
                                    hiddenblock7.GetComponent<Image> ().enabled = false;
                                    hiddenblock8.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;
                                    hiddenblock3.GetComponent<Block> ().typeID = 0;
                                    hiddenblock4.GetComponent<Block> ().typeID = 0;
                                    hiddenblock5.GetComponent<Block> ().typeID = 0;
                                    hiddenblock6.GetComponent<Block> ().typeID = 0;
                                    hiddenblock7.GetComponent<Block> ().typeID = 0;
                                    hiddenblock8.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // From here through case 94, the single-cell types only paint their
                            // sprite and id; they spawn no prefab and hide no neighbours, but each
                            // is limited to a band of positions. This case accepts columns 2 to 8
                            // on even rows and 2 to 7 on odd rows.
                            case 99: //Warper Left
                                if (row_number % 2 == 0) {
                                    if (column_number <= 1 || column_number >= 9) {
                                        placementAllowed = false;
                                    }
                                } else if (column_number <= 1 || column_number >= 8) {
                                    placementAllowed = false;

                                }

                                if (placementAllowed) {
                                    child_gameObject.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This case accepts rows 2 to count-3 in any column; with 20 rows,
                            // that is rows 2 to 17.
                            case 98: //Warper Middle Left
                                if (row_number <= 1 || row_number + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    child_gameObject.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This case accepts every column except the outermost: 1 to 9 on even
                            // rows and 1 to 8 on odd rows.
                            case 97: //Warper Middle Right
                                if (row_number % 2 == 0) {
                                    if (column_number <= 0 || column_number >= 10) {
                                        placementAllowed = false;
                                    }
                                } else if (column_number <= 0 || column_number >= 9) {
                                    placementAllowed = false;

                                }

                                if (placementAllowed) {
                                    child_gameObject.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This case accepts rows 1 to count-2; with 20 rows, that is rows 1 to
                            // 18.
                            case 96: //Warper Right
                                if (row_number <= 0 || row_number + 1 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    child_gameObject.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This case accepts columns 3 to 7 on even rows and 3 to 6 on odd
                            // rows.
                            case 95: //Inversion Miliniar
                                if (row_number % 2 == 0) {
                                    if (column_number <= 2 || column_number >= 8) {
                                        placementAllowed = false;
                                    }
                                } else if (column_number <= 2 || column_number >= 7) {
                                    placementAllowed = false;

                                }

                                if (placementAllowed) {
                                    child_gameObject.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This case accepts rows 3 to count-4; with 20 rows, that is rows 3 to
                            // 16.
                            case 94: //Bowl Miliniar
                                if (row_number <= 2 || row_number + 3 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    child_gameObject.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;

                            // This piece covers one cell, the upper-right neighbour: row r-1,
                            // column c from an even row or column c+1 from an odd row. Column 10
                            // of an even row is rejected because the odd row above ends at 9, and
                            // rows 0 and 1 are rejected.
                            case 193: //Boss2Pin2_R
                                if ((row_number % 2 == 0 && column_number == 10) || (row_number == 0 || row_number == 1)) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    // The local is named Frobble in every case, but what is
                                    // spawned is the prefab named in Resources.Load, and its clone
                                    // name is what the revert branches test.
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Boss2Pin2_R"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;

                                    // Example: anchor Row-004 block-5 covers Row-003 block-5,
                                    // while anchor Row-003 block-5 covers Row-002 block-6.
                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This is the mirror of case 193 and covers the upper-left neighbour:
                            // row r-1, column c-1 from an even row or column c from an odd row.
                            // For that reason column 0 of an even row is rejected.
                            case 194: //Boss2Pin2_L
                                if ((row_number % 2 == 0 && column_number == 0) || (row_number == 0 || row_number == 1)) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Boss2Pin2_L"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;

                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece covers the right neighbour in the same row, so the last
                            // column is rejected: 10 on even rows and 9 on odd rows. Row 0 is also
                            // rejected.
                            case 195: //Boss2Pin2
                                if ((row_number % 2 == 0 && column_number == 10) || row_number == 0) {
                                    placementAllowed = false;
                                } else if ((row_number % 2 != 0 && column_number == 9) || row_number == 0) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Boss2Pin2"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;

                                    // The neighbour is in the anchor's own row, so no parity test
                                    // is needed; for example, anchor block-4 covers block-5.
                                    hiddenblock1 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));

                                    hiddenblock1.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece covers a diagonal pair: the upper-right cell in row r-1
                            // and the lower-left cell in row r+1. Rows 0 and 1, the last row, and
                            // columns 0 and 10 of even rows are rejected.
                            case 196: //Boss2Pin3_R
                                if (row_number % 2 == 0 && (column_number == 0 || column_number == 10) || (row_number == 0 || row_number == 1 || row_number + 1 == int.Parse (LevelCreator.instance.txtRowCount.text))) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Boss2Pin3_R"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;

                                    // Even example: anchor Row-004 block-5 covers Row-003 block-5
                                    // and Row-005 block-4. Odd example: anchor Row-003 block-5
                                    // covers Row-002 block-6 and Row-004 block-5.
                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                    } else {
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece covers the opposite diagonal to case 196, upper-left and
                            // lower-right, with the same position rules.
                            case 197: //Boss2Pin3_L
                                if (row_number % 2 == 0 && (column_number == 0 || column_number == 10) || (row_number == 0 || row_number == 1 || row_number + 1 == int.Parse (LevelCreator.instance.txtRowCount.text))) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Boss2Pin3_L"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;

                                    // Example: anchor Row-004 block-5 covers Row-003 block-4 and
                                    // Row-005 block-5.
                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece covers both same-row neighbours, so the edge columns of
                            // either parity are rejected, and so is row 0.
                            case 198: //Boss2Pin3
                                if ((row_number % 2 == 0 && (column_number == 0 || column_number == 10)) || row_number == 0) {
                                    placementAllowed = false;
                                } else if ((row_number % 2 != 0 && (column_number == 0 || column_number == 9)) || row_number == 0) {
                                    placementAllowed = false;
                                }
                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Boss2Pin3"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;

                                    // Both covered cells are in the anchor row, one column to each
                                    // side; for example, anchor block-4 covers block-3 and
                                    // block-5.
                                    hiddenblock1 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    hiddenblock2 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece has the same footprint and position rules as case 34, the
                            // two cells below the anchor, but spawns its own prefab.
                            case 199: //Boss2Pin4
                                if (row_number % 2 == 0 && (row_number == 0 || column_number == 0 || column_number == 10) || row_number + 1 == int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                    placementAllowed = false;
                                }

                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Boss2Pin4"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;

                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // This piece has the same footprint as case 51: both cells below and
                            // the one two rows down. The last two rows are rejected for either
                            // parity, and on even rows so are row 0 and columns 0 and 10.
                            case 200: //Boss2Pin5
                                if (row_number % 2 == 0 && (row_number == 0 || column_number == 0 || column_number == 10) || (row_number + 1 == int.Parse (LevelCreator.instance.txtRowCount.text) || row_number + 2 == int.Parse (LevelCreator.instance.txtRowCount.text))) {
                                    placementAllowed = false;
                                }

                                if (placementAllowed) {
                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Boss2Pin5"));
                                    Frobble.transform.SetParent (child_gameObject.transform, false);

                                    child_gameObject.GetComponent<Image> ().enabled = false;

                                    Transform hiddenblock1 = null;
                                    Transform hiddenblock2 = null;
                                    Transform hiddenblock3 = null;

                                    if (row_number % 2 == 0) {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    } else {
                                        hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                        hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                    }

                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                    hiddenblock3.GetComponent<Image> ().enabled = false;

                                    hiddenblock1.GetComponent<Block> ().typeID = 0;
                                    hiddenblock2.GetComponent<Block> ().typeID = 0;
                                    hiddenblock3.GetComponent<Block> ().typeID = 0;

                                    child_gameObject.GetComponent<Block> ().typeID = typeID;
                                }
                                break;
                            // Every other typeID is a single-cell paint with no position rules and
                            // no neighbour changes.
                            default:
                                child_gameObject.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                                child_gameObject.GetComponent<Block> ().typeID = typeID;
                                break;
                        }
                    } else if (CurrentSelectedSeed != null) {

                        // This line is logged before any cell is checked, so it appears even when
                        // every seed cell falls outside the grid.
                        LevelCreator.instance.SetLog ("Seed Added to " + child_gameObject.name);

                        // The row number is parsed with Substring(4,3) as it is elsewhere:
                        // Row-023 gives 23.
                        int row_number = int.Parse (child_gameObject.transform.parent.parent.name.Substring (4, 3)); //Row-023
                        int column_number = int.Parse (child_gameObject.transform.name.Substring (6)); //block-1

                        // flip is true when the clicked row is even, and it decides whether seed
                        // cells landing on even rows must shift to keep the stagger.
                        bool flip = false;
                        if (row_number % 2 == 0) {
                            flip = true;
                        }

                        // This is the level container, three levels above the cell (cell,
                        // Row-Content, Row-NNN). Its child index is used directly as the row
                        // number below.
                        GameObject Level = child_gameObject.transform.parent.parent.parent.gameObject;

                        // Child 0 of a seed entry is the id label read when the seed was selected,
                        // so the rows start at child 1. Seed child i lands on level row row_number
                        // + i - 1.
                        for (int i = 1; i < CurrentSelectedSeed.transform.childCount; i++) { //LevelContainer 
                            // Cells are visited row by row, left to right, so where stamped
                            // footprints overlap, later cells overwrite or hide earlier ones.
                            for (int j = 0; j < CurrentSelectedSeed.transform.GetChild (i).Find ("Row-Content").childCount; j++) {
                                // The seed cell supplies both the case (its typeID) and, in the
                                // default case, the sprite.
                                GameObject seedObj = CurrentSelectedSeed.transform.GetChild (i).Find ("Row-Content").GetChild (j).gameObject;
                                int typeID = seedObj.GetComponent<Block> ().typeID;

                                int seedRowNumber = (i - 1) + row_number;
                                int seedColumnNumber = j + column_number;

                                // When the clicked row is odd, the seed's parity is inverted, so
                                // cells landing on even rows move one column right. Example:
                                // clicking Row-003 block-2 puts the first seed row on row 3 at
                                // columns 2+j and the second on row 4 at columns 3+j. Clicking an
                                // even row shifts nothing.
                                if (((i - 1 + row_number) % 2 == 0) && !flip) {
                                    seedColumnNumber += 1;
                                }

                                // Cells past the right edge (11 columns on even rows, 10 on odd
                                // rows) are dropped rather than wrapped, so a seed can be stamped
                                // partly off the grid.
                                if (((seedRowNumber % 2 == 0 && seedColumnNumber >= 0 && seedColumnNumber <= 10) || (seedRowNumber % 2 == 1 && seedColumnNumber >= 0 && seedColumnNumber <= 9))) {

                                    // Seed rows below the level's last row are dropped the same
                                    // way.
                                    if (seedRowNumber < Level.transform.childCount) {
                                        // The target is found by child index, so Row-Content's
                                        // children must be in column order, starting at block-0.
                                        GameObject targetBlock = Level.transform.GetChild (seedRowNumber).Find ("Row-Content").GetChild (seedColumnNumber).gameObject;
                                        // Despite its name, targetID is the target's row number,
                                        // parsed from Row-NNN; targetColumn comes from its block-
                                        // name.
                                        int targetID = int.Parse (targetBlock.transform.parent.parent.name.Substring (4, 3));
                                        int targetColumn = int.Parse (targetBlock.transform.name.Substring (6)); //block-1

                                        bool placementAllowed = true;

                                        // Cases 34 to 52 repeat the direct-placement footprints,
                                        // but the covered cells only have their Images hidden;
                                        // their typeIDs stay as the seed or grid left them. Pin
                                        // pieces 193 to 200 and the single-cell types fall to
                                        // default and are painted as plain sprites.
                                        switch (typeID) {
                                            case 34: //Left Frobble Block Creator
                                                // An even target is rejected at columns 0 and 10,
                                                // and any target on the last row is rejected.
                                                if ((targetID % 2 == 0 && (targetColumn == 0 || targetColumn == 10)) || targetID + 1 == int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                                    placementAllowed = false;
                                                }
                                                if (placementAllowed) {
                                                    // The piece is parented to the target cell just as
                                                    // in direct placement, so a later click on it
                                                    // reaches the Frobble revert branch.
                                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Frobble"));
                                                    Frobble.transform.SetParent (targetBlock.transform, false);

                                                    targetBlock.GetComponent<Image> ().enabled = false;

                                                    Transform hiddenblock1 = null;
                                                    Transform hiddenblock2 = null;

                                                    // This uses the same lower-pair rule as direct
                                                    // placement: from an even row r, columns c-1 and c
                                                    // of row r+1; from an odd row, columns c and c+1.
                                                    if (targetID % 2 == 0) {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                    } else {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                    }

                                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                                    hiddenblock2.GetComponent<Image> ().enabled = false;

                                                    // Only the anchor's typeID is written, and it is the
                                                    // piece id read from the seed cell.
                                                    targetBlock.GetComponent<Block> ().typeID = typeID;
                                                }
                                                break;
                                            // Six covered cells as in case 37; a target is
                                            // rejected at the edge columns, on rows 0 and 1, at
                                            // column 9 of an odd row, or on the last row.
                                            case 37: //Middle Left Frobble Block Creator
                                                if (targetColumn == 0 || targetColumn == 10 || targetID <= 1 || (targetID % 2 != 0 && targetColumn == 9 || targetID + 1 == int.Parse (LevelCreator.instance.txtRowCount.text))) {
                                                    placementAllowed = false;
                                                }

                                                if (placementAllowed) {
                                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Frobble3"));
                                                    Frobble.transform.SetParent (targetBlock.transform, false);

                                                    targetBlock.GetComponent<Image> ().enabled = false;

                                                    Transform hiddenblock1 = null;
                                                    Transform hiddenblock2 = null;
                                                    Transform hiddenblock3 = null;
                                                    Transform hiddenblock4 = null;
                                                    Transform hiddenblock5 = null;
                                                    Transform hiddenblock6 = null;

                                                    if (targetID % 2 == 0) {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock3 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock4 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                    } else {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                        hiddenblock3 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock4 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                    }

                                                    // The same-row pair needs no parity adjustment, just
                                                    // as in direct placement.
                                                    hiddenblock5 = blockContainer.Find ("Row-" + (targetID).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                    hiddenblock6 = blockContainer.Find ("Row-" + (targetID).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));

                                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                                    hiddenblock3.GetComponent<Image> ().enabled = false;
                                                    hiddenblock4.GetComponent<Image> ().enabled = false;
                                                    hiddenblock5.GetComponent<Image> ().enabled = false;
                                                    hiddenblock6.GetComponent<Image> ().enabled = false;

                                                    targetBlock.GetComponent<Block> ().typeID = typeID;
                                                }
                                                break;
                                            // Five covered cells in rows r+1 and r+2; a target is
                                            // rejected when row r+2 would not exist, on row 0, at
                                            // the edge columns, or at column 9 of an odd row.
                                            case 38: //Middle Right Frobble Block Creator
                                                if (targetColumn == 0 || targetColumn == 10 || targetID == 0 || (targetID % 2 != 0 && targetColumn == 9 || targetID + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text))) {
                                                    placementAllowed = false;
                                                }

                                                if (placementAllowed) {
                                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Frobble4"));
                                                    Frobble.transform.SetParent (targetBlock.transform, false);

                                                    targetBlock.GetComponent<Image> ().enabled = false;

                                                    Transform hiddenblock1 = null;
                                                    Transform hiddenblock2 = null;
                                                    Transform hiddenblock3 = null;
                                                    Transform hiddenblock4 = null;
                                                    Transform hiddenblock5 = null;

                                                    if (targetID % 2 == 0) {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock3 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock4 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock5 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                    } else {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                        hiddenblock3 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock4 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock5 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                    }

                                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                                    hiddenblock3.GetComponent<Image> ().enabled = false;
                                                    hiddenblock4.GetComponent<Image> ().enabled = false;
                                                    hiddenblock5.GetComponent<Image> ().enabled = false;

                                                    targetBlock.GetComponent<Block> ().typeID = typeID;
                                                }
                                                break;
                                            // Two covered cells in the row above; a target is
                                            // rejected on rows 0 and 1 or at the edge columns of
                                            // an even row.
                                            case 39: //Middle Right Frobble Block Creator
                                                if ((targetID % 2 == 0 && (targetColumn == 0 || targetColumn == 10)) || (targetID == 0 || targetID == 1)) {
                                                    placementAllowed = false;
                                                }
                                                if (placementAllowed) {
                                                    var Frobble = (GameObject) Instantiate (Resources.Load ("Frobble5"));
                                                    Frobble.transform.SetParent (targetBlock.transform, false);

                                                    targetBlock.GetComponent<Image> ().enabled = false;

                                                    Transform hiddenblock1 = null;
                                                    Transform hiddenblock2 = null;

                                                    // Example: target Row-006 block-3 hides Row-005
                                                    // block-2 and block-3.
                                                    if (targetID % 2 == 0) {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                    } else {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                    }

                                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                                    hiddenblock2.GetComponent<Image> ().enabled = false;

                                                    targetBlock.GetComponent<Block> ().typeID = typeID;
                                                }
                                                break;
                                            // An even target is rejected at the edge columns or
                                            // when row+2 reaches the count, and an odd target only
                                            // when row+2 reaches the count.
                                            case 51: //For Boss 1
                                                if (targetID % 2 == 0) {
                                                    if (targetColumn == 0 || targetColumn == 10 || targetID + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                                        placementAllowed = false;
                                                    }
                                                } else if (targetID + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                                    placementAllowed = false;
                                                }

                                                if (placementAllowed) {
                                                    var Boss = (GameObject) Instantiate (Resources.Load ("boss"));
                                                    Boss.transform.SetParent (targetBlock.transform, false);

                                                    targetBlock.GetComponent<Image> ().enabled = false;

                                                    Transform hiddenblock1 = null;
                                                    Transform hiddenblock2 = null;
                                                    Transform hiddenblock3 = null;

                                                    // The three covered cells are the lower pair plus
                                                    // the cell two rows down in the target column.
                                                    if (targetID % 2 == 0) {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock3 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                    } else {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                        hiddenblock3 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                    }

                                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                                    hiddenblock3.GetComponent<Image> ().enabled = false;

                                                    targetBlock.GetComponent<Block> ().typeID = typeID;
                                                }
                                                break;
                                            // Eight covered cells as in case 52; rows up to 2 are
                                            // rejected on both parities, along with the listed
                                            // edge columns and bottom rows.
                                            case 52: //For Boss 2
                                                if (targetID % 2 == 0) {
                                                    if (targetID <= 2 || targetColumn == 0 || targetColumn == 10 || targetID + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                                        placementAllowed = false;
                                                    }
                                                } else if (targetID <= 2 || targetColumn == 0 || targetColumn == 9 || targetID + 2 >= int.Parse (LevelCreator.instance.txtRowCount.text)) {
                                                    placementAllowed = false;
                                                }

                                                if (placementAllowed) {
                                                    var Boss = (GameObject) Instantiate (Resources.Load ("boss2"));
                                                    Boss.transform.SetParent (targetBlock.transform, false);

                                                    targetBlock.GetComponent<Image> ().enabled = false;

                                                    Transform hiddenblock1 = null;
                                                    Transform hiddenblock2 = null;
                                                    Transform hiddenblock3 = null;
                                                    Transform hiddenblock4 = null;
                                                    Transform hiddenblock5 = null;
                                                    Transform hiddenblock6 = null;
                                                    Transform hiddenblock7 = null;
                                                    Transform hiddenblock8 = null;

                                                    if (targetID % 2 == 0) {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock3 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock4 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                        hiddenblock5 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock6 = blockContainer.Find ("Row-" + (targetID - 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                    } else {
                                                        hiddenblock1 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock2 = blockContainer.Find ("Row-" + (targetID + 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                        hiddenblock3 = blockContainer.Find ("Row-" + (targetID + 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock4 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                        hiddenblock5 = blockContainer.Find ("Row-" + (targetID - 1).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));
                                                        hiddenblock6 = blockContainer.Find ("Row-" + (targetID - 2).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn));
                                                    }

                                                    // The same-row neighbours complete the eight hidden
                                                    // cells.
                                                    hiddenblock7 = blockContainer.Find ("Row-" + (targetID).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn - 1));
                                                    hiddenblock8 = blockContainer.Find ("Row-" + (targetID).ToString ("D3")).Find ("Row-Content/block-" + (targetColumn + 1));

                                                    hiddenblock1.GetComponent<Image> ().enabled = false;
                                                    hiddenblock2.GetComponent<Image> ().enabled = false;
                                                    hiddenblock3.GetComponent<Image> ().enabled = false;
                                                    hiddenblock4.GetComponent<Image> ().enabled = false;
                                                    hiddenblock5.GetComponent<Image> ().enabled = false;
                                                    hiddenblock6.GetComponent<Image> ().enabled = false;
                                                    hiddenblock7.GetComponent<Image> ().enabled = false;
                                                    hiddenblock8.GetComponent<Image> ().enabled = false;

                                                    targetBlock.GetComponent<Block> ().typeID = typeID;
                                                }
                                                break;
                                            // Every other seed cell, including typeID 0 cells,
                                            // overwrites the target's sprite and typeID, so the
                                            // seed's blank cells also replace what was there. A
                                            // target Image hidden by an earlier piece in the same
                                            // stamp stays hidden.
                                            default:
                                                targetBlock.GetComponent<Image> ().sprite = seedObj.GetComponent<Image> ().sprite;
                                                targetBlock.GetComponent<Block> ().typeID = typeID;
                                                break;
                                        }

                                    }

                                }
                            }
                        }

                    }

                    // This is logged after every grid-cell click, whether or not anything was
                    // placed.
                    LevelCreator.instance.SetLog ("PPPPlacing Object to " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("Frobble5")) {

                    // A click on a spawned Frobble5 reverts it. Its anchor cell shows its Image
                    // again and takes the selected palette piece as a plain sprite and typeID, and
                    // the two cells above become empty. This branch is tested before the general
                    // Frobble prefix, which would also match. Nothing happens without a selected
                    // piece or when that piece's typeID is 399.
                    if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 399) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        // The anchor is the prefab's parent, set when the piece was spawned.
                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;
                        Transform hiddenblock2 = null;

                        // The anchor's row and column are parsed exactly as on placement, so the
                        // pair found here is the same pair the placement hid.
                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                        // Example: anchor Row-006 block-3 frees Row-005 block-2 and block-3.
                        if (row_number % 2 == 0) {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));

                        } else {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                        }

                        hiddenblock1.GetComponent<Image> ().enabled = true;
                        hiddenblock2.GetComponent<Image> ().enabled = true;

                        // Freed cells always become empty here (typeID 0 and emptyBubble),
                        // whatever the random toggle says.
                        hiddenblock1.GetComponent<Block> ().typeID = 0;
                        hiddenblock2.GetComponent<Block> ().typeID = 0;

                        hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;
                        hiddenblock2.GetComponent<Image> ().sprite = emptyBubble;

                        // The selected piece is painted with no footprint or position checks, even
                        // if it is itself a multi-cell type; it appears as a plain sprite with its
                        // id.
                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        // Destroy takes effect at the end of the frame, so the log below can still
                        // read the piece's name.
                        Destroy (child_gameObject);
                    }

                    // This is logged even when the guard skipped the revert.
                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);
                } else if(child_gameObject.name.StartsWith ("Boss2Pin2_R")){

                        // Reverts a Boss2Pin2_R piece by freeing its single upper-right neighbour.
                        // It is tested before the plain Boss2Pin2 prefix, which would also match.
                        if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 399) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;

                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                        // The upper-right cell is column c from an even row or column c+1 from an
                        // odd row, the same cell case 193 hid.
                        if (row_number % 2 == 0) {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));

                        } else {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                        }

                        hiddenblock1.GetComponent<Image> ().enabled = true;

                        hiddenblock1.GetComponent<Block> ().typeID = 0;

                        // The freed cell is emptied and shown again, and the anchor is then
                        // repainted with the selected piece.
                        hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;

                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        Destroy (child_gameObject);
                    }

                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);

                } else if (child_gameObject.name.StartsWith ("Boss2Pin2_L")) {

                    // Reverts a Boss2Pin2_L piece by freeing its upper-left neighbour, matching
                    // case 194.
                    if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 399) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;

                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                        // Example: anchor Row-004 block-5 frees Row-003 block-4, while anchor
                        // Row-003 block-5 frees Row-002 block-5.
                        if (row_number % 2 == 0) {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));

                        } else {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                        }

                        hiddenblock1.GetComponent<Image> ().enabled = true;

                        hiddenblock1.GetComponent<Block> ().typeID = 0;

                        hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;

                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        Destroy (child_gameObject);
                    }

                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("Boss2Pin2")) {

                    // Reverts a plain Boss2Pin2 piece. Both sided variants were caught above, so
                    // only the unsuffixed clone reaches this test.
                    if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 399) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;

                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                            // The covered cell is the right neighbour in the anchor's row, found
                            // without a parity test just as on placement.
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));

                        hiddenblock1.GetComponent<Image> ().enabled = true;

                        hiddenblock1.GetComponent<Block> ().typeID = 0;

                        hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;

                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        Destroy (child_gameObject);
                    }

                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("Boss2Pin3_R")) {

                    // Reverts a Boss2Pin3_R piece by freeing the lower-left and upper-right cells.
                    // The two locals are assigned the other way round from placement, but the same
                    // pair is found.
                    if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 399) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;
                        Transform hiddenblock2 = null;

                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                        // Even example: anchor Row-004 block-5 frees Row-005 block-4 and Row-003
                        // block-5.
                        if (row_number % 2 == 0) {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                        } else {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                        }

                        hiddenblock1.GetComponent<Image> ().enabled = true;
                        hiddenblock2.GetComponent<Image> ().enabled = true;

                        hiddenblock1.GetComponent<Block> ().typeID = 0;
                        hiddenblock2.GetComponent<Block> ().typeID = 0;

                        hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;
                        hiddenblock2.GetComponent<Image> ().sprite = emptyBubble;

                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        Destroy (child_gameObject);
                    }

                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("Boss2Pin3_L")) {

                    // Reverts a Boss2Pin3_L piece by freeing the upper-left and lower-right cells,
                    // the pair case 197 hid.
                    if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 399) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;
                        Transform hiddenblock2 = null;

                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                        // Even example: anchor Row-004 block-5 frees Row-003 block-4 and Row-005
                        // block-5.
                        if (row_number % 2 == 0) {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                        } else {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                        }

                        hiddenblock1.GetComponent<Image> ().enabled = true;
                        hiddenblock2.GetComponent<Image> ().enabled = true;

                        hiddenblock1.GetComponent<Block> ().typeID = 0;
                        hiddenblock2.GetComponent<Block> ().typeID = 0;

                        hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;
                        hiddenblock2.GetComponent<Image> ().sprite = emptyBubble;

                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        Destroy (child_gameObject);
                    }

                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("Boss2Pin3")) {

                    // Reverts a plain Boss2Pin3 piece by freeing both same-row neighbours; its
                    // sided variants were matched above.
                    if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 399) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;
                        Transform hiddenblock2 = null;

                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                            // Example: anchor block-4 frees block-3 and block-5 in the same row.
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                        hiddenblock2 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));

                        hiddenblock1.GetComponent<Image> ().enabled = true;
                        hiddenblock2.GetComponent<Image> ().enabled = true;

                        hiddenblock1.GetComponent<Block> ().typeID = 0;
                        hiddenblock2.GetComponent<Block> ().typeID = 0;

                        hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;
                        hiddenblock2.GetComponent<Image> ().sprite = emptyBubble;

                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        Destroy (child_gameObject);
                    }

                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("Frobble") || child_gameObject.name.StartsWith ("Boss2Pin4")) {

                    // Handles Frobble, Frobble3, Frobble4 and Boss2Pin4 clones; Frobble5 was
                    // caught earlier. All of them cover the two cells below the anchor, which are
                    // freed first, and Frobble3 and Frobble4 then free their extra cells. The
                    // guard here skips typeID 344 instead of 399.
                    if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 344) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        // The anchor is the spawned piece's parent cell; its Image is shown again
                        // before being repainted.
                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;
                        Transform hiddenblock2 = null;
                        Transform hiddenblock3 = null;
                        Transform hiddenblock4 = null;
                        Transform hiddenblock5 = null;
                        Transform hiddenblock6 = null;
                        Transform hiddenblock7 = null;
                        Transform hiddenblock8 = null;
                        Transform hiddenblock9 = null;

                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                        // This is the lower pair that cases 34, 37, 38 and 199 all cover.
                        if (row_number % 2 == 0) {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                        } else {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                        }

                        hiddenblock1.GetComponent<Image> ().enabled = true;
                        hiddenblock2.GetComponent<Image> ().enabled = true;

                        // With LevelCreator's random toggle on, the lower pair gets typeID 31 and
                        // the random sprite instead of becoming empty. The extra cells of Frobble3
                        // and Frobble4 below are always emptied.
                        if (LevelCreator.instance.randomToggle.isOn) {
                            hiddenblock1.GetComponent<Block> ().typeID = 31;
                            hiddenblock2.GetComponent<Block> ().typeID = 31;

                            hiddenblock1.GetComponent<Image> ().sprite = randonBubble;
                            hiddenblock2.GetComponent<Image> ().sprite = randonBubble;
                        } else {
                            hiddenblock1.GetComponent<Block> ().typeID = 0;
                            hiddenblock2.GetComponent<Block> ().typeID = 0;

                            hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock2.GetComponent<Image> ().sprite = emptyBubble;
                        }

                        // Frobble3 also covered the two cells above and both same-row neighbours,
                        // as set by case 37.
                        if (child_gameObject.name.StartsWith ("Frobble3")) {

                            if (row_number % 2 == 0) {
                                // Example: anchor Row-004 block-5 frees Row-003 block-4 and
                                // block-5 here, and block-4 and block-6 of Row-004 just below.
                                hiddenblock3 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                hiddenblock4 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            } else {
                                hiddenblock3 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                hiddenblock4 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                            }

                            hiddenblock5 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                            hiddenblock6 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));

                            hiddenblock3.GetComponent<Image> ().enabled = true;
                            hiddenblock4.GetComponent<Image> ().enabled = true;
                            hiddenblock5.GetComponent<Image> ().enabled = true;
                            hiddenblock6.GetComponent<Image> ().enabled = true;

                            hiddenblock3.GetComponent<Block> ().typeID = 0;
                            hiddenblock4.GetComponent<Block> ().typeID = 0;
                            hiddenblock5.GetComponent<Block> ().typeID = 0;
                            hiddenblock6.GetComponent<Block> ().typeID = 0;

                            hiddenblock3.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock4.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock5.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock6.GetComponent<Image> ().sprite = emptyBubble;
                        } else if (child_gameObject.name.StartsWith ("Frobble4")) {

                            // Frobble4's extra cells are the three in row r+2 at columns c-1, c
                            // and c+1; its row r+1 pair was already freed above.
                            hiddenblock7 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                            hiddenblock8 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            hiddenblock9 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));

                            hiddenblock7.GetComponent<Image> ().enabled = true;
                            hiddenblock8.GetComponent<Image> ().enabled = true;
                            hiddenblock9.GetComponent<Image> ().enabled = true;

                            hiddenblock7.GetComponent<Block> ().typeID = 0;
                            hiddenblock8.GetComponent<Block> ().typeID = 0;
                            hiddenblock9.GetComponent<Block> ().typeID = 0;

                            hiddenblock7.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock8.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock9.GetComponent<Image> ().sprite = emptyBubble;
                        }

                        // The anchor takes the selected piece only after all the covered cells are
                        // freed.
                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        Destroy (child_gameObject);
                    }

                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("boss") || child_gameObject.name.StartsWith ("Boss2Pin5")) {

                    // Handles boss, boss2 and Boss2Pin5 clones. StartsWith is case-sensitive, so
                    // boss does not match the capitalised Boss2Pin names. All three share the
                    // three-cell lower footprint of case 51, which is freed first. The guard skips
                    // typeID 51.
                    if (CurrentSelectedObject != null && CurrentSelectedObject.GetComponent<Block> ().typeID != 51) {
                        int objectID = CurrentSelectedObject.GetComponent<Block> ().typeID;

                        Transform topper = child_gameObject.transform.parent;
                        topper.GetComponent<Image> ().enabled = true;

                        Transform hiddenblock1 = null;
                        Transform hiddenblock2 = null;
                        Transform hiddenblock3 = null;
                        Transform hiddenblock4 = null;
                        Transform hiddenblock5 = null;
                        Transform hiddenblock6 = null;
                        Transform hiddenblock7 = null;
                        Transform hiddenblock8 = null;

                        int row_number = int.Parse (topper.parent.parent.name.Substring (4, 3));
                        int column_number = int.Parse (topper.name.Substring (6));

                        // Example: anchor Row-002 block-5 frees Row-003 block-4 and block-5 plus
                        // Row-004 block-5.
                        if (row_number % 2 == 0) {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                        } else {
                            hiddenblock1 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            hiddenblock2 = blockContainer.Find ("Row-" + (row_number + 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                            hiddenblock3 = blockContainer.Find ("Row-" + (row_number + 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                        }

                        hiddenblock1.GetComponent<Image> ().enabled = true;
                        hiddenblock2.GetComponent<Image> ().enabled = true;
                        hiddenblock3.GetComponent<Image> ().enabled = true;

                        // The random toggle applies only to these three lower cells; the boss2
                        // cells freed below are always emptied.
                        if (LevelCreator.instance.randomToggle.isOn) {
                            hiddenblock1.GetComponent<Block> ().typeID = 31;
                            hiddenblock2.GetComponent<Block> ().typeID = 31;
                            hiddenblock3.GetComponent<Block> ().typeID = 31;

                            hiddenblock1.GetComponent<Image> ().sprite = randonBubble;
                            hiddenblock2.GetComponent<Image> ().sprite = randonBubble;
                            hiddenblock3.GetComponent<Image> ().sprite = randonBubble;
                        } else {
                            hiddenblock1.GetComponent<Block> ().typeID = 0;
                            hiddenblock2.GetComponent<Block> ().typeID = 0;
                            hiddenblock3.GetComponent<Block> ().typeID = 0;

                            hiddenblock1.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock2.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock3.GetComponent<Image> ().sprite = emptyBubble;
                        }

                        // boss2 also covered two cells in row r-1, one cell in row r-2 and both
                        // same-row neighbours, as set by case 52.
                        if (child_gameObject.name.StartsWith ("boss2")) {
                            if (row_number % 2 == 0) {
                                hiddenblock4 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                                hiddenblock5 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                hiddenblock6 = blockContainer.Find ("Row-" + (row_number - 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            } else {
                                hiddenblock4 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                                hiddenblock5 = blockContainer.Find ("Row-" + (row_number - 1).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));
                                hiddenblock6 = blockContainer.Find ("Row-" + (row_number - 2).ToString ("D3")).Find ("Row-Content/block-" + (column_number));
                            }

                            // The same-row pair finishes the eight cells that case 52 hid.
                            hiddenblock7 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number - 1));
                            hiddenblock8 = blockContainer.Find ("Row-" + (row_number).ToString ("D3")).Find ("Row-Content/block-" + (column_number + 1));

                            hiddenblock4.GetComponent<Image> ().enabled = true;
                            hiddenblock5.GetComponent<Image> ().enabled = true;
                            hiddenblock6.GetComponent<Image> ().enabled = true;
                            hiddenblock7.GetComponent<Image> ().enabled = true;
                            hiddenblock8.GetComponent<Image> ().enabled = true;

                            hiddenblock4.GetComponent<Block> ().typeID = 0;
                            hiddenblock5.GetComponent<Block> ().typeID = 0;
                            hiddenblock6.GetComponent<Block> ().typeID = 0;
                            hiddenblock7.GetComponent<Block> ().typeID = 0;
                            hiddenblock8.GetComponent<Block> ().typeID = 0;

                            hiddenblock4.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock5.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock6.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock7.GetComponent<Image> ().sprite = emptyBubble;
                            hiddenblock8.GetComponent<Image> ().sprite = emptyBubble;
                        }

                        // The anchor is repainted last with the selected piece and its id.
                        topper.GetComponent<Image> ().sprite = CurrentSelectedObject.GetComponent<Image> ().sprite;
                        topper.GetComponent<Block> ().typeID = objectID;

                        Destroy (child_gameObject);
                    }

                    LevelCreator.instance.SetLog ("Placing Object to " + child_gameObject.name);
                } else if (child_gameObject.name.StartsWith ("Seed-Content")) {
                    // Selecting a seed tints the clicked entry as selected and sets the previous
                    // entry back to the unselected colour.
                    Color backupColor = new Color (0.9f, 0.5f, 0.5f, 0.8f);
                    child_gameObject.GetComponent<Image> ().color = backupColor;
                    if (CurrentSelectedSeed != null && CurrentSelectedSeed != child_gameObject) {
                        Color oldColor = new Color (0.416f, 0.596f, 0.558f, 1f);
                        CurrentSelectedSeed.GetComponent<Image> ().color = oldColor;
                    }
                    // From here the seed stays selected until another entry is clicked; selecting
                    // a palette piece does not clear it.
                    CurrentSelectedSeed = child_gameObject;
                    // The seed id is read from the Text on the entry's first child. A non-numeric
                    // label makes int.Parse throw, leaving the entry selected and tinted but the
                    // preview unchanged.
                    SeedExplorer.instance.currentSelectedSeedId = int.Parse (CurrentSelectedSeed.transform.GetChild (0).GetComponent<Text> ().text);

                    Transform SeedMoverContent = null;
                    Transform currentRow = null;

                    // Every preview cell is first hidden and reset to half-transparent white, so
                    // cells from a previously shown seed do not linger.
                    foreach (Transform level in SeedMover.transform.Find ("Container/SubContainer").transform) {
                        foreach (Transform level_row in level) {
                            Color backupColor2 = new Color (1f, 1f, 1f, 0.5f);
                            level_row.GetComponent<Image> ().color = backupColor2;

                            level_row.GetComponent<Image> ().enabled = false;
                        }
                    }
                    // Copies the seed's rows into the preview. Each seed row maps to a preview row
                    // through the characters from index 6 of its name: Row-003 gives 3, which
                    // finds preview row Row-3.
                    foreach (Transform level_content in CurrentSelectedSeed.transform) {
                        // The loop stops at the first child whose name from index 6 is 9, such as
                        // Row-009, so only the rows before it are previewed. Substring(6) runs on
                        // every child, including the label at index 0, so every child name needs
                        // at least six characters.
                        if (level_content.name.Substring (6) == "9") {
                            break;
                        }
                        // Only children named with Row- are copied, so the label child is skipped
                        // here even though it passed the test above.
                        if (level_content.name.Contains ("Row-")) {
                            SeedMoverContent = level_content.Find ("Row-Content").transform;
                            currentRow = SeedMover.transform.Find ("Container/SubContainer/Row-" + level_content.name.Substring (6)).transform;

                            foreach (Transform row_content in SeedMoverContent) {
                                // Preview cells are matched by the seed cell's name, so both grids
                                // must use the same block- names; each matched cell is shown with
                                // the seed cell's sprite.
                                currentRow.Find ("" + row_content.name).transform.GetComponent<Image> ().enabled = true;
                                currentRow.Find ("" + row_content.name).transform.GetComponent<Image> ().sprite = row_content.GetComponent<Image> ().sprite;
                                // Cells showing the circle-64 sprite are drawn at alpha 0.1,
                                // almost transparent; all others keep the 0.5 alpha set during the
                                // reset.
                                if (currentRow.Find ("" + row_content.name).transform.GetComponent<Image> ().sprite.name == "circle-64") {
                                    Color backupColor2 = new Color (1f, 1f, 1f, 0.1f);
                                    currentRow.Find ("" + row_content.name).transform.GetComponent<Image> ().color = backupColor2;
                                }
                            }
                        }

                    }

                    // Clearing the palette selection makes the next grid click stamp this seed,
                    // because the object branches are tested before the seed branch.
                    CurrentSelectedObject = null;

                    LevelCreator.instance.SetLog ("Placing Seed to " + child_gameObject.name);
                }

            }

        }

    }

    /// <summary>
    /// Drives the seed preview every frame, independently of clicks. It is shown and moved only
    /// while its three conditions hold, and hidden otherwise.
    /// </summary>
    void Update () {

        // All three must hold: the left button is down, a seed is selected, and LevelCreator's
        // active content has a name containing SeedExplorer.
        if (Input.GetMouseButton (0) && CurrentSelectedSeed != null && LevelCreator.instance.CurrentActiveContent.name.Contains ("SeedExplorer")) {
            // Camera.main must exist. The world point's z is dropped when MoveTowards works in
            // Vector2, so the preview's z becomes 0.
            Vector3 mousepos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
            SeedMover.SetActive (true);
            // The preview moves at most 15 world units per second, for example 0.25 units in a
            // 1/60 second frame, so it trails a fast drag instead of snapping to the cursor.
            SeedMover.transform.position = Vector2.MoveTowards (SeedMover.transform.position, mousepos, 15f * Time.deltaTime);

        } else if (SeedMover.activeSelf) {
            // The preview is hidden in the first frame any condition fails, for example when the
            // button is released.
            SeedMover.SetActive (false);
        }

    }
}
