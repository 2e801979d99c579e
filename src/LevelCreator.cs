/*
 * The controller of the "LevelCreator" scene, the level designer's editor (CreatorUI opens it).
 * The editor tools reach it through LevelCreator.instance: BlockPlacer reads the level's row count
 * from txtRowCount and the random toggle (cells freed by a removed piece become random bubbles
 * instead of empty ones), and logs each selection and placement with SetLog; SeedGenerator and
 * SeedExplorer paint a block id with getBlockSpriteFromID. The ids and their sprites are those of
 * the palette pieces (the "Obj-" objects under ObjectsContent, each an Image with a Block typeID).
 * CurrentActiveContent is the editor panel in view (as the scene sets it); BlockPlacer drags a seed
 * preview only while that is the seed explorer panel. The seed explorer's show button lists the seed
 * library anew, filtered by the explorer's count box and seed type list.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCreator : MonoBehaviour
{
    public static LevelCreator instance;

    public InputField txtRowCount;
    public Toggle randomToggle;
    public Text txtLog;

    /// <summary>
    /// The palette: parent of the "Obj-" pieces a designer picks to place.
    /// </summary>
    public Transform ObjectsContent;

    /// <summary>
    /// Sprite of an id no palette piece carries, such as 0, the empty cell.
    /// </summary>
    public Sprite emptyBlockSprite;

    public GameObject CurrentActiveContent;

    /// <summary>
    /// The seed explorer's filter: a count that a seed's rows, columns or ID must match (blank lists
    /// every seed), and the seed type (0 lists every type).
    /// </summary>
    public InputField txtSeedFilter;
    public Dropdown ddSeedFilterType;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void SetLog(string log)
    {
        txtLog.text = txtLog.text + "\n " + log;
    }

    public Sprite getBlockSpriteFromID(int blockID)
    {
        foreach (Block piece in ObjectsContent.GetComponentsInChildren<Block>(true))
        {
            if (piece.typeID == blockID && piece.GetComponent<Image>() != null)
            {
                return piece.GetComponent<Image>().sprite;
            }
        }
        return emptyBlockSprite;
    }

    public void OnShowSeedsButtonPressed()
    {
        foreach (Transform seed in SeedExplorer.instance.BlockRoot.transform)
        {
            Destroy(seed.gameObject);
        }
        int count;
        bool isFilter = int.TryParse(txtSeedFilter.text, out count);
        SeedExplorer.instance.DisplaySeedLibrary(isFilter, count, ddSeedFilterType.value);
    }
}
