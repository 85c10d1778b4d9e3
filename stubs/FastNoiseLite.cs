using System;

// Stand-in for the FastNoiseLite noise library, which no registry serves: seeded, smooth 2D value
// noise in [-1, 1].
public class FastNoiseLite
{
    int seed;
    float frequency = 0.01f;

    public FastNoiseLite(int seed)
    {
        this.seed = seed;
    }

    public float GetNoise(float x, float y)
    {
        x *= frequency;
        y *= frequency;
        int x0 = (int)MathF.Floor(x), y0 = (int)MathF.Floor(y);
        float tx = Smooth(x - x0), ty = Smooth(y - y0);
        float bottom = Lerp(Corner(x0, y0), Corner(x0 + 1, y0), tx);
        float top = Lerp(Corner(x0, y0 + 1), Corner(x0 + 1, y0 + 1), tx);
        return Lerp(bottom, top, ty);
    }

    // A value in [-1, 1] for each lattice corner, mixed from the seed and the corner.
    float Corner(int x, int y)
    {
        unchecked
        {
            uint h = (uint)(seed + x * 73856093 + y * 19349663);
            h ^= h >> 13;
            h *= 0x5bd1e995;
            h ^= h >> 15;
            return (h & 0xffff) / 32767.5f - 1;
        }
    }

    static float Smooth(float t) => t * t * (3 - 2 * t);

    static float Lerp(float a, float b, float t) => a + (b - a) * t;
}
