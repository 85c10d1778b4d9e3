/*
 * Drives the voxel game end to end with xUnit. A scene is built over a fresh save folder, inputs
 * go through Input.held and Input.axes, and frames are stepped with SceneBuilder.Frames and
 * Host.Frame. Each test then asserts on the player, blocks, slots and panels. The helpers all
 * follow the same order: set the input, advance frames, clear the input, then run one more frame
 * so the release is seen. Parallel runs are turned off because tests share static state such as
 * World.current, InventoryController.current and the Input collections.
 */
using System.IO;
using TMPro;
using UnityEngine;
using Voxel_World_Gen;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the start's scene, from the player standing on the flat Grass at (12, 27, 12),
// holding Dirt.
public class GameTests
{
    /// <summary>
    /// A random temp folder name for each test instance, since xUnit makes a new instance per test.
    /// Tests that rebuild the scene reuse it so the second Build reads what the first wrote.
    /// </summary>
    string saves = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    VoxelPlayerController player;
    /// <summary>
    /// The Grass cell the player stands on. Offsets such as ground + Vector3.up address the cells
    /// above it.
    /// </summary>
    Vector3 ground = new Vector3(12, 27, 12);

    public GameTests()
    {
        player = SceneBuilder.Build(saves);
        // 200 frames lets loading finish: the start test shows the loading screen still up after 2
        // frames and gone after 200.
        SceneBuilder.Frames(200);
    }

    static void Press(string name)
    {
        // A press costs two frames, one held and one released.
        Hold(name, 1);
    }

    static void Hold(string name, int frames)
    {
        Input.held.Add(name);
        SceneBuilder.Frames(frames);
        // Removing the key and running one more frame lets the code see the release, which is what
        // cancels breaking in the Stone test.
        Input.held.Remove(name);
        Host.Frame();
    }

    // Pitches the camera down over two frames, as a moving mouse would.
    static void Look(float degrees)
    {
        // Halved because it applies on two frames, so Look(90) gives -45 twice. A negative
        // argument such as Look(-45) gives a positive axis, which turns the view back up, as Mouse
        // Y 10 giving a pitch of -10 shows.
        Input.axes["Mouse Y"] = -degrees / 2;
        SceneBuilder.Frames(2);
        Input.axes["Mouse Y"] = 0;
        Host.Frame();
    }

    static ItemSlot Slot(string panel, int index)
    {
        // slots maps a panel name to the Transform whose children are its slots in index order.
        return SceneBuilder.slots[panel].GetChild(index).GetComponent<ItemSlot>();
    }

    static void Set(Vector3 pos, string block)
    {
        // pos must lie in an existing chunk, because the out chunk is used without checking the
        // result. block must be a key of blockIDByName.
        World.current.GetChunk(pos, out Chunk chunk);
        // Subtracting the chunk origin gives the local position that indexByLocalPos turns into an
        // index.
        chunk.PlaceBlock(ChunkInfo.indexByLocalPos(pos - chunk.transform.position), World.current.blockIDByName[block]);
    }

    // Places the block of a hotbar key at the player's feet and opens it with an empty hand.
    static void PlaceAndOpen(string key)
    {
        Look(90);
        Press(key);
        Press("Mouse1");
        // AlphaN selects hotbar index N-1 (Alpha6 reaches slot 5), so Alpha8 moves off the placed
        // block and the next right-click opens rather than places.
        Press("Alpha8");
        Press("Mouse1");
    }

    // Drops the Dirt stack on the panel's first slot, closes, empties the shown slot and opens
    // again: the block's data brings the stack back.
    static void DropCloseAndReopen(string panel)
    {
        SceneBuilder.Drag("Hotbar", 0, panel, 0);
        Assert.Null(Slot("Hotbar", 0).item);
        Press("Inventory");
        // Clearing the shown slot proves the reopened contents come from the block, not from the
        // panel left as it was.
        Slot(panel, 0).Clear();
        Press("Mouse1");
        Assert.Equal("Dirt", Slot(panel, 0).item.name);
        Assert.Equal(16, Slot(panel, 0).quantity);
    }

    [Fact]
    public void StartShowsLoadingUntilThePlayersChunkIsRenderedThenThePlayerRestsOnTheGround()
    {
        // Rebuilds over the constructor's player with the same save folder. After only 2 frames
        // the player is still held at y 40.
        player = SceneBuilder.Build(saves);
        SceneBuilder.Frames(2);
        Assert.True(player.loadingScreen.activeSelf);
        Assert.StartsWith("Chunks To Initialize: ", player.loadingScreen.transform.GetChild(0).GetComponent<TMP_Text>().text);
        Assert.Equal(40, player.transform.position.y);
        SceneBuilder.Frames(200);
        Assert.False(player.loadingScreen.activeSelf);
        Assert.True(World.current.GetChunk(player.transform.position, out Chunk chunk) && chunk.rendered);
        int height = BlockGen.HeightByNoise(BlockGen.GetNoise(ground, null, "Height"));
        // The player rests 1.9 above the noise height at ground. Checking again 30 frames later
        // shows it neither sinks nor bobs.
        Assert.Equal(height + 1.9f, player.transform.position.y, 3);
        SceneBuilder.Frames(30);
        Assert.Equal(height + 1.9f, player.transform.position.y, 3);
    }

    [Fact]
    public void GetChunkFindsTheChunkOfANegativePositionAndNotOneNeverMade()
    {
        Assert.True(World.current.GetChunk(new Vector3(-0.5f, 20, -17), out Chunk chunk));
        // Chunk origins floor each axis to a multiple of 16: x -0.5 gives -16, y 20 gives 16, z
        // -17 gives -32.
        Assert.Equal(new Vector3(-16, 16, -32), chunk.transform.position);
        Assert.False(World.current.GetChunk(new Vector3(500, 20, 0), out chunk));
    }

    [Fact]
    public void WalkingIntoAWallStopsAtItsFaceWhileTheOtherAxisMovesAndSprintIsFaster()
    {
        for (int x = 10; x < 18; x++)
        {
            // Builds a two-high Stone wall at z 14 across x 10 to 17, covering the player's body
            // above the ground at y 27.
            Set(new Vector3(x, 28, 14), "Stone");
            Set(new Vector3(x, 29, 14), "Stone");
        }
        Input.axes["Vertical"] = 1;
        Input.axes["Horizontal"] = 1;
        SceneBuilder.Frames(30);
        // z stops 0.4 short of the wall face at 14. x keeps moving at 4 per second: 12.5 + 30 ×
        // 4/60 = 14.5.
        Assert.Equal(13.6f, player.transform.position.z, 3);
        Assert.Equal(14.5f, player.transform.position.x, 3);
        Input.held.Add("Sprint");
        SceneBuilder.Frames(30);
        // Sprinting covers 3.5 in the same 30 frames that walking covered 2.
        Assert.Equal(18, player.transform.position.x, 3);
    }

    [Fact]
    public void AJumpRisesAndComesBackDownAndABlockOverheadEndsItEarly()
    {
        float standing = player.transform.position.y;
        Hold("Jump", 1);
        // Two frames from Hold plus 13 more reach the top of the rise, higher than 1.4 above
        // standing.
        SceneBuilder.Frames(13);
        Assert.True(player.transform.position.y > standing + 1.4f);
        SceneBuilder.Frames(60);
        Assert.Equal(standing, player.transform.position.y, 3);
        // Stone three cells up sits just over the head. Jump stays held, and the rise stays under
        // 0.25.
        Set(ground + new Vector3(0, 3, 0), "Stone");
        Input.held.Add("Jump");
        float highest = standing;
        for (int i = 0; i < 15; i++)
        {
            Host.Frame();
            highest = Mathf.Max(highest, player.transform.position.y);
        }
        Assert.True(highest < standing + 0.25f);
    }

    [Fact]
    public void TheMouseTurnsTheCameraAndWalkingFollowsItAndTiltRollsItForThatFrameOnly()
    {
        Transform cam = Camera.main.transform;
        Input.axes["Mouse X"] = 90;
        Input.axes["Mouse Y"] = 10;
        Input.held.Add("Tilt Clockwise");
        Host.Frame();
        // Mouse X 90 yaws, Mouse Y 10 pitches up to -10, and the tilt rolls -50.
        Assert.Equal(new Vector3(-10, 90, -50), cam.eulerAngles);
        Input.axes.Clear();
        Input.held.Clear();
        Input.axes["Vertical"] = 1;
        Host.Frame();
        // The roll is gone the next frame, while yaw and pitch stay.
        Assert.Equal(new Vector3(-10, 90, 0), cam.eulerAngles);
        // Facing yaw 90, forward walking moves +x by 4/60 in one frame and leaves z at 12.5.
        Assert.Equal(12.5f + 4 / 60f, player.transform.position.x, 3);
        Assert.Equal(12.5f, player.transform.position.z, 3);
    }

    [Fact]
    public void LookingDownHighlightsTheGroundWithThePlaceTargetAboveColouredByTheTool()
    {
        Set(ground, "Stone");
        Look(90);
        Assert.True(player.highlightBlockOBJ.activeSelf && player.placeBlockOBJ.activeSelf);
        // The highlight is centred in the aimed cell, and the place target sits one cell above it.
        Assert.Equal(ground + new Vector3(0.5f, 0.5f, 0.5f), player.highlightBlockOBJ.transform.position);
        Assert.Equal(ground + new Vector3(0.5f, 1.5f, 0.5f), player.placeBlockOBJ.transform.position);
        Material highlight = player.highlightBlockOBJ.GetComponent<MeshRenderer>().sharedMaterial;
        // Holding Dirt, Stone shows the blockUnbreakable colour. Alpha2 selects the Pickaxe and
        // the colour turns to blockCanBreak.
        Assert.Equal(player.blockUnbreakable, highlight.color);
        Press("Alpha2");
        Assert.Equal(player.blockCanBreak, highlight.color);
    }

    [Fact]
    public void HoldingTheLeftButtonBreaksABlockIntoAnEmptySlotThenOntoItsStack()
    {
        Look(90);
        Input.held.Add("Mouse0");
        SceneBuilder.Frames(30);
        Assert.Equal("Grass", SceneBuilder.BlockAt(ground));
        SceneBuilder.Frames(10);
        Assert.Equal("Air", SceneBuilder.BlockAt(ground));
        // The broken Grass goes to index 8 rather than onto another stack.
        Assert.Equal("Grass", Slot("Hotbar", 8).item.name);
        // The player drops into the hole and breaks the Dirt under it.
        SceneBuilder.Frames(35);
        Assert.Equal("Air", SceneBuilder.BlockAt(ground - Vector3.up));
        // The Dirt joins the 16 already in slot 0, giving 17.
        Assert.Equal(17, Slot("Hotbar", 0).quantity);
    }

    [Fact]
    public void StoneByHandTakesTwiceItsToughnessAndDropsNothingAndLettingGoCancels()
    {
        Set(ground, "Stone");
        Look(90);
        Hold("Mouse0", 300);
        // Two separate 300-frame holds still leave the Stone, because letting go in between resets
        // the progress.
        Hold("Mouse0", 300);
        Assert.Equal("Stone", SceneBuilder.BlockAt(ground));
        Hold("Mouse0", 362);
        Assert.Equal("Air", SceneBuilder.BlockAt(ground));
        // Searches every slot under the inventory content for Stone.
        Assert.DoesNotContain(InventoryController.current.content.GetComponentsInChildren<ItemSlot>(), s => s.item != null && s.item.name == "Stone");
    }

    [Fact]
    public void RightClickPlacesTheHeldBlockAndTakesOneButNotAGameObjectItem()
    {
        Look(90);
        Press("Mouse1");
        Assert.Equal("Dirt", SceneBuilder.BlockAt(ground + Vector3.up));
        // The placed Dirt lands on the cell above ground and the stack drops from 16 to 15.
        Assert.Equal(15, Slot("Hotbar", 0).quantity);
        Press("Alpha6");
        Press("Mouse1");
        // Slot 5's GameObject item places nothing on the cell above the new Dirt, and its count
        // stays 1.
        Assert.Equal("Air", SceneBuilder.BlockAt(ground + Vector3.up * 2));
        Assert.Equal(1, Slot("Hotbar", 5).quantity);
    }

    [Fact]
    public void TheInventoryButtonOpensTheHandPanelAndPausesAndKeysAndDropsWorkTheSlots()
    {
        Press("Inventory");
        Assert.True(player.UIOBJs[0].activeSelf);
        Vector3 before = player.transform.position;
        Input.axes["Vertical"] = 1;
        SceneBuilder.Frames(10);
        // The open inventory pauses movement even with Vertical held for 10 frames.
        Assert.Equal(before, player.transform.position);
        Press("Inventory");
        Assert.False(player.UIOBJs[0].activeSelf);
        Assert.NotEqual(before, player.transform.position);
        Press("Alpha2");
        Assert.Equal("Pickaxe", InventoryController.current.HotbarSelectedSlot.item.name);
        // Dropping a slot on an occupied one swaps them: Chest moves to 0 and the 16 Dirt to 2.
        SceneBuilder.Drag("Hotbar", 0, "Hotbar", 2);
        Assert.Equal("Chest", Slot("Hotbar", 0).item.name);
        Assert.Equal(16, Slot("Hotbar", 2).quantity);
    }

    [Fact]
    public void AChestKeepsWhatIsDroppedInItAndASecondChestOpensEmpty()
    {
        PlaceAndOpen("Alpha3");
        World.current.GetChunk(ground, out Chunk chunk);
        // A placed Chest gets data stored under its chunk index.
        Assert.NotNull(chunk.TIDByIndex(ChunkInfo.indexByLocalPos(ground + Vector3.up - chunk.transform.position)));
        Assert.True(player.UIOBJs[2].activeSelf && player.UIOBJs[0].activeSelf);
        DropCloseAndReopen("Chest");
        Press("Inventory");
        // Turns from straight down to 45° down to aim at a different cell for the second Chest.
        Look(-45);
        Press("Alpha3");
        Press("Mouse1");
        Press("Alpha8");
        Press("Mouse1");
        Assert.True(player.UIOBJs[2].activeSelf);
        // The second Chest opens with its own empty data, not the first one's contents.
        Assert.Null(Slot("Chest", 0).item);
    }

    [Fact]
    public void AFurnaceKeepsWhatIsDroppedInIt()
    {
        PlaceAndOpen("Alpha4");
        Assert.True(player.UIOBJs[3].activeSelf && player.UIOBJs[0].activeSelf);
        DropCloseAndReopen("Furnace");
    }

    [Fact]
    public void RightClickingACraftingTableShowsItsPanelAndTheInventoryButtonClosesIt()
    {
        PlaceAndOpen("Alpha5");
        Assert.True(player.UIOBJs[1].activeSelf && player.UIOBJs[0].activeSelf);
        Press("Inventory");
        Assert.False(player.UIOBJs[1].activeSelf || player.UIOBJs[0].activeSelf);
    }

    [Fact]
    public void BelowGroundTheTorchReplacesTheSunAndFogAndAboveTheyReturn()
    {
        Vector3 standing = player.transform.position;
        // Putting the player 15 below the surface for one frame switches the lighting.
        player.transform.position = standing - new Vector3(0, 15, 0);
        Host.Frame();
        Assert.True(player.torch.activeSelf);
        Assert.False(player.sun.activeSelf || RenderSettings.fog);
        player.transform.position = standing;
        Host.Frame();
        Assert.False(player.torch.activeSelf);
        Assert.True(player.sun.activeSelf && RenderSettings.fog);
    }

    [Fact]
    public void F3ShowsTheDebuggerAndWithItBShowsTheAimedBlockAndCItsChunk()
    {
        Look(90);
        // B is ignored unless F3 is held.
        Press("B");
        Input.held.Add("F3");
        Host.Frame();
        Assert.True(player.displayDebuggerOBJ.activeSelf);
        Assert.False(player.displayBlockDebuggerOBJ.activeSelf);
        Press("B");
        Press("C");
        Assert.Equal("Block: Grass", player.displayBlockDebuggerOBJ.transform.GetChild(0).GetComponent<TMP_Text>().text);
        Assert.True(player.displayChunkDebuggerOBJ.activeSelf);
        // The chunk outline is centred in the ground's chunk: origin (0, 16, 0) plus 8 on each
        // axis.
        Assert.Equal(new Vector3(8, 24, 8), player.displayChunkDebuggerOBJ.transform.position);
        Input.held.Clear();
        Host.Frame();
        Assert.False(player.displayDebuggerOBJ.activeSelf);
        // Releasing F3 hides the debugger, but the block debugger B turned on stays active.
        Assert.True(player.displayBlockDebuggerOBJ.activeSelf);
    }

    [Fact]
    public void ExitSavesTheWorldInventoryAndPlaceAndTheNextStartLoadsThem()
    {
        PlaceAndOpen("Alpha3");
        SceneBuilder.Drag("Hotbar", 0, "Chest", 0);
        Press("Inventory");
        Input.axes["Horizontal"] = 1;
        SceneBuilder.Frames(20);
        Input.axes["Horizontal"] = 0;
        Look(-45);
        // Holding 40 frames at 45° down breaks (13, 27, 14) after the 20-frame strafe.
        Hold("Mouse0", 40);
        Vector3 broken = new Vector3(13, 27, 14);
        Assert.Equal("Air", SceneBuilder.BlockAt(broken));
        string stood = player.transform.position.ToString();
        // Destroying the player writes the save that the next Build reads back.
        Object.Destroy(player.gameObject);

        player = SceneBuilder.Build(saves);
        SceneBuilder.Frames(30);
        Assert.Equal(stood, player.transform.position.ToString());
        Assert.Equal("Air", SceneBuilder.BlockAt(broken));
        Assert.Equal("Chest", SceneBuilder.BlockAt(ground + Vector3.up));
        World.current.GetChunk(ground, out Chunk chunk);
        // The Chest's data is JSON that parses as ChestData, and its first item keeps the dropped
        // 16 Dirt.
        ChestData chest = JsonUtility.FromJson<ChestData>(chunk.TIDByIndex(ChunkInfo.indexByLocalPos(ground + Vector3.up - chunk.transform.position)).data);
        Assert.Equal(16, chest.items[0].quantity);
        Assert.Null(Slot("Hotbar", 0).item);
        Assert.Equal("Grass", Slot("Hotbar", 8).item.name);
        // Slot 2 keeps the one Chest left after placing, and slot 8 holds the broken Grass.
        Assert.Equal(1, Slot("Hotbar", 2).quantity);
    }

    [Fact]
    public void WithSaveLoadOffExitWritesNothing()
    {
        World.current.saveLoad = false;
        Object.Destroy(player.gameObject);
        // With saveLoad off, destroying the player never creates the save folder.
        Assert.False(Directory.Exists(saves));
    }
}
