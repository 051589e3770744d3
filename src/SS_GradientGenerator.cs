/*
 * Bakes a Gradient into a 128 by 1 RGBA texture and assigns textures to material properties by
 * name.
 */
using UnityEngine;

public class SS_GradientGenerator : MonoBehaviour
{
	public static Texture2D GenerateGradient(Gradient _gradient)
	{
		// Settings
		int textureWidth = 128;

		// Generate colors
		Color[] colors = new Color[textureWidth];
		for (int i = 0; i < textureWidth; i++)
			colors[i] = _gradient.Evaluate(i / (textureWidth - 1f));

		// Return the texture
		return CreateTexture(textureWidth, 1, colors);
	}

	private static Texture2D CreateTexture(int _width, int _height, Color[] _colors)
	{
		Texture2D texture = new Texture2D(_width, _height, TextureFormat.RGBA32, false)
		{
			wrapMode = TextureWrapMode.Clamp,
			filterMode = FilterMode.Bilinear,
		};
		texture.SetPixels(_colors);
		texture.Apply();

		return texture;
	}

	public static void SetTextureToMaterial(Texture2D _texture, Material _material, string _shaderKeyword)
	{
		_material.SetTexture(_shaderKeyword, _texture);
	}
}
