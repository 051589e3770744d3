/*
 * Draws every bullet as one quad in a single shared mesh. InitBulletRenderer builds the UV centre
 * of each atlas cell and fetches the mesh, and LoadBullets sizes the vertex, UV and colour arrays
 * and the index buffer for a fixed bullet count. Each frame the caller walks the slots with a
 * running vertex counter, calling UpdateRenderer for a live bullet or UpdateEmptyRenderer for a
 * free slot, then DrawRenderer uploads the arrays. Awake must run before InitBulletRenderer, and
 * that before LoadBullets, since each uses what the previous one set.
 */
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class BulletRenderer : MonoBehaviour
    {
        [SerializeField] private GameObject renderGO;
        [SerializeField] private float textureAtlasSizeInPixels = 256;
        [SerializeField] private int textureColumns = 1;
        [SerializeField] private float levelSizeWidth = 250;
        [SerializeField] private float levelSizeHeight = 250;

        private Vector2 textureUVsUpdated = Vector2.zero;
        /// <summary>
        /// Free slots collapse all four corners onto this point, which gives a zero-area quad far
        /// from the play area.
        /// </summary>
        private Vector3 outsideScreenPosition = new Vector3(-6000, -2000, -6000);
        private float PI;
        private float PI_HALF;
        private float textureCoordinatesSize;
        private float textureSizeInPixels;
        /// <summary>
        /// UV centre of each atlas cell, stored row by row at index j * textureColumns + i.
        /// </summary>
        private Vector2[] bulletTextures = null;
        /// <summary>
        /// Bullet world positions are written as offsets from this point.
        /// </summary>
        private Vector3 pivotPositionBulletsObj = Vector3.zero;
        private float height;
        private Transform _transform;
        private Mesh mesh;
        private Vector3[] vertices;
        private Vector2[] uvs;
        private Color32[] colors;
        private float textureCoordinatesSizeX;
        private float textureCoordinatesSizeY;

        void Awake()
        {
            _transform = transform;
        }

        #region PUBLIC

        public void DestroyBulletRenderer()
        {
            if (vertices != null)
            {
                Array.Clear(vertices, 0, vertices.Length);
            }

            if (uvs != null)
            {
                Array.Clear(uvs, 0, uvs.Length);
            }

            if (bulletTextures != null)
            {
                Array.Clear(bulletTextures, 0, bulletTextures.Length);
            }

            if (colors != null)
            {
                Array.Clear(colors, 0, colors.Length);
            }
        }

        public void UpdatePivotPoint()
        {
            pivotPositionBulletsObj = _transform.position;
            // Fixed bounds sized to the level and centred on the local origin, so culling tests
            // the whole level area instead of bounds recomputed from vertices.
            mesh.bounds = new Bounds(Vector3.zero, new Vector3(levelSizeWidth, 2f, levelSizeHeight));
        }

        public void InitBulletRenderer()
        {
            pivotPositionBulletsObj = _transform.position;

            // Example: 4 columns in a 256-pixel atlas give 64-pixel cells, 0.25 in UV units, and a
            // UV radius of 0.125 for the rotated sample.
            textureCoordinatesSize = 1.0f / textureColumns;
            textureSizeInPixels = textureAtlasSizeInPixels / textureColumns;

            PI = Mathf.PI;
            PI_HALF = PI * 0.5f;

            textureCoordinatesSizeX = textureCoordinatesSize * 0.5f;
            textureCoordinatesSizeY = textureCoordinatesSizeX;

            bulletTextures = new Vector2[textureColumns * textureColumns];

            // With the same numbers, cell i = 1, j = 0 is centred at ((32 + 64) / 256, 32 / 256) =
            // (0.375, 0.125).
            float distanceInPixels = textureSizeInPixels * 0.5f;
            int index = 0;

            for (int j = 0; j < textureColumns; j++)
            {
                for (int i = 0; i < textureColumns; i++)
                {
                    float xCoorInPixels = (distanceInPixels + textureSizeInPixels * i) / textureAtlasSizeInPixels;
                    float yCoorInPixels = (distanceInPixels + textureSizeInPixels * j) / textureAtlasSizeInPixels;

                    bulletTextures[index] = new Vector2(xCoorInPixels, yCoorInPixels);

                    index++;
                }
            }

            // MeshFilter.mesh gives this renderer its own mesh instance, so edits leave the shared
            // asset unchanged.
            mesh = renderGO.GetComponent<MeshFilter>().mesh;
        }

        public void LoadBullets(int totalBullets)
        {
            // Four vertices per bullet. All start at the zero vector, so every quad is degenerate
            // until it is written.
            vertices = new Vector3[totalBullets * 4];
            uvs = new Vector2[totalBullets * 4];
            colors = new Color32[totalBullets * 4];
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.colors32 = colors;
            mesh.bounds = new Bounds(Vector3.zero, new Vector3(levelSizeWidth, 1f, levelSizeHeight));

            int[] newTriangles = new int[totalBullets * 6];
            int counter = 0;
            
            // Each quad uses corners 0,1,3 and 1,2,3; two bullets give 0,1,3,1,2,3,4,5,7,5,6,7.
            for (int i = 0; i < newTriangles.Length; i += 6)
            {
                newTriangles[i] = counter;
                newTriangles[i + 1] = counter + 1;
                newTriangles[i + 2] = counter + 3;
                newTriangles[i + 3] = counter + 1;
                newTriangles[i + 4] = counter + 2;
                newTriangles[i + 5] = counter + 3;
                counter += 4;
            }

            mesh.SetIndices(newTriangles, MeshTopology.Triangles, 0);
        }

        /// <summary>
        /// vertexCount is the running index into the vertex arrays. Each call writes four entries
        /// and advances it by four, so callers pass one counter through all slots in order and keep
        /// it below totalBullets * 4.
        /// </summary>
        public void UpdateRenderer(Vector3 direction, Vector3 position, float rotation, float size, int id, Color32 color, ref int vertexCount)
        {
            UpdateFrames(direction, position, rotation, size, id, color, ref vertexCount);
        }

        public void UpdateEmptyRenderer(ref int vertexCount)
        {
            MoveOutsideScreen(ref vertexCount);
        }

        /// <summary>
        /// Copies the arrays edited in place into the mesh; until this runs, the per-slot updates
        /// are not shown.
        /// </summary>
        public void DrawRenderer()
        {
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.colors32 = colors;
        }

        #endregion PUBLIC

        /// <summary>
        /// Parks vertices one at a time from index 0 and leaves UVs and colours untouched.
        /// </summary>
        public void ClearRenderer()
        {
            int counter = 0;
            
            for (int i = 0; i < vertices.Length - 1; i++)
            {
                CleanRender(ref counter);
            }
        }

        private void CleanRender(ref int counterVertex)
        {
            vertices[counterVertex] = outsideScreenPosition;
            counterVertex++;
        }

        private void MoveOutsideScreen(ref int counterVertex)
        {
            vertices[counterVertex] = outsideScreenPosition;
            counterVertex++;

            vertices[counterVertex] = outsideScreenPosition;
            counterVertex++;

            vertices[counterVertex] = outsideScreenPosition;
            counterVertex++;

            vertices[counterVertex] = outsideScreenPosition;
            counterVertex++;
        }

        private void UpdateFrames(Vector3 direction, Vector3 position, float rotation, float size, int id, Color32 color, ref int counterVertex)
        {
            // Heading angle in the XZ plane plus half a turn and the extra rotation. It rotates
            // the UV sample, not the quad, which stays axis-aligned.
            float angle = Mathf.Atan2(direction.z, direction.x) + PI + rotation;

            height = position.y;

            textureUVsUpdated = bulletTextures[id];

            // Vertex 1
            vertices[counterVertex].x = position.x - size - pivotPositionBulletsObj.x;
            vertices[counterVertex].y = height;
            vertices[counterVertex].z = position.z - size - pivotPositionBulletsObj.z;

            // Each corner samples the cell centre plus a half-cell offset at angle, angle + 90°,
            // angle + 180° and angle - 90°. The texture is therefore read from a square rotated by
            // angle inside the cell, and V is flipped with 1 - y.
            uvs[counterVertex].x = textureUVsUpdated.x + (textureCoordinatesSizeX * Mathf.Sin(angle));
            uvs[counterVertex].y = 1 - (textureUVsUpdated.y + (textureCoordinatesSizeY * Mathf.Cos(angle)));

            colors[counterVertex] = color;

            counterVertex++;

            // Vertex 2
            vertices[counterVertex].x = position.x - size - pivotPositionBulletsObj.x;
            vertices[counterVertex].y = height;
            vertices[counterVertex].z = position.z + size - pivotPositionBulletsObj.z;

            uvs[counterVertex].x = textureUVsUpdated.x + (textureCoordinatesSizeX * Mathf.Sin(angle + PI_HALF));
            uvs[counterVertex].y = 1 - (textureUVsUpdated.y + (textureCoordinatesSizeY * Mathf.Cos(angle + PI_HALF)));

            colors[counterVertex] = color;

            counterVertex++;

            // Vertex 3
            vertices[counterVertex].x = position.x + size - pivotPositionBulletsObj.x;
            vertices[counterVertex].y = height;
            vertices[counterVertex].z = position.z + size - pivotPositionBulletsObj.z;

            uvs[counterVertex].x = textureUVsUpdated.x + (textureCoordinatesSizeX * Mathf.Sin(angle + PI));
            uvs[counterVertex].y = 1 - (textureUVsUpdated.y + (textureCoordinatesSizeY * Mathf.Cos(angle + PI)));

            colors[counterVertex] = color;

            counterVertex++;

            // Vertex 4
            vertices[counterVertex].x = position.x + size - pivotPositionBulletsObj.x;
            vertices[counterVertex].y = height;
            vertices[counterVertex].z = position.z - size - pivotPositionBulletsObj.z;

            uvs[counterVertex].x = textureUVsUpdated.x + (textureCoordinatesSizeX * Mathf.Sin(angle - PI_HALF));
            uvs[counterVertex].y = 1 - (textureUVsUpdated.y + (textureCoordinatesSizeY * Mathf.Cos(angle - PI_HALF)));

            colors[counterVertex] = color;

            counterVertex++;
        }
    }
}
