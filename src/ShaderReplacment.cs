using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bundled materials carry placeholder shaders. Replace records the materials while the bundle
/// loads, and runMaterialFix later gives each the game's loaded shader of the same name.
/// </summary>
public static class ShaderReplacment
{
    private static readonly List<Material> Materials = new List<Material>();

    public static void Replace(GameObject gameObject)
    {
        if (gameObject == null)
            return;

        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material material in renderer.sharedMaterials)
            {
                if (material != null && !Materials.Contains(material))
                    Materials.Add(material);
            }
        }
    }

    /// <summary>
    /// A material whose shader the game has not loaded keeps its own.
    /// </summary>
    public static void runMaterialFix()
    {
        int replaced = 0;
        foreach (Material material in Materials)
        {
            if (material == null || material.shader == null)
                continue;

            Shader shader = Shader.Find(material.shader.name);
            if (shader == null)
                continue;

            material.shader = shader;
            replaced++;
        }

        LorvoRa.Launch.LogInfo("Material fix: " + replaced + " of " + Materials.Count + " materials given the game's shader.");
    }
}
