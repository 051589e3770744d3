using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provides logic for the 'spheremesh' placements.
/// </summary>
public static class SS_Starfield3DMesh {

	/// <summary>
	/// Useful to make the starfield bigger.
	/// </summary>
	public static float SafeInfinity {
		get {
			// Used as the bounds size in MakeMesh; a box this large keeps Unity from
			// frustum-culling the starfield.
			return 3.4028233e+18f;
		}
	}

	/// <summary>
	/// Used by the 3D renderers to create a starfield mesh.
	/// </summary>
	/// <param name="_seed">For reproducing the result.</param>
	/// <param name="_detail">How many directions/shadings a star can have.</param>
	/// <param name="_gradient">Optional reference to a gradient to color the stars.</param>
	/// <param name="_perlinAmount">How much perlin noise affects the general placement of the stars (between 0 and 1).</param>
	/// <param name="_uniformColor">Whether to give the stars uniform color.</param>
	public static Mesh GenerateMesh(int _seed, int _detail, Gradient _gradient, float _perlinAmount, bool _uniformColor) {
		Vector3[] _vertices;
		int[] _triangles;
		Vector3[] _normals;
		GenerateMesh(_detail, out _vertices, out _triangles, out _normals);

		Color[] _colors = GetColors(_seed, _vertices.Length, _gradient, _uniformColor);
		Vector2[] _noise = GetNoise(_seed, _vertices.Length);
		Vector2[] _perlinNoise = GetPerlinNoise(_seed, _vertices, _perlinAmount);

		return MakeMesh(_vertices, _triangles, _normals, _colors, _noise, _perlinNoise);
	}

	/// <summary>
	/// Builds 36 base triangles, six per cube face, and splits each one into detail² facets with
	/// three unshared vertices each. That gives 108 × detail² vertices. The clamp to 24 keeps this
	/// at 62,208, under the 65,535 limit of Unity's default 16-bit index buffer; a detail of 25
	/// would give 67,500.
	/// </summary>
	private static void GenerateMesh(int _detail, out Vector3[] _vertices, out int[] _triangles, out Vector3[] _normals) {
		// Clamp detail.
		_detail = Mathf.Clamp(_detail, 1, 24);

		// Generate starting vertices.
		List<Vector3> _tempVertices = new List<Vector3>();

		// Steps 0–3 turn around up for the four sides, and steps 4 and 5 turn around right for the
		// two caps, so the six centres sit 1.75 out along the axes.
		for (int i = 0; i < 6; i++) {
			Quaternion _rotation;
			if (i < 4) {
				_rotation = Quaternion.AngleAxis(i * 90f, Vector3.up);
			} else if (i == 5) {
				_rotation = Quaternion.AngleAxis(90f, Vector3.right);
			} else {
				_rotation = Quaternion.AngleAxis(-90f, Vector3.right);
			}

			Vector3 _center = _rotation * Vector3.forward * 1.75f;
			Vector3 _up = _rotation * Vector3.up;
			Vector3 _right = _rotation * Vector3.right;

			// Edges
			Vector3[] _edges = new Vector3[3];
			_edges[0] = -_right;
			_edges[1] = _right * Mathf.Cos(-60f * Mathf.Deg2Rad) + _up * Mathf.Sin(-60f * Mathf.Deg2Rad);
			_edges[2] = _right * Mathf.Cos(60f * Mathf.Deg2Rad) + _up * Mathf.Sin(60f * Mathf.Deg2Rad);

			for (int j = 0; j < 6; j++) {
				// Six positions 60° apart on a unit circle in the face plane; each triangle is
				// also turned in 60° steps about the face axis.
				Vector3 _a = _right * Mathf.Cos((j * 180f / 3f) * Mathf.Deg2Rad) + _up * Mathf.Sin((-j * 180f / 3f) * Mathf.Deg2Rad);
				_rotation = Quaternion.AngleAxis(j * 60f, _center);
				for (int k = 0; k < _edges.Length; k++) {
					// A triangle's three corners are added together, and the sequential indices
					// below rely on that.
					_tempVertices.Add(_center + _a + _rotation * _edges[k]);
				}
			}
		}

		// Generate triangles.
		List<int> _tempTriangles = new List<int>();
		for (int i = 0; i < _tempVertices.Count; i++) {
			_tempTriangles.Add(i);
		}

		// Seperate vertices (prevents Unity from interpolating the shading).
		List<Vector3> _realVertices = new List<Vector3>();
		List<int> _realTriangles = new List<int>();
		List<Vector3> _realNormals = new List<Vector3>();
		for (int i = 0; i < _tempTriangles.Count; i += 3) {
			CreateDetail(_detail, i, _tempVertices, _tempTriangles, ref _realVertices, ref _realTriangles, ref _realNormals);
		}

		// Output.
		_vertices = _realVertices.ToArray();
		_triangles = _realTriangles.ToArray();
		_normals = _realNormals.ToArray();
	}
	private static void CreateDetail(int _detail, int _i, List<Vector3> _vertices, List<int> _triangles, ref List<Vector3> realVertices, ref List<int> realTriangles, ref List<Vector3> normals) {
		Vector3 _origin = _vertices[_triangles[_i]];
		Vector3 _edgeX = (_vertices[_triangles[_i + 1]] - _origin) / _detail;
		Vector3 _edgeY = (_vertices[_triangles[_i + 2]] - _origin) / _detail;

		// Each normal points from the facet centroid to its corner, lying in the facet plane. They
		// depend only on the edge offsets, so they are computed once for all upward facets and
		// once for all downward ones.
		Vector3 _normal = _origin + (_edgeX + _edgeY) / 3f;
		Vector3 _normalTri1A = _origin - _normal;
		Vector3 _normalTri1B = _origin + _edgeX - _normal;
		Vector3 _normalTri1C = _origin + _edgeY - _normal;

		_normal = _origin + 2f * (_edgeX + _edgeY) / 3f;
		Vector3 _normalTri2A = _origin + _edgeX - _normal;
		Vector3 _normalTri2B = _origin + _edgeY + _edgeX - _normal;
		Vector3 _normalTri2C = _origin + _edgeY - _normal;

		// Indices continue from the vertices already added. Each facet adds three vertices, three
		// normals and three indices, so the arrays stay aligned.
		int _count = realVertices.Count;
		// Row y holds detail − y upward facets and one fewer downward facet, giving detail² in
		// total; for detail 2, row 0 has three and row 1 has one.
		for (int y = 0; y < _detail; y++) {
			for (int x = 0; x < _detail - y; x++) {
				realVertices.Add(_origin + _edgeX * x + _edgeY * y);
				realVertices.Add(_origin + _edgeX * (x + 1) + _edgeY * y);
				realVertices.Add(_origin + _edgeX * x + _edgeY * (y + 1));
				for (int i = 0; i < 3; i++) {
					realTriangles.Add(_count++);
				}

				normals.Add(_normalTri1A);
				normals.Add(_normalTri1B);
				normals.Add(_normalTri1C);

				if (x < _detail - 1 - y) {
					realVertices.Add(_origin + _edgeX * (x + 1) + _edgeY * y);
					realVertices.Add(_origin + _edgeX * (x + 1) + _edgeY * (y + 1));
					realVertices.Add(_origin + _edgeX * x + _edgeY * (y + 1));
					for (int i = 0; i < 3; i++) {
						realTriangles.Add(_count++);
					}

					normals.Add(_normalTri2A);
					normals.Add(_normalTri2B);
					normals.Add(_normalTri2C);
				}
			}
		}
	}

	/// <summary>
	/// Gets a color array based on the specified options.
	/// </summary>
	/// <param name="_seed">Initial state.</param>
	/// <param name="_verticesLength">How many vertices will need a color.</param>
	/// <param name="_gradient">Optional gradient. If not supplied, color will be white.</param>
	/// <param name="_unformColor">Whether each star will have the same color.</param>
	public static Color[] GetColors(int _seed, int _verticesLength, Gradient _gradient, bool _unformColor) {
		// Separate randomness so that when we change the gradient, it doesn't affect the other random variables.
		Random.State _state = Random.state;

		// Each generator seeds its own offset of _seed (+0 noise, +1 Perlin, +2 colours), so
		// changing how many values one draws leaves the others unchanged.
		Random.InitState(_seed + 2);

		int _detail = 3;
		Color[] _colors = new Color[_verticesLength];
		if (_gradient == null) {
			// If no gradient is provided, make the stars white.
			for (int i = 0; i < _colors.Length; i++) {
				_colors[i] = Color.white;
			}
		} else if (_unformColor) {
			// Give all vertices in the same triangle the same color.
			for (int i = 0; i < _colors.Length;) {
				// One draw per facet. The loop writes three entries at a time, so _verticesLength
				// must be a multiple of 3, which every GenerateMesh vertex count is.
				Color _randomColor = _gradient.Evaluate(Random.value);
				for (int j = 0; j < _detail; j++) {
					_colors[i + j] = _randomColor;
				}
				i += _detail;
			}
		} else {
			// Gives each vertex a unique color.
			for (int i = 0; i < _colors.Length; i++) {
				_colors[i] = _gradient.Evaluate(Random.value);
			}
		}

		// Restore state.
		Random.state = _state;

		// Done.
		return _colors;
	}
	/// <summary>
	/// Gets a noise array based on the specified options.
	/// </summary>
	/// <param name="_seed">Initial state.</param>
	/// <param name="_verticesLength">How many vertices will need noise.</param>
	public static Vector2[] GetNoise(int _seed, int _verticesLength) {		
		Random.State _state = Random.state;

		Random.InitState(_seed);

		int _detail = 3;
		float _minMinNoise = float.MaxValue;
		float _maxMaxNoise = float.MinValue;
		Vector2[] _noise = new Vector2[_verticesLength];
		for (int i = 0; i < _verticesLength;) {
			// A product of four uniform values leans hard towards zero (mean 1/16), so most facets
			// get little brightness and only a few get much.
			Vector2 _curNoise = new Vector2(Random.value * Random.value * Random.value * Random.value, Random.value);

			// Provide all triangles with the same noise
			for (int j = 0; j < _detail; j++) {
				_noise[i + j] = _curNoise;
			}

			// Keeps track of the min and max noise (used in a later operation).
			if (_noise[i].x < _minMinNoise) {
				_minMinNoise = _noise[i].x;
			}
			if (_noise[i].x > _maxMaxNoise) {
				_maxMaxNoise = _noise[i].x;
			}
			i += _detail;
		}

		// Restore state.
		Random.state = _state;

		// Normalizes noise.
		for (int i = 0; i < _verticesLength; i++) {
			// Maps the observed range onto 0..1. For example, with min 0.001 and max 0.8, a raw
			// 0.2 becomes about 0.25.
			_noise[i].x = (_noise[i].x - _minMinNoise) / (_maxMaxNoise - _minMinNoise);
		}

		// Done.
		return _noise;
	}
	/// <summary>
	/// Gets a perlin noise array based on the specified options.
	/// </summary>
	/// <param name="_seed">Initial state.</param>
	/// <param name="_vertices">Vertices that used the generated perlin noise.</param>
	/// <param name="_perlinAmount">How much perlin noise affects the general placement of the stars (between 0 and 1).</param>
	public static Vector2[] GetPerlinNoise(int _seed, Vector3[] _vertices, float _perlinAmount) {
		Random.State _state = Random.state;

		Random.InitState(_seed + 1);

		Vector2[] _perlinNoise = new Vector2[_vertices.Length];

		// Setup variables used for randomization.
		Vector3 _randomOffset = new Vector3(Random.Range(-100000, 100000), Random.Range(-100000, 100000), Random.Range(-100000, 100000));
		// The offset moves each seed to a different region of the noise. Swapping its components
		// gives the y channel a second sample point without extra draws.
		Vector3 _randomOffset2 = new Vector3(_randomOffset.y, _randomOffset.z, _randomOffset.x);

		int _detail = 3;

		// Used to provide normalizing boundaries.
		Vector2 _minPerlinNoise = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 _maxPerlinNoise = new Vector2(float.MinValue, float.MinValue);

		// Preliminary Perlin noise.
		// And get the noise boundaries.
		for (int i = 0; i < _perlinNoise.Length; i += _detail) {
			Vector3 _average = Vector3.zero;
			for (int k = 0; k < _detail; k++) {
				_average += _vertices[i + k];
			}
			_average /= _detail;

			// Sampled at the facet centroid, so all three corners share one value.
			Vector2 _curPerlinNoise = new Vector2(SS_Perlin.Noise(_average + _randomOffset), SS_Perlin.Noise(_average + _randomOffset2));
			if (_curPerlinNoise.x > _maxPerlinNoise.x) {
				_maxPerlinNoise.x = _curPerlinNoise.x;
			}
			if (_curPerlinNoise.x < _minPerlinNoise.x) {
				_minPerlinNoise.x = _curPerlinNoise.x;
			}
			if (_curPerlinNoise.y > _maxPerlinNoise.y) {
				_maxPerlinNoise.y = _curPerlinNoise.y;
			}
			if (_curPerlinNoise.y < _minPerlinNoise.y) {
				_minPerlinNoise.y = _curPerlinNoise.y;
			}
			for (int j = 0; j < _detail; j++) {
				_perlinNoise[i + j] = _curPerlinNoise;
			}
		}

		// Final Perlin noise.
		for (int i = 0; i < _perlinNoise.Length; i += _detail) {
			// Lerp min and max value between the preliminary perlin noise and a random one.
			Vector2 _perlinNoiseCombined = Vector2.Lerp(new Vector2(Random.value, Random.value), new Vector2((_perlinNoise[i].x - _minPerlinNoise.x) / (_maxPerlinNoise.x - _minPerlinNoise.x), (_perlinNoise[i].y - _minPerlinNoise.y) / (_maxPerlinNoise.y - _minPerlinNoise.y)), _perlinAmount * Mathf.Clamp01(Random.Range(0f, 3f)));
			for (int j = 0; j < _detail; j++) {
				_perlinNoise[i + j] = _perlinNoiseCombined;
			}
		}

		// Randomness values restored.
		Random.state = _state;

		// Done.
		return _perlinNoise;
	}
	private static Mesh MakeMesh(Vector3[] _verts, int[] _triangles, Vector3[] _normals, Color[] _colors, Vector2[] _uv, Vector2[] _uv2) {
		return new Mesh() {
			name = typeof(SS_SphereMesh).ToString() + _triangles.Length / 3f,
			vertices = _verts,
			triangles = _triangles,
			normals = _normals,
			colors = _colors,
			uv = _uv,
			uv2 = _uv2,
			bounds = new Bounds(Vector3.zero, Vector3.one * SafeInfinity)
		};
	}
}
