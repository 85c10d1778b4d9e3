/*
 * Builds the world, the player and its child objects, the inventory and four UI panels, setting
 * their fields as a scene would, and registers each slot container by name in slots. Program calls
 * Build once, then Frames to run the host loop, Drag to drop one slot on another, and Print to
 * render the player's state, target blocks and filled slots as text. Build must run first: it
 * resets the host and the slot registry, and the other methods read what it made through slots,
 * World.current or VoxelPlayerController.current.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Voxel_World_Gen;

// Builds the game's scene in code, as the scene file and the inspector would hold it, and shows
// what the screen would.
public static class SceneBuilder
{
    // The slots of the inventory, hotbar, chest and furnace, by that name.
    public static Dictionary<string, Transform> slots = new Dictionary<string, Transform>();

    public static VoxelPlayerController Build(string savesPath)
    {
        // Clearing the host first drops the behaviours, coroutines and input of any earlier scene,
        // so a second Build starts from nothing.
        Host.Clear();
        slots.Clear();
        // The path must be set before AddComponent<World>, because the host calls World.Awake
        // inside AddComponent, and Awake loads the save from this path.
        World.savesPath = savesPath;
        World world = new GameObject("World").AddComponent<World>();
        // These values land after Awake but before Start, which runs on the first frame and may
        // replace seed and renderDistance from PlayerData.txt.
        world.seed = 1234;
        world.renderDistance = new Vector3Int(2, 2, 2);
        world.chunksRenderPerFrame = 2;
        world.chunksToPoolPerFrame = 4;
        // A block's ID is its index here: Air 0, Grass 1, Dirt 2, Stone 3, Chest 4, CraftingTable
        // 5, Furnace 6; Air must stay at 0, since VoxelPhysics treats only IDs above 0 as blocks.
        world.blocks = new List<Block> { NewBlock("Air", 0, false), NewBlock("Grass", 0.6f, false), NewBlock("Dirt", 0.5f, false), NewBlock("Stone", 3, false), NewBlock("Chest", 1, true), NewBlock("CraftingTable", 1, false), NewBlock("Furnace", 3, true) };

        GameObject p = new GameObject("Player");
        // The start lies in the chunk at (0, 32, 0), above the highest ground HeightByNoise gives
        // (32, for noise 1).
        p.transform.position = new Vector3(12.5f, 40, 12.5f);
        CharacterController cc = p.AddComponent<CharacterController>();
        // VoxelPhysics.CalculateBounds turns these into half-extents of (0.4, 0.9, 0.4).
        cc.radius = 0.4f;
        cc.height = 1.8f;
        VoxelPhysics physics = p.AddComponent<VoxelPhysics>();
        VoxelPlayerController player = p.AddComponent<VoxelPlayerController>();
        player.characterController = cc;
        player.physV = physics;
        GameObject cam = Child(p, "Camera");
        // Child kept the camera at the world origin, which left a local offset of (-12.5, -40,
        // -12.5); this puts it 0.7 above the player's centre instead.
        cam.transform.localPosition = new Vector3(0, 0.7f, 0);
        cam.AddComponent<Camera>();
        player.highlightBlockOBJ = new GameObject("Highlight");
        player.highlightBlockOBJ.AddComponent<MeshFilter>().mesh = new Mesh();
        player.highlightBlockOBJ.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        // Print shows "none" for the highlight and place targets while these objects are inactive.
        player.highlightBlockOBJ.SetActive(false);
        player.placeBlockOBJ = new GameObject("Place");
        player.placeBlockOBJ.SetActive(false);
        player.loadingScreen = new GameObject("Loading");
        // Print reads this text as child 0 of the loading screen.
        Child(player.loadingScreen, "Text").AddComponent<TMP_Text>();
        player.sun = new GameObject("Sun");
        player.torch = new GameObject("Torch");
        player.displayDebuggerOBJ = new GameObject("Debugger");
        player.displayBlockDebuggerOBJ = new GameObject("Block Debugger");
        for (int i = 0; i < 5; i++)
        {
            Child(player.displayBlockDebuggerOBJ, "Line").AddComponent<TMP_Text>();
        }
        player.displayChunkDebuggerOBJ = new GameObject("Chunk Debugger");
        player.aboveGroundSkybox = new Material();
        player.belowGroundSkybox = new Material();
        player.walkSpeed = 4;
        player.sprintSpeed = 7;
        player.jumpHeight = 1.5f;
        player.reach = 5;
        player.toughnessDefault = 1;
        player.blockCanBreak = new Color(1, 1, 1);
        player.blockUnbreakable = new Color(1, 0, 0);
        player.blockBroken = new Color(0, 0, 0);
        ToolItem pickaxe = new ToolItem { name = "Pickaxe", maxStack = 1, toughness = 5, speedMult = 2 };
        player.toolItems.Add(pickaxe);
        ItemGameObject lantern = new ItemGameObject { name = "Lantern", OBJ = new GameObject("Lantern") };
        player.gameObjectItems.Add(lantern);

        InventoryController inventory = new GameObject("Inventory Controller").AddComponent<InventoryController>();
        player.inventory = inventory;
        // The hotbar container is a child of the inventory container, so content's slots list as
        // Inventory 0 to 26 and then Hotbar 0 to 8, 36 in all, the order used to save and load
        // them.
        inventory.content = Slots<ItemSlot>(inventory.gameObject, "Inventory", 27);
        inventory.hotbar = Slots<ItemSlot>(inventory.content.gameObject, "Hotbar", 9);
        // Paired by index with quantities: Dirt x16, Pickaxe x1, Chest x2, Furnace x1,
        // CraftingTable x1 and Lantern x1 go into hotbar slots 0 to 5.
        Item[] start = { world.blocks[2], pickaxe, world.blocks[4], world.blocks[6], world.blocks[5], lantern };
        int[] quantities = { 16, 1, 2, 1, 1, 1 };
        for (int i = 0; i < start.Length; i++)
        {
            // When a save with items was loaded, InventoryController.Start later overwrites these
            // slots from it.
            inventory.hotbar.GetChild(i).GetComponent<ItemSlot>().Fill(start[i], quantities[i]);
        }

        // Each panel is a root object, not a child of the player, so destroying the player at the
        // end leaves them alone.
        CraftingTableVUI hand = Panel<CraftingTableVUI>("Hand");
        hand.blockName = "Hand";
        hand.IUIToEnable = new string[0];
        hand.OBJs = new GameObject[] { hand.gameObject };
        CraftingTableVUI table = Panel<CraftingTableVUI>("CraftingTable");
        table.blockName = "CraftingTable";
        table.IUIToEnable = new string[] { "Hand" };
        table.OBJs = new GameObject[] { table.gameObject };
        ChestVUI chest = Panel<ChestVUI>("Chest");
        chest.blockName = "Chest";
        chest.IUIToEnable = new string[] { "Hand" };
        chest.content = Slots<ChestItemSlot>(chest.gameObject, "Chest", 10);
        foreach (ChestItemSlot slot in chest.content.GetComponentsInChildren<ChestItemSlot>())
        {
            slot.toUpdate = chest;
        }
        FurnaceVUI furnace = Panel<FurnaceVUI>("Furnace");
        furnace.blockName = "Furnace";
        furnace.IUIToEnable = new string[] { "Hand" };
        furnace.content = Slots<FurnaceItemSlot>(furnace.gameObject, "Furnace", 3);
        // Print lists the open panels in this order.
        player.UIOBJs = new GameObject[] { hand.gameObject, table.gameObject, chest.gameObject, furnace.gameObject };
        return player;
    }

    /// <summary>
    /// maxStack stays at Item's 64 and notVoxel at false.
    /// </summary>
    static Block NewBlock(string name, float toughness, bool isTID)
    {
        return new Block { name = name, toughness = toughness, isTID = isTID };
    }

    /// <summary>
    /// The host runs the new component's Awake inside AddComponent, before this returns.
    /// </summary>
    static T Panel<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// SetParent keeps the child's world position, so a child made at the origin under a parent at
    /// P gets localPosition -P until the caller sets it.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// Each slot is named after its container, as "Chest 0" to "Chest 9"; registering under a name
    /// already present replaces the earlier container in slots.
    /// </summary>
    static Transform Slots<T>(GameObject parent, string name, int count) where T : ItemSlot, new()
    {
        GameObject container = Child(parent, name);
        for (int i = 0; i < count; i++)
        {
            Child(container, name + " " + i).AddComponent<T>();
        }
        slots[name] = container.transform;
        return container.transform;
    }

    public static void Frames(int count)
    {
        // A count of zero or less runs no frame.
        for (int i = 0; i < count; i++)
        {
            Host.Frame();
        }
    }

    // Drops one slot on another, as the pointer would.
    public static void Drag(string fromPanel, int from, string toPanel, int to)
    {
        // Only pointerDrag is set, and OnDrop swaps the target slot with this one, so dropping on
        // an empty slot moves the stack; an unknown panel name throws KeyNotFoundException and an
        // index past the container's children throws from the child list.
        PointerEventData eventData = new PointerEventData();
        eventData.pointerDrag = slots[fromPanel].GetChild(from).gameObject;
        slots[toPanel].GetChild(to).GetComponent<ItemSlot>().OnDrop(eventData);
    }

    // The block's name at a world position, or null where no chunk is made.
    public static string BlockAt(Vector3 pos)
    {
        if (!World.current.GetChunk(pos, out Chunk chunk))
        {
            return null;
        }
        // Worked: pos (12.5, 30.5, 3) lies in the chunk at (0, 16, 0), local (12.5, 14.5, 3),
        // index 12 + 14*16 + 3*256 = 1004.
        return World.current.blocks[chunk.blockIDs[ChunkInfo.indexByLocalPos(pos - chunk.transform.position)]].name;
    }

    public static string Print()
    {
        VoxelPlayerController player = VoxelPlayerController.current;
        StringBuilder s = new StringBuilder();
        s.AppendLine("Player: " + player.transform.position);
        s.Append("Panels open:");
        foreach (GameObject panel in player.UIOBJs)
        {
            // Each active panel adds a space and its name, so with none open the line is "Panels
            // open:" alone.
            s.Append(panel.activeSelf ? " " + panel.name : "");
        }
        s.AppendLine();
        s.AppendLine("Loading screen: " + On(player.loadingScreen) + ", " + Text(player.loadingScreen, 0));
        s.AppendLine("Highlight: " + Target(player.highlightBlockOBJ));
        s.AppendLine("Place: " + Target(player.placeBlockOBJ));
        s.AppendLine("Sun: " + On(player.sun) + ", torch: " + On(player.torch) + ", fog: " + (RenderSettings.fog ? "on" : "off"));
        s.AppendLine("Debugger: " + On(player.displayDebuggerOBJ) + ", chunk debugger: " + On(player.displayChunkDebuggerOBJ) + " at " + player.displayChunkDebuggerOBJ.transform.position);
        s.AppendLine("Block debugger: " + On(player.displayBlockDebuggerOBJ) + ", " + Text(player.displayBlockDebuggerOBJ, 0) + ", " + Text(player.displayBlockDebuggerOBJ, 2) + ", " + Text(player.displayBlockDebuggerOBJ, 4));
        s.AppendLine("Selected hotbar slot: " + InventoryController.current.selected);
        // Only slots that hold an item are printed, as "Hotbar 0: Dirt x16".
        foreach (KeyValuePair<string, Transform> panel in slots)
        {
            for (int i = 0; i < panel.Value.childCount; i++)
            {
                ItemSlot slot = panel.Value.GetChild(i).GetComponent<ItemSlot>();
                // The Inventory container's last child is the Hotbar container, which has no
                // ItemSlot, so slot can be null here; its slots print under "Hotbar" instead.
                if (slot != null && slot.item != null)
                {
                    s.AppendLine(panel.Key + " " + i + ": " + slot.item.name + " x" + slot.quantity);
                }
            }
        }
        return s.ToString();
    }

    static string On(GameObject obj)
    {
        return obj.activeSelf ? "on" : "off";
    }

    static string Text(GameObject obj, int child)
    {
        // The child must hold a TMP_Text, whose text is wrapped in double quotes.
        return "\"" + obj.transform.GetChild(child).GetComponent<TMP_Text>().text + "\"";
    }

    static string Target(GameObject obj)
    {
        // For an object at a cell's centre, taking half a cell off gives the cell's lower corner,
        // e.g. (12.5, 30.5, 3.5) to (12, 30, 3), which BlockAt reads as the same cell.
        Vector3 pos = obj.transform.position - new Vector3(0.5f, 0.5f, 0.5f);
        return obj.activeSelf ? pos + " " + BlockAt(pos) : "none";
    }
}
