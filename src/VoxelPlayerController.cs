/*
 * Drives a first-person voxel player. Start registers every world block, tool item and object item
 * in the inventory and collects the block panels, then Loading keeps the game paused until the
 * chunk around the player has rendered and the chunk queues are empty. Each unpaused frame, Update
 * checks the current chunk and the player's depth, picks the held tool, and updates the targeted
 * block. It then moves the body through Velocity's per-axis collision checks, and BlockLookingAt
 * places blocks or starts the Breaking coroutine. The block panels read highlightChunk and
 * highlightIndex when they open, and the breaking flag holds the current target while a block is
 * being mined.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Voxel_World_Gen;
using TMPro;

[System.Serializable]
public class CustomItem : Item
{

}
[System.Serializable]
public class ToolItem : CustomItem
{
    /// <summary>
    /// Compared with a block's toughness: a block tougher than this takes twice its toughness in
    /// seconds to break and drops nothing.
    /// </summary>
    public float toughness;
    /// <summary>
    /// Divides the break time of blocks this tool is tough enough for; 1 leaves it unchanged.
    /// </summary>
    public float speedMult;
}
[System.Serializable]
public class ItemGameObject : CustomItem
{
    public GameObject OBJ;
    public List<GameObject> randomizedObjects;
    public Vector3 size;
}

/// <summary>
/// Record written as JSON to PlayerData.txt in OnDestroy when the world has saving enabled.
/// </summary>
public class PlayerData
{
    public Vector3 pos;
    public Vector3Int renderDis;
    public int seed;
    public PlayerData()
    {

    }
    public PlayerData(Vector3 position, Vector3Int renderDistance, int seed)
    {
        pos = position;
        renderDis = renderDistance;
        this.seed = seed;
    }
}

public class VoxelPlayerController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Panels keyed by the name each one reports. A right-clicked block opens the panel stored
    /// under its name, and the inventory button opens the one under "Hand".
    /// </summary>
    [HideInInspector]
    public Dictionary<string, IVoxelPlayerUI> UIByName = new Dictionary<string, IVoxelPlayerUI>();
    public List<ToolItem> toolItems = new List<ToolItem>();
    /// <summary>
    /// Filled in Start from toolItems by name; Dictionary.Add throws if two tools share a name, and
    /// the same holds for the object item table below.
    /// </summary>
    public Dictionary<string, ToolItem> conversionToolTable = new Dictionary<string, ToolItem>();
    public List<ItemGameObject> gameObjectItems = new List<ItemGameObject>();
    public Dictionary<string, ItemGameObject> conversionGameObjectTable = new Dictionary<string, ItemGameObject>();
    public Transform cam;
    /// <summary>
    /// Set in Awake so that block panels can read the highlight fields during their own Toggle.
    /// </summary>
    public static VoxelPlayerController current;
    public InventoryController inventory;
    public GameObject[] UIOBJs;
    public IVoxelPlayerUI[] UIs;
    public CharacterController characterController;
    public VoxelPhysics physV;
    public GameObject loadingScreen;
    public GameObject sun;
    public GameObject torch;
    [HideInInspector]
    public Vector3Int renderDistance;
    [HideInInspector]
    public int seed;
    public float walkSpeed;
    public float sprintSpeed;
    public float jumpHeight;
    bool jumping;
    private bool paused = false;
    [HideInInspector]
    public bool editingText;
    public bool activeChunk;
    /// <summary>
    /// Vertical speed. It is in units per second while walking or falling, but a per-frame distance
    /// while JumpDelay runs, because Velocity then skips the deltaTime scaling for y.
    /// </summary>
    private float ySpeed = 0;
    public GameObject blockText;
    public Material aboveGroundSkybox;
    public Material belowGroundSkybox;
    private Color previousAmbientColor;

    [HideInInspector]
    public Vector3 highlightChunk, placeChunk;
    [Header("BlockStuff")]
    public GameObject highlightBlockOBJ;
    MeshFilter highlightBlockMeshFilter;
    Mesh highlightBlockDefaultMesh;
    Material highlightMat;
    /// <summary>
    /// Both fall back to nullBlock, whose name "null" is the sentinel the checks below test for.
    /// </summary>
    Block highlightBlock = new Block(), placeBlock = new Block();
    public Block nullBlock;
    public GameObject placeBlockOBJ;
    [HideInInspector]
    public int highlightIndex, placeIndex;

    public float reach;
    public float toughnessDefault;
    /// <summary>
    /// Built in Start from toughnessDefault with a speed multiplier of 1; used whenever the held
    /// item is not a tool.
    /// </summary>
    ToolItem toolDefault;
    ToolItem tool;
    private bool lookingUpdate;
    /// <summary>
    /// True while a Breaking coroutine runs; BlockLookingAt then keeps the current target and
    /// starts no second coroutine.
    /// </summary>
    bool breaking;
    public Color blockCanBreak;
    public Color blockUnbreakable;
    public Color blockBroken;
    bool displayDebugger;
    public bool displayBlockDebugger;
    bool displayChunkDebugger;
    [Header("Debuggers")]
    public GameObject displayDebuggerOBJ;
    public GameObject displayBlockDebuggerOBJ;
    public GameObject displayChunkDebuggerOBJ;
    #endregion
    void Awake()
    {
        current = this;
    }
    void Start()
    {
        cam = Camera.main.transform;


        // The sentinel must exist before the raycast and the debug checks read the names of
        // placeBlock and highlightBlock.
        nullBlock = new Block();
        nullBlock.name = "null";
        placeBlock = nullBlock;
        highlightBlock = nullBlock;



        highlightBlockMeshFilter = highlightBlockOBJ.GetComponent<MeshFilter>();
        highlightBlockDefaultMesh = highlightBlockMeshFilter.mesh;
        Cursor.lockState = CursorLockMode.Locked;

        Cursor.visible = false;

        // Adds each world block as an item unless the inventory already has an item of that name.
        // The new itemByName entry wraps the item just appended, hence the Count - 1 index.
        foreach (Block b in World.current.blocks)
        {
            if (!inventory.itemByName.ContainsKey(b.name))
            {
                inventory.items.Add(b);
                inventory.itemByName.Add(b.name, new ItemQuantitySlots(inventory.items[inventory.items.Count - 1]));
            }
        }

        //add any other items or overrides to inventory controller
        foreach (ToolItem I in toolItems)
        {
            conversionToolTable.Add(I.name, I);
            if (!inventory.itemByName.ContainsKey(I.name))
            {
                inventory.items.Add(I);
                inventory.itemByName.Add(I.name, new ItemQuantitySlots(inventory.items[inventory.items.Count - 1]));
            }
        }
        foreach (ItemGameObject I in gameObjectItems)
        {
            conversionGameObjectTable.Add(I.name, I);
            if (!inventory.itemByName.ContainsKey(I.name))
            {
                inventory.items.Add(I);
                inventory.itemByName.Add(I.name, new ItemQuantitySlots(inventory.items[inventory.items.Count - 1]));
            }
        }

        // Each UI object must carry an IVoxelPlayerUI component. Every panel starts closed and is
        // indexed by BlockName, and a repeated name throws on Add.
        UIs = new IVoxelPlayerUI[UIOBJs.Length];
        for (int b = 0; b < UIOBJs.Length; b++)
        {
            UIs[b] = UIOBJs[b].GetComponent<IVoxelPlayerUI>();
        }

        foreach (IVoxelPlayerUI I in UIs)
        {
            I.Toggle(false);
            UIByName.Add(I.BlockName(), I);
        }
        physV.CalculateBounds();

        highlightMat = highlightBlockOBJ.GetComponent<MeshRenderer>().sharedMaterial;
        displayDebuggerOBJ.SetActive(false);
        displayBlockDebuggerOBJ.SetActive(false);
        displayChunkDebuggerOBJ.SetActive(false);
        toolDefault = new ToolItem();
        toolDefault.toughness = toughnessDefault;
        toolDefault.speedMult = 1;
        previousAmbientColor = RenderSettings.ambientSkyColor;
        // Stays paused until Loading finishes, so Update skips movement and input while chunks
        // generate.
        paused = true;
        StartCoroutine(Loading());
    }
    IEnumerator Loading()
    {
        loadingScreen.SetActive(true);
        int initialRPF = World.current.chunksRenderPerFrame;
        int initialPPF = World.current.chunksToPoolPerFrame;
        // Raises the per-frame chunk budgets while the player waits, e.g. 2 renders per frame
        // becomes 20 and 4 pools become 20, and restores them once loading ends.
        World.current.chunksRenderPerFrame = initialRPF * 10;
        World.current.chunksToPoolPerFrame = initialPPF * 5;
        bool currentCheckActive = false;
        Chunk c = null;
        // Loops until the player's own chunk has rendered at least once and both the job queue and
        // the needed-chunk queue are empty; currentCheckActive stays true once set.
        while (!currentCheckActive || World.current.chunkJobInfo.Count > 0 || World.current.chunksNeeded.Count > 0)
        {
            loadingScreen.transform.GetChild(0).GetComponent<TMP_Text>().text = "Chunks To Initialize: " + World.current.chunksNeeded.Count.ToString();
            if (World.current.GetChunk(transform.position, out c) && c.rendered)
            {
                currentCheckActive = true;
            }
            yield return null;
        }
        World.current.chunksRenderPerFrame = initialRPF;
        World.current.chunksToPoolPerFrame = initialPPF;

        loadingScreen.SetActive(false);
        paused = false;
    }
    IEnumerator JumpDelay()
    {
        jumping = true;
        // Rises jumpHeight * 0.07 per frame, so about 15 frames cover the full height (e.g. 0.21
        // per frame for a height of 3). A true result from direction 2 ends the jump early, after
        // ySpeed takes the distance that check returns.
        float disFraction = 0.07f;
        float disPerStep = jumpHeight * disFraction;
        float JH = jumpHeight;
        while (JH > 0)
        {
            ySpeed = disPerStep;
            JH -= disPerStep;
            if (physV.CheckDirection(2, ySpeed, out ySpeed))
            {
                break;
            }
            yield return null;
        }
        jumping = false;
        yield return null;
    }

    void Update()
    {
        // Ignored while typing or loading. Closes every panel, then opens or closes the Hand panel
        // and each panel it names, according to the new paused state.
        if (Input.GetButtonDown("Inventory") && !editingText && !loadingScreen.activeSelf)
        {

            paused = !paused;
            foreach (IVoxelPlayerUI i in UIs)
            {
                i.Toggle(false);
            }
            foreach (string s in UIByName["Hand"].Toggle(paused))
            {
                UIByName[s].Toggle(paused);
            }
        }
        if (paused)
        {
            return;
        }
        Chunk current = null;



        activeChunk = false;
        if (World.current.GetChunk(transform.position, out current) && current.rendered)
        {
            activeChunk = true;
        }
        HeightCheck();
        Debuggers();

        // The held hotbar item picks the tool; anything not in conversionToolTable mines with
        // toolDefault.
        Item hold = inventory.HotbarSelectedSlot.item;

        tool = toolDefault;
        if (hold != null)
        {
            if (conversionToolTable.ContainsKey(hold.name))
            {
                tool = conversionToolTable[hold.name];
            }
        }

        float x = Input.GetAxis("Mouse X");
        float y = Input.GetAxis("Mouse Y");


        // The block raycast only runs after the mouse or the player moves or the world changes, not
        // every frame.
        if (x != 0 || y != 0 || Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
        {
            lookingUpdate = true;
        }
        BlockLookingAt();
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            // Right-click opens the targeted block's panel only with an empty hand or a held
            // block, and pauses the player while that panel is open.
            if (UIByName.ContainsKey(highlightBlock.name))
            {
                if (hold == null || World.current.blockByName.ContainsKey(hold.name))
                {
                    paused = !paused;

                    foreach (string b in UIByName[highlightBlock.name].Toggle(paused))
                    {
                        UIByName[b].Toggle(paused);
                    }
                }

            }
        }
        if (Input.GetButton("Jump"))
        {
            // Jumps only when direction 3, the one Velocity uses for the ground, reports contact
            // and no jump is running. Holding the button jumps again on landing.
            if (physV.CheckDirection(3, 0, out _) && !jumping)
            {
                StartCoroutine(JumpDelay());
            }
        }
        // Pitch, then yaw, in the camera's own space; Velocity clears the roll this accumulates.
        cam.Rotate(Vector3.right * -y);
        cam.Rotate(Vector3.up * x);

        characterController.Move(Velocity());
        // The tilt roll is applied after Velocity has cleared the roll, so it lasts only until the
        // next frame's Velocity call.
        if (Input.GetButton("Tilt Clockwise"))
        {
            cam.Rotate(Vector3.forward * -50);
        }
        else if (Input.GetButton("Tilt CounterClockwise"))
        {
            cam.Rotate(Vector3.forward * 50);
        }
    }
    public Vector3 Velocity()
    {

        // No movement, gravity included, until the chunk under the player has rendered, so the
        // player does not fall while that chunk is missing.
        if (!activeChunk)
        {
            return Vector3.zero;
        }
        float hori = Input.GetAxis("Horizontal");
        float vert = Input.GetAxis("Vertical");

        if (!jumping && activeChunk)
        {
            // Gravity of 9.8 per second squared, capped at 55.5 when falling and never above
            // -0.05, so the ground check below always sees a small downward move. E.g. from -0.05
            // with deltaTime 0.02: -0.05 - 0.196 = -0.246.
            ySpeed = Mathf.Clamp(ySpeed - 9.8f * Time.deltaTime, -55.5f, -0.05f);
        }
        Vector3 vel = new Vector3(0, ySpeed, 0);
        if (Input.GetButton("Sprint"))
        {
            vel += new Vector3(hori, 0, vert) * sprintSpeed;
        }
        else
        {
            vel += new Vector3(hori, 0, vert) * walkSpeed;
        }

        // Clears the roll and rotates movement by yaw only, so looking up or down does not change
        // walking speed along the ground.
        cam.eulerAngles = new Vector3(cam.eulerAngles.x, cam.eulerAngles.y, 0);
        vel = Quaternion.Euler(0, cam.eulerAngles.y, 0) * vel;
        // During a jump ySpeed is already a per-frame distance, so only x and z are scaled by
        // deltaTime here.
        if (jumping)
        {
            vel = new Vector3(vel.x, 0, vel.z) * Time.deltaTime + new Vector3(0, vel.y, 0);
        }
        else
        {
            vel = vel * Time.deltaTime;
        }
        // On ground contact the fall speed resets to its minimum, and y takes the distance the
        // check allows.
        if (physV.CheckDirection(3, vel.y, out float newf) && !jumping)
        {
            ySpeed = -0.05f;
            vel.y = newf;
        }

        // Each horizontal axis is checked on its own, using the direction for its sign (5 and 4
        // for +x and -x, 1 and 0 for +z and -z). A blocked axis therefore still lets the player
        // slide along the other.
        if (vel.x > 0 && physV.CheckDirection(5, vel.x, out newf))
        {
            vel.x = newf;
        }
        else if (vel.x < 0 && physV.CheckDirection(4, vel.x, out newf))
        {
            vel.x = newf;
        }
        if (vel.z > 0 && physV.CheckDirection(1, vel.z, out newf))
        {
            vel.z = newf;
        }
        else if (vel.z < 0 && physV.CheckDirection(0, vel.z, out newf))
        {
            vel.z = newf;
        }
        return vel;
    }
    public void HeightCheck()
    {
        int height;

        // Samples the terrain height of the player's column; e.g. x = 3.7, z = -1.2 gives the
        // column (3, 0, -2).
        Vector3 bp = new Vector3(Mathf.Floor(transform.position.x), 0, Mathf.Floor(transform.position.z));
        // A column with no cached noise entry gets its height from the world seed, as its chunks
        // would.
        float s = BlockGen.GetNoise(bp, new FastNoiseLite(World.current.seed), "Height");

        height = BlockGen.HeightByNoise(s);

        // Counts as underground only when more than 10 blocks below the surface. With height 64, y
        // = 53.9 floors to 53, which is below 54 and switches to the torch; y = 54.0 does not.
        if (Mathf.Floor(transform.position.y) < (height - 10))
        {
            //below ground.
            sun.SetActive(false);
            torch.SetActive(true);
            RenderSettings.skybox = belowGroundSkybox;
            RenderSettings.ambientIntensity = 0;
            RenderSettings.fog = false;
            RenderSettings.ambientSkyColor = Color.black;
            return;
        }
        RenderSettings.skybox = aboveGroundSkybox;
        RenderSettings.ambientIntensity = 0.9f;
        RenderSettings.fog = true;
        // Restores the ambient colour captured in Start, which the underground branch overwrote
        // with black.
        RenderSettings.ambientSkyColor = previousAmbientColor;
        sun.SetActive(true);
        torch.SetActive(false);
    }
    public void BlockLookingAt()
    {
        // lookingUpdate is cleared only when nothing is targeted, so while a block is targeted the
        // raycast repeats each frame.
        if (lookingUpdate)
        {
            bool found = false;
            if (VoxelPhysics.Raycast(cam.position, cam.forward, reach, out VoxelPhysics.RaycastInfo info))
            {
                highlightChunk = info.chunk.transform.position;
                highlightIndex = info.blockIndex;
                highlightBlock = World.current.blocks[info.chunk.blockIDs[highlightIndex]];
                // Snaps the highlight cube to the centre of the hit cell: a hit at (3.7, 10.2,
                // -1.4) floors to (3, 10, -2), and the cube goes to (3.5, 10.5, -1.5).
                highlightBlockOBJ.transform.position = new Vector3(Mathf.Floor(info.position.x), Mathf.Floor(info.position.y), Mathf.Floor(info.position.z)) + new Vector3(0.5f, 0.5f, 0.5f);

                // A hit counts only when the ray passed through Air just before it. A hit whose
                // previous cell is not Air leaves found false and clears both targets.
                if (info.blockNamePrevious == "Air")
                {
                    placeChunk = info.chunkPrevious.transform.position;
                    placeIndex = info.blockIndexPrevious;
                    placeBlock = World.current.blocks[info.chunkPrevious.blockIDs[placeIndex]];
                    placeBlockOBJ.transform.position = new Vector3(Mathf.Floor(info.positionPrevious.x), Mathf.Floor(info.positionPrevious.y), Mathf.Floor(info.positionPrevious.z)) + new Vector3(0.5f, 0.5f, 0.5f);
                    found = true;
                }
            }
            if (!found)
            {
                placeBlockOBJ.SetActive(false);
                highlightBlockOBJ.SetActive(false);
                placeBlock = nullBlock;
                highlightBlock = nullBlock;
                lookingUpdate = false;
            }
        }

        if (breaking)
        {
            return;
        }

        if (highlightBlock.name != "null" && highlightBlock.name != "Air")
        {
            highlightBlockOBJ.SetActive(true);

            // The colour shows whether the held tool is tough enough for the block to drop an
            // item.
            if (highlightBlock.toughness > tool.toughness)
            {
                highlightMat.color = blockUnbreakable;
            }
            else
            {
                highlightMat.color = blockCanBreak;
            }
            Chunk current;
            World.current.GetChunk(highlightChunk, out current);
            // Holding the left button starts mining; the breaking flag set inside Breaking stops
            // this from starting another coroutine next frame.
            if (Input.GetMouseButton(0) && current.rendered)
            {

                StartCoroutine(Breaking(current));
            }
        }
        // Placing needs an Air cell in front of a real block and a held item that is a world
        // block.
        if (placeBlock.name == "Air" && highlightBlock.name != "Air" && highlightBlock.name != "null")
        {
            ItemSlot heldSlot = inventory.HotbarSelectedSlot;

            Chunk current;
            World.current.GetChunk(placeChunk, out current);
            if (heldSlot.item != null && World.current.blockByName.ContainsKey(heldSlot.item.name))
            {

                placeBlockOBJ.SetActive(true);
                if (Input.GetMouseButtonDown(1) && current.rendered)
                {

                    // Items listed as object items are refused here, and the method returns.
                    if (conversionGameObjectTable.ContainsKey(heldSlot.item.name))
                    {
                        Debug.Log("GameObjects Not available. Should we be trying to enable them?");
                        return;
                    }
                    current.PlaceBlock(placeIndex, World.current.blockIDByName[heldSlot.item.name]);
                    // A block flagged isTID gets a data object of the type named after the block
                    // plus "Data" in the Voxel_World_Gen namespace. It is created at the block's
                    // world position, which is the chunk position plus the local offset.
                    if (World.current.blockByName[heldSlot.item.name].isTID)
                    {
                        (System.Activator.CreateInstance(System.Type.GetType("Voxel_World_Gen." + heldSlot.item.name + "Data")) as ITypeIndexData).Create(placeChunk + ChunkInfo.localPosByIndex(placeIndex));
                    }
                    // Takes one item from the held slot and forces a fresh raycast so the placed
                    // block becomes the target.
                    heldSlot.Split(1);
                    lookingUpdate = true;
                }
            }
            else
            {
                placeBlockOBJ.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Mines the target over time, keeping the index it started on. Releasing the button, a change
    /// of target index or a hidden highlight cancels it and resets both targets.
    /// </summary>
    public IEnumerator Breaking(Chunk chunk)
    {
        breaking = true;
        int index = highlightIndex;
        bool breakable = true;
        float toDestroy = highlightBlock.toughness;
        float passed = 0;
        // Break time in seconds: toughness 3 with speedMult 1.5 takes 2 s. The same block with a
        // tool that is too weak takes 6 s and drops nothing, though the block is still removed.
        if (toDestroy > tool.toughness)
        {
            toDestroy = toDestroy * 2;
            breakable = false;
        }
        else
        {
            toDestroy = toDestroy / tool.speedMult;
        }

        Color original = highlightMat.color;
        while (passed < toDestroy)
        {
            if (Input.GetMouseButtonUp(0) || index != highlightIndex || !highlightBlockOBJ.activeSelf)
            {
                breaking = false;
                lookingUpdate = true;
                highlightMat.color = original;
                placeBlockOBJ.SetActive(false);
                highlightBlockOBJ.SetActive(false);
                placeBlock = nullBlock;
                highlightBlock = nullBlock;
                yield break;
            }
            // Fades the highlight from its starting colour toward blockBroken as time passes.
            highlightMat.color = Color.Lerp(original, blockBroken, Mathf.InverseLerp(0, toDestroy, passed));
            yield return null;
            passed += Time.deltaTime;
        }



        // The loop's cancel check ran before its final wait, so the conditions are tested once
        // more before the block is removed.
        if (highlightBlockOBJ.activeSelf && !Input.GetMouseButtonUp(0) && index == highlightIndex)
        {
            // Blocks flagged notVoxel are only logged, not removed.
            if (!highlightBlock.notVoxel)
            {
                chunk.BreakBlock(highlightIndex);
            }
            else
            {
                Debug.Log("GameObjects Not available. Should we be trying to enable them?");
            }

            if (breakable)
            {
                // The dropped item's name comes from conversionToolTable under the key "null" when
                // that key exists; otherwise it is the block's own name.
                string itemTo = "null";
                if (conversionToolTable.ContainsKey(itemTo))
                {
                    itemTo = conversionToolTable[itemTo].name;
                }
                else
                {
                    itemTo = highlightBlock.name;
                }
                ItemSlot canPlace = null;
                ItemSlot[] slots = inventory.content.GetComponentsInChildren<ItemSlot>();
                // Scans slots in reverse child order. The first matching stack with room gets +1
                // and ends the search; otherwise the first empty slot seen is filled with one;
                // with neither, nothing is dropped.
                System.Array.Reverse(slots);
                foreach (ItemSlot e in slots)
                {
                    if (e.item != null)
                    {
                        if (e.item.name == itemTo)
                        {
                            if (e.quantity < e.item.maxStack)
                            {
                                e.Add(1);
                                canPlace = null;
                                break;
                            }
                        }
                    }

                    if (e.item == null && canPlace == null)
                    {
                        canPlace = e;
                    }

                }
                if (canPlace != null)
                {
                    canPlace.Fill(inventory.itemByName[itemTo].item, 1);
                }
            }
        }

        // Reached after a completed break or a late cancel, and leaves the same cleared state as
        // the early cancel, so the next frame raycasts afresh.
        lookingUpdate = true;
        breaking = false;
        highlightMat.color = original;
        placeBlockOBJ.SetActive(false);
        highlightBlockOBJ.SetActive(false);
        placeBlock = nullBlock;
        highlightBlock = nullBlock;
    }
    public void Debuggers()
    {
        // The main debug panel shows only while F3 is held, and B and C toggle the block and chunk
        // panels only during that time.
        if (Input.GetKey(KeyCode.F3))
        {
            displayDebugger = true;
        }
        else
        {
            displayDebugger = false;
        }

        displayDebuggerOBJ.SetActive(displayDebugger);

        if (Input.GetKeyDown(KeyCode.B) && displayDebugger)
        {
            displayBlockDebugger = !displayBlockDebugger;
        }
        displayBlockDebuggerOBJ.SetActive(false);
        if (displayBlockDebugger && highlightBlock.name != "Air" && highlightBlock.name != "null")
        {
            displayBlockDebuggerOBJ.SetActive(true);
            DisplayBlock();
        }
        if (Input.GetKeyDown(KeyCode.C) && displayDebugger)
        {
            displayChunkDebugger = !displayChunkDebugger;
        }
        displayChunkDebuggerOBJ.SetActive(false);
        if (displayChunkDebugger && highlightBlock.name != "Air" && highlightBlock.name != "null")
        {
            displayChunkDebuggerOBJ.SetActive(true);

            // Centres a box on the targeted chunk and makes it slightly larger than the chunk;
            // with a size of 16 the centre sits 8 units in on each axis.
            displayChunkDebuggerOBJ.transform.position = highlightChunk + (Vector3.one * (ChunkInfo.size / 2));
            displayChunkDebuggerOBJ.transform.localScale = Vector3.one * ChunkInfo.size * 1.0001f;
        }
    }
    public void DisplayBlock()
    {
        displayBlockDebuggerOBJ.SetActive(true);
        // Children 0, 2 and 4 hold the text fields. The position shown is the block's corner,
        // undoing the 0.5 centring.
        displayBlockDebuggerOBJ.transform.GetChild(0).GetComponent<TMP_Text>().text = "Block: " + highlightBlock.name;
        displayBlockDebuggerOBJ.transform.GetChild(2).GetComponent<TMP_Text>().text = "Chunk Index: " + highlightIndex.ToString();

        displayBlockDebuggerOBJ.transform.GetChild(4).GetComponent<TMP_Text>().text = "Pos: " + (highlightBlockOBJ.transform.position - new Vector3(0.5f, 0.5f, 0.5f)).ToString();


    }
    private void OnDestroy()
    {
        // Saves only when the world has saving enabled: the inventory first, then the rest through
        // SaveSystem, then position, render distance and seed as indented JSON.
        if (World.current.saveLoad)
        {
            inventory.UpdateItemsToSave();
            SaveSystem.Save();
            PlayerData pD = new PlayerData(transform.position, renderDistance, seed);
            World.current.FE.Write(JsonUtility.ToJson(pD, true), World.savesPath, "PlayerData.txt");
        }
    }

}
