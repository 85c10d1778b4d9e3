/*
 * Saves and loads a world as one JSON file, World.txt, under World.savesPath. Load runs from
 * World.Awake and fills the static chunks and items; World.Pool takes saved chunks from chunks in
 * place of generating them, and InventoryController.Start refills slots from items. Save merges
 * the edited chunks into chunks and writes them with the inventory list. ChestData and FurnaceData
 * attach per-cell data to a chunk as TID entries.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Voxel_World_Gen
{
    public interface ITypeIndexData
    {
        void Create(Vector3 worldPos);
    }

    // Data kept for one cell of a chunk, as JSON.
    [System.Serializable]
    public class TID
    {
        public int index;
        public string data;
        [System.NonSerialized]
        public ITypeIndexData dataInterface;
    }

    [System.Serializable]
    public class ChestData : ITypeIndexData
    {
        public ItemNameAndQuantity[] items = new ItemNameAndQuantity[10];

        public void Create(Vector3 worldPos)
        {
            // The chunk at worldPos must be made, or chunk is null here; worldPos (20.5, 30, 5)
            // gives chunk (16, 16, 0), local (4.5, 14, 5), index 4 + 224 + 1280 = 1508, and data
            // is a snapshot taken now while dataInterface keeps the live object.
            World.current.GetChunk(worldPos, out Chunk chunk);
            TID tid = new TID();
            tid.index = ChunkInfo.indexByLocalPos(worldPos - chunk.transform.position);
            tid.data = JsonUtility.ToJson(this);
            tid.dataInterface = this;
            chunk.TIDs.Add(tid);
        }
    }

    [System.Serializable]
    public class FurnaceData : ChestData
    {
        public FurnaceData()
        {
            // The base constructor's ten entries are replaced by three, matching the furnace
            // panel's three slots.
            items = new ItemNameAndQuantity[3];
        }
    }

    public class FileExplorer
    {
        public void Write(string text, string folder, string fileName)
        {
            // Creates any missing folders; WriteAllText then overwrites the file if present.
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), text);
        }

        // Null when the file is absent.
        public string Read(string folder, string fileName)
        {
            string path = Path.Combine(folder, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }

    [System.Serializable]
    public class ChunkData
    {
        public Vector3 pos;
        public int[] blockIDs;
        public List<TID> TIDs;
    }

    [System.Serializable]
    public class SaveData
    {
        public List<ChunkData> chunks = new List<ChunkData>();
        public List<ItemNameAndQuantity> items;
    }

    public static class SaveSystem
    {
        // What the last Load read: saved chunks by position, and the inventory's slots.
        public static Dictionary<Vector3, ChunkData> chunks = new Dictionary<Vector3, ChunkData>();
        public static List<ItemNameAndQuantity> items;

        // Writes the edited chunks, beside those saved before that were not loaded this time.
        public static void Save()
        {
            foreach (Chunk c in World.current.chunkByPos.Values)
            {
                if (c.edited)
                {
                    // The entry shares the chunk's blockIDs array and TIDs list, so later edits to
                    // the chunk show up in it too.
                    chunks[c.transform.position] = new ChunkData { pos = c.transform.position, blockIDs = c.blockIDs, TIDs = c.TIDs };
                }
            }
            SaveData save = new SaveData();
            // Chunks never edited are not written; the next run generates them again from the
            // seed.
            save.chunks.AddRange(chunks.Values);
            save.items = InventoryController.current.itemsToSave;
            World.current.FE.Write(JsonUtility.ToJson(save), World.savesPath, "World.txt");
        }

        public static void Load()
        {
            chunks.Clear();
            // Resetting first means a missing file leaves no chunks and null items, which makes
            // InventoryController.Start keep the scene's slots.
            items = null;
            string json = World.current.FE.Read(World.savesPath, "World.txt");
            if (json == null)
            {
                return;
            }
            SaveData save = JsonUtility.FromJson<SaveData>(json);
            foreach (ChunkData c in save.chunks)
            {
                // Keys are chunk corners, the same Vector3 values Pool looks up; a repeated
                // position keeps the last entry.
                chunks[c.pos] = c;
            }
            items = save.items;
        }
    }
}
