using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Interface for any materials that require processing of texture before it gets sent to shaders
/// </summary>
public interface INGUITextureProcessor
{
    /// <summary>
    /// Use this method to prepare any additional resources that may be required for processing textures
    /// </summary>
    /// <param name="textures">Textures that are going to be processed</param>
    void PrepareToProcess (List<Texture> textures);

    /// <summary>
    /// Method to transform the texture.
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    Texture Process(Texture src);
}
