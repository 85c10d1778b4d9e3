/*
 * Generates voxel terrain in chunks of 16 cells a side around the player and keeps them by their
 * corner position. Each Update queues every missing chunk within renderDistance of the player's
 * chunk, makes at most chunksToPoolPerFrame of them, from SaveSystem.chunks or from height noise,
 * and marks at most chunksRenderPerFrame of the made ones rendered, oldest first. Block IDs are
 * indices in blocks; Start maps names to them, applies PlayerData.txt if present and seeds the
 * noise. ChunkInfo converts between a cell's index and its local position, and Chunk records edits
 * so SaveSystem writes only those chunks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Voxel_World_Gen
{
    [System.Serializable]
    public class Block : Item
    {
        public float toughness;
        public bool notVoxel;
        public bool isTID;
    }

    public static class ChunkInfo
    {
        public const int size = 16;

        public static Vector3 localPosByIndex(int index)
        {
            // x changes fastest, then y, then z: index 1004 gives (12, 14, 3).
            return new Vector3(index % size, index / size % size, index / (size * size));
        }

        public static int indexByLocalPos(Vector3 localPos)
        {
            // Callers pass a position minus the chunk's corner, so each coordinate should lie in
            // [0, 16); each is floored first.
            return Mathf.FloorToInt(localPos.x) + Mathf.FloorToInt(localPos.y) * size + Mathf.FloorToInt(localPos.z) * size * size;
        }
    }

    public static class BlockGen
    {
        // Column (x, z) -> noise name -> value, kept as the columns are generated.
        public static Dictionary<Vector2, Dictionary<string, float>> noiseByNameByYPos = new Dictionary<Vector2, Dictionary<string, float>>();

        public static float GetNoise(Vector3 pos, FastNoiseLite noise, string name)
        {
            if (noiseByNameByYPos.TryGetValue(new Vector2(pos.x, pos.z), out Dictionary<string, float> byName) && byName.TryGetValue(name, out float value))
            {
                return value;
            }
            // Only x and z reach the noise, so every cell of a column gets the same value.
            return noise.GetNoise(pos.x, pos.z);
        }

        // Ground height from 16 to 32.
        public static int HeightByNoise(float noise)
        {
            // Worked: noise 0.3 gives floor(26.4) = 26, and noise -1 gives 16.
            return Mathf.FloorToInt(24 + noise * 8);
        }
    }

    public class Chunk : MonoBehaviour
    {
        /// <summary>
        /// 4096 cells, all 0 (Air) until generated or loaded.
        /// </summary>
        public int[] blockIDs = new int[ChunkInfo.size * ChunkInfo.size * ChunkInfo.size];
        public List<TID> TIDs = new List<TID>();
        public bool rendered;
        // Only edited chunks are saved.
        public bool edited;

        public void PlaceBlock(int index, int id)
        {
            blockIDs[index] = id;
            edited = true;
        }

        public void BreakBlock(int index)
        {
            // Any TID at this cell goes with the block, so a chest's data does not outlive the
            // chest.
            blockIDs[index] = 0;
            TIDs.RemoveAll(t => t.index == index);
            edited = true;
        }

        public TID TIDByIndex(int index)
        {
            // Null when the cell has no TID.
            return TIDs.Find(t => t.index == index);
        }
    }

    public class World : MonoBehaviour
    {
        public static World current;
        public static string savesPath;
        public List<Block> blocks = new List<Block>();
        public Dictionary<string, Block> blockByName = new Dictionary<string, Block>();
        public Dictionary<string, int> blockIDByName = new Dictionary<string, int>();
        public int seed;
        public Vector3Int renderDistance;
        /// <summary>
        /// Awake reads this while the host runs AddComponent, so changing it afterwards no longer
        /// stops the load.
        /// </summary>
        public bool saveLoad = true;
        public int chunksRenderPerFrame;
        public int chunksToPoolPerFrame;
        public Queue<Vector3> chunksNeeded = new Queue<Vector3>();
        // Pooled chunks waiting to be rendered.
        public List<Chunk> chunkJobInfo = new List<Chunk>();
        public Dictionary<Vector3, Chunk> chunkByPos = new Dictionary<Vector3, Chunk>();
        public FileExplorer FE = new FileExplorer();
        FastNoiseLite noise;

        void Awake()
        {
            current = this;
            if (saveLoad)
            {
                // Loading here fills SaveSystem.chunks before Update's first Pool.
                SaveSystem.Load();
            }
        }

        void Start()
        {
            // With a duplicate block name, the later block wins both maps.
            for (int i = 0; i < blocks.Count; i++)
            {
                blockByName[blocks[i].name] = blocks[i];
                blockIDByName[blocks[i].name] = i;
            }
            string json = saveLoad ? FE.Read(savesPath, "PlayerData.txt") : null;
            if (json != null)
            {
                PlayerData pD = JsonUtility.FromJson<PlayerData>(json);
                VoxelPlayerController.current.transform.position = pD.pos;
                renderDistance = pD.renderDis;
                seed = pD.seed;
            }
            VoxelPlayerController.current.seed = seed;
            VoxelPlayerController.current.renderDistance = renderDistance;
            // The noise is made after the seed may have come from PlayerData, so a saved world
            // regenerates its unedited chunks the same way.
            noise = new FastNoiseLite(seed);
        }

        void Update()
        {
            // With renderDistance (2, 2, 2) the loops cover 5*5*5 = 125 chunk positions around the
            // player's chunk.
            Vector3 centre = ChunkPosition(VoxelPlayerController.current.transform.position);
            for (int x = -renderDistance.x; x <= renderDistance.x; x++)
            {
                for (int y = -renderDistance.y; y <= renderDistance.y; y++)
                {
                    for (int z = -renderDistance.z; z <= renderDistance.z; z++)
                    {
                        Vector3 pos = centre + new Vector3(x, y, z) * ChunkInfo.size;
                        // Made chunks stay in chunkByPos and are never removed here, so each
                        // position is queued at most once.
                        if (!chunkByPos.ContainsKey(pos) && !chunksNeeded.Contains(pos))
                        {
                            chunksNeeded.Enqueue(pos);
                        }
                    }
                }
            }
            // Worked: 125 chunks at 4 per frame take 32 frames to make, and at 2 per frame the
            // last is marked rendered on frame 63.
            for (int i = 0; i < chunksToPoolPerFrame && chunksNeeded.Count > 0; i++)
            {
                Pool(chunksNeeded.Dequeue());
            }
            for (int i = 0; i < chunksRenderPerFrame && chunkJobInfo.Count > 0; i++)
            {
                chunkJobInfo[0].rendered = true;
                chunkJobInfo.RemoveAt(0);
            }
        }

        void Pool(Vector3 pos)
        {
            Chunk chunk = new GameObject("Chunk " + pos).AddComponent<Chunk>();
            chunk.transform.position = pos;
            // A loaded chunk keeps edited false, yet Save still writes it, since SaveSystem.chunks
            // keeps its entry.
            if (SaveSystem.chunks.TryGetValue(pos, out ChunkData saved))
            {
                chunk.blockIDs = saved.blockIDs;
                chunk.TIDs = saved.TIDs;
            }
            else
            {
                Generate(chunk);
            }
            // Add throws on a duplicate position; Update's checks keep positions unique.
            chunkByPos.Add(pos, chunk);
            chunkJobInfo.Add(chunk);
        }

        // Above the column's height Air, at it Grass, three below it Dirt, under that Stone.
        void Generate(Chunk chunk)
        {
            for (int i = 0; i < chunk.blockIDs.Length; i++)
            {
                Vector3 pos = chunk.transform.position + ChunkInfo.localPosByIndex(i);
                Vector2 column = new Vector2(pos.x, pos.z);
                // The first chunk to reach a column stores its height, so the chunks above and
                // below reuse it.
                if (!BlockGen.noiseByNameByYPos.ContainsKey(column))
                {
                    BlockGen.noiseByNameByYPos[column] = new Dictionary<string, float> { { "Height", BlockGen.GetNoise(pos, noise, "Height") } };
                }
                int height = BlockGen.HeightByNoise(BlockGen.noiseByNameByYPos[column]["Height"]);
                // Worked: with height 26, y 27 and up is Air, 26 Grass, 23 to 25 Dirt, and 22 and
                // below Stone.
                chunk.blockIDs[i] = pos.y > height ? 0 : blockIDByName[pos.y == height ? "Grass" : pos.y >= height - 3 ? "Dirt" : "Stone"];
            }
        }

        public static Vector3 ChunkPosition(Vector3 pos)
        {
            // Floors each coordinate to a multiple of 16: (-1, 40, 17) gives (-16, 32, 16).
            return new Vector3(Mathf.Floor(pos.x / ChunkInfo.size), Mathf.Floor(pos.y / ChunkInfo.size), Mathf.Floor(pos.z / ChunkInfo.size)) * ChunkInfo.size;
        }

        public bool GetChunk(Vector3 pos, out Chunk chunk)
        {
            // False, with chunk null, where no chunk is made yet.
            return chunkByPos.TryGetValue(ChunkPosition(pos), out chunk);
        }
    }
}
