/*
 * Block panels that the player controller opens by block name, plus item slots that copy their
 * contents into the targeted chunk's per-block data. ChestVUI and FurnaceVUI bind on open to the
 * chunk and index the controller is highlighting, read that block's JSON record into their child
 * slots, and mark themselves enabled. After that, each change to a ChestItemSlot or
 * FurnaceItemSlot calls UpdateData with the slot's sibling index, which rewrites that one entry of
 * the record. A slot's position under content is therefore its index in the stored items array.
 * CraftingTableVUI only shows or hides its objects.
 */
using Voxel_World_Gen;
using UnityEngine;
using TMPro;

/// <summary>
/// Each change runs the base slot logic first, then writes the slot's new content back to the bound
/// chest.
/// </summary>
public class ChestItemSlot : ItemSlot
{
    public ChestVUI toUpdate;

    public override void Fill(Item I, int quan)
    {
        base.Fill(I, quan);

        toUpdate.UpdateData(transform.GetSiblingIndex());
    }

    public override int Add(int quan)
    {
        int temp = base.Add(quan);
        toUpdate.UpdateData(transform.GetSiblingIndex());
        return temp;
    }

    public override int Split(int request)
    {
        int temp = base.Split(request);
        toUpdate.UpdateData(transform.GetSiblingIndex());
        return temp;
    }

    public override void Swap(ItemSlot toSwap)
    {
        base.Swap(toSwap);
        toUpdate.UpdateData(transform.GetSiblingIndex());
    }

    public override void Clear()
    {
        base.Clear();
        toUpdate.UpdateData(transform.GetSiblingIndex());
    }
}
public class ChestVUI : MonoBehaviour, IVoxelPlayerUI
{
    public string blockName;
    public string[] IUIToEnable;
    public Transform content;
    public Chunk chestChunk;
    public int index;
    /// <summary>
    /// Set only after a chest has been loaded and lowered on close, so the Fill and Clear calls
    /// during loading write nothing back while it is still false.
    /// </summary>
    public bool enabled;


    public string BlockName()
    {
        return blockName;
    }

    public string[] Toggle(bool e)
    {
        gameObject.SetActive(e);
        // An open panel frees and shows the cursor; closing locks it again for mouse look.
        Cursor.visible = e;
        Cursor.lockState = e ? CursorLockMode.None : CursorLockMode.Locked;

        if (e && World.current.chunkByPos.TryGetValue(VoxelPlayerController.current.highlightChunk, out chestChunk))
        {
            index = VoxelPlayerController.current.highlightIndex;
            if (chestChunk.TIDByIndex(index) != null)
            {
                ChestData cd = new ChestData();
                // Pre-sized to ten entries, which remain if the stored JSON has no items field,
                // since FromJsonOverwrite leaves absent fields unchanged.
                cd.items = new ItemNameAndQuantity[10];
                JsonUtility.FromJsonOverwrite(chestChunk.TIDByIndex(index).data, cd);
                for (int i = 0; i < 10; i++)
                {
                    // An entry with a null or empty name clears its slot.
                    if (cd.items[i] != null && cd.items[i].name != null && cd.items[i].name != "")
                    {
                        content.GetChild(i).GetComponent<ChestItemSlot>().Fill(InventoryController.current.itemByName[cd.items[i].name].item, cd.items[i].quantity);

                    }
                    else
                    {
                        content.GetChild(i).GetComponent<ChestItemSlot>().Clear();
                    }
                }
                enabled = true;
            }
        }
        else
        {
            enabled = false;
        }

        // The controller opens or closes the named panels together with this one.
        return IUIToEnable;
    }
    public void UpdateData(int childIndex)
    {
        if (!enabled)
        {


            return;
        }
        if (chestChunk.TIDByIndex(index) != null)
        {
            ChestData cd = new ChestData();
            JsonUtility.FromJsonOverwrite(chestChunk.TIDByIndex(index).data, cd);
            if (content.GetChild(childIndex).GetComponent<ChestItemSlot>().item != null)
            {
                // An emptied slot is stored with a null name and a quantity of 0.
                cd.items[childIndex] = new ItemNameAndQuantity(content.GetChild(childIndex).GetComponent<ChestItemSlot>().item.name, content.GetChild(childIndex).GetComponent<ChestItemSlot>().quantity);
            }
            else
            {
                cd.items[childIndex] = new ItemNameAndQuantity(null, 0);
            }
            // Every TID at this index gets the new JSON and the parsed object.
            for (int b = 0; b < chestChunk.TIDs.Count; b++)
            {
                if (chestChunk.TIDs[b].index == index)
                {
                    chestChunk.TIDs[b].data = JsonUtility.ToJson(cd);
                    chestChunk.TIDs[b].dataInterface = cd;
                }
            }

        }
    }
}
public class CraftingTableVUI : MonoBehaviour, IVoxelPlayerUI
{
    public string blockName;
    public string[] IUIToEnable;
    public GameObject[] OBJs;

    public string BlockName()
    {
        return blockName;
    }

    /// <summary>
    /// Shows or hides its objects only; the cursor is left as it is.
    /// </summary>
    public string[] Toggle(bool e)
    {
        foreach (GameObject G in OBJs)
        {
            G.SetActive(e);
        }
        return IUIToEnable;
    }

}
public class FurnaceItemSlot : ItemSlot
{
    /// <summary>
    /// The slot's entry in the furnace record; UpdateData stores this same object into the items
    /// array.
    /// </summary>
    public ItemNameAndQuantity toModify;
    public override void Fill(Item I, int quan)
    {
        base.Fill(I, quan);
        toModify = new ItemNameAndQuantity(I.name, quan);
        FurnaceVUI.current.UpdateData(transform.GetSiblingIndex());
    }

    public override int Add(int quan)
    {
        int temp = base.Add(quan);
        toModify.quantity = quantity;
        FurnaceVUI.current.UpdateData(transform.GetSiblingIndex());
        return temp;
    }


    public override int Split(int request)
    {
        int temp = base.Split(request);
        toModify.quantity = quantity;
        if (item == null)
        {
            // When Split empties the slot, the name is cleared too.
            toModify.name = null;
        }
        FurnaceVUI.current.UpdateData(transform.GetSiblingIndex());
        return temp;
    }

    public override void Swap(ItemSlot toSwap)
    {
        base.Swap(toSwap);
        toModify = new ItemNameAndQuantity(item != null ? item.name : null, quantity);
        FurnaceVUI.current.UpdateData(transform.GetSiblingIndex());
    }

    public override void Clear()
    {
        base.Clear();
        toModify.name = null;
        toModify.quantity = 0;
        FurnaceVUI.current.UpdateData(transform.GetSiblingIndex());
    }
}
public interface IVoxelPlayerUI
{
    // Opens or closes the panel; returns the names of the panels it brings along.
    string[] Toggle(bool e);
    /// <summary>
    /// The key under which the controller stores this panel in UIByName, matched against the
    /// targeted block's name.
    /// </summary>
    string BlockName();
}
public class FurnaceVUI : MonoBehaviour, IVoxelPlayerUI
{
    public static FurnaceVUI current;
    public string blockName;
    public string[] IUIToEnable;
    public Transform content;
    public Chunk furnaceChunk;
    public int index;
    public bool enabled;

    void Awake()
    {
        current = this;
    }

    public string BlockName()
    {
        return blockName;
    }

    public string[] Toggle(bool e)
    {
        gameObject.SetActive(e);
        Cursor.visible = e;
        Cursor.lockState = e ? CursorLockMode.None : CursorLockMode.Locked;

        // Loads the furnace at the highlighted block into the three slots, each with its own record.
        if (e && World.current.chunkByPos.TryGetValue(VoxelPlayerController.current.highlightChunk, out furnaceChunk))
        {
            index = VoxelPlayerController.current.highlightIndex;
            if (furnaceChunk.TIDByIndex(index) != null)
            {
                FurnaceData fd = new FurnaceData();
                JsonUtility.FromJsonOverwrite(furnaceChunk.TIDByIndex(index).data, fd);
                for (int i = 0; i < 3; i++)
                {
                    FurnaceItemSlot slot = content.GetChild(i).GetComponent<FurnaceItemSlot>();
                    // Must exist before Fill or Clear runs, because Clear writes into it.
                    slot.toModify = new ItemNameAndQuantity();
                    if (fd.items[i] != null && fd.items[i].name != null && fd.items[i].name != "")
                    {
                        slot.Fill(InventoryController.current.itemByName[fd.items[i].name].item, fd.items[i].quantity);
                    }
                    else
                    {
                        slot.Clear();
                    }
                }
                enabled = true;
            }
        }
        else
        {
            enabled = false;
        }

        return IUIToEnable;
    }
    public void UpdateData(int childIndex)
    {
        // Skips writes while no furnace is bound, as during loading.
        if (!enabled || furnaceChunk.TIDByIndex(index) == null)
        {
            return;
        }
        FurnaceData fd = new FurnaceData();
        JsonUtility.FromJsonOverwrite(furnaceChunk.TIDByIndex(index).data, fd);
        // Replaces one entry of the record with the slot's own record, then rewrites every TID at
        // this index.
        fd.items[childIndex] = content.GetChild(childIndex).GetComponent<FurnaceItemSlot>().toModify;
        foreach (TID t in furnaceChunk.TIDs)
        {
            if (t.index == index)
            {
                t.data = JsonUtility.ToJson(fd);
                t.dataInterface = fd;
            }
        }
    }
}
