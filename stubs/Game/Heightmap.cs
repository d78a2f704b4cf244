// Stand-in for the game's Heightmap (not the game): square terrain tiles that each have one biome.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Heightmap : MonoBehaviour
{
    [Flags]
    public enum Biome
    {
        None = 0,
        Meadows = 1,
        Swamp = 2,
        Mountain = 4,
        BlackForest = 8,
        Plains = 16,
        AshLands = 32,
        DeepNorth = 64,
        Ocean = 256,
        Mistlands = 512
    }

    private static readonly List<Heightmap> s_heightmaps = new List<Heightmap>();

    public Biome m_biome;
    public float m_width = 64f;

    public void Awake()
    {
        if (!s_heightmaps.Contains(this)) s_heightmaps.Add(this);
    }

    public void OnDestroy()
    {
        s_heightmaps.Remove(this);
    }

    /// <summary>The biome of the first heightmap whose square (position ± width/2 on x and z) covers the point.</summary>
    public static Biome FindBiome(Vector3 point)
    {
        foreach (Heightmap heightmap in s_heightmaps)
        {
            if (heightmap == null) continue;
            Vector3 center = heightmap.transform.position;
            float half = heightmap.m_width / 2f;
            if (point.x >= center.x - half && point.x <= center.x + half &&
                point.z >= center.z - half && point.z <= center.z + half)
                return heightmap.m_biome;
        }

        return Biome.None;
    }
}
