// Stand-in for the starfield asset's SS_Perlin: smooth 3D gradient noise in about [-1, 1].
using System;
using UnityEngine;

public static class SS_Perlin
{
    public static float Noise(Vector3 position)
    {
        double fx = Math.Floor(position.x);
        double fy = Math.Floor(position.y);
        double fz = Math.Floor(position.z);
        int x = (int)fx;
        int y = (int)fy;
        int z = (int)fz;
        float dx = (float)(position.x - fx);
        float dy = (float)(position.y - fy);
        float dz = (float)(position.z - fz);
        float u = Fade(dx);
        float v = Fade(dy);
        float w = Fade(dz);

        float x00 = Lerp(Corner(x, y, z, dx, dy, dz), Corner(x + 1, y, z, dx - 1f, dy, dz), u);
        float x10 = Lerp(Corner(x, y + 1, z, dx, dy - 1f, dz), Corner(x + 1, y + 1, z, dx - 1f, dy - 1f, dz), u);
        float x01 = Lerp(Corner(x, y, z + 1, dx, dy, dz - 1f), Corner(x + 1, y, z + 1, dx - 1f, dy, dz - 1f), u);
        float x11 = Lerp(Corner(x, y + 1, z + 1, dx, dy - 1f, dz - 1f), Corner(x + 1, y + 1, z + 1, dx - 1f, dy - 1f, dz - 1f), u);
        return Lerp(Lerp(x00, x10, v), Lerp(x01, x11, v), w);
    }

    private static float Fade(float t)
    {
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    private static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    // Dot product of the offset with one of the 12 cube-edge gradient directions, picked by hashing the lattice corner.
    private static float Corner(int x, int y, int z, float dx, float dy, float dz)
    {
        uint h = unchecked((uint)x * 73856093u ^ (uint)y * 19349663u ^ (uint)z * 83492791u);
        h ^= h >> 13;
        h = unchecked(h * 0x5bd1e995u);
        h ^= h >> 15;
        switch (h % 12)
        {
            case 0: return dx + dy;
            case 1: return -dx + dy;
            case 2: return dx - dy;
            case 3: return -dx - dy;
            case 4: return dx + dz;
            case 5: return -dx + dz;
            case 6: return dx - dz;
            case 7: return -dx - dz;
            case 8: return dy + dz;
            case 9: return -dy + dz;
            case 10: return dy - dz;
            default: return -dy - dz;
        }
    }
}
