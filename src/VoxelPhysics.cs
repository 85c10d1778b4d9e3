using UnityEngine;

namespace Voxel_World_Gen
{
    public class VoxelPhysics : MonoBehaviour
    {
        public struct RaycastInfo
        {
            public Chunk chunk, chunkPrevious;
            public int blockIndex, blockIndexPrevious;
            public Vector3 position, positionPrevious;
            public string blockNamePrevious;
        }

        // Half the CharacterController's box.
        public Vector3 bounds;
        // Lets a move of 0 still find a block that the box touches.
        public float skin = 0.01f;

        public void CalculateBounds()
        {
            CharacterController cc = GetComponent<CharacterController>();
            bounds = new Vector3(cc.radius, cc.height / 2, cc.radius);
        }

        // Directions: 0 -z, 1 +z, 2 +y, 3 -y, 4 -x, 5 +x; distance is the signed move on that axis.
        // True when the box, moved that far, meets a block; allowed is then the move that leaves it
        // flush.
        public bool CheckDirection(int direction, float distance, out float allowed)
        {
            int axis = direction < 2 ? 2 : direction < 4 ? 1 : 0;
            int sign = direction == 1 || direction == 2 || direction == 5 ? 1 : -1;
            Vector3 min = transform.position - bounds, max = transform.position + bounds;
            float[] low = { min.x, min.y, min.z }, high = { max.x, max.y, max.z };
            float face = sign > 0 ? high[axis] : low[axis];
            float reach = Mathf.Max(distance * sign, 0) + skin;
            int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
            float nearest = float.MaxValue;
            float[] cell = new float[3];
            for (int k = Mathf.FloorToInt(face - reach - 1); k <= Mathf.FloorToInt(face + reach); k++)
            {
                // How far the face moves before it meets cell k.
                float gap = ((sign > 0 ? k : k + 1) - face) * sign;
                if (gap < -skin || gap >= reach || gap >= nearest)
                {
                    continue;
                }
                cell[axis] = k + 0.5f;
                for (int i = Mathf.FloorToInt(low[a1] + skin); i <= Mathf.FloorToInt(high[a1] - skin); i++)
                {
                    for (int j = Mathf.FloorToInt(low[a2] + skin); j <= Mathf.FloorToInt(high[a2] - skin); j++)
                    {
                        cell[a1] = i + 0.5f;
                        cell[a2] = j + 0.5f;
                        if (BlockID(new Vector3(cell[0], cell[1], cell[2]), out _, out _) > 0)
                        {
                            nearest = gap;
                        }
                    }
                }
            }
            allowed = nearest == float.MaxValue ? distance : nearest * sign;
            return nearest != float.MaxValue;
        }

        // The first block that is not Air along the ray, and the cell the ray crossed before it.
        public static bool Raycast(Vector3 origin, Vector3 direction, float reach, out RaycastInfo info)
        {
            info = new RaycastInfo();
            for (float t = 0; t <= reach; t += 0.01f)
            {
                Vector3 point = origin + direction * t;
                int id = BlockID(point, out Chunk chunk, out int index);
                if (id > 0)
                {
                    info.chunk = chunk;
                    info.blockIndex = index;
                    info.position = point;
                    return true;
                }
                info.chunkPrevious = chunk;
                info.blockIndexPrevious = index;
                info.positionPrevious = point;
                info.blockNamePrevious = chunk != null ? World.current.blocks[id].name : null;
            }
            return false;
        }

        // -1 where no chunk is made yet.
        static int BlockID(Vector3 pos, out Chunk chunk, out int index)
        {
            index = -1;
            if (!World.current.GetChunk(pos, out chunk))
            {
                return -1;
            }
            index = ChunkInfo.indexByLocalPos(pos - chunk.transform.position);
            return chunk.blockIDs[index];
        }
    }
}
