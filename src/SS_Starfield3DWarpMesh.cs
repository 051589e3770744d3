/*
 * Builds a tube mesh along z from _detailY + 1 rings of _detailX vertices on a unit circle. Odd
 * rings are rotated half a step so that neighbouring rings interleave. Adjacent rings are joined
 * by two triangles per vertex, wrapping around at each ring's end. Vertex colours are seeded
 * random samples of the gradient and UVs are seeded random noise. Both helpers put Unity's global
 * random state back afterwards.
 */
using UnityEngine;

public static class SS_Starfield3DWarpMesh
{
    public static Mesh GenerateMesh(int _seed, int _detailX, int _detailY, Gradient _gradient)
    {
        // _detailX must be at least 2, because the spacing below reads the second circle point.
        float angleOffset = Mathf.PI * 2 / (float)_detailX;

        // Circle
        Vector2[] circlePoints = new Vector2[_detailX];
        for (int i = 0; i < _detailX; i++)
            circlePoints[i] = new Vector2(Mathf.Cos((float)i * angleOffset), Mathf.Sin((float)i * angleOffset));

        // Half circle
        Vector2[] halfCirclePoints = new Vector2[_detailX];
        for (int i = 0; i < _detailX; i++)
            halfCirclePoints[i] = new Vector2(Mathf.Cos((float)i * angleOffset + angleOffset * 0.5f), Mathf.Sin((float)i * angleOffset + angleOffset * 0.5f));

        // Calculations
        float distance = Vector3.Distance(circlePoints[0], circlePoints[1]); // Calculate distance between each point
        float z = -(distance * _detailY) / 2;                                // Calculate starting point

        Vector3[] vertices = new Vector3[(_detailY + 1) * _detailX];        // Create vertices
        // Each of the _detailY gaps between rings gets two triangles, or six indices, per vertex,
        // which fills the array exactly.
        int[] triangles = new int[_detailX * 6 * _detailY];                  // Create triangles
        int triangleCount = 0;

        // Add (_detailY + 1) number of circles
        for (int y = 0; y <= _detailY; y++)
        {
            for (int x = 0; x < _detailX; x++)
            {
                // If it's the circle
                if (y % 2 == 0)
                {
                    vertices[y * _detailX + x] = new Vector3(circlePoints[x].x, circlePoints[x].y, z);

                    if (y < _detailY)
                    {
                        int current = y * _detailX + x;
                        int currentNext = current + 1;
                        
                        // Wraps the last vertex back to its ring's start. With _detailX 4, vertex
                        // 3 on ring 0 pairs with 0 rather than 4, which belongs to the next ring.
                        currentNext = (currentNext % _detailX == 0) ? y * _detailX : currentNext;

                        triangles[triangleCount++] = currentNext;
                        triangles[triangleCount++] = current;
                        triangles[triangleCount++] = current + _detailX;

                        triangles[triangleCount++] = current + _detailX;
                        triangles[triangleCount++] = ((current + _detailX + 1) % _detailX == 0) ? (y + 1) * _detailX : current + _detailX + 1;
                        triangles[triangleCount++] = currentNext;
                    }
                }

                // If it's the half circle
                else
                {
                    vertices[y * _detailX + x] = new Vector3(halfCirclePoints[x].x, halfCirclePoints[x].y, z);

                    if (y < _detailY)
                    {
                        int current = y * _detailX + x;
                        int currentNext = current + _detailX + 1;

                        // Odd rings join each vertex to the next ring's vertex one step ahead,
                        // wrapping to that ring's start at the end.
                        currentNext = (currentNext % _detailX == 0) ? (y + 1) * _detailX : currentNext;

                        triangles[triangleCount++] = current + _detailX;
                        triangles[triangleCount++] = currentNext;
                        triangles[triangleCount++] = current;

                        triangles[triangleCount++] = ((current + 1) % _detailX == 0) ? y * _detailX : current + 1;
                        triangles[triangleCount++] = current;
                        triangles[triangleCount++] = currentNext;
                    }
                }
            }

            // Z of next circle
            z += distance;
        }

        return MakeMesh(vertices, triangles, GetColors(_seed, vertices.Length, _gradient), GetWhiteNoise(_seed, vertices.Length));
    }

    public static Color[] GetColors(int _seed, int _verticesLength, Gradient _gradient)
    {
        // Start using seed
        Random.State origin = Random.state;
        // The same seed and vertex count always yield the same colours.
        Random.InitState(_seed);

        Color[] colors = new Color[_verticesLength];

        if (_gradient == null)
        {
            for (int i = 0; i < colors.Length; i++)
                colors[i] = Color.white;
        }
        else
        {
            for (int i = 0; i < colors.Length; i++)
                colors[i] = _gradient.Evaluate(Random.value);
        }

        // Stop using seed
        Random.state = origin;

        return colors;
    }

    public static Vector2[] GetWhiteNoise(int _seed, int _verticesLength)
    {
        // Start using seed
        Random.State origin = Random.state;
        // Seed + 1 draws the noise from a different sequence than the colours drawn with the same
        // seed.
        Random.InitState(_seed + 1);

        Vector2[] noise = new Vector2[_verticesLength];
        for (int i = 0; i < noise.Length; i++)
            noise[i] = new Vector2(Random.value, Random.value);

        // Stop using seed
        Random.state = origin;

        return noise;
    }

    private static Mesh MakeMesh(Vector3[] _vertices, int[] _triangles, Color[] _colors, Vector2[] _uv)
    {
        Mesh mesh = new Mesh
        {
            name = typeof(SS_Starfield3DWarpMesh).ToString() + (_triangles.Length / 3f),

            vertices = _vertices,
            triangles = _triangles,
            colors = _colors,
            uv = _uv
        };

        mesh.RecalculateBounds();

        return mesh;
    }
}
